/*
 * Row shapes for company, branch, class room, message, request, comment, idea, device token,
 * attendance, department, term, teacher time, homework, phone, education history and attachment
 * type data. Most types hold only properties. App_Attendance and Edu_TeacherTime also compute
 * display text, the latter through GlobalFunctions.PersianDate.
 */
using Solmedex.Helpers;
using System;

namespace Solmedex.Model.Tables
{
    public class Pub_Company
    {
        public long Company_ID { get; set; }
        public string Company_Name { get; set; }
    }

    public class Pub_Branch
    {
        public long Branch_ID { get; set; }
        public string Branch_Name { get; set; }
        /// <summary>
        /// Points to a Company_ID of Pub_Company.
        /// </summary>
        public long Branch_Company_Ref { get; set; }
        /// <summary>
        /// Latitude and longitude are doubles, which is the form GlobalFunctions.GetDistance takes
        /// in degrees.
        /// </summary>
        public double Branch_Latitude { get; set; }
        public double Branch_Longitude { get; set; }
        public double Branch_Radius { get; set; }
    }

    public class Edu_ClassRoom
    {
        public long ClassRoom_ID { get; set; }
        public string ClassRoom_Name { get; set; }
        /// <summary>
        /// ClassRoomsPage passes this value to the launcher when the room is tapped.
        /// </summary>
        public string ClassRoom_Url { get; set; }
    }

    public class Pub_MessageUser
    {
        public long Message_UserID { get; set; }
        public string Message_Title { get; set; }
        public string Message_Text { get; set; }
        /// <summary>
        /// The message date is kept as a string, not a DateTime, so no calendar conversion is
        /// applied to it here.
        /// </summary>
        public string Message_Date { get; set; }
        public string Create_UserName_and_Family_sender { get; set; }
        public string Create_UserName_sender { get; set; }
        public string UserName_and_Family_recipient { get; set; }
        public bool IsRead { get; set; }
        /// <summary>
        /// Starts as false on every new instance until it is set.
        /// </summary>
        public bool ShowRecipient { get; set; } = false;
    }

    public class Req_Request
    {
        public long Request_ID { get; set; }
        public string Request_Title { get; set; }
        public string Request_Text { get; set; }
        /// <summary>
        /// Like the message and comment dates, this date is stored as text.
        /// </summary>
        public string Request_Date { get; set; }
        public string Customer_NameFamily { get; set; }
    }

    public class Req_RequestComment
    {
        public long RequestComment_ID { get; set; }
        /// <summary>
        /// Points to the Request_ID of Req_Request.
        /// </summary>
        public long RequestComment_Request_Ref { get; set; }
        public string RequestComment_Text { get; set; }
        public string RequestComment_Date { get; set; }
        public string User_NameFamily { get; set; }
        public bool IsIncoming { get; set; }
    }

    public class Req_Idea
    {
        public long Idea_ID { get; set; }
        public long Idea_Company_Ref { get; set; }
        public string Idea_Text { get; set; }
    }

    public class Pub_NotificationDevice
    {
        public long NotificationDevice_ID { get; set; }
        public long NotificationDevice_Customer_Ref { get; set; }
        /// <summary>
        /// The device token is kept as plain text, next to the customer it belongs to.
        /// </summary>
        public string NotificationDevice_DeviceToken { get; set; }
    }

    public class App_Attendance
    {
        public long Attendance_ID { get; set; }
        public long Attendance_Customer_Ref { get; set; }
        public long Attendance_Branch_Ref { get; set; }
        /// <summary>
        /// A DateTime, so it can be passed straight to the GlobalFunctions date helpers.
        /// </summary>
        public DateTime Attendance_Date { get; set; }
        public int Attendance_Kind { get; set; }
        public string Customer_NameFamily { get; set; }
        public string Branch_Name { get; set; }
        /// <summary>
        /// Only 0 maps to the first text. Every other Attendance_Kind value, not just 1, gets the
        /// second.
        /// </summary>
        public string Attendance_KindText => Attendance_Kind == 0 ? "ورود" : "خروج";
    }

    public class Pub_Department
    {
        public long Department_ID { get; set; }
        public string Department_Name { get; set; }
    }

    public class Edu_Term
    {
        public long Term_ID { get; set; }
        public string Term_Name { get; set; }
    }

    public class Edu_TeacherTime
    {
        public long TeacherTime_ID { get; set; }
        public DateTime TeacherTime_BeginDate { get; set; }
        public DateTime TeacherTime_EndDate { get; set; }
        public long TeacherTime_Teacher_Ref { get; set; }
        /// <summary>
        /// Both Fa properties are computed on every read from the stored DateTime, as Persian
        /// year/MM/dd text.
        /// </summary>
        public string TeacherTime_FaBeginDate => GlobalFunctions.PersianDate(TeacherTime_BeginDate);
        public string TeacherTime_FaEndDate => GlobalFunctions.PersianDate(TeacherTime_EndDate);
    }

    public class Edu_TeacherTimeDtl
    {
        public long TeacherTimeDtl_ID { get; set; }
        public long TeacherTimeDtl_TeacherTime_Ref { get; set; }
        /// <summary>
        /// The day is an int, while the begin and end times are strings.
        /// </summary>
        public int TeacherTimeDtl_Day { get; set; }
        public string TeacherTimeDtl_BeginTime { get; set; }
        public string TeacherTimeDtl_EndTime { get; set; }
    }

    public class Edu_HomeWorkFile
    {
        public long HomeWorkFile_ID { get; set; }
        public long HomeWorkFile_HomeWork_Ref { get; set; }
        public string HomeWorkFile_Name { get; set; }
        public string HomeWorkFile_Path { get; set; }
    }

    public class Edu_HomeWorkStudentFile
    {
        /// <summary>
        /// Points to a homework-student record; the file row itself has no id property.
        /// </summary>
        public long HomeWorkStudentFile_HomeWorkStudent_Ref { get; set; }
        public DateTime HomeWorkStudentFile_Date { get; set; }
        public string HomeWorkStudentFile_Path { get; set; }
    }

    public class Edu_HomeWorkFeedback
    {
        public long HomeWorkFeedback_HomeWorkStudent_Ref { get; set; }
        public long HomeWorkFeedback_Teacher_Ref { get; set; }
        public DateTime HomeWorkFeedback_Date { get; set; }
        /// <summary>
        /// The feedback has both an optional file path and a text description.
        /// </summary>
        public string HomeWorkFeedback_FilePath { get; set; }
        public string HomeWorkFeedback_Desc { get; set; }
    }

    public class Pub_PhoneType
    {
        public long PhoneType_ID { get; set; }
        public string PhoneType_Name { get; set; }
    }

    public class Pub_CustomerPhoneRel
    {
        public long CustomerPhoneRel_ID { get; set; }
        public long CustomerPhoneRel_Customer_Ref { get; set; }
        public long CustomerPhoneRel_PhoneType_Ref { get; set; }
        /// <summary>
        /// The phone number is stored as text, so leading zeros and separators are kept.
        /// </summary>
        public string CustomerPhoneRel_Phone { get; set; }
        public string CustomerPhoneRel_PhoneCaption { get; set; }
        /// <summary>
        /// SMS is enabled per phone number rather than per customer.
        /// </summary>
        public bool CustomerPhoneRel_Sms { get; set; }
    }

    public class Pub_EducationHistory
    {
        public long EducationHistory_ID { get; set; }
        public long EducationHistory_Customer_Ref { get; set; }
        public string EducationHistory_Course { get; set; }
        public string EducationHistory_University { get; set; }
        public string EducationHistory_Teacher { get; set; }
        public string EducationHistory_Score { get; set; }
        /// <summary>
        /// All education history values, dates and score included, are strings.
        /// </summary>
        public string EducationHistory_BeginDate { get; set; }
        public string EducationHistory_EndDate { get; set; }
        public string EducationHistory_Diploma { get; set; }
        public string EducationHistory_Duration { get; set; }
    }

    public class Pub_AttachmentType
    {
        public long AttachmentType_ID { get; set; }
        public string AttachmentType_Name { get; set; }
        /// <summary>
        /// Three independent required flags, one per role; each one can be set regardless of the
        /// others.
        /// </summary>
        public bool AttachmentType_ForceForStudent { get; set; }
        public bool AttachmentType_ForceForTeacher { get; set; }
        public bool AttachmentType_ForceForPersonnel { get; set; }
    }
}
