using Solmedex.Views;

namespace Solmedex.Teacher
{
    /// <summary>
    /// Teacher menu in Id order: payments, online classes and GPS attendance. Each item opens the
    /// page named in its TargetType.
    /// </summary>
    public class TeacherMDPage : RoleMDPage
    {
        public TeacherMDPage() : base(
            new MainPageMenuItem { Id = 1, Title = "حقوق و دستمزد", Icon = "ic_payment.png", TargetType = typeof(PaymentsPage) },
            new MainPageMenuItem { Id = 2, Title = "کلاس های آنلاین", Icon = "ic_class.png", TargetType = typeof(OnlineClassesPage) },
            new MainPageMenuItem { Id = 3, Title = "حضور و غیاب", Icon = "ic_location.png", TargetType = typeof(GPSAttendTabPage) })
        {
        }
    }
}
