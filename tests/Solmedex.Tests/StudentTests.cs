/*
 * Drives the student screens for the user whose rows carry Customer_Ref 106: today's sessions, the
 * waiting list and its credit payments, free exams and their sessions, online classes and
 * registration info. Most checks combine the screen text from Run with rows in Data. One test also
 * fetches the payment gateway URL the app opened over HTTP, then adds a paid Stu_Payment row to
 * Data directly and checks that the calling page reloads its balance.
 */
using SolmedexServer;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace Solmedex.Tests
{
    public class StudentTests : AppTest
    {
        /// <summary>
        /// A script command that opens FreeExamPage bound to exam 3 with a nonzero price, which
        /// sends registration down the payment path.
        /// </summary>
        private const string Priced = "open FreeExamPage BindingContext=FreeExams{\"FreeExam_ID\":3,\"FreeExam_Price\":300000}";

        public StudentTests()
        {
            LogIn("1000000006");
        }

        [Fact]
        public void MenuOpensEachStudentPage()
        {
            // After log-in the student lands on TodaySessionsPage; "screen" prints the current
            // page without acting.
            Assert.Contains("== Solmedex.Student.TodaySessionsPage", Run("screen"));
            Assert.Contains("== Solmedex.Student.OnlineClassesPage", Run("menu کلاس های آنلاین"));
            Assert.Contains("== Solmedex.Student.WaitingListPage", Run("menu لیست انتظار"));
            Assert.Contains("== Solmedex.Student.FreeExamsPage", Run("menu آزمون های آزاد"));
        }

        [Fact]
        public void ConfirmingTodaysSessionIsStoredAndShown()
        {
            Assert.Contains("SessionsListView: 2 items", Run("screen"));
            Assert.Contains("alert: اخطار: آیا جلسه انگلیسی مقدماتی برگزار شد؟", Run("item SessionsListView 0"));
            // Once confirmed, the first row shows a marker glyph before the course name and time.
            Assert.Contains("[0] \uf00c | انگلیسی مقدماتی | 10:00", Run("yes"));
            // The confirmation is stored for session 2 and customer 106 with its Ok flag set.
            Assert.Contains(Data["Edu_SessionConfirm"], x => x.S("Session_Ref") == "2" && x.S("Customer_Ref") == "106" && x.B("Ok"));
        }

        [Fact]
        public void WaitingListOpensTheEntryAndItsPayments()
        {
            Assert.Contains("WaitingListView: 1 items", Run("menu لیست انتظار"));
            Assert.Contains("lblCourseLName: IELTS", Run("item WaitingListView 0 آیلتس"));
            var screen = Run("tab پرداخت ها");
            // The unpaid balance before any payment is 2,000,000, the base for the reload check at
            // the end.
            Assert.Contains("مانده: 2,000,000", screen);
            Assert.Contains("Button: پرداخت", screen);
        }

        [Fact]
        public async Task CreditPaymentRefusesNoAmountOpensGatewayAndCallerReloads()
        {
            Run("menu لیست انتظار", "item WaitingListView 0 آیلتس", "tab پرداخت ها", "tap پرداخت");
            // An empty amount and an amount of 0 get the same toast, and no gateway is opened.
            Assert.Contains("toast: مبلغ پرداخت را وارد نمایید", Run("tap پرداخت"));
            Assert.Contains("toast: مبلغ پرداخت را وارد نمایید", Run("type txtAmount 0", "tap پرداخت"));
            var gateway = Helpers.Settings.Web_URL + "/SStimul/Payment?kind=wait&id=1&amount=500000";
            // The amount is typed in Persian digits and reaches the gateway as 500000, together
            // with kind=wait and id=1 in the query.
            Assert.Contains("opened: " + gateway, Run("type txtAmount ۵۰۰۰۰۰", "tap پرداخت"));
            // Fetched directly, with no payment made, the gateway page reports failure, and
            // Stu_Payment still holds one row.
            Assert.Contains("پرداخت انجام نشد", await new HttpClient().GetStringAsync(gateway));
            Assert.Single(Data["Stu_Payment"]);

            ((JsonArray)Data["Stu_Payment"]).Add(new JsonObject { ["Payment_Kind"] = "wait", ["Payment_Ref"] = 1, ["Payment_Amount"] = 500000, ["Payment_IsPaid"] = true });
            Assert.Contains("مانده: 1,500,000", Run("back"));
        }

        [Fact]
        public void FreeExamsShowDetailsAndScores()
        {
            Assert.Contains("ExamsListView: 1 items", Run("menu آزمون های آزاد"));
            // The first exam's detail shows a cost of 500,000 before its results tab is opened.
            Assert.Contains("هزینه آزمون: 500,000", Run("item ExamsListView 0 آزمون تعیین سطح"));
            var screen = Run("tab نتایج آزمون");
            Assert.Contains("Label: قبول", screen);
            Assert.Contains("[0] شنیداری | 16.5", screen);
        }

        [Fact]
        public void PricedExamRegistrationLeadsToPaymentAndSecondIsRefused()
        {
            // With a price of 300000 the confirmed registration asks for the minimum tuition, and
            // the second "yes" opens the credit payment page.
            Assert.Contains("جهت تایید خودکار حداقل شهریه را پرداخت نمایید", Run(Priced, "tap ثبت نام", "yes"));
            Assert.Contains("== Solmedex.Student.CreditPaymentPage", Run("yes"));
            // The registration is stored for exam 3 and customer 106, still unconfirmed.
            Assert.Contains(Data["Edu_FreeExamDetail"], d => d.S("FreeExamDtl_FreeExam_Ref") == "3" && d.S("FreeExamDtl_Customer_Ref") == "106" && !d.B("FreeExamDtl_Ok"));
            Assert.Contains("alert: پیام: شما قبلا در این آزمون ثبت نام کرده اید", Run(Priced, "tap ثبت نام", "yes"));
            // The second, refused registration added no row, so the table still counts 3.
            Assert.Equal(3, Data["Edu_FreeExamDetail"].Count());
        }

        [Fact]
        public void ExamSessionsRegisterTheFreeOneAndSayTheFullOnesStatus()
        {
            // Exam 2 has a price of 0; its session at index 1 is listed as full.
            Assert.Contains("[1] جمعه ساعت 14 | تکمیل ظرفیت", Run("open FreeExamSessionPage _freeExam=FreeExams{\"FreeExam_ID\":2,\"FreeExam_Price\":0}"));
            // Choosing a full session only shows a toast with its status; nothing is registered.
            Assert.Contains("toast: این جلسه قابل انتخاب نمی باشد. وضعیت: تکمیل ظرفیت", Run("item SessionListView 1 تکمیل ظرفیت"));
            Assert.Contains("منتظر تایید می باشد", Run("item SessionListView 0 جمعه ساعت 10", "yes"));
            Assert.Contains("== Solmedex.Student.FreeExamDtlPage", Run("yes"));
            // The free session's registration is stored against session 1 for customer 106.
            Assert.Contains(Data["Edu_FreeExamDetail"], d => d.S("FreeExamDtl_Session_Ref") == "1" && d.S("FreeExamDtl_Customer_Ref") == "106");
        }

        [Fact]
        public void OnlineClassOpensItsRooms()
        {
            Assert.Contains("ClassesListView: 2 items", Run("menu کلاس های آنلاین"));
            Assert.Contains("[0] کلاس آنلاین شنبه", Run("item ClassesListView 0"));
        }

        [Fact]
        public void RegistrationInfoShowsItsTabsAndDownloadsThePdf()
        {
            Assert.Contains("lblRegistration_Condition: قبول", Run("open RegistrationInfo 1 1"));
            // The tap prints a line starting "downloaded: " (12 characters); the rest of that line
            // is the saved file's path.
            var path = Run("tap btnDownload").Split('\n').Single(l => l.StartsWith("downloaded: ")).Substring(12);
            // The saved file starts with a PDF header and contains the registration's text, so it
            // is a PDF and not an error body.
            Assert.StartsWith("%PDF-1.4", File.ReadAllText(path));
            Assert.Contains("(Solmedex registration 1)", File.ReadAllText(path));
            Assert.Contains("SessionListView: 2 items", Run("tap btnSession"));
            Assert.Contains("[1] دوشنبه | از 10:00 | تا 11:30", Run("back", "tab زمان کلاس"));
            Assert.Contains("PaymentsListView: 2 items", Run("tab پرداخت ها"));
            Assert.Contains("[0] میان ترم | 18", Run("tab نمرات"));
            Assert.Contains("AttendListView: 1 items", Run("tab حضور و غیاب"));
        }

        [Fact]
        public void UnconfirmedRegistrationsSessionsSaySo()
        {
            // For registration 2 the session button shows an unconfirmed-registration label
            // instead of a list.
            Assert.Contains("  Label lblNotOk: ثبت نام شما هنوز تایید نشده است", Run("open RegistrationInfo 2 2", "tap btnSession"));
        }

        [Fact]
        public void AnotherStudentsRegistrationIsNotShown()
        {
            // These arguments point at a registration that is not this student's, and the page
            // shows only a general error toast.
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", Run("open RegistrationInfo 3 1"));
        }

        [Fact]
        public void WaitPayPageAndWaitingInfoOpen()
        {
            Assert.Contains("== Solmedex.Student.WaitPayPage", Run("open WaitPayPage 1"));
            Assert.Contains("tabs: *اطلاعات | پرداخت ها", Run("open WaitingInfo"));
        }
    }
}
