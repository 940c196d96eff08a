/*
 * HTTP helpers that request JSON from the API, and each call makes its own HttpClient. GetAsync
 * deserialises a response into T and returns a new T on any failure. basicAuthTask sends
 * credentials built from the search values. GetSearchResultAsync builds a search request relative
 * to a given base URL and returns either the body or the status reason phrase.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using BralaVex.Model;
using System.Net;

namespace BralaVex.Repositories
{
    public class APIServiceRepository
    {

        /// <summary>
        /// Each client asks for JSON and has no base address; callers set one when they need it.
        /// </summary>
        HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }

        protected async Task<T> GetAsync<T>(string url) where T : new()
        {
            var httpClient = CreateHttpClient();

            try
            {
                // GetStringAsync throws on a non-success status, so error responses also end in
                // the catch and yield a new T.
                var response = await httpClient.GetStringAsync(url);
                // Deserialisation runs on the thread pool; a JSON body of null returns null rather
                // than a new T.
                return await Task.Run(() => JsonConvert.DeserializeObject<T>(response));
            }
            catch
            {
                // keep silent
            }

            return new T(); // empty object
        }


        public static byte[] convertStringtoByteArray(string query,string page ,string category_unique_id)
        {
            // For example, query "tea", page "2" and id "x" give "tea:2:x"; a colon inside a value
            // is not escaped.
            string combinedstring = query + ":" + page+":"+category_unique_id; 
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(combinedstring);
          
            return bytes;
        }

        public async static Task<string> basicAuthTask(string query, string page, string category_unique_id, string apiUrl)
        {

            using (var httpClient = new HttpClient())
            {
                // The joined search values are UTF-8 encoded, then Base64 encoded, and sent as
                // Basic credentials.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
              Convert.ToBase64String(convertStringtoByteArray(query, page, category_unique_id)));

                using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, apiUrl))
                {
                    httpRequestMessage.Headers.Add("ApiKey", "KeyValue");
                    // ConfigureAwait(false) lets the rest run on any thread. The body is returned
                    // whatever the status code, and network errors propagate to the caller.
                    using (HttpResponseMessage httpResponse = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(continueOnCapturedContext: false))
                    {
                        return await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
        }


        /// <summary>
        /// The relative request URL is resolved against apiUrl; the search text is escaped, so it
        /// cannot add or override parameters.
        /// </summary>
        public async Task<string> GetSearchResultAsync(string query, string page, string category_unique_id, string apiUrl)
        {
            var httpClient = CreateHttpClient();
            // Relative resolution replaces the last path segment of apiUrl unless it ends in a
            // slash: a base path "/v1/" yields "/v1/search", while "/v1" yields "/search".
            httpClient.BaseAddress = new Uri(apiUrl);
       
            HttpResponseMessage responseMessage = await httpClient.GetAsync( "search?query=" + Uri.EscapeDataString(query ?? "") + "&page=" + page + "&category_unique_id=" + category_unique_id);
             if (responseMessage.IsSuccessStatusCode)
             {

            return await responseMessage.Content.ReadAsStringAsync();
             
           
        }


        // A failed status returns the reason phrase, such as "Not Found", which callers cannot
        // tell apart from a body by type.
        return responseMessage.ReasonPhrase;
      
        }
    }
}
