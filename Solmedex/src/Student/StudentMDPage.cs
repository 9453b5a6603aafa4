/*
 * Builds the student side menu from four MainPageMenuItem entries, ids 1 to 4, each naming the
 * page type it opens, and hands them to the RoleMDPage base constructor.
 */
namespace Solmedex.Student
{
    public class StudentMDPage : RoleMDPage
    {
        public StudentMDPage() : base(
            new MainPageMenuItem { Id = 1, Title = "جلسات امروز", Icon = "ic_event.png", TargetType = typeof(TodaySessionsPage) },
            new MainPageMenuItem { Id = 2, Title = "کلاس های آنلاین", Icon = "ic_class.png", TargetType = typeof(OnlineClassesPage) },
            new MainPageMenuItem { Id = 3, Title = "لیست انتظار", Icon = "ic_list.png", TargetType = typeof(WaitingListPage) },
            new MainPageMenuItem { Id = 4, Title = "آزمون های آزاد", Icon = "ic_exam.png", TargetType = typeof(FreeExamsPage) })
        {
        }
    }
}
