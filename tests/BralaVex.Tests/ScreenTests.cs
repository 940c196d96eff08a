/*
 * Drives the app through the text screen of the PhoneTest base, reaching each page with taps from
 * the home page the way a user would. Each test checks the rendered lines, and where a tap changes
 * stored data it also reads the app's SQLite rows through Stored. OpenRestaurants and OpenDetails
 * replay the taps that reach the restaurant listing and a business's details page. Tests that
 * chain several details visits call Run("back") twice to get from details through the results back
 * to home. Offline runs use Run("offline"), and one test points HttpClient.DefaultProxy at an
 * unreachable port so that a request fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using BralaVex.Model;
using BralaVex.View;
using Xamarin.Forms;
using Xunit;

namespace BralaVex.Tests
{
    /// <summary>
    /// The screen jobs, reached from the home page as a user reaches them.
    /// </summary>
    public class ScreenTests : PhoneTest
    {
        /// <summary>
        /// Headings start collapsed, so the Food &amp; Drink group has to be expanded before its
        /// Restaurants row exists to be tapped.
        /// </summary>
        void OpenRestaurants()
        {
            Tap("button: Categories");
            Tap("group: Food & Drink");
            Tap("row: Restaurants");
        }

        /// <summary>
        /// Types the name into the home page's entry and searches, then taps by the bare "row: "
        /// prefix. The name should therefore be narrow enough that the wanted business is the row
        /// Tap finds.
        /// </summary>
        void OpenDetails(string name)
        {
            Type("entry:", name);
            Tap("button: Search");
            Tap("row: ");
        }

        [Fact]
        public void AppStartsOnHomeAndSyncsCategories()
        {
            Assert.Contains("== Home ==", Screen);
            // Each test starts on an empty database, so five stored categories show that the
            // startup sync ran. The AS N alias is what fills Count.N.
            Assert.Equal(5, Stored<Count>("SELECT COUNT(*) AS N FROM Categories").N);
        }

        [Fact]
        public void HeadingsStartCollapsedAndTogglePerTap()
        {
            Tap("button: Categories");
            // The "(2)" is the number of categories under the heading. No rows are shown because
            // every heading starts collapsed.
            Assert.Contains("group: Food & Drink (2)", Screen);
            Assert.Empty(Rows());

            // Expanding Food & Drink shows its two rows, and expanding Services as well brings the
            // total to 4. Tapping Food & Drink again collapses only that group, which leaves the
            // Services rows. This shows each heading toggles on its own.
            Tap("group: Food & Drink");
            Assert.Equal(new[] { "Restaurants (စားသောက်ဆိုင်)", "Cafes (ကော်ဖီဆိုင်)" }, Rows());
            Tap("group: Services");
            Assert.Equal(4, Rows().Length);
            Tap("group: Food & Drink");
            Assert.Equal(new[] { "Hotels (ဟိုတယ်)", "Banks (ဘဏ်)" }, Rows());

            Tap("row: Banks");
            Assert.Contains("== Banks (ဘဏ်) ==", Screen);
            Assert.Equal(new[] { "Pearl Finance Bank", "Golden Land Bank" }, Rows());
        }

        [Fact]
        public void StarTogglesTheStoredFavourite()
        {
            Tap("button: Categories");
            Tap("group: Food & Drink");

            // The second argument picks the star on the line containing "Cafes". The outline star
            // means not a favourite, and tapping it stores Is_Favourite as 1.
            Tap("image: star_outline.png", "Cafes");
            Assert.Contains("image: star_selected.png", LineWith("Cafes"));
            Assert.Equal(1, Stored<Categories>("SELECT * FROM Categories WHERE Name = 'Cafes'").Is_Favourite);

            Tap("image: star_selected.png", "Cafes");
            Assert.Contains("image: star_outline.png", LineWith("Cafes"));
            Assert.Equal(0, Stored<Categories>("SELECT * FROM Categories WHERE Name = 'Cafes'").Is_Favourite);
        }

        [Fact]
        public void CategoryBusinessesPageFilterAndReload()
        {
            OpenRestaurants();
            // The first page holds 20 rows.
            Assert.Equal(20, Rows().Length);
            Assert.Contains("row: Ruby Dim Sum | Restaurants | No. 10, 78th Road | Chanayethazan Tsp, Mandalay. | 01-010-110", Screen);

            // Scrolling to that row loads the second page of 2, so the list grows from 20 to 22.
            Run("scroll " + Number("row: Emerald Thai"));
            Assert.Equal(22, Rows().Length);

            // Typing alone does not filter, and the count stays at 22. The filter runs only on
            // enter.
            Type("search:", "golden");
            Assert.Equal(22, Rows().Length);
            Run("enter " + Number("search:"));
            Assert.Equal(new[] { "Golden Bowl" }, Rows());

            // Clearing the text reloads from the first page, so the count is 20 again, not 22.
            Type("search:", "");
            Assert.Equal(20, Rows().Length);

            Type("search:", "zzz");
            Run("enter " + Number("search:"));
            Assert.Empty(Rows());
            Assert.Contains("No record found!", Screen);
        }

        [Fact]
        public void CategoryBusinessesOfflineAlertTheNetwork()
        {
            Tap("button: Categories");
            Tap("group: Food & Drink");
            // The connection drops after the group is open, so the listing page's own load is the
            // request that meets no network.
            Run("offline");
            Tap("row: Restaurants");

            Assert.Contains("alert: Information: Network is unavailable.\n Please check your internet connection. [OK]", Screen);
            Assert.Empty(Rows());
            // The alert is shown instead of the empty-result text, so being offline is told apart
            // from having no matches.
            Assert.DoesNotContain("No record found!", Screen);
        }

        [Fact]
        public void RowImagesCallBrowseAndMailOnBothLists()
        {
            // The same contact images are checked twice, first on the search results and then on
            // the category listing.
            Type("entry:", "golden");
            Tap("button: Search");
            AssertGoldenBowlRowContacts();
            Run("back");

            OpenRestaurants();
            AssertGoldenBowlRowContacts();
            Assert.Contains("image: guide_logo.jpg", LineWith("Nagar Dumpling"));
            // Splitting on "image: " and skipping 2 drops the text before the first image and the
            // logo. What remains is the contact images, and for this row that is only the call
            // image.
            Assert.Equal(new[] { "call_now.png" }, LineWith("Nagar Dumpling").Split("image: ").Skip(2).Select(i => i.Trim(' ', '|')));
        }

        void AssertGoldenBowlRowContacts()
        {
            // Each tap returns the screen, whose "opened:" line records the URI the app launched.
            // Mail opens with an empty subject and body.
            Assert.Contains("opened: tel:01001101", Tap("image: call_now.png", "Golden Bowl"));
            Assert.Contains("opened: http://www.biz1.example", Tap("image: web.png", "Golden Bowl"));
            Assert.Contains("opened: http://www.facebook.com/biz1", Tap("image: fb.png", "Golden Bowl"));
            Assert.Contains("opened: mailto:info1@bizlisting.example?subject=&body=", Tap("image: mail.png", "Golden Bowl"));
        }

        [Fact]
        public void DetailsShowProfileAboutUsAndVisitUs()
        {
            OpenDetails("rangoon");

            // The "*" marks the selected tab.
            Assert.Contains("tabs: [1] Profile * | [2] About Us | [3] Visit Us\n", Screen);
            Assert.Contains("Rangoon Tea House", Screen);
            Assert.Contains("No. 3, Inya Road Dagon Tsp, Yangon.", Screen);
            Assert.Contains("[6] info3@bizlisting.example", Screen);
            Assert.Contains("opened: tel:01003103", Tap("01003103"));
            Assert.Contains("opened: tel:09203303", Tap(" 09203303"));
            Assert.Contains("opened: mailto:info3@bizlisting.example?subject=&body=", Tap("info3@"));
            Assert.Contains("opened: http://www.biz3.example", Tap("www.biz3.example"));
            Assert.Contains("opened: http://www.facebook.com/biz3", Tap("www.facebook.com/biz3"));

            Tap("About Us");
            // About Us shows the description followed by the product/service lines.
            Assert.Contains("Rangoon Tea House has served its customers since 1993.\n  Product / Service\n  Service 3\n  Delivery", Screen);

            Tap("Visit Us");
            // The map pin carries the coordinates and the street part of the address.
            Assert.Contains("map: pin Rangoon Tea House at 16.8409,96.1735 (No. 3, Inya Road)", Screen);
            Assert.Contains("picker Opening Hour: 0=Monday 09:00 21:00 / 1=Tuesday", Screen);
            Assert.Contains("Closed on public holidays", Screen);
        }

        [Fact]
        public void DetailsDropTheTabsWithoutData()
        {
            // Tabs appear only when there is data for them. This business has just the Profile
            // tab.
            OpenDetails("inle");
            Assert.Contains("tabs: [1] Profile *\n", Screen);
            Run("back");
            Run("back");

            OpenDetails("lotus");
            Assert.Contains("tabs: [1] Profile * | [2] About Us | [3] Visit Us\n", Screen);
            // Visit Us here shows the opening hours but no map.
            Assert.Contains("picker Opening Hour", Tap("Visit Us"));
            Assert.DoesNotContain("map:", Screen);
            Run("back");
            Run("back");

            OpenDetails("mandalay curry");
            // Gallery takes the third place in place of Visit Us.
            Assert.Contains("tabs: [1] Profile * | [2] About Us | [3] Gallery\n", Screen);
            Run("back");
            Run("back");

            OpenDetails("shan noodle");
            // With only two tabs, the page still lists the business's other categories.
            Assert.Contains("tabs: [1] Profile * | [2] About Us\n", Screen);
            Assert.Contains("Other Bussiness Categories\n• Restaurants\n• Cafes\n", Screen);
            Run("back");
            Run("back");

            OpenDetails("nagar");
            // The logo is shown while the website and page images are left out.
            Assert.Contains("image: guide_logo.jpg", Screen);
            Assert.DoesNotContain("Website.jpg", Screen);
            Assert.DoesNotContain("facebook.png", Screen);
        }

        [Fact]
        public void GalleryOpensTheVideoAndSaysWhenOffline()
        {
            OpenDetails("mandalay curry");
            Tap("Gallery");
            // Tapping the video thumbnail opens the video's watch URL.
            Assert.Contains("opened: https://www.youtube.com/watch?v=abc123XYZ&feature=youtu.be", Tap("image: https://img.youtube.com/vi/abc123XYZ/0.jpg"));
            Run("back");

            // After going back the results page is showing again. The details are reopened
            // offline, so the gallery loads with no connection.
            Run("offline");
            Tap("row: Mandalay Curry");
            Tap("Gallery");
            Assert.Contains("No Internet Connection Available!", Screen);
            Assert.DoesNotContain("image: https://img.youtube.com", Screen);
        }

        [Fact]
        public void PhotoViewerShowsOneLargeAndSwitchesAndZooms()
        {
            OpenDetails("mandalay curry");
            Tap("Gallery");
            Tap("image: http://img.bizlisting.example/photo/5-2.jpg");

            // The viewer shows 4 image lines: the large tapped photo first, then thumbnails
            // starting from 5-1.
            var images = Screen.Split('\n').Where(l => l.Contains("image: ")).ToList();
            Assert.Equal(4, images.Count);
            Assert.EndsWith("image: http://img.bizlisting.example/photo/5-2.jpg", images[0]);
            Assert.Contains("photo/5-1.jpg", images[1]);

            // Tapping a thumbnail swaps it into the large spot.
            Tap("image: http://img.bizlisting.example/photo/5-3.jpg");
            Assert.EndsWith("image: http://img.bizlisting.example/photo/5-3.jpg", LineWith("image: "));

            // Pinches the large image by a factor of 2, which the screen reports as "zoom x2".
            Run("pinch " + Number("image: http://img.bizlisting.example/photo/5-3.jpg") + " 2");
            Assert.Contains("photo/5-3.jpg (zoom x2)", Screen);
        }

        [Fact]
        public void SearchByNameCategoryAndTownshipPagesOnScroll()
        {
            // The results page is titled with the chosen category, and the township narrows it to
            // four rows.
            Tap("button: All Categories");
            Tap("row: Restaurants");
            Tap("button: All Townships");
            Tap("row: Bahan");
            Tap("button: Search");
            Assert.Contains("== Restaurants ==", Screen);
            Assert.Equal(new[] { "Golden Bowl", "Inle Fish Soup", "Monsoon Bistro", "Sule Grill" }, Rows());
            Run("back");

            Type("entry:", "sule");
            Tap("button: Search");
            Assert.Equal(new[] { "Sule Grill" }, Rows());
            Run("back");

            // The home buttons now carry the chosen names. Choosing the placeholder rows resets
            // the category and township, so the empty search that follows returns everything.
            Tap("button: Restaurants");
            Tap("row: Choose Category");
            Tap("button: Bahan");
            Tap("row: Choose Township");
            Type("entry:", "");
            Tap("button: Search");
            Assert.Equal(20, Rows().Length);
            // Arms a second scroll that fires while the next page is loading. The count of 40
            // after the scroll shows that the overlapping request did not add another page. The
            // last scroll then brings in the final row, 41 in all.
            ScrollAgainWhileTheNextPageLoads();
            Run("scroll " + Number("row: "));
            Assert.Equal(40, Rows().Length);
            Run("scroll " + Number("row: "));
            Assert.Equal(41, Rows().Length);
        }

        /// <summary>
        /// Reaches the last row once more as soon as the search page has asked for its next page,
        /// while that page is still on its way.
        /// </summary>
        void ScrollAgainWhileTheNextPageLoads()
        {
            // The search page is the top of the navigation stack, and its list is found by its
            // XAML name.
            var page = (SearchPage)phone.App.MainPage.Navigation.NavigationStack.Last();
            var list = page.FindByName<ListView>("businessList");
            // This flag makes the handler act once. It stays subscribed afterwards but does
            // nothing more.
            bool again = true;
            page.PropertyChanged += (sender, e) =>
            {
                // The trigger is the page's Title changing to "Done".
                if (again && page.Title == "Done")
                {
                    again = false;
                    // The call is queued on the main thread rather than raised inside the
                    // property-change notification. Raising appearing on the last templated cell
                    // is what scrolling to the end does.
                    Device.BeginInvokeOnMainThread(() => list.SendCellAppearing(((ITemplatedItemsView<Cell>)list).TemplatedItems.Last()));
                }
            };
        }

        [Fact]
        public void SearchWithoutResultsSaysNoRecordFound()
        {
            Type("entry:", "zzz");
            Tap("button: Search");

            Assert.Empty(Rows());
            // The newlines on both sides make sure the message stands on its own line.
            Assert.Contains("\nNo record found!\n", Screen);
        }

        [Fact]
        public void OfflineSearchSaysNoRecordFound()
        {
            Run("offline");
            // An empty search offline lands directly on "No record found!" with no alert, unlike
            // the category listing.
            Tap("button: Search");

            Assert.Contains("== Search Result ==\nNo record found!\n", Screen);
        }

        [Fact]
        public void CategoryChoiceFiltersAndReturnsHome()
        {
            Tap("button: All Categories");
            // The placeholder is the first row and the categories follow it.
            Assert.Equal(new[] { "Choose Category", "Restaurants", "Cafes", "Hotels", "Banks", "Clothing" }, Rows());

            // Of the five categories only Cafes contains "ca".
            Type("search:", "ca");
            Assert.Equal(new[] { "Cafes" }, Rows());

            Tap("row: Cafes");
            Assert.Contains("== Home ==", Screen);
            Assert.Contains("button: Cafes", Screen);
        }

        [Fact]
        public void TownshipChoiceFiltersAndReturnsHome()
        {
            Tap("button: All Townships");
            Assert.Equal(new[] { "Choose Township", "Kamayut", "Bahan", "Yankin", "Dagon", "Chanayethazan", "Aungmyethazan" }, Rows());

            // Kamayut and Dagon drop out, and the matches keep the service's order.
            Type("search:", "an");
            Assert.Equal(new[] { "Bahan", "Yankin", "Chanayethazan", "Aungmyethazan" }, Rows());

            Tap("row: Yankin");
            Assert.Contains("== Home ==", Screen);
            Assert.Contains("button: Yankin", Screen);
        }

        [Fact]
        public void ChoosePlaceholderHeadsOnlyEmptyAndAlSearches()
        {
            // The same checks run against both pickers.
            foreach (var (button, placeholder) in new[] { ("All Categories", "Choose Category"), ("All Townships", "Choose Township") })
            {
                Tap("button: " + button);
                // No real item contains "al", yet the placeholder stays as the only row. With "x"
                // it is removed, and with empty text it heads the list again.
                Type("search:", "al");
                Assert.Equal(new[] { placeholder }, Rows());
                Type("search:", "x");
                Assert.DoesNotContain(placeholder, Screen);
                Type("search:", "");
                Assert.Equal(placeholder, Rows()[0]);
                Run("back");
            }
        }

        [Fact]
        public void ExchangeRatesShowTwelveCurrenciesWithKrwPerWon()
        {
            Tap("button: Exchange Rate");

            Assert.Contains("== Currency Exchange Rate ==", Screen);
            Assert.Equal(12, Rows().Length);
            Assert.Contains("row: image: USD.png | United State Dollar | USD | 2,100.0\n", Screen);
            // The service sends KRW as 152.40. The screen shows it per single won, 152.40 / 100 =
            // 1.524.
            Assert.Contains("| KRW | 1.524\n", Screen);
            Assert.Contains("row: image: INR.png | Indian Rupee | INR | 24.88\n", Screen);
        }

        [Fact]
        public void ExchangeRatesOfflineAlertThenHome()
        {
            Run("offline");
            Tap("button: Exchange Rate");

            // The offline alert shows up with the home page behind it.
            Assert.Contains("alert: Information: Network is unavailable.\n Please check your internet connection. [OK]", Screen);
            Assert.Contains("== Home ==", Screen);
            Run("back");
            Assert.Contains("== Currency Exchange Rate ==", Screen);
        }

        [Fact]
        public void ExchangeRatesFailedRequestAlertsAndLeaves()
        {
            // Port 1 on the loopback address refuses the connection, so the exchange-rate request
            // fails. The proxy is static and shared by the whole test module, so the finally block
            // restores it for every later test.
            var service = HttpClient.DefaultProxy;
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                Tap("button: Exchange Rate");
            }
            finally
            {
                HttpClient.DefaultProxy = service;
            }

            // A failed request gives its own alert, different from the offline one, and the page
            // is left again.
            Assert.Contains("alert: Can't get Data !: Please check back later. [OK]", Screen);
            Assert.Contains("== Home ==", Screen);
        }

        [Fact]
        public void NewsPagesAndOpensTheArticle()
        {
            Tap("button: News");
            // News comes ten per page, newest first. With 12 articles in all, the scroll adds 2.
            Assert.Equal(10, Rows().Length);
            Assert.Equal("Technology news 12", Rows()[0]);
            Run("scroll " + Number("row: "));
            Assert.Equal(12, Rows().Length);

            Tap("row: Technology news 12");
            Assert.Contains("== Technology news 12 ==", Screen);
            Assert.Contains("image: http://www.newsportal.example/images/12.jpg", Screen);
            // The article shows its title, time, text, hotline and view count as indented lines.
            Assert.Contains("  Technology news 12\n  2026-Nov-12 09:12 AM\n  Article 12 text.\n  Hotline: 09 450 0012\n  120 Views", Screen);
            // The spaced hotline number opens as a tel URI with dashes.
            Assert.Contains("opened: tel:09-450-0012", Tap("link: 09 450 0012"));
            Run("back");
            // The returned screen shows this article's "more" link to its source page.
            Assert.Contains("link: more -> https://www.newsportal.example/index.php/business/3", Tap("row: Business news 3"));

            // The detail page is pushed directly with an id the listing never showed. It alerts
            // and leaves, which puts the previous article's title back on screen.
            Screen = phone.Do(() => phone.App.MainPage.Navigation.PushAsync(new NewsDetail("999")));
            Assert.Contains("alert: Can't get Data !: Please check back later. [OK]", Screen);
            Assert.Contains("== Business news 3 ==", Screen);
        }

        [Fact]
        public void NewsCategoryButtonOpensThatCategorysNews()
        {
            Tap("button: News");
            Tap("row: Business news 11");
            // The category button on an article opens that category's list. All six rows belong to
            // it.
            Tap("button: Business");

            Assert.Contains("== Business ==", Screen);
            Assert.Equal(6, Rows().Length);
            Assert.All(Rows(), r => Assert.StartsWith("Business news", r));
        }

        [Fact]
        public void PhotoListShowsARowEachAndAlertsOnTap()
        {
            var photos = new List<Photo> { new Photo { src = "http://img.bizlisting.example/photo/a.jpg" }, new Photo { src = "http://img.bizlisting.example/photo/b.jpg" } };
            // The page is built directly from two photos rather than reached by taps.
            Screen = phone.Do(() => phone.App.MainPage.Navigation.PushAsync(new ImageListView(photos)));

            Assert.Contains("row: image: http://img.bizlisting.example/photo/a.jpg\n", Screen);
            Assert.Contains("row: image: http://img.bizlisting.example/photo/b.jpg\n", Screen);
            Assert.Contains("alert: Item Tapped: An item was tapped. [OK]", Tap("row: image: http://img.bizlisting.example/photo/b.jpg"));
        }

        /// <summary>
        /// Receives the N alias of a COUNT(*) query through Stored.
        /// </summary>
        class Count
        {
            public int N { get; set; }
        }
    }
}
