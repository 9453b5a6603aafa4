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
