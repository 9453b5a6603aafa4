/*
 * Gives teachers three menu items, opening PaymentsPage, OnlineClassesPage and GPSAttendTabPage,
 * passed to the RoleMDPage base constructor.
 */
using Xamarin.Forms;

namespace Solmedex.Templates
{
    /// <summary>
    /// An empty ContentView subclass that adds no members or behaviour.
    /// </summary>
    public class TeacherTemplate : ContentView
    {
    }
}
