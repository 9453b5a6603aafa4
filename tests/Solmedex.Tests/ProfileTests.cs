/*
 * Drives the profile editing popups of one customer (ID 104 in the stored rows): avatar upload,
 * phone and education-history records, and attachment uploads. Each script ends on a confirming
 * "yes" or a cancel, after which Run prints the popup's result, and the test then reads the saved
 * field back through Row. The refusal tests check the error alert, the result on cancel, and that
 * table counts in Data have not grown. A temporary file created per instance serves as the chosen
 * image.
 */
using SolmedexServer;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Solmedex.Tests
{
    public class ProfileTests : AppTest
    {
        /// <summary>
        /// Path.GetTempFileName creates an empty file and returns its path; the "photo" command
        /// offers that path as the picked image.
        /// </summary>
        private readonly string picture = Path.GetTempFileName();

        public ProfileTests()
        {
            LogIn("1000000004");
        }

        /// <summary>
        /// Single throws unless exactly one row has that key, so every lookup also asserts the key
        /// is unique.
        /// </summary>
        private string Row(string table, string key, long id, string field)
        {
            return Data[table].Single(r => r.L(key) == id).S(field);
        }

        [Fact]
        public void AvatarIsPreviewedStoredAndReturned()
        {
            var refreshed = false;
            // The subscription must exist before the upload, or the RefreshAvatar message would
            // arrive unseen and the flag would stay false.
            MessagingCenter.Subscribe<Views.AvatarUploader>(this, "RefreshAvatar", _ => refreshed = true);
            Assert.Contains("imgPreview: (picture)", Run("open AvatarUploader", "photo " + picture, "tap انتخاب عکس"));
            Assert.Contains("alert: پیام: فایل با موفقیت ثبت شد", Run("tap ارسال"));
            // The text after "result: " is the address the uploader returned, so it can be
            // compared with the stored picture field.
            var address = Run("yes").Split("result: ")[1].Trim();
            Assert.StartsWith(Helpers.Settings.Web_URL + "/Files/", address);
            Assert.Equal(address, Row("Pub_Customer", "Customer_ID", 104, "Customer_Pic"));
            Assert.True(refreshed);
        }

        [Fact]
        public void PhonesAreEditedAndAdded()
        {
            // Record 1 is an existing phone; its type shows as picker index 1 of the two choices.
            Assert.Contains("pickerPhoneType: ثابت (نوع شماره)  {0: همراه, 1: ثابت}", Run("open ManagePhones 1"));
            Assert.Contains("result: true", Run("type entNumber 02188000999", "tap ذخیره", "yes"));
            Assert.Equal("02188000999", Row("Pub_CustomerPhoneRel", "CustomerPhoneRel_ID", 1, "CustomerPhoneRel_Phone"));
            // Opening with 0 creates a new record, which receives ID 2; toggling switchSMS stores
            // its SMS field as "true".
            Assert.Contains("result: true", Run("open ManagePhones 0", "pick pickerPhoneType 0", "type entNumber 09121111111", "toggle switchSMS", "tap ذخیره", "yes"));
            Assert.Equal("true", Row("Pub_CustomerPhoneRel", "CustomerPhoneRel_ID", 2, "CustomerPhoneRel_Sms"));
        }

        [Fact]
        public void EduHistoryIsEditedAndAddedWithItsDates()
        {
            Assert.Contains("entBeginDate: \"1390/07/01\"", Run("open ManageEduHistory 1"));
            // Tapping stackEDate opens a year list; choosing its first entry and confirming fills
            // the end date, which is saved in the same text form.
            Assert.Contains("entEndDate: \"1300/04/31\"", Run("tap stackEDate", "item lstYear 0", "tap تایید"));
            Assert.Contains("result: true", Run("tap ذخیره", "yes"));
            Assert.Equal("1300/04/31", Row("Pub_EducationHistory", "EducationHistory_ID", 1, "EducationHistory_EndDate"));
            // A new record saved with a course and a confirmed begin date receives ID 2.
            Run("open ManageEduHistory 0", "type entCourse ریاضی", "tap stackBDate", "tap تایید", "tap ذخیره", "yes");
            Assert.Equal("ریاضی", Row("Pub_EducationHistory", "EducationHistory_ID", 2, "EducationHistory_Course"));
        }

        [Fact]
        public void AttachmentTypesFollowTheKindAndSendingStoresIt()
        {
            // The offered attachment types depend on For: teacher and student share the first
            // entry but differ in the second.
            Assert.Contains("{0: کارت ملی (ضروری), 1: مدرک تحصیلی (ضروری)}", Run("open PhotoUploader AttachmentList=[] For=teacher"));
            Assert.Contains("{0: کارت ملی (ضروری), 1: عکس پرسنلی}", Run("back", "open PhotoUploader AttachmentList=[] For=student"));
            // In the student list, index 1 is the second entry, and it is stored as type reference
            // "2".
            Assert.Contains("result: true", Run("photo " + picture, "tap btnPick", "pick pickerAttachType 1", "tap ارسال", "yes"));
            Assert.Equal("2", Row("Pub_Attachment", "Attachment_Customer_Ref", 104, "Attachment_AttachmentType_Ref"));
        }

        [Fact]
        public void EmptyFieldsAreRefused()
        {
            Assert.Contains("alert: خطا: تصویری انتخاب نشده است", Run("open AvatarUploader", "tap ارسال"));
            // Cancelling the avatar uploader returns null, while the phone, history and attachment
            // popups return false.
            Assert.Contains("result: null", Run("yes", "tap انصراف"));
            Assert.Contains("alert: خطا: شماره را وارد نمایید", Run("open ManagePhones 0", "pick pickerPhoneType 0", "tap ذخیره"));
            Assert.Contains("result: false", Run("yes", "tap انصراف"));
            Assert.Contains("alert: خطا: عنوان دوره را وارد نمایید", Run("open ManageEduHistory 0", "tap ذخیره"));
            // Picking index -1 leaves no attachment type selected, which the send refuses.
            Assert.Contains("alert: خطا: نوع ضمیمه را انتخاب نمایید", Run("yes", "back", "open PhotoUploader AttachmentList=[] For=student",
                "photo " + picture, "tap btnPick", "pick pickerAttachType -1", "tap ارسال"));
            Assert.Contains("result: false", Run("yes", "tap انصراف"));
            // None of the refused saves added a phone row, so the table still holds its single
            // row.
            Assert.Single(Data["Pub_CustomerPhoneRel"]);
        }

        [Fact]
        public void SavingAPhoneNotFoundAmongTheCallersIsRefused()
        {
            // Phone 7 is not among this customer's rows, so the save reports that no record was
            // found and adds nothing.
            Assert.Contains("alert: پیام: رکورد یافت نشد", Run("open ManagePhones 7", "pick pickerPhoneType 0", "type entNumber 0912", "tap ذخیره"));
            Assert.Single(Data["Pub_CustomerPhoneRel"]);
        }

        [Fact]
        public void AnAttachmentTypeIsTakenOnce()
        {
            // The first send uses the picker's default type and is stored; the same type sent
            // again is refused, leaving one attachment row.
            Run("open PhotoUploader AttachmentList=[] For=student", "photo " + picture, "tap btnPick", "tap ارسال", "yes");
            Assert.Contains("alert: پیام: این ضمیمه قبلا ارسال شده است", Run("open PhotoUploader AttachmentList=[] For=student", "photo " + picture, "tap btnPick", "tap ارسال"));
            Assert.Single(Data["Pub_Attachment"]);
        }
    }
}
