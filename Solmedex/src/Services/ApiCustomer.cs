/*
 * Customer-area calls under /api/Customer, where each method name minus its Async suffix is the
 * endpoint name; isCustomerTeacherAsync therefore reaches isCustomerTeacher, keeping its lowercase
 * first letter. Reads are GETs whose parameter names become query keys. Writes either return the
 * raw HttpResponseMessage, throwing only on a 401, or return the reply text through ToText,
 * throwing on any failure status.
 */
using Newtonsoft.Json;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solmedex.Services
{
    public class ApiCustomer : ApiBase
    {
        public async Task<bool> isCustomerTeacherAsync(string branchId, string customerId, string token)
        {
            return JsonConvert.DeserializeObject<bool>(await GetAsync("Customer", new { branchId, customerId }, token));
        }

        public async Task<List<Pub_Company>> SelectCustomerCompanyAsync(string userId, string token)
        {
            return JsonConvert.DeserializeObject<List<Pub_Company>>(await GetAsync("Customer", new { userId }, token));
        }

        public async Task<List<Pub_Branch>> SelectAllCustomerBranchAsync(string username, long companyId, string token)
        {
            return JsonConvert.DeserializeObject<List<Pub_Branch>>(await GetAsync("Customer", new { username, companyId }, token));
        }

        public async Task<List<Pub_Branch>> SelectAllCustomerBranchWithKindAsync(string username, long companyId, string token, string kind)
        {
            // The same call as SelectAllCustomerBranchAsync plus a kind key, but it goes to a
            // separate endpoint because the method name differs.
            return JsonConvert.DeserializeObject<List<Pub_Branch>>(await GetAsync("Customer", new { username, companyId, kind }, token));
        }

        public async Task<HttpResponseMessage> ConfirmPaymentAsync(string paymentId, string state, string token, string description)
        {
            // Only a 401 throws, so the caller must check StatusCode itself for other failures.
            // The three values go out as one JSON object with paymentId, state and description.
            return await PostResponseAsync("Customer", new { paymentId, state, description }, token);
        }

        public async Task<HttpResponseMessage> InsertAttendanceAsync(App_Attendance attendance, string token)
        {
            return await PostResponseAsync("Customer", attendance, token);
        }

        public async Task<List<App_Attendance>> SelectAllAppAttendanceAsync(string branchId, string customerId, string date, string all, string token)
        {
            return JsonConvert.DeserializeObject<List<App_Attendance>>(await GetAsync("Customer", new { branchId, customerId, date, all }, token));
        }

        public async Task<string> RefreshDeviceTokenAsync(Pub_NotificationDevice device, string token)
        {
            return ToText(await PostAsync("Customer", device, token));
        }

        public async Task<string> UpdateCustomerPicAsync(string customerId, string fileName, string token)
        {
            return ToText(await PostAsync("Customer", new { customerId, fileName }, token));
        }

        public async Task<Pub_CustomerPhoneRel> SelectCustomerPhoneAsync(string customerPhoneRelId, string token)
        {
            return JsonConvert.DeserializeObject<Pub_CustomerPhoneRel>(await GetAsync("Customer", new { customerPhoneRelId }, token));
        }

        public async Task<string> SaveCustomerPhoneAsync(string customerId, CustomerPhone phone, string token)
        {
            // Wrapping both values in an anonymous object nests the phone: the body is
            // {"customerId": ..., "phone": {...}}, not the phone's fields at the top level.
            return ToText(await PostAsync("Customer", new { customerId, phone }, token));
        }

        public async Task<Pub_EducationHistory> SelectEducationHistoryAsync(string educationHistoryId, string token)
        {
            return JsonConvert.DeserializeObject<Pub_EducationHistory>(await GetAsync("Customer", new { educationHistoryId }, token));
        }

        public async Task<string> SaveEducationHistoryAsync(Pub_EducationHistory history, string token)
        {
            return ToText(await PostAsync("Customer", history, token));
        }

        public async Task<string> SaveCustomerAttachmentAsync(CustomerAttachment attachment, string token)
        {
            return ToText(await PostAsync("Customer", attachment, token));
        }
    }
}
