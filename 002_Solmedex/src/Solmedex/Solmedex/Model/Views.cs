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
}
