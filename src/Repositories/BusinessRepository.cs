/*
 * Looks up business listings and their categories, either from local database tables through the
 * inherited conn or from a remote JSON service over HTTP. Local searches run a joined SQL query
 * ordered by Points descending, then Name. They load the whole result and then page it in memory
 * with a fixed page size. Remote searches build a URL from the filter values, deserialize the
 * returned JSON array and append the items to a list the caller supplies. Each query method
 * catches exceptions, writes the message into the inherited StatusMessage and returns an empty or
 * default result instead of throwing.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using BralaVex.Model;

namespace BralaVex.Repositories
{
    public class BusinessRepository:BaseRepository
    {
        /// <summary>
        /// Six positional path segments, filled by GetBusinessFromAPI in this order: category,
        /// township, escaped business name, include-ads flag, skip count and take count.
        /// </summary>
        private const string Url = "http://api.bizlisting.example/api/keyID=YOUR_API_KEY/{0}/{1}/{2}/{3}/{4}/{5}";

        private const string UrlBiz = "http://api.bizlisting.example/api/keyID=YOUR_API_KEY/{0}";

        private const string UrlBizCat = "http://api.bizlisting.example/api/keyID=YOUR_API_KEY/{0}/{1}";

        /// <summary>
        /// GetBusinessFromNewAPI fills these query values in order. The fourth slot, RegionID, is
        /// filled from its brandName argument.
        /// </summary>
        private const string NewUrl = "http://api.bizlisting.example/api/search?keyID=YOUR_API_KEY&bizname={0}&CatID={1}&TspID={2}&RegionID={3}&skipCount={4}&takeCount={5}";

        /// <summary>
        /// Page size shared by local Skip/Take and the remote skip/take counts. Page n starts at
        /// row 20*n, so page 0 is rows 0–19 and page 2 starts at row 40.
        /// </summary>
        const int itemCountPerPage = 20;

        /// <summary>
        /// Reports the connectivity plugin's current state. The remote search methods below read
        /// that state directly rather than calling this.
        /// </summary>
        public bool CheckConnection()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A new client is built on every call, with the Accept header narrowed to application/json
        /// so the service replies in JSON.
        /// </summary>
        private HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }

        /// <summary>
        /// Appends one page from the path-style endpoint to selectResult and returns that same
        /// list. On a network error, a non-success status (GetStringAsync throws) or unparsable
        /// JSON, it sets StatusMessage and returns a new empty sequence, not selectResult.
        /// </summary>
        public async Task<IEnumerable<BusinessesDTO>> GetBusinessFromAPI(List<BusinessesDTO> selectResult, string catID, string tspID, string bizName, int inCludeAds, int skipCount, int takeCount)
        {
            try
            {
				HttpClient httpClient = CreateHttpClient();
				// An empty filter becomes a single space so that all six segments stay present and
				// keep their positions. Only the name is percent-escaped; catID and tspID are
				// inserted as given.
				string content = await httpClient.GetStringAsync(string.Format(Url, (string.IsNullOrEmpty(catID) ? " " : catID), (string.IsNullOrEmpty(tspID) ? " " : tspID), (string.IsNullOrEmpty(bizName) ? " " : Uri.EscapeDataString(bizName)), inCludeAds.ToString(), skipCount.ToString(), takeCount.ToString()));
                IEnumerable<BusinessesDTO> items = JsonConvert.DeserializeObject<IEnumerable<BusinessesDTO>>(content);

                if (items.ToList().Count > 0)
                {
                    foreach (var item in items)
                    {
                        selectResult.Add(item);
                    }
                }
                // Returning the caller's list lets repeated calls accumulate successive pages into
                // one collection.
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<BusinessesDTO>();
        }

        /// <summary>
        /// Local search by exact category, enforced in the join condition on BusinessCategory.
        /// Township is built as "TownshipName, DivisionName". All matching rows are fetched and
        /// then paged in memory, so pageCount 1 skips 20 and takes the next 20.
        /// </summary>
        public async Task<IEnumerable<BusinessesDTO>> GetBusinessAsyncByCategory(string categoryID, int pageCount)
        {
            try
            {
                // A null categoryID makes ToUpper throw inside the try. The catch then records the
                // message and the method returns an empty sequence.
                var selectResult = (await conn.QueryAsync<BusinessesDTO>(
                    "SELECT B.Business_ID, B.Name, B.Address, B.Logo, B.Phones, B.Points, T.Name || ', ' || D.Name as Township  " +
                    "FROM Businesses B  " +
                    "INNER JOIN Townships T ON B.Township_ID = T.Township_ID  " +
                    "INNER JOIN Divisions D on T.Division_ID = D.Division_ID  " +
                    "INNER JOIN BusinessCategory BC ON B.Business_ID = BC.Business_ID AND BC.Category_ID = ? " +
                    "ORDER BY B.Points DESC , B.Name ASC ", categoryID.ToUpper()))
                    .Skip(itemCountPerPage * pageCount).Take(itemCountPerPage).ToList();
                if (selectResult.ToList().Count == 0)
                {
                    selectResult = new List<BusinessesDTO>();
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<BusinessesDTO>();
        }

        /// <summary>
        /// Local search by category and name using LIKE substring matching, so the category id
        /// matches as a substring and the name is tried against both Name and Name_Myanmar. There
        /// is no DISTINCT, so a business linked to several matching categories appears once per
        /// category, each row carrying that category's names.
        /// </summary>
        public async Task<IEnumerable<BusinessesDTO>> GetBusinessAsyncByCategory(string categoryID, int pageCount, string name)
        {
            try
            {
				// A null category becomes "", which turns into the pattern "%%" below and matches
				// every category.
				categoryID = categoryID == null ? "" : categoryID.ToUpper();
                string rawqueryText = "SELECT B.Business_ID, B.Name, B.Address, B.Logo, B.Phones, B.Points, T.Name || ', ' || D.Name AS Township, " +
                                                        " C.Name AS CatName, C.Name_Myanmar AS CatNameMyanmar, C.Name_Myanmar3 AS CatNameMyanmar3," +
                                                        "B.Website,B.Emails,B.SocialProfile,B.GoogleMap " +
                                                        " FROM Businesses B " +
                                                        " INNER JOIN Townships T ON B.Township_ID = T.Township_ID " +
                                                        " INNER JOIN Divisions D on T.Division_ID = D.Division_ID " +
                                                        " INNER JOIN BusinessCategory BC ON B.Business_ID = BC.Business_ID " +
                                                        " INNER JOIN Categories C ON C.Category_ID = BC.Category_ID " +
                                                        " WHERE C.Category_ID LIKE ? " +
                                                        " AND (B.Name LIKE ? OR B.Name_Myanmar LIKE ? ) " +
                                                        " ORDER BY B.Points DESC, B.Name ASC ";

                // The ? placeholders are bound in order. The name pattern is passed twice, once
                // for each name column. A null name concatenates as empty, so "%" + null + "%" is
                // "%%" and every name matches.
                var selectResult = (await conn.QueryAsync<BusinessesDTO>(
                                                       rawqueryText, "%" + categoryID + "%", "%" + name + "%", "%" + name + "%")).Skip(itemCountPerPage * pageCount).Take(itemCountPerPage).ToList();

                if (selectResult.ToList().Count == 0)
                {
                    selectResult = new List<BusinessesDTO>();
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<BusinessesDTO>();
        }

        /// <summary>
        /// Like the name overload, but it also filters by township id with LIKE and selects the
        /// Myanmar name columns. DISTINCT covers every selected column, including CatName, so a
        /// business under two matching categories still yields two rows.
        /// </summary>
        public async Task<IEnumerable<BusinessesDTO>> GetBusinessAsync(string categoryID, int pageCount, string name, string townshipID)
        {
            try
            {
                categoryID = categoryID == null ? "" : categoryID.ToUpper();
                townshipID = townshipID == null ? "" : townshipID.ToUpper();

                if (!string.IsNullOrEmpty(name))
                {
                    // A typographic apostrophe is turned into a plain one, so "Joe’s" searches for
                    // "Joe's". The value is bound as a parameter, so no quote doubling is done
                    // here, unlike the remote path.
                    if (name.Contains("’"))
                    {
                        name = name.Replace("’", "'");
                    }
                }

                string rawqueryText = "SELECT DISTINCT B.Business_ID, B.Name, B.Name_Myanmar, B.Name_Myanmar3, B.Address, B.Logo, B.Phones, B.Points, T.Name || ', ' || D.Name as Township , " +
                                                        " C.Name AS CatName, C.Name_Myanmar AS CatNameMyanmar, C.Name_Myanmar3 AS CatNameMyanmar3,B.Website,B.Emails,B.SocialProfile,B.GoogleMap " +
                                                        " FROM Businesses B " +
                                                        " INNER JOIN Townships T ON B.Township_ID = T.Township_ID " +
                                                        " INNER JOIN Divisions D on T.Division_ID = D.Division_ID " +
                                                        " INNER JOIN BusinessCategory BC ON B.Business_ID = BC.Business_ID " +
                                                        " INNER JOIN Categories C ON C.Category_ID = BC.Category_ID " +
                                                        " WHERE C.Category_ID LIKE ? " +
                                                        " AND (B.Name LIKE ? OR B.Name_Myanmar LIKE ? ) " +
                                                        " AND B.Township_ID LIKE ? " +
                                                        " ORDER BY B.Points DESC, B.Name ASC ";

                var selectResult = (await conn.QueryAsync<BusinessesDTO>(
                                                       rawqueryText, "%" + categoryID + "%", "%" + name + "%", "%" + name + "%", "%" + townshipID + "%")).Skip(itemCountPerPage * pageCount).Take(itemCountPerPage).ToList();

                if (selectResult.ToList().Count == 0)
                {
                    selectResult = new List<BusinessesDTO>();
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<BusinessesDTO>();
        }

        /// <summary>
        /// Loads one business with its township name only, without the division. The int id is
        /// embedded through ToString, so the SQL text holds only digits and an optional sign. No
        /// match and failure both return a new empty Businesses rather than null.
        /// </summary>
        public async Task<Businesses> GetBusinessAsyncByBussinessID(int bussinessID)
        {
            Businesses busInfo = new Businesses();

            try
            {
                string rawqueryText = "SELECT B.Business_ID, B.Name,B.Name_Myanmar,B.Name_Myanmar3, B.Phones, B.Emails, B.Address,B.Township_ID,T.Name AS Township, " +
                                                    " B.Points, B.BusinessProfile,B.Website,B.Logo,B.SocialProfile,B.ProductService,B.Specialization,B.GoogleMap,B.WorkingHour,B.VideoLink,B.Photos " +
                                                    " FROM Businesses B " +
                                                    " INNER JOIN Townships T ON B.Township_ID = T.Township_ID " +
                                                    " WHERE B.Business_ID=" + bussinessID.ToString() + "";

                var businesses = await conn.QueryAsync<Businesses>(
                   rawqueryText);

                if (businesses.Count == 0)
                {
                    busInfo = new Businesses();
                    return busInfo;
                }
                else
                {
                    busInfo = businesses.First();
                    return busInfo;
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return busInfo;
        }

        /// <summary>
        /// All categories linked to a business. No links gives a list holding one default
        /// Categories, so the count is 1. A failure gives the still-empty initial list, so the
        /// count is 0.
        /// </summary>
        public async Task<List<Categories>> GetAllCategoriesByBussinessID(int bussinessID)
        {
            List<Categories> catList = new List<Categories>();

            try
            {
                string rawqueryText = "SELECT C.*"
                                                + " FROM BusinessCategory BC INNER JOIN Categories C ON BC.Category_ID = C.Category_ID "
                                                + " WHERE BC.Business_ID = " + bussinessID.ToString() + "";

                var categories = await conn.QueryAsync<Categories>(rawqueryText);
                if (categories.ToList().Count == 0)
                {
                    catList.Add(new Categories());
                    return catList;
                }
                else
                {
                    catList = categories.ToList();
                    return catList;
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return catList;
        }

        /// <summary>
        /// The category flagged Main=1 for the business. The query has no ORDER BY, so if several
        /// rows are flagged, the one returned depends on row order. No match or failure returns a
        /// new empty Categories.
        /// </summary>
        public async Task<Categories> GetMainCategoryByBussinessID(int bussinessID)
        {
            Categories catInfo = new Categories();

            try
            {
                string rawqueryText = "SELECT C.*"
                                                + " FROM BusinessCategory BC INNER JOIN Categories C ON BC.Category_ID = C.Category_ID "
                                                + " WHERE BC.Main=1 AND BC.Business_ID = " + bussinessID.ToString() + "";
                var categories = await conn.QueryAsync<Categories>(rawqueryText);
                if (categories.ToList().Count == 0)
                {
                    catInfo = new Categories();
                    return catInfo;
                }
                else
                {
                    catInfo = categories.FirstOrDefault();
                    return catInfo;
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return catInfo;
        }

        /// <summary>
        /// Remote search. Null ids become "" and are upper-cased, and quotes in the name are
        /// doubled. Offline, it returns an empty list without sending any request. The skip count
        /// is 20*pageCount.
        /// </summary>
        public async Task<IEnumerable<BusinessApiDTO>> GetBusinessAsyncApi(string name, string categoryID, string townshipID, string brandName, int pageCount)
        {
            try
            {
                categoryID = categoryID == null ? "" : categoryID.ToUpper();
                townshipID = townshipID == null ? "" : townshipID.ToUpper();

                if (!string.IsNullOrEmpty(name))
                {
                    // Quotes are doubled here, once, as the service takes them into SQL.
                    if (name.Contains("'"))
                    {
                        name = name.Replace("'", "''");
                    }
                    // This runs after the plain-quote pass. In the opposite order, the '' produced
                    // here would be doubled again, turning ’ into four quotes. As written, "Joe’s"
                    // and "Joe's" both become "Joe''s".
                    if (name.Contains("’"))
                    {
                        name = name.Replace("’", "''");
                    }
                }

                var selectResult = new List<BusinessApiDTO>();
                bool isAppConnected = CrossConnectivity.Current.IsConnected;

                if (isAppConnected)
                {
                    // brandName travels into the RegionID slot of NewUrl.
                    return await GetBusinessFromNewAPI(selectResult, categoryID, townshipID, name, brandName, itemCountPerPage * pageCount, itemCountPerPage);
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<BusinessApiDTO>();
        }

        /// <summary>
        /// Builds the query-string request, deserializes the JSON array and appends it to
        /// selectResult. Failures record StatusMessage and return a new empty sequence instead of
        /// selectResult.
        /// </summary>
        public async Task<IEnumerable<BusinessApiDTO>> GetBusinessFromNewAPI(List<BusinessApiDTO> selectResult, string catID, string tspID, string bizName, string brandName, int skipCount, int takeCount)
        {
            try
            {
				HttpClient httpClient = CreateHttpClient();
				// Non-empty values are percent-escaped; empty ones go out as an empty value. A
				// category or township id of "0" is also sent empty. For example, catID "0" and
				// tspID null give "CatID=&TspID=".
				string content = await httpClient.GetStringAsync(string.Format(NewUrl, (string.IsNullOrEmpty(bizName) ? "" : Uri.EscapeDataString(bizName)), (string.IsNullOrEmpty(catID) ? "" : catID == "0" ? "" : Uri.EscapeDataString(catID)), (string.IsNullOrEmpty(tspID) ? "" : tspID == "0" ? "" : Uri.EscapeDataString(tspID)), (string.IsNullOrEmpty(brandName) ? "" : Uri.EscapeDataString(brandName)), skipCount.ToString(), takeCount.ToString()));
                IEnumerable<BusinessApiDTO> items = JsonConvert.DeserializeObject<IEnumerable<BusinessApiDTO>>(content);

                if (items.ToList().Count > 0)
                {
                    foreach (var item in items)
                    {
                        selectResult.Add(item);
                    }
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<BusinessApiDTO>();
        }

        /// <summary>
        /// Remote search by category and name only: township and brand go out as empty values.
        /// Unlike GetBusinessAsyncApi, a null name skips the quote handling and is written as an
        /// empty value by string.Format.
        /// </summary>
        public async Task<IEnumerable<BusinessApiDTO>> GetBusinessAsyncApiByCategory(string categoryID, int pageCount, string name)
        {
            try
            {
                categoryID = categoryID == null ? "" : categoryID.ToUpper();

                if (name != null)
                {
                    if (name.Contains("'"))
                    {
                        name = name.Replace("'", "''");
                    }
                    if (name.Contains("’"))
                    {
                        name = name.Replace("’", "''");
                    }
                }

                var selectResult = new List<BusinessApiDTO>();
                bool isAppConnected = CrossConnectivity.Current.IsConnected;

                if (isAppConnected)
                {
                    return await GetBusinessFromNewAPI(selectResult, categoryID, "", name, "", itemCountPerPage * pageCount, itemCountPerPage);
                }
                return selectResult;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<BusinessApiDTO>();
        }
    }
}
