/*
 * Lists townships from the repository, re-queries them as the search bar text changes, and hands
 * the chosen township back through static fields of TownshipPopupModel before popping itself off
 * the navigation stack. The constructor starts the first load without awaiting it, so the list
 * fills in after the page is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BralaVex.Repositories;
using BralaVex.Model;



namespace BralaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TownshipsList : ContentPage
    {
        /// <summary>
        /// One repository instance serves both the first load and every search.
        /// </summary>
        TownshipRepository tspRepository = new TownshipRepository();

        public TownshipsList()
        {
            InitializeComponent();

            FASCall.Track_App_Page("TownshipList Page");

            //Intialize township list
            BindTownshipList();
        }

        protected override void OnAppearing()
        {
            searchBar.Focus(); //keyboard appear remove problem
        }

        async void BindTownshipList()
        {
            List<Township> townships = (await tspRepository.GetAllTownshipsAsyncApi("","")).ToList();
            // A placeholder with ID "0" heads the list; picking it still records ID "0" and closes
            // the page.
            townships.Insert(0, new Township()
            {
                Township_ID = "0",
                Name = "Choose Township",
                Name_Myanmar = "",
                Name_Myanmar3 = ""
            });

            this.townshipList.ItemsSource = townships;
        }


        private async void searchTownship_TextChanged(object sender, TextChangedEventArgs e)
        {
            List<Township> townships = (await tspRepository.GetAllTownshipsAsyncApi(e.NewTextValue,"")).ToList();
            // An answer for text that has changed meanwhile is dropped, so a slower earlier query
            // cannot overwrite the list of a later one.
            if (e.NewTextValue != searchBar.Text)
                return;

            // The placeholder is added back only for empty text or text starting with "al". The
            // check is case-sensitive, so "Al" gets no placeholder.
            if (e.NewTextValue.StartsWith("al") || e.NewTextValue.Length==0)
            {
                townships.Insert(0, new Township()
                {
                    Township_ID = "0",
                    Name = "Choose Township",
                    Name_Myanmar = "",
                    Name_Myanmar3 = ""
                });
            }

            this.townshipList.ItemsSource = townships;
        }

        private void townshipList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            //ItemSelected can fire again with a null item, so only act on an actual selection.

            if (e.SelectedItem != null)
            {
                // The static fields carry the result, so whatever opened this page reads them
                // after the pop.
                TownshipPopupModel.selectedTownshipID = (((Township)(e.SelectedItem)).Township_ID).ToString();
                TownshipPopupModel.selectedTownshipName = (((Township)(e.SelectedItem)).Name).ToString();
                
                this.Navigation.PopAsync(); //Page exit         
                
            }
        }

      
    }
}
