/*
 * Shows repository categories grouped under collapsible headings, with category selection and
 * favourite starring. BindCategoryList loads categories once and builds _allCats, where each
 * heading holds all its categories and its Expanded flag. UpdateListContent derives
 * _expandedHeading from _allCats, copying items only for expanded headings, and binds it to
 * GroupedView. Header taps flip a flag in _allCats and rebuild. Selecting a category opens its
 * business list, and tapping a star flips the icon and saves the favourite status through the
 * repository.
 */
using BralaVex.Model;
using BralaVex.Repositories;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BralaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeadingCategoriesList : ContentPage
    {
        /// <summary>
        /// Full grouping and the source of truth for each heading's Expanded state.
        /// </summary>
        ObservableCollection<Heading> _allCats = new ObservableCollection<Heading>();
        /// <summary>
        /// What the list displays, with one copy per heading in the same order as _allCats, so
        /// their indexes line up.
        /// </summary>
        ObservableCollection<Heading> _expandedHeading = new ObservableCollection<Heading>();
        CategoryRepository catRepository = new CategoryRepository();

        public HeadingCategoriesList()
        {
            InitializeComponent();
            FASCall.Track_App_Page("HeaderCategory Page");
            BindCategoryList();
        }

        private async void BindCategoryList()
        {
            var catList = await catRepository.GetAllCategoryAsync();
            // Heading names sorted and without duplicates give the group order.
            var headingList = catList.OrderBy(c => c.Heading).Select(c => c.Heading).Distinct().ToList();


            _allCats = new ObservableCollection<Heading>();
            foreach (var headingTitle in headingList)
            {
                var groupCatLists = catList.Where(c => c.Heading.Equals(headingTitle)).ToList();
                // CatCount is the group size; three categories sharing a heading give CatCount 3.
                var heading = new Heading(headingTitle, false) { CatCount = groupCatLists.Count };
                foreach (var item in groupCatLists)
                {
                    // Changes the loaded object's Name to "Name (Name_Myanmar3)", so this must run
                    // only once per load.
                    item.Name = item.Name + " (" + item.Name_Myanmar3 + ")";
                    heading.Add(item);
                }
                _allCats.Add(heading);
            }
            await System.Threading.Tasks.Task.Delay(3000);
            UpdateListContent();
        }

        private void HeaderTapped(Object sender, EventArgs args)
        {
            // The tapped header's position in the displayed list is also its position in _allCats.
            var index = _expandedHeading.IndexOf((sender as Label).BindingContext as Heading);
            _allCats[index].Expanded = !_allCats[index].Expanded;
            UpdateListContent();
        }

        private void UpdateListContent()
        {
            _expandedHeading = new ObservableCollection<Heading>();
            foreach (var headingItem in _allCats)
            {
                // CatCount comes from the full heading, so a collapsed header still shows its
                // total.
                var newHeading = new Heading(headingItem.Title, headingItem.Expanded) { CatCount = headingItem.Count};
                if (headingItem.Expanded)
                {
                    foreach (var subItem in headingItem)
                    {
                        newHeading.Add(subItem);
                    }
                }
                _expandedHeading.Add(newHeading);
            }

            GroupedView.ItemsSource = _expandedHeading;
        }

        void categoryList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if(e.SelectedItem != null){
            var tappedItem = e.SelectedItem as Categories;
                BusinessListPage blp = new BusinessListPage(tappedItem.Category_ID.ToString(), tappedItem.Name.ToString());
                (sender as ListView).SelectedItem = null;
                Navigation.PushAsync(blp);
            }
        }

        public void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            string catTagName = string.Empty;
            int favStatus = 0;
            Image tappedImg = sender as Image;
            // The current icon file name decides whether the tap stars or unstars the category.
            var stars = (string)(tappedImg.Source as FileImageSource);
            if (tappedImg.GestureRecognizers.Count > 0)
            {
                // The category id comes from the first recognizer's CommandParameter and stays
                // empty when there are none.
                catTagName = (string)(tappedImg.GestureRecognizers[0] as TapGestureRecognizer).CommandParameter;
            }

		

            if (string.Equals(stars, "star_selected.png"))
            {
                tappedImg.Source = "star_outline.png";
            }
            else
            {
                tappedImg.Source = "star_selected.png";
                favStatus = 1;
            }
            // Sends 1 when newly starred and 0 when unstarred.
            this.ChangeStatus(catTagName, favStatus);
        }

        private async void ChangeStatus(string cat_Id, int isFavourite)
        {
            try
            {
                // Exceptions are swallowed, so the icon keeps its new state whatever the outcome.
                await catRepository.ChangeStatusAsync(cat_Id, isFavourite);
            }
            catch (Exception)
            {
            }
        }
    }
}
