/*
 * Lists photo sources in MyListView by copying each Photo's src into an ImageUri held in Items.
 * Tapping a row shows an alert and then clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using BralaVex.Model;

namespace BralaVex.View
{
    public partial class ImageListView : ContentPage
    {
        public ObservableCollection<ImageUri> Items { get; set; }
        public ImageListView (List<Photo> lst)
        {
        	InitializeComponent ();
            // bindPhotos creates Items, so it must run before ItemsSource is assigned. A null list
            // yields an empty collection.
            bindPhotos(lst);
            MyListView.ItemsSource = Items;
        }
        private void bindPhotos(List<Photo> lst)
        {
            Items = new ObservableCollection<ImageUri>();
            if (lst != null)
            {
                foreach (Photo p in lst)
                {
                    // src is copied as is, so a null src becomes a null uri.
                    Items.Add(new ImageUri { uri = p.src });

                }
            }
        }
        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            await DisplayAlert("Item Tapped", "An item was tapped.", "OK");

            //Deselect Item
            ((ListView)sender).SelectedItem = null;
        }
    }
}
