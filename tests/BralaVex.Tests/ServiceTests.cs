/*
 * Calls the repositories directly against the web service that TestEnvironment starts. Each test
 * begins online on an empty database, and each checks what the calls return or leave stored.
 * Several tests then set CrossConnectivity.Current.IsConnected to false and check that the same
 * call gives an empty result or a zero id. The last test covers the lower-level
 * APIServiceRepository calls and BusinessRepository.GetBusinessFromAPI, which adds its results to
 * a list it is given.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BralaVex.Model;
using BralaVex.Repositories;
using Plugin.Connectivity;
using Xunit;

namespace BralaVex.Tests
{
    /// <summary>
    /// The jobs that the repositories do against the web-service stand-in.
    /// </summary>
    public class ServiceTests : TestEnvironment
    {
        /// <summary>
        /// Category ids used both to seed rows and as category arguments.
        /// </summary>
        const string Restaurants = "C1000000-0000-4000-8000-000000000001";
        const string PawnShops = "C1000000-0000-4000-8000-000000000006";

        [Fact]
        public async Task CategorySyncStoresPublishedKeepsFavouritesAndDeletesUnpublished()
        {
            // Seeds one category the service does not publish, plus Restaurants with a stale name
            // and heading and its favourite flag set.
            Insert(new Categories { Category_ID = PawnShops, Name = "Pawn Shops", Heading = "Shopping" },
                new Categories { Category_ID = Restaurants, Name = "Old name", Heading = "Old", Is_Favourite = 1 });
            var repository = new CategoryRepository();

            await repository.UpdateCatFromAPI();

            var stored = (await repository.GetAllCategoryAsync()).ToList();
            // After the sync only the five published categories remain, and the unpublished one is
            // deleted.
            Assert.Equal(new[] { "Banks", "Cafes", "Clothing", "Hotels", "Restaurants" }, stored.Select(c => c.Name).OrderBy(n => n));
            // Restaurants takes its heading from the service, yet keeps the favourite flag set
            // before the sync.
            Assert.Equal("Food & Drink", stored.Single(c => c.Name == "Restaurants").Heading);
            Assert.Equal("Restaurants", (await repository.GetFavouriteCategoryAsync()).Single().Name);
        }

        [Fact]
        public async Task CategoryListingPagesByTwentyAndFiltersByName()
        {
            var repository = new BusinessRepository();

            // A lower-case id returns the same listing. Page 0 holds 20 rows and page 1 holds 2,
            // for 22 in all.
            var first = (await repository.GetBusinessAsyncApiByCategory(Restaurants.ToLower(), 0, "")).ToList();
            Assert.Equal(20, first.Count);
            Assert.Equal("Ruby Dim Sum", first[0].Name);
            Assert.Equal(2, (await repository.GetBusinessAsyncApiByCategory(Restaurants, 1, "")).Count());
            // The name filter matches "GOLDEN" regardless of case.
            Assert.Equal("Golden Bowl", (await repository.GetBusinessAsyncApiByCategory(Restaurants, 0, "GOLDEN")).Single().Name);

            CrossConnectivity.Current.IsConnected = false;
            Assert.Empty(await repository.GetBusinessAsyncApiByCategory(Restaurants, 0, ""));
        }

        [Fact]
        public async Task SearchFiltersByTownshipAndQuotedNames()
        {
            var repository = new BusinessRepository();

            // The township id alone narrows the results to four businesses.
            var kamayut = await repository.GetBusinessAsyncApi("", "0", "A1000000-0000-4000-8000-000000000001", "", 0);
            Assert.Equal(new[] { "Bagan Bites", "Grand Inya Hotel", "Nagar Dumpling", "Padonmar" }, kamayut.Select(b => b.Name).OrderBy(n => n));
            // A straight apostrophe in the search and a typographic one in the category filter
            // both find the name stored with a straight apostrophe.
            Assert.Equal("Ma Ma's Mohinga", (await repository.GetBusinessAsyncApi("ma ma's", "", "", "", 0)).Single().Name);
            Assert.Equal("Ma Ma's Mohinga", (await repository.GetBusinessAsyncApiByCategory(Restaurants, 0, "Ma Ma’s")).Single().Name);
        }

        [Fact]
        public async Task TownshipsComeFromTheServiceFilteredByName()
        {
            var repository = new TownshipRepository();

            // All six townships come back, and "an" keeps four of them in the service's order.
            Assert.Equal(6, (await repository.GetAllTownshipsAsyncApi("", "")).Count());
            Assert.Equal(new[] { "Bahan", "Yankin", "Chanayethazan", "Aungmyethazan" }, (await repository.GetAllTownshipsAsyncApi("an", "")).Select(t => t.Name));
        }

        [Fact]
        public async Task ExchangeRatesAreTheLatest()
        {
            var result = await new ExchangeRateRepository().GetLatestCER_FromAPI();

            // The repository returns the rates as the service's raw strings. KRW here is 152.40,
            // which the screen shows as 1.524.
            Assert.Equal("2,100.0", result.rates.USD);
            Assert.Equal("152.40", result.rates.KRW);
        }

        [Fact]
        public async Task NewsIsPagedByTenNewestFirst()
        {
            var repository = new NewsRepository();

            // With 12 articles at ten per page, the second page holds 2.
            var first = (await repository.GetAll(0)).ToList();
            Assert.Equal(10, first.Count);
            Assert.Equal("Technology news 12", first[0].item_title);
            Assert.Equal(2, (await repository.GetAll(1)).Count());
            Assert.All(await repository.GetAllByCategoryId("10", 0), n => Assert.Equal("Business", n.cat_name));
            Assert.Equal("Business news 5", (await repository.GetAllDetail("105")).Single().item_title);

            CrossConnectivity.Current.IsConnected = false;
            Assert.Empty(await repository.GetAll(0));
        }

        [Fact]
        public async Task FreeListingReturnsTheNewIdAndNothingOffline()
        {
            var repository = new FeedbackInfoRespository();
            var feedback = new FeedbackInfo { name = "Tea / Snacks", emails = "a@b.example", remark = "Open daily", user_platform = "Android" };

            // Each insert returns an id one higher than the last. Offline, no request is made and
            // the id is 0.
            int first = (await repository.InsertFreeListing(feedback)).id;
            Assert.True(first > 0);
            Assert.Equal(first + 1, (await repository.InsertFreeListing(feedback)).id);

            CrossConnectivity.Current.IsConnected = false;
            Assert.Equal(0, (await repository.InsertFreeListing(feedback)).id);
        }

        [Fact]
        public async Task CityEventsOfANameAndDate()
        {
            var repository = new MyYangonRepository();

            // Both events returned carry the requested date.
            var events = (await repository.GetAll("thingyan", "2027-04-13")).ToList();
            Assert.Equal(2, events.Count);
            Assert.All(events, e => Assert.Equal("2027-04-13", e.Date));

            CrossConnectivity.Current.IsConnected = false;
            Assert.Empty(await repository.GetAll("thingyan", "2027-04-13"));
        }

        [Fact]
        public async Task VersionIsTheServices()
        {
            Assert.Equal("2.1.0", (await new VersionRepository().GetVersion()).Version);
        }

        [Fact]
        public async Task RawCallsReturnTheServicesBody()
        {
            // The raw call returns the response body exactly as the service sent it.
            string version = await APIServiceRepository.basicAuthTask("tea", "1", "x", "http://api.directory.example/api/keyID=K/version");
            Assert.Equal("{\"Version\":\"2.1.0\"}", version);

            // The search body contains only the matching business. With "x" as the third argument
            // the body is an empty JSON array.
            string search = await new APIServiceRepository().GetSearchResultAsync("noodle", "0", "", "http://api.bizlisting.example/api/");
            Assert.Contains("\"Name\":\"Shan Noodle House\"", search);
            Assert.DoesNotContain("\"Name\":\"Ruby Dim Sum\"", search);
            Assert.Equal("[]", await new APIServiceRepository().GetSearchResultAsync("tea", "0", "x", "http://api.bizlisting.example/api/"));

            var list = new List<BusinessesDTO> { new BusinessesDTO { Name = "kept" } };
            // The results are added after the entries already in the list, so "kept" stays first.
            // The website comes back in https form.
            var flat = (await new BusinessRepository().GetBusinessFromAPI(list, Restaurants, "", "golden", 0, 0, 20)).ToList();
            Assert.Equal(new[] { "kept", "Golden Bowl" }, flat.Select(b => b.Name));
            Assert.Equal("https://www.biz1.example", flat[1].Website);
        }
    }
}
