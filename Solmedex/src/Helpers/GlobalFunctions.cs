/*
 * Static helpers for Persian calendar dates, digit normalization, the distance between two
 * coordinates, and display values for a pass status. Date text goes out through PersianDate as
 * year/MM/dd and comes back through ConvertPersianDate. ConvertPersianDate first maps Persian and
 * Arabic-Indic digits to ASCII so that int.Parse accepts them.
 */
using System;
using System.Globalization;
using System.Text;

namespace Solmedex.Helpers
{
    public static class GlobalFunctions
    {
        private static readonly PersianCalendar persianCalendar = new PersianCalendar();

        /// <summary>
        /// Indexed by the Persian month number minus one, so month 1 uses index 0.
        /// </summary>
        private static readonly string[] monthNames =
        {
            "فروردین", "اردیبهشت", "خرداد", "تیر", "مرداد", "شهریور",
            "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند"
        };

        /// <summary>
        /// Ordered like DayOfWeek, where Sunday is 0, so the cast in PersianDayOfWeek can index the
        /// array directly.
        /// </summary>
        private static readonly string[] dayNames =
        {
            "یکشنبه", "دوشنبه", "سه شنبه", "چهارشنبه", "پنجشنبه", "جمعه", "شنبه"
        };

        public static string PersianArabicNumberToEnglish(string text)
        {
            var result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c >= '۰' && c <= '۹')
                {
                    // Converts by the offset from the extended zero. For example, '۷' is seven
                    // above '۰', so it becomes '7'.
                    result.Append((char)('0' + c - '۰'));
                }
                else if (c >= '٠' && c <= '٩')
                {
                    // Arabic-Indic digits get the same shift; every other character is copied
                    // unchanged.
                    result.Append((char)('0' + c - '٠'));
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        public static string PersianDate(DateTime date)
        {
            // The year is written unpadded, while month and day are padded to two digits, so month
            // 3 and day 5 become "03" and "05".
            return persianCalendar.GetYear(date).ToString() + "/" +
                persianCalendar.GetMonth(date).ToString("00") + "/" +
                persianCalendar.GetDayOfMonth(date).ToString("00");
        }

        public static string PersianDayOfWeek(DateTime date)
        {
            return dayNames[(int)persianCalendar.GetDayOfWeek(date)];
        }

        public static string PersianDateLong(DateTime date)
        {
            // Unlike PersianDate, nothing is padded here, and the month appears as a name.
            return PersianDayOfWeek(date) + " " + persianCalendar.GetDayOfMonth(date) + " " +
                monthNames[persianCalendar.GetMonth(date) - 1] + " " + persianCalendar.GetYear(date);
        }

        public static DateTime ConvertPersianDate(string persianDate)
        {
            // Expects exactly year/month/day. Fewer parts throw IndexOutOfRangeException,
            // non-numeric parts throw FormatException, and values out of range make ToDateTime
            // throw ArgumentOutOfRangeException.
            var parts = PersianArabicNumberToEnglish(persianDate).Split('/');
            return persianCalendar.ToDateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), 0, 0, 0, 0);
        }

        /// <summary>
        /// Haversine great-circle distance with an earth radius of 6371000. For inputs in degrees
        /// the result is in metres, and two identical points give 0.
        /// </summary>
        public static double GetDistance(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            const double earthRadius = 6371000;
            double dLat = (latitude2 - latitude1) * Math.PI / 180;
            double dLon = (longitude2 - longitude1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Cos(latitude1 * Math.PI / 180) * Math.Cos(latitude2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return earthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public static string GetPassStatusText(int status)
        {
            // Status 1 and status 2 each get their own text; every other value, including 0, falls
            // through to the third.
            return status == 1 ? "قبول" : status == 2 ? "مردود" : "نامشخص";
        }

        public static string GetPassStatusColor(int status)
        {
            // Uses the same mapping of 1, 2 and any other value, but returns a color string.
            return status == 1 ? "#4caf50" : status == 2 ? "#f44336" : "#9e9e9e";
        }

        public static string GetPassStatusFaIcon(int status)
        {
            // Uses the same mapping again, but returns the icon character.
            return status == 1 ? "\uf00c" : status == 2 ? "\uf00d" : "\uf128";
        }
    }
}
