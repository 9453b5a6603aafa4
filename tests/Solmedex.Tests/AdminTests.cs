using Solmedex.CustomRenders;
using SolmedexServer;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Solmedex.Tests
{
    public class AdminTests : AppTest
    {
        public AdminTests()
        {
            LogIn("1000000001");
        }

        [Fact]
        public void DashboardShowsCompanyAndUnreadBadgeAndLogsOut()
        {
            var screen = Run("screen");
            Assert.Contains("lblCompanyName: آموزشگاه زبان نوید", screen);
            Assert.Contains("BadgeView msgBadge: 2", screen);
            Assert.Contains("== Solmedex.MainPageDetail", Run("menu خروج", "yes"));
            Assert.Equal("0", Helpers.Settings.Company_ID);
        }

        [Fact]
        public void AllBranchReportShowsCompanyTotals()
        {
            var screen = Run("tap btnAllBranch");
            Assert.Contains("تعداد دانشپذیران: 6", screen);
            Assert.Contains("تعداد ثبت نام ها: 7", screen);
            Assert.Contains("جمع پرداخت ها: 9,300,000", screen);
        }

        [Fact]
        public void BranchListPageShowsEachBranch()
        {
            var screen = Run("menu گزارش هر شعبه");
            Assert.Contains("[1] شعبه شمال | دانشپذیران: 3 | اساتید: 0 | کلاس ها: 1 | ثبت نام ها: 2 | پرداخت ها: 1,800,000", screen);
            Assert.Contains("BranchListView: 3 items", screen);
        }

        [Fact]
        public void AttendReportChangesDateWithThePicker()
        {
            Assert.Contains("AttendListView: 5 items", Run("tap btnEnExReport"));
            var screen = Run("tap entDate", "item lstYear 105", "item lstMonth 8", "item lstDay 9", "tap تایید");
            Assert.Contains("entDate: \"1405/09/10\"", screen);
            Assert.Contains("[1] فاطمه جعفری | شعبه مرکزی | خروج | 13:45", screen);
            Assert.Contains("AttendListView: 0 items", Run("tap entDate", "item lstDay 0", "tap تایید"));
        }

        [Fact]
        public void RequestCommentsUseIncomingAndOutgoingCells()
        {
            Run("tap btnRequest", "item RequestListView 1");
            var cells = Phone.Invoke(() => ((ListView)Phone.Page.FindByName("CommentListView")).TemplatedItems.ToList());
            Assert.Contains(cells, c => c is IncomingViewCell);
            Assert.Contains(cells, c => c is OutgoingViewCell);
        }

        [Fact]
        public void NewIdeaRefusesEmptyTextAndSendsIdea()
        {
            Assert.Contains("toast: متن پیشنهاد را وارد نمایید", Run("tap btnSuggestion", "tap ارسال"));
            Assert.Contains("alert: پیام: پیشنهاد شما با موفقیت ارسال شد", Run("type txtIdea کلاس آنلاین اضافه شود", "tap ارسال"));
            Assert.Contains(Data["Req_Idea"], i => i.S("Idea_Text") == "کلاس آنلاین اضافه شود" && i.S("Idea_Company_Ref") == "1");
            Assert.Contains("== Solmedex.Admin.AdminMDPageDetail", Run("yes"));
        }

        [Fact]
        public void RejectedTokenSendsUserToLogin()
        {
            Helpers.Settings.AccessToken = "expired";
            Assert.Contains("== Solmedex.Login", Run("tap btnOneBranch"));
        }
    }
}
