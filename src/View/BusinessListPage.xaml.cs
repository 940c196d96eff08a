/*
 * Shows the businesses of one category as a list that grows page by page from BusinessRepository,
 * and lets the user search, open a business's details, or call, browse, email or open the social
 * profile of a business. The constructor fetches page 0 and binds the page to lstBussiness.
 * Scrolling to the last item runs LoadItems, which raises page_count and fetches that page after a
 * two-second timer. A search runs BindList, which clears the list and starts again at page 0. The
 * flag isLoading stops a second page from being requested while one is pending.
 */
using BralaVex.Model;
using BralaVex.Repositories;
using Plugin.Connectivity;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessListPage : ContentPage
    {
        private bool isLoading;
        /// <summary>
        /// Starts at 0, so the first fetch asks for page 0; each LoadItems raises it by one.
        /// </summary>
        private int page_count;
        BusinessRepository businessRepository = new BusinessRepository();
        /// <summary>
        /// The page binds to this one collection, so BindList clears it rather than replacing it
        /// and the binding keeps working.
        /// </summary>
        private readonly ObservableCollection<BusinessApiDTO> lstBussiness = new ObservableCollection<BusinessApiDTO>();
        string category_ID = string.Empty;

        public BusinessListPage(string categoryID, string categoryName)
        {
            InitializeComponent();
            FASCall.Track_App_Page(categoryName + "Page");
            // A null or empty name is checked before ToUpper, which would throw on null.
            if (string.IsNullOrEmpty(categoryName) || categoryName.ToUpper().Equals("ALL CATEGORIES"))
            {
                this.Title = "Search Result";
            }
            else
            {
                this.Title = categoryName;
            }

            lblMsg.IsVisible = false;

            category_ID = categoryID;
            // BindSearchList is async void and is not awaited, so the constructor goes on while
            // page 0 is still loading.
            BindSearchList(category_ID, page_count, searchBar.Text);
            BindingContext = lstBussiness;

            businessList.ItemAppearing += (sender, e) =>
            {
                if (isLoading || lstBussiness.Count == 0)
                    return;
                // Only the appearance of the last item loads more, and LoadItems is not awaited.
                if (e.Item == lstBussiness[lstBussiness.Count - 1])
                    LoadItems();
            };

            if (CrossConnectivity.Current.IsConnected)
                lblMessage.IsVisible = false;
            else
                lblMessage.IsVisible = true;

            isLoading = false;
        }
        private async void BindSearchList(string categoryID, int pageCount, string name)
        {
            var businesses = await businessRepository.GetBusinessAsyncApiByCategory(categoryID, pageCount, name);
            // The empty-result messages appear only when page 0 comes back empty. Any other result
            // hides lblMsg, so an empty later page only ends the scrolling.
            if (businesses.Count() == 0 && pageCount == 0)
            {
                // Tells "no matches" (lblMsg) apart from "offline" (lblMessage plus an alert).
                if (businessRepository.CheckConnection())
                {
                    lblMsg.IsVisible = true;
                }
                else
                {
                    lblMessage.IsVisible = true;
                    await DisplayAlert("Information", "Network is unavailable.\n Please check your internet connection.", "OK");
                }
            }
            else
            {
                lblMsg.IsVisible = false;
            }

            foreach (BusinessApiDTO business in businesses)
            {
                // Falls back to the single CatName when CatNames is not set.
                if (business.CatNames == null)
                {
                    business.CatNames = business.CatName;
                }
                // Rewrites Township in place; for example, Township "Alpha" and State "Beta"
                // become "Alpha Tsp, Beta.".
                business.Township = business.Township + " Tsp, " + business.State + ".";
                lstBussiness.Add(business);
            }
            // Clearing the flag here, after the items are added, lets the next last-item
            // appearance request another page.
            isLoading = false;
        }

        async Task LoadItems()
        {
            page_count++;
            isLoading = true;
            actLoading.IsRunning = true;
            // The 2-second timer delays the next page fetch; isLoading stays true until
            // BindSearchList has added the page, so ItemAppearing cannot queue another page
            // meanwhile. A search (BindList) started before the timer fires resets page_count, and
            // this page of the old list is then not fetched.
            int page = page_count;
            Device.StartTimer(TimeSpan.FromSeconds(2.0), () =>
            {
                if (page == page_count)
                    BindSearchList(category_ID, page_count, searchBar.Text);
                // Stops the spinner even when a search made the fetch stale.
                actLoading.IsRunning = false;
                // Returning false makes the timer run only once.
                return false;
            });
        }

        public void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            // Takes the first entry of the comma-separated Phones; for example, "09-123, 0945"
            // gives "09123" after the dash is removed.
            string phone = ((BusinessApiDTO)((Image)sender).BindingContext).Phones.Split(',')[0].Trim();
            phone = phone.Replace("-", "");
            Device.OpenUri(new Uri(string.Format("tel:{0}", phone)));
        }


        public void BindList()
        {
            lstBussiness.Clear();
            // Restarting at 0 also makes any pending LoadItems timer skip its fetch, because its
            // saved page no longer matches.
            page_count = 0;
            BindSearchList(category_ID, page_count, searchBar.Text);
        }

        void SearchBar_CancelButtonClick(object sender, EventArgs e)
        {
            // Reloads only when cancelling has left the search text empty.
            if (searchBar.Text == "")
            {
                BindList();
            }
        }

        void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            BindList();
        }

        void businessList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var detailsPage = new BussinessDetailsPage((BusinessApiDTO)e.SelectedItem, this.Title);
                ((ListView)sender).SelectedItem = null;
                Navigation.PushAsync(detailsPage);
            }
        }

        void OnTapGestureRecognizerTappedWebsite(object sender, EventArgs e)
        {
            var websites = ((BusinessApiDTO)((Image)sender).BindingContext).Website;
            string webUrl = "";
            try
            {
                if (websites != null)
                {
                    webUrl = websites[0].URL.Trim();
                    webUrl = webUrl.Replace("https://", "").Replace("http://", "");
                    webUrl = webUrl.Split(',')[0];
                }
                Device.OpenUri(new Uri("http://" + webUrl));
            }
            catch (Exception)
            {
            }
        }

        void OnTapGestureRecognizerTappedEmail(object sender, EventArgs e)
        {
            string toEmail = ((BusinessApiDTO)((Image)sender).BindingContext).Emails.Trim();
            // Only the first comma-separated address is used, with an empty subject and body.
            toEmail = toEmail.Split(',')[0];
            try
            {
                var subject = string.Empty;
                var body = string.Empty;
                Device.OpenUri(new Uri(string.Format("mailto:{0}?subject={1}&body={2}", toEmail, subject, body)));
            }
            catch (Exception)
            {
            }
        }

        void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs e)
        {
            var params_facebook = ((BusinessApiDTO)((Image)sender).BindingContext).SocialProfile;
            string url_fb = "";

            try
            {
                if (params_facebook != null)
                {
                    url_fb = params_facebook[0].URL.Trim();
                    url_fb = url_fb.Replace("https://", "").Replace("http://", "");
                    url_fb = url_fb.Split(',')[0].Replace("https:", "").Replace("http:", "");
                }

                Device.OpenUri(new Uri("http://" + url_fb));
            }
            catch (Exception)
            {
            }
        }
    }
}
