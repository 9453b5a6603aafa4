/*
 * Data shapes for the JSON replies and POST bodies of the Api* services. Newtonsoft matches JSON
 * fields to these properties by name, so renaming a property breaks its mapping. PersonelPayment
 * is the only shape that computes a value, and CustomerPhone reuses the members of
 * Pub_CustomerPhoneRel.
 */
namespace Solmedex.Model.Views
{
    public class BranchReport
    {
        public long Branch_ID { get; set; }
        public string Branch_Name { get; set; }
        public int StudentCount { get; set; }
        public int TeacherCount { get; set; }
        public int ClassCount { get; set; }
        public int RegistrationCount { get; set; }
        public long PaymentSum { get; set; }
    }

    public class PersonelPayment
    {
        public long PersonelPayments_ID { get; set; }
        public string PersonelPayments_Title { get; set; }
        public long Payable { get; set; }
        public long PricePaying { get; set; }
        public long Remained { get; set; }
        public int PersonelPayments_TeacherConfirmed { get; set; }
        public string PersonelPayments_Description { get; set; }
        /// <summary>
        /// Computed only from the confirmation code: 1 and 2 each select a fixed text, and every
        /// other value falls to the third text. It has no setter, so incoming JSON cannot set it.
        /// </summary>
        public string PersonelPayments_StateText => PersonelPayments_TeacherConfirmed == 1 ? "تایید شده" : PersonelPayments_TeacherConfirmed == 2 ? "تایید نشده" : "در انتظار تایید";
    }

    public class PersonelPaymentDetail
    {
        public string PaymentDetail_Title { get; set; }
        public long PaymentDetail_Amount { get; set; }
    }

    public class Classes
    {
        public long Class_ID { get; set; }
        public string Course_Name { get; set; }
        public string Term_Name { get; set; }
        public string Class_Semester_Date_Shamsi { get; set; }
        public string Teacher_Name { get; set; }
        public string Teacher_Family { get; set; }
        public int _By_Num_Student { get; set; }
    }

    public class OnlineClass
    {
        public long Class_ID { get; set; }
        public string Course_Name { get; set; }
        public string Term_Name { get; set; }
    }

    /// <summary>
    /// Adds no members. SaveCustomerPhoneAsync nests it as the phone field of its POST body.
    /// </summary>
    public class CustomerPhone : Tables.Pub_CustomerPhoneRel
    {
    }

    public class CustomerAttachment
    {
        public long Attachment_Customer_Ref { get; set; }
        public long Attachment_AttachmentType_Ref { get; set; }
        public string Attachment_FileName { get; set; }
    }
}
