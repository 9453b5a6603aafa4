/*
 * Student-area calls under /api/Student. Each method's name minus Async is its endpoint, so reads
 * that send identical queries still reach different endpoints and parse different shapes;
 * SelectRegPaymentsAsync, SelectRegScoresAsync and SelectRegAttendanceAsync all send only regId.
 * The GETs deserialize straight into the declared type. The POSTs return the HttpResponseMessage,
 * which throws only on a 401 and leaves every other status to the caller.
 */
using Newtonsoft.Json;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solmedex.Services
{
    public class ApiStudent : ApiBase
    {
        public async Task<HttpResponseMessage> SaveHomeworkStudentFileAsync(Edu_HomeWorkStudentFile homeworkStudentFile, string token)
        {
            // The whole Edu_HomeWorkStudentFile becomes the JSON body. Success must be read from
            // the returned StatusCode, since only a 401 throws.
            return await PostResponseAsync("Student", homeworkStudentFile, token);
        }

        public async Task<List<ClassSessionStudents>> SelectTodaySessionsAsync(string customerId, string branchId, string token)
        {
            // The query keys follow the parameter order: ?customerId=...&branchId=...
            return JsonConvert.DeserializeObject<List<ClassSessionStudents>>(await GetAsync("Student", new { customerId, branchId }, token));
        }

        public async Task<HttpResponseMessage> SessionConfirmAsync(string sessionId, string check, string token)
        {
            // The body is {sessionId, check}, and both values travel as JSON strings because the
            // parameters are strings.
            return await PostResponseAsync("Student", new { sessionId, check }, token);
        }

        public async Task<List<ClassSessionStudents>> SelectClassSessionsAsync(string classId, string token)
        {
            return JsonConvert.DeserializeObject<List<ClassSessionStudents>>(await GetAsync("Student", new { classId }, token));
        }

        public async Task<List<Edu_ClassTime>> SelectClassTimesAsync(string regId, string kind, string token)
        {
            return JsonConvert.DeserializeObject<List<Edu_ClassTime>>(await GetAsync("Student", new { regId, kind }, token));
        }

        public async Task<List<WaitingList>> SelectAllWaitingListAsync(string customerId, string branchId, string token)
        {
            return JsonConvert.DeserializeObject<List<WaitingList>>(await GetAsync("Student", new { customerId, branchId }, token));
        }

        public async Task<WaitingList> SelectWaitingListAsync(string waitId, string token)
        {
            // Returns one WaitingList for waitId; SelectWaitPaymentsAsync sends the same key to a
            // different endpoint to get its payments.
            return JsonConvert.DeserializeObject<WaitingList>(await GetAsync("Student", new { waitId }, token));
        }

        public async Task<List<Edu_Payment>> SelectWaitPaymentsAsync(string waitId, string token)
        {
            return JsonConvert.DeserializeObject<List<Edu_Payment>>(await GetAsync("Student", new { waitId }, token));
        }

        public async Task<List<FreeExamDetails>> SelectAllFreeExamDetailsAsync(string customerId, string branchId, string freeExamId, string sessionId, string token)
        {
            // Four keys go into the query, for example
            // ?customerId=3&branchId=2&freeExamId=9&sessionId=4; a null argument is sent as an
            // empty value.
            return JsonConvert.DeserializeObject<List<FreeExamDetails>>(await GetAsync("Student", new { customerId, branchId, freeExamId, sessionId }, token));
        }

        public async Task<FreeExamDetails> SelectFreeExamDetailsAsync(string detailId, string token)
        {
            return JsonConvert.DeserializeObject<FreeExamDetails>(await GetAsync("Student", new { detailId }, token));
        }

        public async Task<List<Edu_Payment>> SelectExamPaymentsAsync(string customerId, string branchId, string detailId, string token)
        {
            return JsonConvert.DeserializeObject<List<Edu_Payment>>(await GetAsync("Student", new { customerId, branchId, detailId }, token));
        }

        public async Task<int> SelectFreeExamConditionAsync(string detailId, string token)
        {
            // The reply must be a bare JSON integer, and its meaning is left to the caller.
            return JsonConvert.DeserializeObject<int>(await GetAsync("Student", new { detailId }, token));
        }

        public async Task<List<Edu_Score>> SelectFreeExamScoresAsync(string freeExamId, string detailId, string token)
        {
            return JsonConvert.DeserializeObject<List<Edu_Score>>(await GetAsync("Student", new { freeExamId, detailId }, token));
        }

        public async Task<HttpResponseMessage> RegisterExamAsync(string customerId, string branchId, string id, string kind, string token)
        {
            // Unlike the GETs, the four values go in a JSON body {customerId, branchId, id, kind}
            // rather than a query.
            return await PostResponseAsync("Student", new { customerId, branchId, id, kind }, token);
        }

        public async Task<List<RegistrationStudent>> SelectAllOnlineClassAsync(string customerId, string branchId, string token)
        {
            // Has the same name as ApiTeacher.SelectAllOnlineClassAsync, but the area makes the
            // URL /api/Student/SelectAllOnlineClass. The reply is parsed as RegistrationStudent
            // items, not OnlineClass.
            return JsonConvert.DeserializeObject<List<RegistrationStudent>>(await GetAsync("Student", new { customerId, branchId }, token));
        }

        public async Task<RegistrationStudent> GetRegistrationAsync(string regId, string token)
        {
            return JsonConvert.DeserializeObject<RegistrationStudent>(await GetAsync("Student", new { regId }, token));
        }

        public async Task<List<Edu_Payment>> SelectRegPaymentsAsync(string regId, string token)
        {
            return JsonConvert.DeserializeObject<List<Edu_Payment>>(await GetAsync("Student", new { regId }, token));
        }

        public async Task<List<Edu_Score>> SelectRegScoresAsync(string regId, string token)
        {
            return JsonConvert.DeserializeObject<List<Edu_Score>>(await GetAsync("Student", new { regId }, token));
        }

        public async Task<List<Attendance>> SelectRegAttendanceAsync(string regId, string token)
        {
            return JsonConvert.DeserializeObject<List<Attendance>>(await GetAsync("Student", new { regId }, token));
        }
    }
}
