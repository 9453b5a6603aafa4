namespace Solmedex.Services
{
    public class ApiStudent : ApiBase
    {
    }
}
