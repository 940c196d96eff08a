/*
 * Runs the home screen, which shows the current category and township choices and opens the
 * choice, search, news and exchange-rate pages. The choices live in static fields of
 * CategoryPopupModel and TownshipPopupModel, so the button captions are refreshed on every
 * OnAppearing. Search passes the typed name, a zero and those stored IDs and names to SearchPage.
 */
using System;
using BralaVex.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
            // This sits in the constructor, so it is tracked once per page instance and not on
            // each return to the page.
            FASCall.Track_App_Page("Home Page");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The choice pages hand their choice back through the popup models.
            btnCategory.Text = string.IsNullOrEmpty(CategoryPopupModel.selectedCategoryName) ? "All Categories" : CategoryPopupModel.selectedCategoryName;
            // An unset name falls back to the "All …" caption, so no choice reads as no filter.
            btnTownship.Text = string.IsNullOrEmpty(TownshipPopupModel.selectedTownshipName) ? "All Townships" : TownshipPopupModel.selectedTownshipName;
        }

        void btnCategory_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CategoriesList());
        }

        void btnTownship_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TownshipsList());
        }

        void btnSearch_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchPage(txtName.Text, 0, CategoryPopupModel.selectedCategoryID, TownshipPopupModel.selectedTownshipID,
                CategoryPopupModel.selectedCategoryName, TownshipPopupModel.selectedTownshipName));
        }

        void btnCategories_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new HeadingCategoriesList());
        }

        void btnExchangeRate_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CurrencyExchangeRate());
        }

        void btnNews_Clicked(object sender, EventArgs e)
        {
            // The empty category ID makes NewsByCategory fetch with GetAll instead of filtering by
            // category.
            Navigation.PushAsync(new NewsByCategory("", "News"));
        }
    }
}
