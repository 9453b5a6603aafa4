/*
 * Teacher-area calls under /api/Teacher, covering personnel payments, department, term and class
 * lookups, timetable records, and homework. Lookups are GETs whose parameter names become query
 * keys. Inserts return the HttpResponseMessage, and only a 401 throws; updates return the reply
 * text through ToText and throw on any failure status.
 */
using Newtonsoft.Json;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solmedex.Services
{
    public class ApiTeacher : ApiBase
    {
        public async Task<List<PersonelPayment>> SelectAllPersonelPaymentAsync(string companyId, string branchId, string customerId, string token)
        {
            // Replies map onto PersonelPayment, whose state text is computed locally from
            // PersonelPayments_TeacherConfirmed.
            return JsonConvert.DeserializeObject<List<PersonelPayment>>(await GetAsync("Teacher", new { companyId, branchId, customerId }, token));
        }

        public async Task<List<PersonelPaymentDetail>> SelectPersonelPaymentDetailsAsync(string paymentId, string token)
        {
            return JsonConvert.DeserializeObject<List<PersonelPaymentDetail>>(await GetAsync("Teacher", new { paymentId }, token));
        }

        public async Task<List<Pub_Department>> SelectAllDepartmentAsync(string companyId, string branchId, string token)
        {
            return JsonConvert.DeserializeObject<List<Pub_Department>>(await GetAsync("Teacher", new { companyId, branchId }, token));
        }

        public async Task<List<Edu_Term>> SelectAllTermAsync(string companyId, string departmentId, string branchId, string token)
        {
            return JsonConvert.DeserializeObject<List<Edu_Term>>(await GetAsync("Teacher", new { companyId, departmentId, branchId }, token));
        }

        public async Task<List<Classes>> SelectAllClassesAsync(string companyId, string customerId, string departmentId, string termId, string branchId, string status, string token)
        {
            // Six filters go into the query in the order written, for example
            // ?companyId=1&customerId=2&departmentId=3&termId=4&branchId=5&status=...
            return JsonConvert.DeserializeObject<List<Classes>>(await GetAsync("Teacher", new { companyId, customerId, departmentId, termId, branchId, status }, token));
        }

        public async Task<List<OnlineClass>> SelectAllOnlineClassAsync(string customerId, string departmentId, string termId, string branchId, string token)
        {
            // Takes no companyId, unlike SelectAllClassesAsync, and the reply uses the smaller
            // OnlineClass shape.
            return JsonConvert.DeserializeObject<List<OnlineClass>>(await GetAsync("Teacher", new { customerId, departmentId, termId, branchId }, token));
        }

        public async Task<List<Model.Recipient>> SelectClassStudentsAsync(string classId, string token)
        {
            return JsonConvert.DeserializeObject<List<Model.Recipient>>(await GetAsync("Teacher", new { classId }, token));
        }

        public async Task<HttpResponseMessage> InsertTeacherTimeAsync(Edu_TeacherTime teacherTime, string token)
        {
            // Inserting and updating the same Edu_TeacherTime go to InsertTeacherTime and
            // UpdateTeacherTime and report results differently: this method returns the response
            // for its status, while the update returns text.
            return await PostResponseAsync("Teacher", teacherTime, token);
        }

        public async Task<string> UpdateTeacherTimeAsync(Edu_TeacherTime teacherTime, string token)
        {
            return ToText(await PostAsync("Teacher", teacherTime, token));
        }

        public async Task<HttpResponseMessage> InsertTeacherTimeDtlAsync(Edu_TeacherTimeDtl teacherTimeDtl, string token)
        {
            return await PostResponseAsync("Teacher", teacherTimeDtl, token);
        }

        public async Task<string> UpdateTeacherTimeDtlAsync(Edu_TeacherTimeDtl teacherTimeDtl, string token)
        {
            return ToText(await PostAsync("Teacher", teacherTimeDtl, token));
        }

        public async Task<HttpResponseMessage> InsertHomeworkFeedbackAsync(Edu_HomeWorkFeedback feedback, string token)
        {
            // The feedback object is the whole JSON body; check the returned StatusCode for
            // failures other than a 401.
            return await PostResponseAsync("Teacher", feedback, token);
        }

        public async Task<HttpResponseMessage> InsertHomeworkFileAsync(Edu_HomeWorkFile homeworkFile, string token)
        {
            return await PostResponseAsync("Teacher", homeworkFile, token);
        }
    }
}
