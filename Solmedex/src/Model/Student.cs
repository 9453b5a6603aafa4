/*
 * Data shapes for student-side records. The Tables namespace holds exam session, payment, score
 * and class time rows. The Views namespace holds exam, waiting list, registration, class session
 * and attendance rows. None of them contains logic, and every property is a public get/set
 * auto-property, so any of them can be assigned freely.
 */
using System;

namespace Solmedex.Model.Tables
{
    public class Edu_FreeExamSession
    {
        public long FreeExamSession_ID { get; set; }
        public string FreeExamSession_Title { get; set; }
        /// <summary>
        /// CanSelect is a bool while Status is free text; nothing here ties the two together.
        /// </summary>
        public bool CanSelect { get; set; }
        public string Status { get; set; }
    }

    public class Edu_Payment
    {
        public long Payment_ID { get; set; }
        /// <summary>
        /// Amounts are long, so they hold whole numbers only.
        /// </summary>
        public long Payment_Amount { get; set; }
        public bool Payment_IsPaid { get; set; }
    }

    public class Edu_Score
    {
        public string Score_Title { get; set; }
        public int Score_Type { get; set; }
        /// <summary>
        /// Score_Value is a double, so fractional scores are kept; Score_Type is a plain int.
        /// </summary>
        public double Score_Value { get; set; }
    }

    public class Edu_ClassTime
    {
        /// <summary>
        /// Day, start and end are all strings, so no time parsing or validation happens in this
        /// type.
        /// </summary>
        public string ClassTime_Day { get; set; }
        public string ClassTime_Start { get; set; }
        public string ClassTime_End { get; set; }
    }
}

namespace Solmedex.Model.Views
{
    public class FreeExams
    {
        public long FreeExam_ID { get; set; }
        public string FreeExam_Title { get; set; }
        public long FreeExam_Price { get; set; }
    }

    public class FreeExamDetails
    {
        public long FreeExamDtl_ID { get; set; }
        /// <summary>
        /// Refers to a FreeExam_ID. The title and price are repeated on the detail row itself.
        /// </summary>
        public long FreeExamDtl_FreeExam_Ref { get; set; }
        public string FreeExam_Title { get; set; }
        public long FreeExam_Price { get; set; }
        public bool FreeExamDtl_Ok { get; set; }
    }

    public class WaitingList
    {
        public long WaitingList_ID { get; set; }
        public string Course_Name { get; set; }
        public string Course_LName { get; set; }
        /// <summary>
        /// Not nullable, unlike the class dates in RegistrationStudent, so it always holds some
        /// DateTime value.
        /// </summary>
        public DateTime WaitingList_RegDate { get; set; }
        public string Term_Name { get; set; }
        public string Department_Name { get; set; }
        public string ClassType_Name { get; set; }
        public int WaitingList_SessionCount { get; set; }
        public bool WaitingList_Ok { get; set; }
        public bool WaitingList_Canceled { get; set; }
        public bool WaitingList_Registered { get; set; }
        /// <summary>
        /// Every money field of the waiting list is a long; no relation between them is computed
        /// here.
        /// </summary>
        public long WaitingList_Salary { get; set; }
        public long WaitingList_Stuff { get; set; }
        public long WaitingList_Discount { get; set; }
        public long WaitingList_FinalSalary { get; set; }
        public long WaitingList_Remain { get; set; }
        public string WaitingList_Description { get; set; }
    }

    public class RegistrationStudent
    {
        public long Registration_ID { get; set; }
        /// <summary>
        /// Holds both the class reference and Class_ID as separate values.
        /// </summary>
        public long Registration_Class_Ref { get; set; }
        public long Class_ID { get; set; }
        public string Course_Name { get; set; }
        public string Class_Title { get; set; }
        public DateTime Registration_RegDate { get; set; }
        public string Term_Name { get; set; }
        public string Department_Name { get; set; }
        public string Class_Property { get; set; }
        public string ClassType_Name { get; set; }
        /// <summary>
        /// The four class dates are nullable, so a class may lack any of them.
        /// </summary>
        public DateTime? Class_BeginDate { get; set; }
        public DateTime? Class_MidTermDate { get; set; }
        public DateTime? Class_ExamDate { get; set; }
        public DateTime? Class_EndDate { get; set; }
        public string Teacher_FName { get; set; }
        public string Teacher_LName { get; set; }
        public int Class_SessionCount { get; set; }
        /// <summary>
        /// The score is a double, while RankInClass and Registration_Condition are plain ints.
        /// </summary>
        public double Registration_Score { get; set; }
        public int Registration_Condition { get; set; }
        public int RankInClass { get; set; }
        public bool Registration_Ok { get; set; }
        public bool Registration_Suspended { get; set; }
        public bool Registration_IsCompany { get; set; }
        public long Registration_OrgSalary { get; set; }
        public int Registration_Unit { get; set; }
        public bool Registration_Canceled { get; set; }
        /// <summary>
        /// The only nullable cancellation field; Registration_Canceled holds the flag itself.
        /// </summary>
        public DateTime? Registration_CancelDate { get; set; }
        public string Registration_CancelDesc { get; set; }
    }

    public class ClassSessionStudents
    {
        public long ClassSessions_ID { get; set; }
        public string Course_Name { get; set; }
        public DateTime ClassSessions_Date { get; set; }
        /// <summary>
        /// A nullable bool, so it can hold no value as well as true or false.
        /// </summary>
        public bool? ClassSessions_StudentConfirmed { get; set; }
    }

    public class Attendance
    {
        public DateTime Attend_Date { get; set; }
        /// <summary>
        /// Only a date and a present flag; the record carries no branch or person.
        /// </summary>
        public bool Attend_Present { get; set; }
    }
}
