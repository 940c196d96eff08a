/*
 * Pages through news items from the remote service, optionally filtered by category, and fetches a
 * single item's detail, each as a JSON array of NewsList. Every call checks connectivity first and
 * returns an empty sequence when offline. Request and deserialization errors are not caught here.
 * Page numbers start at zero and are converted to a skip count.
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
    public class NewsRepository
    {
        /// <summary>
        /// Page size for both list calls. pageNo 3 skips 30 items and takes the next 10.
        /// </summary>
        const int itemCountPerPage = 10;
        private const string Url = "http://api.bizlisting.example/api/keyID=YOUR_API_KEY/news/{0}/{1}";
        private const string Url_ByCatId = "http://api.bizlisting.example/api/keyID=YOUR_API_KEY/news/{0}/{1}/{2}";
        private const string Url_Detail = "http://api.bizlisting.example/api/keyID=YOUR_API_KEY/items/{0}";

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

        public async Task<IEnumerable<NewsList>> GetAll(int pageNo)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                HttpClient httpClient = CreateHttpClient();
                int skip = itemCountPerPage * pageNo;
				string content = await httpClient.GetStringAsync(string.Format(Url, skip.ToString(), itemCountPerPage.ToString()));
                return JsonConvert.DeserializeObject<IEnumerable<NewsList>>(content);
            }
            else
            {
                return Enumerable.Empty<NewsList>();
            }
        }

        /// <summary>
        /// The category id fills the first segment as given, followed by the skip and take counts.
        /// For example, pageNo 1 fills the segments with the id, then 10, then 10.
        /// </summary>
        public async Task<IEnumerable<NewsList>> GetAllByCategoryId(string cat_Id, int pageNo)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                HttpClient httpClient = CreateHttpClient();
                int numOfSkip = itemCountPerPage * pageNo;
				string content = await httpClient.GetStringAsync(string.Format(Url_ByCatId, cat_Id, numOfSkip.ToString(), itemCountPerPage.ToString()));
                return JsonConvert.DeserializeObject<IEnumerable<NewsList>>(content);
            }
            else
            {
                return Enumerable.Empty<NewsList>();
            }
        }

        /// <summary>
        /// The detail response is also deserialized as a sequence, so callers read the item from
        /// the returned collection. The id is inserted into the path as given.
        /// </summary>
        public async Task<IEnumerable<NewsList>> GetAllDetail(string item_Id)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
				HttpClient httpClient = CreateHttpClient();
				string content = await httpClient.GetStringAsync(string.Format(Url_Detail, item_Id));
                return JsonConvert.DeserializeObject<IEnumerable<NewsList>>(content);
            }
            else
            {
                return Enumerable.Empty<NewsList>();
            }
        }

        private HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }
    }
}
