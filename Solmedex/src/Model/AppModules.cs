/*
 * Holds four string values, one each for Admin, Teacher, Personel and Student.
 */
namespace Solmedex.Model
{
    public class AppModules
    {
        public string Admin { get; set; }
        public string Teacher { get; set; }
        public string Personel { get; set; }
        public string Student { get; set; }
    }
}
