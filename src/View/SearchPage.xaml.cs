/*
 * Shows a paged list of businesses matching a name, category and township, and lets the user call,
 * email or open the web or social link of a listed business. The constructor stores the filters
 * and loads the first page. It hooks ItemAppearing so that showing the last row calls LoadItems,
 * which raises page_count and, after two seconds, calls BindSearchList to append that page to
 * lstBusiness. The isLoading flag is shared by these steps so that loads don't overlap. Tap
 * handlers read the business from the tapped image's BindingContext and open a tel:, mailto: or
 * http: URI.
 */
using BralaVex.Model;
using BralaVex.Repositories;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaVex.View
{
    public partial class SearchPage : ContentPage
    {
        string name = null, categoryID = null, townshipID = null;
        String strCategory;
        bool isLoading;
        int page_count;
        /// <summary>
        /// Stays the same instance for the page's life. Later pages are appended to it, so the
        /// bound list grows in place.
        /// </summary>
        readonly ObservableCollection<BusinessApiDTO> lstBusiness = new ObservableCollection<BusinessApiDTO>();
        BusinessRepository businessRepository = new BusinessRepository();
        public SearchPage(string name, int page, string category, string township, string catName, string tspName)
        {
            BindingContext = this;
            this.name = name;
            page_count = page;
            categoryID = category;
            townshipID = township;
            strCategory = catName;
            // The check ignores case, so "all categories" also gives the title "Search Result".
            if (string.IsNullOrEmpty(catName) || catName.ToUpper().Equals("ALL CATEGORIES"))
            {
                Title = "Search Result";
            }
            else
            {
                Title = catName;
            }
            InitializeComponent();
            BindSearchList();
            // This replaces the BindingContext set to the page at the top of the constructor, so
            // bindings resolve against the list after this point.
            BindingContext = lstBusiness;
            // For name "cafe", a null category and tspName "X", this sends "SearchBy _cafe_X".
            FASCall.Track_App_Page("SearchBy " + (name == null ? "" : "_" + name) + (catName == null ? "" : "_" + catName) + (tspName == null ? "" : "_" + tspName));

            businessList.ItemAppearing += (sender, e) =>
        {
            if (isLoading || lstBusiness.Count == 0)
                return;
            // The items are compared by reference, so only the last item in the collection
            // triggers the next page.
            if (e.Item == lstBusiness[lstBusiness.Count - 1])
            {
                LoadItems();
            }
        };
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            await Navigation.PushModalAsync(new RootPageDetail());
        }
        async void BindSearchList()
        {
            var filtered = await businessRepository.GetBusinessAsyncApi(name, categoryID, townshipID, "", page_count);

            // An empty result on page 0 shows the no-results label. An empty later page adds
            // nothing and only resets the flags.
            if (filtered.Count() == 0)
            {
                if (page_count == 0)
                    lblMsg.IsVisible = true;
            }
            else
            {

                foreach (var item in filtered)
                {
                    if (item.CatNames == null)
                    {
                        item.CatNames = item.CatName;
                    }
                    // This rewrites the item's own Township, so Township "X" with State "Y"
                    // becomes "X Tsp, Y.".
                    item.Township = item.Township + " Tsp, " + item.State + ".";
                    lstBusiness.Add(item);
                }
            }
            IsBusy = false;
            // Clearing the flag lets the next appearance of the last row request another page.
            isLoading = false;
        }
        #region LoadItems
        async Task LoadItems()
        {
            page_count++;
            isLoading = true;
            Title = "Loading";
            // Returning false makes the timer run only once. isLoading stays true for the
            // two-second delay and until BindSearchList has added the page, so scrolling during
            // that time does not trigger another load.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
              {
                  BindSearchList();
                  Title = "Done";
                  return false;
              });
        }
        #endregion
        public void OnTapGestureRecognizerTapped(object sender,
                                 EventArgs args)
        {
            // Takes the first comma-separated number and removes its dashes, so "01-234, 05-678"
            // dials "01234".
            String phone = ((BusinessApiDTO)((Image)sender).BindingContext).Phones.Split(',')[0].Trim();
            phone = phone.Replace("-", "");
            Device.OpenUri(new Uri(string.Format("tel:{0}", phone)));

        }
        void OnTapGestureRecognizerTappedWebsite(object sender, System.EventArgs e)
        {
            List<Website> webSiteList = ((BusinessApiDTO)((Image)sender).BindingContext).Website;
            string website = "";
            try
            {
                if (webSiteList != null)
                {
                    website = webSiteList[0].URL.Trim();
                    website = website.Replace("https://", "").Replace("http://", "");
                    website = website.Split(',')[0];
                }

                Device.OpenUri(new Uri("http://" + website));
            }
            catch (Exception)
            { }
        }
        void OnTapGestureRecognizerTappedEmail(object sender, System.EventArgs e)
        {
            String email = ((BusinessApiDTO)((Image)sender).BindingContext).Emails.Trim();
            email = email.Split(',')[0];
            try
            {
                String subject = string.Empty;
                String body = string.Empty;
                // Subject and body are both empty, so only the first address is filled in.
                Device.OpenUri(new Uri(string.Format("mailto:{0}?subject={1}&body={2}", email, subject, body)));
            }
            catch (Exception)
            { }
        }
        void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs e)
        {
            List<SocialProfile> sSocialList = ((BusinessApiDTO)((Image)sender).BindingContext).SocialProfile;
            string sSocial = "";
            try
            {
                if (sSocialList != null)
                {
                    sSocial = sSocialList[0].URL.Trim();
                    sSocial = sSocial.Replace("https://", "").Replace("http://", "");
                    // The second pass also removes a bare "https:" or "http:" left in the first
                    // comma entry.
                    sSocial = sSocial.Split(',')[0].Replace("https:", "").Replace("http:", "");
                }

                Device.OpenUri(new Uri("http://" + sSocial));
            }
            catch (Exception)
            { }
        }

        private void businessList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var detailsPage = new BussinessDetailsPage((BusinessApiDTO)e.SelectedItem, Title);
                ((ListView)sender).SelectedItem = null;
                Navigation.PushAsync(detailsPage);
            }
        }
    }
}
