/*
 * Shows a category picker that loads all categories into categoryList, with a "Choose Category"
 * entry whose ID is "0" placed first. Typing in the search bar re-queries categories by name.
 * Picking an item copies its ID and Name into static fields of CategoryPopupModel and pops the
 * page, so the choice is left in those fields.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using BralaVex.Repositories;
using BralaVex.Model;

namespace BralaVex.View
{
    public partial class CategoriesList : ContentPage
    {
        private CategoryRepository catRepository = new CategoryRepository();
        public CategoriesList()
        {
            InitializeComponent();
            FASCall.Track_App_Page("CategoryList Page");
            // BindCategoryList is async void, so the constructor returns before the list is
            // filled.
            BindCategoryList();
        }
        protected override void OnAppearing()
        {
            searchBar.Focus();
        }
        async void searchCategory_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var data = (await catRepository.GetCategoryAsyncByName(e.NewTextValue)).ToList();
            // An answer for text that has changed meanwhile is dropped, so a slower earlier query
            // cannot overwrite the list of a later one.
            if (e.NewTextValue != searchBar.Text)
                return;
            // The placeholder is added back only for empty text or text starting with "al"
            // (case-sensitive). For example, "all" keeps it but "Al" does not.
            if (e.NewTextValue.StartsWith("al") || e.NewTextValue.Length == 0)
            {
                data.Insert(0, new Categories() { Category_ID = "0", Name = "Choose Category", Name_Myanmar = "", Name_Myanmar3 = "" });
            }
            categoryList.ItemsSource = data;
        }
        async void BindCategoryList()
        {
            var data = (await catRepository.GetAllCategoryAsync()).ToList();
            data.Insert(0, new Categories() { Category_ID = "0", Name = "Choose Category", Name_Myanmar = "", Name_Myanmar3 = "" });
            categoryList.ItemsSource = data;
        }
        void categoryList_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Picking the placeholder also stores ID "0" and the name "Choose Category".
                CategoryPopupModel.selectedCategoryID = (e.SelectedItem as Categories).Category_ID.ToString();
                CategoryPopupModel.selectedCategoryName = (e.SelectedItem as Categories).Name.ToString();
                Navigation.PopAsync();
            }
        }
    }
}
