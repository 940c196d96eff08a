/*
 * Fetches the latest currency exchange rates from a fixed JSON endpoint and deserializes them into
 * a CurrencyAPIResult. On any failure the error text goes into the inherited StatusMessage and an
 * empty result object is returned.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Plugin.Connectivity;
using BralaVex.Model;

namespace BralaVex.Repositories
{
    public class ExchangeRateRepository :BaseRepository
    {
        private const string Url = "http://forex.cbm.gov.mm/api/latest";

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

        private HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }

        /// <summary>
        /// Connectivity is not checked first. Offline, the request fails, is caught, and a new
        /// CurrencyAPIResult comes back instead of an exception reaching the caller.
        /// </summary>
        public async Task<CurrencyAPIResult> GetLatestCER_FromAPI()
        {
            try
            {
                var httpClient = CreateHttpClient();
				var content = await httpClient.GetStringAsync(Url);
                return JsonConvert.DeserializeObject<CurrencyAPIResult>(content);                
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return new CurrencyAPIResult();
        }
    }
}
