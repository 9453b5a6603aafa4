// Stands in for the Solmedex Web API server: the teacher calls.
namespace SolmedexServer
{
    public static partial class ApiServer
    {
        private static void MapTeacher(WebApplication app, Db db)
        {
        }
    }
}
