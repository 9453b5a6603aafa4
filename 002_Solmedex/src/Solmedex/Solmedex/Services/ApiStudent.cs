using Solmedex.Model.Tables;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solmedex.Services
{
    public class ApiStudent : ApiBase
    {
        public async Task<HttpResponseMessage> SaveHomeworkStudentFileAsync(Edu_HomeWorkStudentFile homeworkStudentFile, string token)
        {
            return await PostResponseAsync("Student", homeworkStudentFile, token);
        }
    }
}
