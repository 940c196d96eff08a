/*
 * Shows the details of one business record that the caller passes in, along with a category name.
 * The constructor logs a page view, stores both values, and calls BindTitle. BindTitle sets the
 * page title and then calls BindBussinessDetails, which builds the rest of the page in code. That
 * includes phone, email, website and Facebook links, other categories, an HTML profile view, a
 * map, working hours, a YouTube thumbnail and photos. It also removes tabs that have no data. The
 * youUrl field is filled during that build and is read later by OnAppearing and by the thumbnail's
 * tap handler.
 */
using BralaVex.Contracts;
using BralaVex.Helper;
using BralaVex.Model;
using BralaVex.Repositories;
using Plugin.Connectivity;
using Plugin.Share;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace BralaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BussinessDetailsPage : MasterDetailPage
    {
        #region Declaration
        BusinessRepository businessRepository = new BusinessRepository();
        /// <summary>
        /// Holds the category name from the caller. BindTitle may replace it with the business's
        /// own category, and the other-categories section compares entries against the final value.
        /// </summary>
        string strCategory = string.Empty;
        /// <summary>
        /// The record passed to the constructor. BindBussinessDetails works on it through a local
        /// alias, so its edits change this same object.
        /// </summary>
        BusinessApiDTO bizDTO = new BusinessApiDTO();
        /// <summary>
        /// A web view whose source is switched by OnAppearing and OnDisappearing.
        /// </summary>
        WebView wvYoutube = new WebView() { HeightRequest = 250 };       
        /// <summary>
        /// Stays empty until the YouTube section finds a link. BindBussinessDetails runs from the
        /// constructor and awaits nothing before that section unless the map step fails, so this is
        /// normally set before OnAppearing first reads it.
        /// </summary>
        string youUrl = "";
        #endregion

        #region Instance 
        public BussinessDetailsPage(BusinessApiDTO bussinessDTO, string category)
        {
            InitializeComponent();

            // The tracking label is built from the record's own name and category, before the
            // category argument has been looked at.
            FASCall.Track_App_Page("Detail for " + bussinessDTO.Name + "_" + bussinessDTO.CatName);
 
            strCategory = category;
            bizDTO = bussinessDTO;
            this.BindTitle();
        }
        #endregion

        #region Page Event
        /// <summary>
        /// Points the web view at "about:page" so the video page is replaced while this page is
        /// hidden. OnAppearing loads youUrl again when the page returns.
        /// </summary>
        protected override void OnDisappearing()
        {
            wvYoutube.Source = "about:page";
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The base call runs first, and then the stored video address is loaded back in.
            wvYoutube.Source = youUrl;
        }
        #endregion

        #region Binding Of Title
        /// <summary>
        /// Upper-casing makes the test ignore case, so "All Categories" also falls back to
        /// bizDTO.CatName. The final strCategory must be set before BindBussinessDetails runs,
        /// because that method filters other categories against it.
        /// </summary>
        private async void BindTitle()
        {
            if (strCategory.ToUpper().Equals("ALL CATEGORIES") || string.IsNullOrEmpty(strCategory))
            {
                strCategory = bizDTO.CatName;
            }

            this.Title = strCategory;
            this.BindBussinessDetails();
        }
        #endregion

        #region Bind Bussiness DetailsDTO
        /// <summary>
        /// Builds each section in a fixed order by adding views to layouts declared in XAML. The
        /// About, Visit Us and Gallery tabs are removed when the lists they depend on are null.
        /// </summary>
        private async void BindBussinessDetails()
        {
            // busInfo is the same reference as bizDTO, so the trailing space added to Name and the
            // new FullAddress are also seen by the caller's object.
            BusinessApiDTO busInfo = bizDTO;
            busInfo.Name = busInfo.Name + " ";
            busInfo.FullAddress = busInfo.Address + " " + busInfo.Township;

            // All four tabs share one binding context, so their XAML bindings read the same
            // fields, including FullAddress set just above.
            tabProfile.BindingContext = busInfo;
            tabAboutUs.BindingContext = busInfo;
            tabVisitUs.BindingContext = busInfo;
            tabGallery.BindingContext = busInfo;
            #region Phone

            // Entries are split on commas but not trimmed. For example, "09-123, 09-456" becomes
            // labels "09123" and " 09456"; PhoneCall trims before dialing.
            List<string> phoneList = busInfo.Phones.Split(',').ToList<string>();
            var count = 0;
            foreach (var ph in phoneList)
            {
                count++;
                // The count is raised before the test, so only the first three numbers get labels
                // and the rest are skipped.
                if (count < 4)
                {
                    Label lblPhone = new Label
                    {
                        Text = ph.Replace("-", ""),
                        FontSize = 12,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.Blue,
                    };

                    TapGestureRecognizer t = new TapGestureRecognizer();
                    // The foreach variable is a new variable on each pass, so every label's
                    // command dials its own number.
                    t.Command = new Command(() => PhoneCall(ph));
                    lblPhone.GestureRecognizers.Add(t);
                    slPhones.Children.Add(lblPhone);
                }
            }

            #endregion

            #region Email
            string strEmail = busInfo.Emails;

            if (!string.IsNullOrEmpty(strEmail))
            {
                // Only the first comma-separated address is shown and used for the mailto link,
                // with an empty subject and body.
                var split = strEmail.Split(',');
                strEmail = split[0];

                slEmail.Children.Add(new Image() { Source = "Email.jpg", WidthRequest = 24, HeightRequest = 24 });
                Label lblEmail = new Label
                {
                    Text = strEmail,
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Blue,
                };

                TapGestureRecognizer t = new TapGestureRecognizer();
                t.Tapped += (s, e) =>
                {
                    Device.OpenUri(new Uri(string.Format("mailto:{0}?subject={1}&body={2}", strEmail, string.Empty, string.Empty)));
                };
                lblEmail.GestureRecognizers.Add(t);
                slEmail.Children.Add(lblEmail);
            }
            #endregion

            #region Website
            string strWebsite = "";
            List<Website> websiteList = busInfo.Website;
            // The icon and label are added whenever the list has an entry, even if that entry has
            // no URL, in which case the label text is empty.
            if (websiteList != null && websiteList.Count > 0)
            {
                if (websiteList[0].URL != null)
                {
                    strWebsite = websiteList[0].URL;
                    strWebsite = strWebsite.Replace("https://", "").Replace("http://", "");
                    strWebsite = strWebsite.Split(',')[0];
                }
                slWebsite.Children.Add(new Image() { Source = "Website.jpg", WidthRequest = 24, HeightRequest = 24 });
                Label lblWebsite = new Label
                {
                    Text = strWebsite,
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Blue,
                };
                TapGestureRecognizer t = new TapGestureRecognizer();

                t.Tapped += (s, e) =>
                {
                    var label = (Label)s;
                    // The address comes from the tapped label's text rather than a captured
                    // variable.
                    Device.OpenUri(new Uri("http://" + label.Text));
                };
                lblWebsite.GestureRecognizers.Add(t);
                slWebsite.Children.Add(lblWebsite);
            }
            #endregion

            #region Facebook
            string strFB = "";
            List<SocialProfile> fbList = busInfo.SocialProfile;
            // The flag is a string compared exactly with "True"; the profile list is only read
            // inside this branch.
            if (busInfo.IsFacebookVisible == "True")
            {
                if (fbList[0].URL != null)
                {
                    strFB = fbList[0].URL.Trim();
                    strFB = strFB.Replace("https://", "").Replace("http://", "");
                    // After the split, leftover "https:" or "http:" prefixes without slashes are
                    // also removed. For example, "http:facebook.com/x" becomes "facebook.com/x".
                    strFB = strFB.Split(',')[0].Replace("https:", "").Replace("http:", "");
                }

                slFacebook.Children.Add(new Image() { Source = "facebook.png", WidthRequest = 24, HeightRequest = 24 });
                Label lblFB = new Label
                {
                    Text = strFB,
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Blue,
                };
                TapGestureRecognizer t = new TapGestureRecognizer();

                t.Tapped += (s, e) =>
                {
                    var label = (Label)s;
                    Device.OpenUri(new Uri("http://" + label.Text));
                };
                lblFB.GestureRecognizers.Add(t);
                slFacebook.Children.Add(lblFB);
            }
            #endregion

            #region Other Business Categories
            List<OtherBusinessCategory> otherBusList = busInfo.OtherBusinessCategories;

            // The heading is added whenever the list exists, even if every entry matches the
            // current category and is skipped.
            if (otherBusList != null)
            {
                slOtherCategories.Children.Add(new Label()
                {
                    Text = "Other Bussiness Categories",
                    FontFamily = "Zawgyi-One.ttf#Zawgyi-One",
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.PaleVioletRed
                });
                foreach (OtherBusinessCategory item in otherBusList)
                {
                    // A case-sensitive comparison on the raw text. HTML decoding is applied only
                    // to the displayed label, not to this test.
                    if (!strCategory.Equals(item.Text))
                    {
                        slOtherCategories.Children.Add(new Label()
                        {
                            Text = "• " + WebUtility.HtmlDecode(item.Text),
                            FontFamily = "Zawgyi-One.ttf#Zawgyi-One",
                            FontSize = 14,
                            FontAttributes = FontAttributes.Bold,
                        });
                    }
                }
            }
            #endregion

            #region Product / Service
            //Business Profile
            string strProfile = "";
            string strBssProfile = busInfo.BusinessProfile;
            if (!string.IsNullOrEmpty(strBssProfile))
            {
                string text = strBssProfile;
                // The text is decoded first so that encoded tags are also matched. Tags and &nbsp;
                // are then stripped, and a profile that is empty afterwards adds no heading.
                text = System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(text), "<[^>]+>|&nbsp;", "").Trim();
                if (!string.IsNullOrEmpty(text))
                {
                    // Decoding and then encoding keeps existing entities from being escaped twice
                    // while still escaping literal markup. For example, "A &amp; B" becomes "A &
                    // B" and then "A &amp; B" again.
                    text = WebUtility.HtmlEncode(WebUtility.HtmlDecode(text));
                    strProfile += "<h3>Bussiness Profile</h3>" + "<p class=\"mmzg\">" + text + "</p>";

                }
            }

            //Specialization
            List<Specialization> specializationList = busInfo.Specialization;

            if (specializationList == null && string.IsNullOrEmpty(strProfile))
            {
                // The About tab is removed only when there is neither a Specialization list nor
                // business profile text.
                bussinessDetails.Children.Remove(tabAboutUs);
            }

            // Each Specialization value is decoded, re-encoded and placed in its own paragraph
            // under a single heading.
            if (specializationList != null)
            {
                strProfile += "<h3>Product / Service</h3>";
                foreach (Specialization item in specializationList)
                {
                    strProfile += "<p class=\"mmzg\">" + WebUtility.HtmlEncode(WebUtility.HtmlDecode(item.Value)) + "</p>";
                }
            }

            HtmlWebViewSource source = new HtmlWebViewSource();
            // The @font-face rule loads Zawgyi-One.ttf by relative path, so it is resolved against
            // the BaseUrl returned by the platform's IBaseUrl service.
            source.Html = "<html><style type=\"text/css\">@font-face {font-family: Zawgyi-One;src: url('Zawgyi-One.ttf')}.mmzg {font-family: Zawgyi-One;}</style><body>" + strProfile + "</body></html>";
            source.BaseUrl = DependencyService.Get<IBaseUrl>().Get();
            wvProduct.Source = source;
            #endregion

            #region Visit Us
            List<GoogleMap> googleMapList = busInfo.GoogleMap;
            List<OpeningHour> ohList = busInfo.WorkingHour;

            // The Visit Us tab is kept if either list is present, even when the device is offline
            // and no map can be drawn.
            if (googleMapList == null && ohList == null)
            {
                bussinessDetails.Children.Remove(tabVisitUs);
            }

            // The map area stays hidden unless at least one pin is added, which also keeps it
            // hidden offline.
            slMap.IsVisible = false;
            if (CrossConnectivity.Current.IsConnected == true)
            {
                #region Google Map
                try
                {
                    if (googleMapList != null)
                    {
                        var map = new Map
                        {
                            IsShowingUser = false,
                            HeightRequest = 250,
                            WidthRequest = 960,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                        // Each location recenters the map with a two-mile radius, so the final
                        // view is centered on the last entry while all entries get pins.
                        foreach (GoogleMap item in googleMapList)
                        {
                            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position((double)item.Lat, (double)item.Lng),
                                Distance.FromMiles(2)));

                            Position pinPosition = new Position((double)item.Lat, (double)item.Lng);
                            var pin = new Pin
                            {
                                Type = PinType.Place,
                                Position = pinPosition,
                                Label = busInfo.Name,
                                Address = busInfo.Address
                            };
                            map.Pins.Add(pin);
                            slMap.IsVisible = true;
                        }

                        slMap.Children.Add(map);
                    }
                }
                catch (Exception e)
                {
                    // Awaiting the alert means the rest of the method, including working hours and
                    // the gallery, resumes only after the alert is dismissed.
                    await DisplayAlert("Error Message", e.Message, "OK");
                }
                #endregion
            }

            #region Working Hours
            // Working hours are built whether or not the device is connected.
            if (ohList != null)
            {
                Label lblRemark = new Label();
                bool isRmk = false;

                slOpeningHour.Children.Add(new Label()
                {
                    Text = "Working Hours",
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.PaleVioletRed
                });

                Picker select = new Picker()
                {
                    Title = "Opening Hour",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };

                foreach (OpeningHour item in ohList)
                {
                    // An entry with a remark becomes the remark label instead of a picker row. If
                    // several entries have remarks, only the last one is kept.
                    if (item.Remark.Length > 0)
                    {
                        isRmk = true;
                        lblRemark = new Label()
                        {
                            Text = item.Remark,
                            FontAttributes = FontAttributes.Italic,
                            FontFamily = "Zawgyi-One.ttf#Zawgyi-One",
                            FontSize = 14,
                            TextColor = Color.Green
                        };
                    }
                    else
                    {
                        // Day is parsed as a number and cast to DayTypes, and the row shows that
                        // member's name followed by the Open and Closed values separated by
                        // spaces.
                        select.Items.Add(((CommonEnums.DayTypes)int.Parse(item.Day)).ToString() + " " + item.Open + " " + item.Closed);
                    }
                }

                // The picker is added only when there are at least two entries; a single entry
                // adds no picker.
                if (ohList.Count > 1)
                {
                    // DayOfWeek counts Sunday as 0, so it is shifted: Monday selects index 0,
                    // Tuesday index 1, and Sunday index 6. The picker rows are taken to be in
                    // Monday-first order.
                    select.SelectedIndex = ((int)DateTime.Now.DayOfWeek + 6) % 7;
                    slOpeningHour.Children.Add(select);
                }
                if (isRmk == true)
                {
                    slOpeningHour.Children.Add(lblRemark);
                }
            }
            #endregion

            #endregion

            #region Gallery

            // The whole gallery section needs a connection. Offline, the Gallery tab is never
            // removed and lblMsg is shown instead.
            if (CrossConnectivity.Current.IsConnected == true)
            {
                var youTubeLink = busInfo.VideoLink;
                var videoId = "";
                List<Photo> photoList = busInfo.Photos;
                
                // The tab is removed only when both the video list and the photo list are null.
                if (youTubeLink == null && photoList == null)
                {
                    bussinessDetails.Children.Remove(tabGallery);
                }

                #region YouTube
                if (youTubeLink != null)
                {
                    // Only the first video entry is examined, and its Type must equal "youtube"
                    // exactly.
                    if (youTubeLink[0].Type == "youtube")
                    {
                        youUrl = youTubeLink[0].Url;
                        videoId = youTubeLink[0].Url;
                        videoId = videoId.Replace("https://www.youtube.com/watch?v=", "");
                        videoId = videoId.Replace("&feature=youtu.be", "");

                        string thumbnailUrl = "https://img.youtube.com/vi/" + videoId + "/0.jpg";

                        var youtube = new Image() { Source = thumbnailUrl, Aspect = Aspect.Fill };
                        youtube.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(() =>
                            {
                                // Reads the youUrl field at tap time rather than a value copied
                                // when the image was built.
                                OnTapped(youUrl);
                            })
                        });
                        youtube.WidthRequest = 150;
                        youtube.HeightRequest = 200;

                        slYouTube.Children.Add(youtube);
                    }
                }
                else
                {
                    slYouTube.IsVisible = false;
                }
                #endregion

                #region Photo
                if (photoList != null)
                {
                    try
                    {
                        foreach (Photo p in photoList)
                        {
                            TapGestureRecognizer tgr = new TapGestureRecognizer();

                            // Each handler captures its own photo and passes the whole list, so
                            // the full-screen view opens at that photo within the set.
                            tgr.Tapped += (sender, e) =>
                            {
                                var picPage = new ImageFSView(p, photoList);
                                Navigation.PushAsync(picPage);
                            };

                            // Photos without a src, or with one that is not an address, are skipped
                            // entirely, but they are still in the list passed to the full-screen view.
                            if (Uri.TryCreate(p.src, UriKind.Absolute, out Uri photoUri))
                            {
                                var photoImage = new Image();
                                // Cached images stay valid for five days, since TimeSpan(5, 0, 0,
                                // 0) is five days.
                                photoImage.Source = new UriImageSource
                                {
                                    Uri = photoUri,
                                    CachingEnabled = true,
                                    CacheValidity = new TimeSpan(5, 0, 0, 0)
                                };
                                photoImage.Aspect = Aspect.AspectFit;
                                photoImage.VerticalOptions = LayoutOptions.FillAndExpand;
                                photoImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                                photoImage.WidthRequest = 150;
                                photoImage.HeightRequest = 200;
                                photoImage.GestureRecognizers.Add(tgr);

                                // Each photo is wrapped in its own pinch-to-zoom container before
                                // being added to the row.
                                var pinchContainer = new PinchToZoomContainer() { Content = photoImage };
                                slPhoto.Children.Add(pinchContainer);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                #endregion
            }
            else
            {
                lblMsg.Text = "No Internet Connection Available!";
                lblMsg.IsVisible = true;
            }
            #endregion
        }
        #region YouTube
        /// <summary>
        /// Trims the number and removes dashes before building a tel: URI. For example, " 09-456"
        /// becomes "tel:09456".
        /// </summary>
        public void PhoneCall(string ph)
        {
            string numberOnly = ph.Trim().Replace("-", "");
            Device.OpenUri(new Uri(string.Format("tel:{0}", numberOnly)));
        }

        public string BuildEmbedUrl(string videoSource)
        {
            string source = string.Format("<iframe src=\"{0}\" frameborder=\"0\" allowfullscreen></iframe>", videoSource);
            return this.BuildFinalHtml(source);
        }


        private string BuildFinalHtml(string iframe)
        {
            return string.Format("<html><body>{0}</body></html>", iframe);
        }
        #endregion

        #region Go To Email
        private void goToEmail(string strEmail)
        {
            if (strEmail.Contains(","))
            {
                strEmail = strEmail.Remove(0, strEmail.IndexOf(",") + 1);
            }

            try
            {
                string subject = string.Empty,
                       body = string.Empty;

                Device.OpenUri(new Uri(string.Format("mailto:{0}?subject={1}&body={2}", strEmail, subject, body)));
            }
            catch (Exception)
            {

            }
        }
        #endregion
        #region youtube
        /// <summary>
        /// Opens the video address in a browser through CrossShare and shows any exception's
        /// message in an alert. Because it is async void, the tap command does not wait for it.
        /// </summary>
        async void OnTapped(string youtubeUrl)
        {
            try
            {
                await CrossShare.Current.OpenBrowser(youtubeUrl);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
        #endregion
        #endregion
    }
}
