/*
 * Supplies township lists from the local database through the inherited conn, and from the remote
 * service by name and region. The local queries return one of three sets: every township in one
 * fixed division plus any township that has businesses, only that fixed division, or townships
 * whose name contains a search string regardless of case. Each query method catches exceptions,
 * sets StatusMessage and returns an empty sequence.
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
    public class TownshipRepository:BaseRepository
    {
        private const string Url = "http://api.bizlisting.example/api/Township?keyID=YOUR_API_KEY&Name={0}&regionID={1}";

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


        public async Task<IEnumerable<Townships>> GetAllTownshipAsync()
        {
            try
            {
                // The OR keeps the fixed division's townships even when they have no businesses,
                // and adds townships elsewhere that do have businesses. string.Format has no
                // placeholders here, so the text passes through unchanged.
                string rawqueryText = string.Format("SELECT * FROM Townships WHERE Division_ID='DEBA42FF-8B7D-43B1-BF2C-828D8C8416F9' "+
                                                    " OR Township_ID IN(SELECT DISTINCT Township_ID FROM Businesses) "+
                                                    " ORDER BY Name ASC");

                return await conn.QueryAsync<Townships>(rawqueryText);
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<Townships>();
        }

        public async Task<IEnumerable<Townships>> GetYDTspAsync()
        {
            try
            {
                // Same fixed Division_ID as above, without the business-based additions, ordered
                // by name.
                string rawqueryText = string.Format("SELECT * FROM Townships WHERE Division_ID='DEBA42FF-8B7D-43B1-BF2C-828D8C8416F9' " +
                                                    " ORDER BY Name ASC");

                return await conn.QueryAsync<Townships>(rawqueryText);
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<Townships>();
        }

        public async Task<IEnumerable<Townships>> GetTownshipAsyncByName(string name)
        {
            try
            {
                // Both sides are upper-cased, so a search for "ab" matches names containing "AB"
                // or "Ab".
                return await conn.Table<Townships>().Where(v => v.Name.ToUpper().Contains(name.ToUpper())).ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
            }

            return Enumerable.Empty<Townships>();
        }

		/// <summary>
		/// Empty arguments are sent as empty query values, so both parameters are always present;
		/// non-empty ones are percent-escaped. The result uses the Township type, which differs
		/// from the local Townships rows.
		/// </summary>
		public async Task<IEnumerable<Township>> GetAllTownshipsAsyncApi(string tspName, string regID)
		{
			try
			{
				HttpClient httpClient = CreateHttpClient();
				string content = await httpClient.GetStringAsync(string.Format(Url, (string.IsNullOrEmpty(tspName) ? "": Uri.EscapeDataString(tspName)), (string.IsNullOrEmpty(regID) ? "" : Uri.EscapeDataString(regID))));
				return JsonConvert.DeserializeObject<IEnumerable<Township>>(content);
			}
			catch (Exception ex)
			{
				StatusMessage = string.Format("Failed to retrieve data. {0}", ex.Message);
			}

			return Enumerable.Empty<Township>();
		}
    }
}
