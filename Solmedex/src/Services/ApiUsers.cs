/*
 * User and session calls. LoginAsync exchanges the stored credentials for a bearer token at the
 * /token endpoint, and GetNewTokenAsync stores that token and its expiry in Settings. The
 * remaining wrappers query /api/Users for company and branch counts and IDs, module flags,
 * profile-edit permissions and the message inbox. The profile checks read the token from Settings
 * instead of taking it as a parameter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solmedex.Services
{
    public class ApiUsers : ApiBase
    {
        public async Task<string> LoginAsync(string username, string password)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", username },
                { "password", password },
            });
            // Goes to /token rather than an /api path and skips EnsureSuccessStatusCode. An error
            // reply's body is therefore returned like a success, and the caller must inspect it.
            var response = await client.PostAsync(Settings.API_URL + "/token", form);
            return await response.Content.ReadAsStringAsync();
        }

        public async Task GetNewTokenAsync()
        {
            var json = JObject.Parse(await LoginAsync(Settings.Username, Settings.Password));
            var accessToken = json.Value<string>("access_token");
            // A reply without access_token, such as a rejected login, leaves the stored token and
            // expiry unchanged.
            if (!string.IsNullOrEmpty(accessToken))
            {
                Settings.AccessToken = accessToken;
                // The expiry is stored in UTC as now plus expires_in seconds; an expires_in of
                // 3600 sets it one hour ahead.
                Settings.AccessTokenExpiration = DateTime.UtcNow.AddSeconds(json.Value<int>("expires_in"));
            }
        }

        public async Task<int> getUserCompanyCountAsync(string userId, string token)
        {
            // getUserCompanyCountAsync and getUserCompanyIDAsync send the same userId query; their
            // lowercase method names become the endpoint names getUserCompanyCount and
            // getUserCompanyID.
            return JsonConvert.DeserializeObject<int>(await GetAsync("Users", new { userId }, token));
        }

        public async Task<long> getUserCompanyIDAsync(string userId, string token)
        {
            return JsonConvert.DeserializeObject<long>(await GetAsync("Users", new { userId }, token));
        }

        public async Task<int> getUserBranchCountAsync(string userId, long companyId, string token)
        {
            return JsonConvert.DeserializeObject<int>(await GetAsync("Users", new { userId, companyId }, token));
        }

        public async Task<long> getUserBranchIDAsync(string userId, long companyId, string token)
        {
            return JsonConvert.DeserializeObject<long>(await GetAsync("Users", new { userId, companyId }, token));
        }

        public async Task<AppModules> SelectModulesAsync(string companyId, string token)
        {
            return JsonConvert.DeserializeObject<AppModules>(await GetAsync("Users", new { companyId }, token));
        }

        public async Task<string> TeacherCanEditProfileAsync()
        {
            return ToText(await GetAsync("Users", null, Settings.AccessToken));
        }

        public async Task<string> PersonelCanEditProfileAsync()
        {
            return ToText(await GetAsync("Users", null, Settings.AccessToken));
        }

        public async Task<string> StudentCanEditProfileAsync()
        {
            return ToText(await GetAsync("Users", null, Settings.AccessToken));
        }

        public async Task<int> SelectUserMessagesCountAsync(string userId, string type, string companyId, string branchId, string isRead, string token)
        {
            return JsonConvert.DeserializeObject<int>(await GetAsync("Users", new { userId, type, companyId, branchId, isRead }, token));
        }

        public async Task<List<Pub_MessageUser>> SelectUserMessagesAsync(string pageNumber, string pageSize, string userId, string type, string companyId, string branchId, string token)
        {
            // pageNumber and pageSize are strings sent as-is in the query, ahead of the filters.
            return JsonConvert.DeserializeObject<List<Pub_MessageUser>>(await GetAsync("Users", new { pageNumber, pageSize, userId, type, companyId, branchId }, token));
        }

        public async Task<string> DeleteMessageUserAsync(string messageUserId, string token)
        {
            return ToText(await PostAsync("Users", new { messageUserId }, token));
        }

        public async Task<string> SendPasswordAsync(string nationalCode)
        {
            // Passes a null token, so the request goes out without an Authorization header.
            return ToText(await PostAsync("Users", new { nationalCode }, null));
        }
    }
}
