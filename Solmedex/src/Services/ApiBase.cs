/*
 * Shared HTTP plumbing for every Api* class. Each public wrapper names an area, and the
 * [CallerMemberName] parameter supplies the wrapper's own name, which Url turns into the endpoint
 * path. GET calls encode an anonymous object's properties as the query string, and POST calls
 * serialize the body as JSON. Both go through ResponseAsync, which attaches a bearer token when
 * one is given, over a single static HttpClient. SendAsync throws on any non-success status, while
 * PostResponseAsync throws only on 401; ToText unwraps replies that arrive as JSON strings.
 */
using Newtonsoft.Json;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace Solmedex.Services
{
    public class ApiBase
    {
        public static string AppVersion = "1.0.0";
        /// <summary>
        /// One client serves the whole process, including ApiUsers.LoginAsync. Tokens go on each
        /// request message rather than on the client's default headers, so calls with different
        /// tokens do not share headers.
        /// </summary>
        protected static readonly HttpClient client = new HttpClient();

        public async Task<string> GetVersionAsync()
        {
            return ToText(await GetAsync("Base", null, null));
        }

        public async Task<string> GetAppFileNameAsync()
        {
            return ToText(await GetAsync("Base", null, null));
        }

        public async Task<string> GetCompanyMoneyUnitAsync(string companyId)
        {
            return ToText(await GetAsync("Base", new { companyId }, null));
        }

        public async Task<Pub_Company> SelectDefaultCompanyAsync()
        {
            // Copied into a local named companyId because GetAsync uses property names as query
            // keys, so this anonymous object produces ?companyId=...
            var companyId = Settings.Company_ID;
            return JsonConvert.DeserializeObject<Pub_Company>(await GetAsync("Base", new { companyId }, Settings.AccessToken));
        }

        public async Task<Pub_Branch> SelectBranchAsync(string branchId)
        {
            return JsonConvert.DeserializeObject<Pub_Branch>(await GetAsync("Base", new { branchId }, Settings.AccessToken));
        }

        public async Task<List<Edu_ClassRoom>> SelectClassRoomsAsync(string classId, string token)
        {
            return JsonConvert.DeserializeObject<List<Edu_ClassRoom>>(await GetAsync("Base", new { classId }, token));
        }

        public async Task<List<Pub_PhoneType>> SelectAllPhoneTypeAsync(string companyId)
        {
            return JsonConvert.DeserializeObject<List<Pub_PhoneType>>(await GetAsync("Base", new { companyId }, Settings.AccessToken));
        }

        public async Task<List<Pub_AttachmentType>> SelectAllAttachmentTypeAsync(string companyId, string kind)
        {
            return JsonConvert.DeserializeObject<List<Pub_AttachmentType>>(await GetAsync("Base", new { companyId, kind }, Settings.AccessToken));
        }

        public async Task<List<Edu_FreeExamSession>> SelectAllFreeExamSessionAsync(string freeExamId)
        {
            return JsonConvert.DeserializeObject<List<Edu_FreeExamSession>>(await GetAsync("Base", new { freeExamId }, Settings.AccessToken));
        }

        public async Task<string> UploadImage(MediaFile file, string token)
        {
            var content = new MultipartFormDataContent();
            content.Add(new StreamContent(file.GetStream()), "file", Path.GetFileName(file.Path));
            // The method name is passed explicitly because UploadImage lacks the Async suffix.
            // Left to CallerMemberName, Url would cut its last five characters and produce Upload.
            using var request = new HttpRequestMessage(HttpMethod.Post, Url("Base", "UploadImageAsync")) { Content = content };
            return ToText(await SendAsync(request, token));
        }

        protected static async Task<string> GetAsync(string area, object query, string token, [CallerMemberName] string method = null)
        {
            var url = Url(area, method);
            if (query != null)
            {
                // Properties appear in declaration order, each converted to text and
                // percent-escaped. For example, new { regId, kind } with 12 and "a b" becomes
                // ?regId=12&kind=a%20b, and a null value is sent as an empty value.
                url += "?" + string.Join("&", query.GetType().GetProperties()
                    .Select(p => p.Name + "=" + Uri.EscapeDataString(Convert.ToString(p.GetValue(query)))));
            }
            return await SendAsync(new HttpRequestMessage(HttpMethod.Get, url), token);
        }

        protected static async Task<string> PostAsync(string area, object body, string token, [CallerMemberName] string method = null)
        {
            return await SendAsync(PostRequest(area, body, method), token);
        }

        protected static async Task<HttpResponseMessage> PostResponseAsync(string area, object body, string token, [CallerMemberName] string method = null)
        {
            var response = await ResponseAsync(PostRequest(area, body, method), token);
            // Only a 401 becomes an exception, so the caller can send the user to login. Every
            // other status, including 400 and 500, is returned for the caller to check.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                response.EnsureSuccessStatusCode();
            }
            return response;
        }

        protected static string ToText(string json)
        {
            // A quoted reply such as "1" is a JSON string and is deserialized to 1 with its
            // escapes resolved. Anything else, such as a bare number or an object, is returned
            // unchanged.
            return json.StartsWith("\"") ? JsonConvert.DeserializeObject<string>(json) : json;
        }

        private static string Url(string area, string method)
        {
            // Drops the last five characters without checking them, so GetVersionAsync maps to
            // /api/Base/GetVersion. A name shorter than five characters makes Substring throw.
            return Settings.API_URL + "/api/" + area + "/" + method.Substring(0, method.Length - "Async".Length);
        }

        private static HttpRequestMessage PostRequest(string area, object body, string method)
        {
            return new HttpRequestMessage(HttpMethod.Post, Url(area, method))
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
        }

        private static async Task<HttpResponseMessage> ResponseAsync(HttpRequestMessage request, string token)
        {
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return await client.SendAsync(request);
        }

        private static async Task<string> SendAsync(HttpRequestMessage request, string token)
        {
            var response = await ResponseAsync(request, token);
            // Any non-2xx status throws HttpRequestException here, and its message includes the
            // status code that the pages search for "401".
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
