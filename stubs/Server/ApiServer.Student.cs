// Stands in for the Solmedex Web API server: the student calls.
namespace SolmedexServer
{
    public static partial class ApiServer
    {
        private static void MapStudent(WebApplication app, Db db)
        {
        }
    }
}
