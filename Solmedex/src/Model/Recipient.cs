/*
 * A message recipient identified by Customer_ID. SelectStudentPage compares recipients by this id
 * and toggles IsSelected.
 */
namespace Solmedex.Model
{
    public class Recipient
    {
        public long Customer_ID { get; set; }
        public string Customer_NameFamily { get; set; }
        public bool IsSelected { get; set; }
    }
}
