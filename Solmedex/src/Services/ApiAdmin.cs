/*
 * Admin-area calls, each a thin wrapper whose method name picks the endpoint under /api/Admin. The
 * GET methods send their arguments as query keys named after the parameters and deserialize the
 * reply into the declared type. InsertIdeaAsync posts a JSON body and returns the reply as text.
 */
using Newtonsoft.Json;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solmedex.Services
{
    public class ApiAdmin : ApiBase
    {
        public async Task<long> GetAdminCompanyIDAsync(string username, string token)
        {
            return JsonConvert.DeserializeObject<long>(await GetAsync("Admin", new { username }, token));
        }

        public async Task<BranchReport> SelectCompanyReportAsync(string companyId, string token)
        {
            // Sends the same companyId query as SelectBranchReportAsync. Only the endpoint name
            // differs, and this method expects a single object rather than a list.
            return JsonConvert.DeserializeObject<BranchReport>(await GetAsync("Admin", new { companyId }, token));
        }

        public async Task<List<BranchReport>> SelectBranchReportAsync(string companyId, string token)
        {
            return JsonConvert.DeserializeObject<List<BranchReport>>(await GetAsync("Admin", new { companyId }, token));
        }

        public async Task<List<App_Attendance>> SelectCompanyAttendanceAsync(string companyId, string date, string token)
        {
            return JsonConvert.DeserializeObject<List<App_Attendance>>(await GetAsync("Admin", new { companyId, date }, token));
        }

        public async Task<List<Req_Request>> SelectCompanyRequestsAsync(string companyId, string token)
        {
            return JsonConvert.DeserializeObject<List<Req_Request>>(await GetAsync("Admin", new { companyId }, token));
        }

        public async Task<List<Req_RequestComment>> SelectRequestCommentsAsync(string requestId, string token)
        {
            return JsonConvert.DeserializeObject<List<Req_RequestComment>>(await GetAsync("Admin", new { requestId }, token));
        }

        public async Task<string> InsertIdeaAsync(Req_Idea idea, string token)
        {
            // Returns the server's text with its JSON quotes removed; NewIdeaPage treats "1" as
            // success and shows any other text.
            return ToText(await PostAsync("Admin", idea, token));
        }
    }
}
