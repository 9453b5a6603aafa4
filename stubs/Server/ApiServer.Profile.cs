// Stands in for the Solmedex Web API server: the profile calls.
namespace SolmedexServer
{
    public static partial class ApiServer
    {
        private static void MapProfile(WebApplication app, Db db)
        {
        }
    }
}
