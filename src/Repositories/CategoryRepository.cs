/*
 * Keeps the local Categories table in step with the API category list and answers category queries
 * from it. UpdateCatFromAPI fetches every category, then deletes unpublished ones through
 * RemoveInactiveCat and upserts published ones through SaveItemAsync, which keeps a stored
 * favourite flag. The query methods read the same table. Every public method catches its own
 * exceptions, writes the message to StatusMessage and returns 0 or an empty sequence instead of
 * throwing.
 */
using BralaVex.Model;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;


namespace BralaVex.Repositories
{
    public class CategoryRepository : BaseRepository
    {
        /// <summary>
        /// UpdateCatFromAPI fills the {0} CatName slot with an empty string.
        /// </summary>
        const string UrlCat = "http://api.directory.example/api/Categories?keyID=YOUR_KEY_ID&CatName={0}";

        private HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }
        //All About Category with api
        public async Task<int> UpdateCatFromAPI()
        {

            try
            {
                int saveReturn = 0;

                var client = CreateHttpClient();
                // GetStringAsync throws on a non-success status; that lands in the catch below,
                // which returns 0.
                var response = await client.GetStringAsync(string.Format(UrlCat, ""));

                // A JSON body of null makes categories null, and the foreach then throws into the
                // catch.
                IEnumerable<API_Category> categories = JsonConvert.DeserializeObject<IEnumerable<API_Category>>(response);
                foreach (var cat in categories)
                {
                    Categories c = new Categories();
                    c.Category_ID = cat.cat_guid;
                    c.Name = cat.cat_name;
                    c.Name_Myanmar = cat.cat_name_mm;
                    c.Name_Myanmar3 = cat.cat_name_mm3;
                    c.Heading = cat.Heading;
                    // Is_Favourite is set to 0 here, but SaveItemAsync copies only the names and
                    // Heading onto an existing row, so a stored favourite survives a sync.
                    c.Is_Favourite = 0;

                    // A cat_published of 0 removes the row locally; any other value saves it.
                    if (cat.cat_published == 0)
                    {
                        saveReturn = await RemoveInactiveCat(c);
                    }
                    else
                    {
                        saveReturn = await SaveItemAsync(c);

                    }


                }
                // Only the last item's result is returned, for example 1 if the final save wrote a
                // row; an empty list returns 0.
                return saveReturn;


            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return 0;
        }

        public async Task<int> SaveItemAsync(Categories item)
        {
            try
            {
                // Looks up an existing row by Category_ID to decide between update and insert.
                Categories getdata = await conn.Table<Categories>().Where(c => c.Category_ID == item.Category_ID).FirstOrDefaultAsync();


                if (getdata != null)
                {
                    if (getdata.Category_ID == item.Category_ID)
                    {
                        getdata.Name = item.Name;
                        getdata.Name_Myanmar = item.Name_Myanmar;
                        getdata.Name_Myanmar3 = item.Name_Myanmar3;
                        getdata.Heading = item.Heading;
                        // UpdateAsync returns the number of rows changed, normally 1 here.
                        return await conn.UpdateAsync(getdata);
                    }
                    else
                    {
                        getdata = new Categories();
                        getdata.Category_ID = item.Category_ID;
                        getdata.Name = item.Name;
                        getdata.Name_Myanmar = item.Name_Myanmar;
                        getdata.Name_Myanmar3 = item.Name_Myanmar3;
                        getdata.Heading = item.Heading;
                        getdata.Is_Favourite = 0;


                        return await conn.InsertAsync(getdata);
                    }

                }
                else
                {
                    // With no row stored yet, a new one is inserted with Is_Favourite 0, and the
                    // insert count is returned.
                    getdata = new Categories();
                    getdata.Category_ID = item.Category_ID;
                    getdata.Name = item.Name;
                    getdata.Name_Myanmar = item.Name_Myanmar;
                    getdata.Name_Myanmar3 = item.Name_Myanmar3;
                    getdata.Heading = item.Heading;
                    getdata.Is_Favourite = 0;
                    return await conn.InsertAsync(getdata);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return 0;
        }
        public async Task<int> RemoveInactiveCat(Categories item)
        {
            try
            {
                Categories getdata = await conn.Table<Categories>().Where(c => c.Category_ID == item.Category_ID).FirstOrDefaultAsync();
                // A missing row is not an error: nothing is deleted and 0 is returned.
                if (getdata != null)
                {
                    if (getdata.Category_ID == item.Category_ID)
                        return await conn.DeleteAsync(getdata);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return 0;
        }
        public async Task<IEnumerable<Categories>> GetAllCategoryAsync()
        {
            try
            {
                return await conn.Table<Categories>().ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            // On failure callers get an empty sequence, not null, and must read StatusMessage to
            // tell an error from an empty table.
            return Enumerable.Empty<Categories>();
        }

        public async Task<IEnumerable<Categories>> GetCategoryAsyncByName(string name)
        {
            try
            {
                // Both sides are upper-cased, so "caf" matches "Cafe"; the results are sorted by
                // Name.
                return await conn.Table<Categories>().Where(v => v.Name.ToUpper().Contains(name.ToUpper())).OrderBy(c => c.Name).ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<Categories>();
        }

        public async Task<IEnumerable<Categories>> GetCategoryAsyncByFavouriteName(string name)
        {
            try
            {
                // Uses the same case-insensitive match, limited to rows with Is_Favourite 1 and
                // with no ordering.
                return await conn.Table<Categories>().Where(v => v.Name.ToUpper().Contains(name.ToUpper()) && v.Is_Favourite == 1).ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<Categories>();
        }

        public async Task<int> ChangeStatusAsync(string catID, int isFavourite)
        {
            try
            {
                // If catID has no row, category is null, and setting Is_Favourite throws into the
                // catch, which returns 0.
                Categories category =
                await conn.Table<Categories>().Where(b => b.Category_ID == catID)
                .FirstOrDefaultAsync();
                category.Is_Favourite = isFavourite;

                return await conn.UpdateAsync(category);
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return 0;
        }

        public async Task<IEnumerable<Categories>> GetFavouriteCategoryAsync()
        {
            try
            {
                // Only Is_Favourite equal to 1 counts; rows inserted by a sync carry 0 and are
                // left out.
                return await conn.Table<Categories>().Where(b => b.Is_Favourite == 1)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }
            return Enumerable.Empty<Categories>();
        }

    }
}
