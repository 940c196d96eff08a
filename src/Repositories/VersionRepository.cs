/*
 * Fetches the API's current version record. GetVersion returns the deserialised YDVersion when the
 * device is online and the call succeeds. When offline, or on any error, it returns an empty
 * YDVersion whose Version is null, and it sets StatusMessage only for errors.
 */
using BralaVex.Model;

using System;
using System.Linq;
using System.Threading.Tasks;

using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace BralaVex.Repositories 
{
    public class VersionRepository
    {
        /// <summary>
        /// Show the status message when get data from Server.
        /// </summary>
        public string StatusMessage { get; set; }

        const string Url = "http://api.directory.example/api/keyID=YOUR_KEY_ID/version";
        /// <summary>
        /// GetVersion
        /// </summary>
        /// <returns></returns>
        public async Task<YDVersion> GetVersion()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    var client = CreateHttpClient();
                    var response = await client.GetStringAsync(Url);
                    // A JSON body of null deserialises to null, which is returned as it is.
                    return   JsonConvert.DeserializeObject<YDVersion>(response);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return new YDVersion();
        }

        //  HelperMethods  START
        private HttpClient CreateHttpClient()
        {
            // A new client per call, set to ask for JSON responses.
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }
        //  HelperMethods  END
    }
}
