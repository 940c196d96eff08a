/*
 * Each test starts from the rows that the constructor inserts, because xUnit builds the class anew
 * for every test. The tests call the repositories directly and check their answers against those
 * rows. Twenty-one cafés, all worth one point except Cafe 05 with nine, fill one page of twenty
 * and spill one onto the next. Business 3 has a second, non-main category, and Cafe 21 lies in the
 * other division, so the category and township queries each have a case that differs.
 */
using System.Linq;
using System.Threading.Tasks;
using BralaVex.Model;
using BralaVex.Repositories;
using Xunit;

namespace BralaVex.Tests
{
    /// <summary>
    /// Job 17, the local directory queries, and job 3's favourite flag, on rows the test inserts.
    /// </summary>
    public class LocalQueryTests : TestEnvironment
    {
        /// <summary>
        /// Only Kamayut lies in this division, and the township test expects Kamayut alone from
        /// GetYDTspAsync.
        /// </summary>
        const string Yangon = "DEBA42FF-8B7D-43B1-BF2C-828D8C8416F9";

        public LocalQueryTests()
        {
            Insert(new Divisions { Division_ID = Yangon, Name = "Yangon" },
                new Divisions { Division_ID = "D2", Name = "Bago" },
                new Townships { Township_ID = "T1", Division_ID = Yangon, Name = "Kamayut" },
                new Townships { Township_ID = "T2", Division_ID = "D2", Name = "Taungoo" },
                new Townships { Township_ID = "T3", Division_ID = "D2", Name = "Pyay" },
                new Categories { Category_ID = "CAFE", Name = "Cafes", Heading = "Food" },
                new Categories { Category_ID = "BANK", Name = "Banks", Heading = "Services" });
            // These are Cafe 01 to Cafe 21, each with CAFE as its main category. The two-digit
            // names make ordinal and alphabetical order agree, and only Cafe 21 is in T2.
            for (int i = 1; i <= 21; i++)
                Insert(new Businesses { Business_ID = i, Name = "Cafe " + i.ToString("00"), Township_ID = i == 21 ? "T2" : "T1", Points = i == 5 ? 9 : 1 },
                    new BusinessCategory { Business_ID = i, Category_ID = "CAFE", Main = 1 });
            // This gives business 3 a second category that is not its main one.
            Insert(new BusinessCategory { Business_ID = 3, Category_ID = "BANK", Main = 0 });
        }

        [Fact]
        public async Task BusinessQueriesFilterOrderAndPageByTwenty()
        {
            var repository = new BusinessRepository();

            // The query is given "cafe" against the id CAFE and still expects twenty rows, so the
            // category match ignores case. Cafe 05 leads on its nine points, and page 1 holds only
            // what is left, Cafe 21.
            var first = (await repository.GetBusinessAsyncByCategory("cafe", 0)).ToList();
            Assert.Equal(20, first.Count);
            Assert.Equal("Cafe 05", first[0].Name);
            // The township comes back joined with its division's name.
            Assert.Equal("Kamayut, Yangon", first[0].Township);
            Assert.Equal("Cafe 21", (await repository.GetBusinessAsyncByCategory("cafe", 1)).Single().Name);

            // Cafe 10 to Cafe 19 match and all have one point, so the first two show that ties are
            // ordered by name.
            Assert.Equal(new[] { "Cafe 10", "Cafe 11" }, (await repository.GetBusinessAsyncByCategory("CAFE", 0, "Cafe 1")).Select(b => b.Name).Take(2));
            Assert.Equal("Cafe 21", (await repository.GetBusinessAsync("", 0, "Cafe", "T2")).Single().Name);
            Assert.Equal("Cafe 03", (await repository.GetBusinessAsyncByBussinessID(3)).Name);
            // The two names are sorted here because the order in which they arrive is not
            // asserted.
            Assert.Equal(new[] { "Banks", "Cafes" }, (await repository.GetAllCategoriesByBussinessID(3)).Select(c => c.Name).OrderBy(n => n));
            Assert.Equal("Cafes", (await repository.GetMainCategoryByBussinessID(3)).Name);
        }

        [Fact]
        public async Task MissingRowsGiveBlankResultsNotNull()
        {
            var repository = new BusinessRepository();

            // An unknown category gives an empty list.
            Assert.Empty(await repository.GetBusinessAsyncByCategory("NONE", 0));
            // Unknown ids give an object, or a one-item list, whose fields are null, rather than
            // null itself.
            Assert.Null((await repository.GetBusinessAsyncByBussinessID(99)).Name);
            Assert.Null((await repository.GetAllCategoriesByBussinessID(99)).Single().Category_ID);
            // Business 50 has a category, but none marked main.
            Insert(new Businesses { Business_ID = 50, Name = "No main", Township_ID = "T1" }, new BusinessCategory { Business_ID = 50, Category_ID = "BANK", Main = 0 });
            Assert.Null((await repository.GetMainCategoryByBussinessID(50)).Category_ID);
        }

        [Fact]
        public async Task TownshipQueriesReadTheDivisionAndTheBusinesses()
        {
            var repository = new TownshipRepository();

            // Pyay is left out because no business lies in it.
            Assert.Equal(new[] { "Kamayut", "Taungoo" }, (await repository.GetAllTownshipAsync()).Select(t => t.Name));
            Assert.Equal("Kamayut", (await repository.GetYDTspAsync()).Single().Name);
            // A part of the name matches regardless of case, and a null name matches nothing.
            Assert.Equal("Pyay", (await repository.GetTownshipAsyncByName("PY")).Single().Name);
            Assert.Empty(await repository.GetTownshipAsyncByName(null));
        }

        [Fact]
        public async Task FavouriteIsStoredAndReadBack()
        {
            var repository = new CategoryRepository();

            // One changed row is reported, and the favourite's IsFavouriteVisible then names the
            // selected star image.
            Assert.Equal(1, await repository.ChangeStatusAsync("BANK", 1));
            var favourite = (await repository.GetFavouriteCategoryAsync()).Single();
            Assert.Equal("Banks", favourite.Name);
            Assert.Equal("star_selected.png", favourite.IsFavouriteVisible);
            Assert.Equal("Banks", (await repository.GetCategoryAsyncByFavouriteName("ban")).Single().Name);
            // Only favourites are searched, so "caf" finds nothing while CAFE is not a favourite.
            Assert.Empty(await repository.GetCategoryAsyncByFavouriteName("caf"));

            await repository.ChangeStatusAsync("BANK", 0);
            Assert.Empty(await repository.GetFavouriteCategoryAsync());
            Assert.Equal("star_outline.png", (await repository.GetCategoryAsyncByName("banks")).Single().IsFavouriteVisible);

            // An unknown id changes no row and leaves a failure message in StatusMessage.
            Assert.Equal(0, await repository.ChangeStatusAsync("NONE", 1));
            Assert.StartsWith("Failed to retrieve data.", repository.StatusMessage);
        }
    }
}
