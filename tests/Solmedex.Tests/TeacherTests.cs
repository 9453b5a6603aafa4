/*
 * Drives the teacher screens for one user and the staff menu for a second: role menus, salary
 * confirmation and rejection, choosing class recipients, online classes, free time ranges and
 * their day details, GPS attendance, homework uploads and the score page. Checks combine Run's
 * screen text with Data rows, plus the geolocator's listening flag and an uploaded file read back
 * over HTTP. The salary test keeps one Data row across later commands and reads it again, relying
 * on Data returning the row that the app's saves update. Popups report their outcome through the
 * "result:" line, and cancelling gives null or false depending on the popup.
 */
using SolmedexServer;
using System.IO;
using System.Linq;
using Xunit;

namespace Solmedex.Tests
{
    public class TeacherTests : AppTest
    {
        public TeacherTests()
        {
            LogIn("1000000004");
        }

        [Fact]
        public void RoleMenusHoldTheirPages()
        {
            // The teacher lands on PaymentsPage with a five-entry menu.
            var screen = Run("screen");
            Assert.Contains("== Solmedex.Teacher.PaymentsPage", screen);
            Assert.Contains("menu of TeacherMDPage: حقوق و دستمزد | کلاس های آنلاین | حضور و غیاب | پیام ها | خروج", screen);
            Run("menu خروج", "yes");
            // After leaving through the exit entry, another user logs in and gets the staff menu,
            // which has no online classes entry.
            Assert.Contains("menu of StaffMDPage: حقوق و دستمزد | حضور و غیاب | پیام ها | خروج", LogIn("1000000005"));
        }

        [Fact]
        public void SalaryIsConfirmedAndRejectedWithAReason()
        {
            Assert.Contains("حقوق نهایی: 62,000,000", Run("screen"));
            Assert.Contains("[1] اضافه کار | 4,000,000", Run("item PaymentsListView 1 Frame"));
            // Rejecting without a reason is refused before anything is saved.
            Assert.Contains("alert: خطا: علت عدم تایید را وارد نمایید", Run("tap عدم تایید", "tap ثبت"));
            // With a reason the rejection is saved, and the typed text becomes the payment's
            // description.
            Assert.Contains("alert: پیام: عدم تایید محاسبه حقوق شما با موفقیت ثبت شد", Run("yes", "type entDesc مبلغ کم است", "tap ثبت", "yes"));
            var payment = Data["Pub_PersonelPayment"].Single(p => p.L("PersonelPayments_ID") == 2);
            Assert.Equal("مبلغ کم است", payment.S("PersonelPayments_Description"));
            // Back in the list, row 1 shows the payable amount, the remaining balance and the
            // unconfirmed status.
            Assert.Contains("[1] حقوق آبان | قابل پرداخت: 32,000,000 | مانده: 12,000,000 | تایید نشده", Run("yes", "back"));

            // Confirming the same payment sets TeacherConfirmed to 1 on the row read earlier, and
            // the list row then shows the confirmed status.
            Run("item PaymentsListView 1 Frame", "tap تایید", "yes");
            Assert.Equal(1, payment.L("PersonelPayments_TeacherConfirmed"));
            Assert.Contains("| تایید شده", Run("yes", "back"));
            // Cancelling the reason popup returns null.
            Assert.Contains("result: null", Run("open GetDescPopup", "tap انصراف"));
        }

        [Fact]
        public void ClassRecipientsAreChosenByClass()
        {
            // Status index 2 matches no class; index 0 lists one whose student list is opened
            // next.
            Assert.Contains("ClassesListView: 0 items", Run("open TeacherClassesPage []", "pick pickerStatus 2"));
            var screen = Run("pick pickerStatus 0", "item ClassesListView 0 Frame", "item StudentsListView 1");
            Assert.Contains("[1] * on | کیان اکبری", screen);
            // The result holds only the selected student, serialized with its ID, name and
            // IsSelected flag.
            Assert.Contains("result: [{\"Customer_ID\":111,\"Customer_NameFamily\":\"کیان اکبری\",\"IsSelected\":true}]", Run("tap تایید"));
        }

        [Fact]
        public void OnlineClassesOpenTheirRooms()
        {
            Assert.Contains("[0] انگلیسی مقدماتی | ترم پاییز", Run("menu کلاس های آنلاین"));
            // Term index 2 has no classes; term 0 brings the first class back so its rooms can be
            // opened.
            Assert.Contains("ClassesListView: 0 items", Run("pick pickerTerm 2"));
            Run("pick pickerTerm 0", "item ClassesListView 0 Frame");
            // Choosing a room opens its meeting address.
            Assert.Contains("opened: https://meet.example.org/class1", Run("item RoomsListView 0"));
        }

        [Fact]
        public void FreeTimesAreSavedNewAndEdited()
        {
            // Saving a new time range without dates is refused.
            Assert.Contains("alert: خطا: لطفا تاریخ ها را وارد نمایید", Run("open NewTimePage null", "tap ثبت"));
            // The begin date keeps its default, while the end date takes the first day of lstDay,
            // which comes before it, so the next save is refused.
            Run("yes", "tap stackBDate", "tap تایید", "tap stackEDate", "item lstDay 0", "tap تایید");
            Assert.Contains("alert: خطا: تاریخ پایان نباید قبل از تاریخ شروع باشد", Run("tap ثبت"));
            // Picking day 29 instead makes the range valid; the save reports the record ID, 2 for
            // the new range here.
            Assert.Contains("result: {\"True\":2}", Run("yes", "tap stackEDate", "item lstDay 29", "tap تایید", "tap ثبت", "yes"));
            // Editing range 1 reports its own ID, 1; its begin date is cleared and then set by
            // picking day 14.
            Assert.Contains("result: {\"True\":1}", Run("open NewTimePage Edu_TeacherTime{\"TeacherTime_ID\":1,\"TeacherTime_BeginDate\":\"2026-12-01T00:00:00\",\"TeacherTime_EndDate\":\"2026-12-31T00:00:00\"}",
                "tap btnClearBeginDate", "tap stackBDate", "item lstDay 14", "tap تایید", "tap ثبت", "yes"));
            Assert.StartsWith("2026-12-06", Data["Edu_TeacherTime"].First().S("TeacherTime_BeginDate"));

            // A detail for range 2 needs a day first and then both times, each missing value
            // getting its own alert.
            Assert.Contains("alert: خطا: لطفا روز را انتخاب نمایید", Run("open NewTimeDetailPage null 2", "tap ثبت"));
            Assert.Contains("alert: خطا: لطفا ساعت ها را وارد نمایید", Run("yes", "pick pickerDay 2", "tap ثبت"));
            Assert.Contains("result: true", Run("yes", "type entBeginTime 09:00", "type entEndTime 11:00", "tap ثبت", "yes"));
            // Picker index 2 is stored as day 3, on a detail of range 2.
            Assert.Contains(Data["Edu_TeacherTimeDtl"], d => d.L("TeacherTimeDtl_TeacherTime_Ref") == 2 && d.L("TeacherTimeDtl_Day") == 3);
            // Editing detail 1 keeps its day and overwrites both times.
            Run("open NewTimeDetailPage Edu_TeacherTimeDtl{\"TeacherTimeDtl_ID\":1,\"TeacherTimeDtl_Day\":1} 1", "type entBeginTime 08:00", "type entEndTime 13:00", "tap ثبت", "yes");
            Assert.Equal("13:00", Data["Edu_TeacherTimeDtl"].First().S("TeacherTimeDtl_EndTime"));
            // Cancelling the detail popup returns false, and cancelling the range popup returns
            // null.
            Assert.Contains("result: false", Run("open NewTimeDetailPage null 2", "tap انصراف"));
            Assert.Contains("result: null", Run("open NewTimePage null", "tap انصراف"));
        }

        [Fact]
        public void GpsAttendanceChecksTheRadiusAndTheOrder()
        {
            Run("menu حضور و غیاب");
            // This fix lies 55.6 metres from the centre, inside the radius, so check-in is
            // enabled.
            var screen = Run("gps 35.7005 51.4");
            Assert.Contains("lbllocationDesc: در محدوده هستید. فاصله از مرکز: 55.6 متر", screen);
            Assert.DoesNotContain("btnCheckin: ثبت ورود (disabled)", screen);
            // Checking out before checking in is refused.
            Assert.Contains("alert: خطا: ابتدا ورود خود را ثبت نمایید", Run("tap ثبت خروج", "yes"));
            Assert.Contains("alert: پیام: ورود شما با موفقیت ثبت شد", Run("yes", "tap btnCheckin", "yes"));
            // A second check-in is refused once one is stored.
            Assert.Contains("alert: خطا: ورود شما قبلا ثبت شده است", Run("yes", "tap btnCheckin", "yes"));
            Assert.Contains("alert: پیام: خروج شما با موفقیت ثبت شد", Run("yes", "tap ثبت خروج", "yes"));
            // A fix at the second position is outside the radius, so check-in is disabled.
            Assert.Contains("btnCheckin: ثبت ورود (disabled)", Run("yes", "gps 35.72 51.4"));
            // The history tab lists 4 records, and by then the geolocator has stopped listening.
            Assert.Contains("AttendListView: 4 items", Run("tab سوابق ورود و خروج"));
            Assert.False(Plugin.Geolocator.CrossGeolocator.Current.IsListening);
            // Choosing the first day in the date list shows no records for that date.
            Assert.Contains("AttendListView: 0 items", Run("tap entDate", "item lstDay 0", "tap تایید"));
        }

        [Fact]
        public void HomeworkUploadsNeedAPictureAndStoreTheFile()
        {
            var picture = Path.GetTempFileName();
            // Writing known text into the file lets the stored copy be compared after upload.
            File.WriteAllText(picture, "picture");
            Assert.Contains("alert: خطا: تصویری انتخاب نشده است", Run("open HomeworkFilePhotoUploader Homework_ID=5", "type entName جزوه", "tap ارسال"));
            // With no camera available, taking a photo is refused, and the picture is picked from
            // a file instead.
            Assert.Contains("alert: خطا: دوربین در دسترس نمی باشد", Run("yes", "tap btnTake"));
            Assert.Contains("imgPreview: (picture)", Run("yes", "photo " + picture, "tap btnPick"));
            Assert.Contains("result: true", Run("tap ارسال", "yes"));
            var path = Data["Edu_HomeWorkFile"].Single().S("HomeWorkFile_Path");
            // Fetching the stored path over HTTP returns exactly the text written, so the file
            // itself was uploaded.
            Assert.Equal("picture", new System.Net.Http.HttpClient().GetStringAsync(path).Result);

            Assert.Contains("result: true", Run("open HomeworkPhotoUploader HwStudent_ID=3", "photo " + picture, "tap btnPick", "tap ارسال", "yes"));
            Assert.Contains("result: true", Run("open FeedbackPhotoUploader HwStudent_ID=3", "photo " + picture, "tap انتخاب عکس", "type entDesc خوب", "tap ارسال", "yes"));
            // The student homework file and the feedback are stored against homework-student 3,
            // and the feedback keeps its description.
            Assert.Equal(3, Data["Edu_HomeWorkStudentFile"].Single().L("HomeWorkStudentFile_HomeWorkStudent_Ref"));
            Assert.Equal("خوب", Data["Edu_HomeWorkFeedback"].Single().S("HomeWorkFeedback_Desc"));

            // Leaving any of the three uploaders without sending, by going back or cancelling,
            // returns false.
            Assert.Contains("result: false", Run("open HomeworkFilePhotoUploader", "back"));
            Assert.Contains("result: false", Run("open HomeworkPhotoUploader", "tap انصراف"));
            Assert.Contains("result: false", Run("open FeedbackPhotoUploader", "tap انصراف"));
        }

        [Fact]
        public void ScorePageOpens()
        {
            // The score page opens with its title shown after the page name.
            Assert.Contains("== Solmedex.Teacher.ScorePage: نمرات", Run("open ScorePage"));
        }
    }
}
