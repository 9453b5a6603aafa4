using Plugin.Settings;
using Solmedex.Services;
using Xamarin.Essentials;
using Xunit;

namespace Solmedex.Tests
{
    public class LoginTests : AppTest
    {
        [Fact]
        public void StartShowsPublicShellAndHelpOpensItsAddress()
        {
            Assert.Contains("menu of MainPage: پیشخوان | ورود | راهنما | خروج", FirstScreen);
            Assert.Contains("Button btnLogin", FirstScreen);
            Assert.Contains("opened: " + Helpers.Settings.Web_URL + "/Help/App/index.html", Run("menu راهنما"));
        }

        [Fact]
        public void EmptyFieldsAndWrongPasswordAreRefused()
        {
            Assert.Contains("toast: کد ملی یا نام کاربری را وارد نمایید", Run("tap btnLogin", "tap ورود"));
            Assert.Contains("toast: رمز خود را وارد نمایید", Run("type EntryNCode 1000000001", "tap ورود"));
            Assert.Contains("toast: کد ملی یا رمز اشتباه است", Run("type EntryPassword 654321", "tap ورود"));
        }

        [Theory]
        [InlineData("۱۰۰۰۰۰۰۰۰۱", "menu of AdminMDPage")]
        [InlineData("1000000002", "alert: پیام: ماٰژول مدیریت فعال نمی باشد")]
        [InlineData("1000000003", "\n  Grid gridType")]
        [InlineData("1000000004", "menu of TeacherMDPage")]
        [InlineData("1000000005", "menu of StaffMDPage")]
        [InlineData("1000000006", "menu of StudentMDPage")]
        [InlineData("1000000007", "آموزشگاه زبان نوید, 1: موسسه آموزشی پارسه")]
        [InlineData("1000000008", "شعبه مرکزی, 1: شعبه غرب")]
        [InlineData("1000000009", "alert: پیام: ماٰژول دانشپذیران فعال نمی باشد")]
        [InlineData("1000000010", "alert: خطا: شما دسترسی به نرم افزار ندارید")]
        public void EachRoleGoesWhereLoginSends(string nationalCode, string expected)
        {
            Assert.Contains(expected, LogIn(nationalCode));
        }

        [Fact]
        public void OtherServerVersionAsksForTheNewApp()
        {
            ApiBase.AppVersion = "0.9";
            try
            {
                Assert.Contains("alert: اخطار مهم: لطفا نسخه جدید نرم افزار را دانلود نمایید", LogIn("1000000001"));
            }
            finally
            {
                ApiBase.AppVersion = "1.0.0";
            }
        }

        [Fact]
        public void OfflineLoginSaysSo()
        {
            Connectivity.NetworkAccess = NetworkAccess.None;
            try
            {
                Assert.Contains("toast: اینترنت شما قطع است", LogIn("1000000001"));
            }
            finally
            {
                Connectivity.NetworkAccess = NetworkAccess.Internet;
            }
        }

        [Fact]
        public void ForgottenPasswordIsSentToKnownCodeOnly()
        {
            Run("tap btnLogin", "tap lblForgetPass");
            Assert.Contains("toast: کد ملی را وارد نمایید", Run("tap ارسال رمز"));
            Assert.Contains("alert: پیام: کد ملی در سیستم ثبت نشده است", Run("type EntryNCode 123", "tap ارسال رمز"));
            Assert.Contains("alert: پیام: رمز عبور برای شما پیامک شد", Run("yes", "type EntryNCode ۱۰۰۰۰۰۰۰۰۴", "tap ارسال رمز"));
            Assert.Contains("== Solmedex.Login", Run("yes"));
        }

        [Fact]
        public void SelectBranchChoosesRoleAndBranchAndLogsOut()
        {
            LogIn("1000000003");
            Assert.Equal("", CrossSettings.Current.GetValueOrDefault("Password", ""));
            Assert.Equal("تومان", Helpers.Settings.MoneyUnitText);
            Assert.Contains("alert: خطا: مرکز یا شعبه انتخاب نشده است", Run("tap ادامه"));
            Assert.Contains("{0: شعبه مرکزی}", Run("yes", "tap btnTeacher"));
            Assert.Equal("تومان", Helpers.Settings.MoneyUnitText);
            Assert.Contains("menu of TeacherMDPage", Run("pick pickerBranch 0", "tap ادامه"));
            Assert.Equal("11", Helpers.Settings.Branch_ID);
            Assert.Equal("2", Helpers.Settings.RoleKind);

            App.ClearSettings(true);
            LogIn("1000000007");
            Assert.Contains("menu of MainPage", Run("tap خروج از ناحیه کاربری", "yes"));
            Assert.Equal("", Helpers.Settings.AccessToken);
        }

        [Fact]
        public void SelectBranchRefusesAModuleThatIsOff()
        {
            LogIn("1000000011");
            Assert.Contains("alert: پیام: ماٰژول دانشپذیران فعال نمی باشد", Run("pick pickerBranch 1", "tap ادامه"));
        }

        [Fact]
        public void RolePageOpensItsMenuPagesAndLogsOut()
        {
            LogIn("1000000006");
            Assert.Contains("menu of StudentMDPage: جلسات امروز | کلاس های آنلاین | لیست انتظار | آزمون های آزاد | پیام ها | خروج", Run("menu پیام ها"));
            Assert.Contains("tabs: *ارسالی | سطل زباله", Run("screen"));
            Assert.Contains("== Solmedex.MainPageDetail", Run("menu خروج", "yes"));
            Assert.Equal("", Helpers.Settings.AccessToken);
        }
    }
}
