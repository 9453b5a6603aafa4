/*
 * Three small wrappers, each holding a single year, month or day number.
 */
namespace Solmedex.Model.MyDate
{
    public class YearModel
    {
        public int YearNumber { get; set; }
    }

    public class MonthModel
    {
        public int MonthNumber { get; set; }
    }

    public class DayModel
    {
        public int DayNumber { get; set; }
    }
}
