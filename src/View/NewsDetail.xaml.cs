/*
 * Shows one news item. The constructor logs a page view and starts an unawaited load. When the
 * device is online, the load fetches the item by id, reformats its date, image and view-count
 * fields, and renders title, date, image, body and count as an HTML page in the web view. An empty
 * result alerts and pops the page, while being offline only alerts. The category button opens a
 * category listing, and tel: links tapped in the body are handed to the device.
 */
using BralaVex.Contracts;
using BralaVex.Model;
using BralaVex.Repositories;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetail : ContentPage
    {
        List<NewsList> newsList = new List<NewsList>();
        private NewsRepository newsRepository = new NewsRepository();

        public NewsDetail(string item_Id)
        {
            InitializeComponent();
            // The page name is the fixed prefix plus the id, so id "42" gives "NewDetails 42".
            FASCall.Track_App_Page("NewDetails "+ item_Id);

            // This runs as async void, so the constructor returns before any data arrives and the
            // caller never sees its exceptions.
            bindNewsDetail(item_Id);

        }

        private async void bindNewsDetail(string item_ID)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var news = await newsRepository.GetAllDetail(item_ID);

                // No rows means there is nothing to show, so the user is told and the page is
                // removed from the navigation stack.
                if (news.Count() == 0)
                {
                    await DisplayAlert("Can't get Data !", "Please check back later.", "OK");
                    await Navigation.PopAsync();
                }
                else
                {
                    // Each item overwrites the title, binding context and web source, so with
                    // several results the last one is what shows.
                    foreach (var n in news)
                    {
                        this.Title = n.item_title;
                        // The category button reads cat_name and cat_id from the item.
                        BindingContext = n;
                        // Parsing uses the current culture and throws if the value can't be read;
                        // under en-US, "3/5/2019 14:07" becomes "2019-Mar-05 14:07 PM".
                        DateTime datetime = Convert.ToDateTime(n.created.ToString());
                        n.created = datetime.ToString("yyyy-MMM-dd HH:mm tt");
                        n.image = "http://www." + n.image;
                        // A count of "120" becomes "120  Views".
                        n.count = n.count + "  Views";

                        string fulltext = n.fulltext;
                        // Relative media image sources become absolute portal addresses, so images
                        // load without relying on the base URL.
                        fulltext = fulltext.Replace("src=\"media/", "src=\"https://www.newsportal.example/media/");
                        // Relative anchor hrefs get the portal prefix, turning article links into
                        // absolute ones; hrefs with a scheme, such as tel:, stay as they are.
                        fulltext = System.Text.RegularExpressions.Regex.Replace(fulltext, "a href=\"(?![a-z]+:)", "a href=\"https://www.newsportal.example/");

                        HtmlWebViewSource htmlSource = new HtmlWebViewSource();
                        // Title, date, image address and count are HTML-encoded, while the
                        // rewritten body is inserted as raw HTML.
                        htmlSource.Html =
                           "<html>" +
                                "<head>" +
                                    "<title></title>" +
                                    "<style type=\"text/css\">" +
                                        "@font-face {font-family: Pyidaungsu;" +
                                            "src: url('Pyidaungsu.ttf')" +
                                        "}" +
                                        ".mmzg *{font-family: Pyidaungsu;}" +
                                    "</style>" +
                                "</head>" +

                                "<body>" +
                                "<div class=\"mmzg\">" +
                                    "<h3>" + WebUtility.HtmlEncode(n.item_title) + "</h3>" +
                                    "<p>" + WebUtility.HtmlEncode(n.created) + "</p>" +
                                    "<p><img src=\"" + WebUtility.HtmlEncode(n.image) + "\" style='width:100%;height:250px;'></p>" +
                                    fulltext +
                                    "<p>" + WebUtility.HtmlEncode(n.count) + "</p>" +
                                "</div>" +
                                "</body>" +
                          "</html>";

                        // The relative font URL 'Pyidaungsu.ttf' in the style block resolves
                        // against this platform-supplied base URL.
                        htmlSource.BaseUrl = DependencyService.Get<IBaseUrl>().Get();
                        wv_fullText.Source = htmlSource;
                    }
                }
            }
            else
            {
                // When offline, nothing is fetched and the page stays open without content.
                await DisplayAlert("Information", "Network is unavailable.\n Please check your internet connection.", "OK");
            }
        }

        private async void OnButtonClicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // The bound category id in CommandParameter is required; a null value throws here. The
            // button text is passed as the second argument.
            await Navigation.PushAsync(new NewsByCategory(button.CommandParameter.ToString(), button.Text));
        }

       private void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Only tel: links go to the device's handler; other URLs are left to the web view.
            if (e.Url.StartsWith("tel:"))
            {
                Device.OpenUri(new Uri(e.Url));
            }
        }
    }
}
