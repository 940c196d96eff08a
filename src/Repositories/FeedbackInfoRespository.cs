/*
 * Submits a feedback or free-listing entry to the remote service as a GET request whose four path
 * segments carry the name, emails, remark and platform, then deserializes the returned
 * FreeListingID. The class does not derive from BaseRepository and declares its own StatusMessage.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Plugin.Connectivity;
using BralaVex.Model;

namespace BralaVex.Repositories
{
    public class FeedbackInfoRespository
    {
        private const string Url = "http://api.bizlisting.example/api/keyID=YOUR_API_KEY/{0}/{1}/{2}/{3}";

        public string StatusMessage { get; set; }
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
        /// Offline, no request is made and a new FreeListingID is returned. The same default comes
        /// back on failure, with the error recorded in StatusMessage.
        /// </summary>
        public async Task<FreeListingID> InsertFreeListing(FeedbackInfo fbInfo)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
					HttpClient httpClient = CreateHttpClient();
					string content = await httpClient.GetStringAsync(string.Format(Url, EscapeSegment(fbInfo.name), EscapeSegment(fbInfo.emails), EscapeSegment(fbInfo.remark), EscapeSegment(fbInfo.user_platform)));
                    return JsonConvert.DeserializeObject<FreeListingID>(content);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return new FreeListingID();
        }

        /// <summary>
        /// Null and empty values pass through unchanged, and string.Format writes them as an empty
        /// segment, leaving adjacent slashes. Other values are percent-encoded, so a slash or space
        /// in free text cannot split a segment.
        /// </summary>
        private static string EscapeSegment(string value)
        {
            return string.IsNullOrEmpty(value) ? value : Uri.EscapeDataString(value);
        }

    }
}
