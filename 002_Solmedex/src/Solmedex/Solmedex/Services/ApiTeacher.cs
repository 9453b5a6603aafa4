namespace Solmedex.Services
{
    public class ApiTeacher : ApiBase
    {
    }
}
