/*
 * Gives staff a side menu of two items, opening PaymentsPage and GPSAttendTabPage, by passing them
 * to the RoleMDPage base constructor.
 */
using Solmedex.Teacher;
using Solmedex.Views;

namespace Solmedex.Staff
{
    public class StaffMDPage : RoleMDPage
    {
        public StaffMDPage() : base(
            new MainPageMenuItem { Id = 1, Title = "حقوق و دستمزد", Icon = "ic_payment.png", TargetType = typeof(PaymentsPage) },
            new MainPageMenuItem { Id = 3, Title = "حضور و غیاب", Icon = "ic_location.png", TargetType = typeof(GPSAttendTabPage) })
        {
        }
    }
}
