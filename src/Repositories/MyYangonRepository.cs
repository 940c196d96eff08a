/*
 * Downloads a list of events for a name and a date from a JSON endpoint when the device is online,
 * and returns an empty sequence when it is offline. Both arguments are placed into the two path
 * segments as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BralaVex.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace BralaVex.Repositories
{
    public class MyYangonRepository
    {
        private const string Url = "http://api.cityevents.example/{0}/{1}";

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
        /// Only the connectivity check guards this call. Nothing is caught, so a failed request or
        /// malformed JSON surfaces through the awaited task.
        /// </summary>
        public async Task<IEnumerable<MyYangonEvent>> GetAll(string name, string date)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
				HttpClient httpClient = CreateHttpClient();
				string content = await httpClient.GetStringAsync(string.Format(Url, name, date));
                return JsonConvert.DeserializeObject<IEnumerable<MyYangonEvent>>(content);
            }
            else
            {
                return Enumerable.Empty<MyYangonEvent>();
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
