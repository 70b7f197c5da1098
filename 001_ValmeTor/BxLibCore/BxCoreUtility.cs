using System;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;

namespace BxLibCore
{
    /// <summary>
    /// Helpers used all over the add-on: emptiness tests, parsing and formatting of numbers,
    /// dates and times in the client's formats, and the null values of each type.
    /// </summary>
    public static partial class BxCoreUtility
    {
        /// <summary>The date an empty date field holds (the COM zero date).</summary>
        public static readonly DateTime NULL_Date = new DateTime(1899, 12, 30);
        /// <summary>Lowest date used as an open lower bound of a range.</summary>
        public static readonly DateTime MIN_Date = new DateTime(1900, 1, 1);
        /// <summary>Highest date used as an open upper bound of a range.</summary>
        public static readonly DateTime MAX_Date = new DateTime(2999, 12, 31);
        /// <summary>The integer that stands for "no value".</summary>
        public const int NULL_Int = int.MinValue;

        private static readonly string[] DATE_FORMATS = { "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "dd.MM.yyyy", "dd/MM/yyyy", "dd.MM.yy", "dd/MM/yy", "MM/dd/yyyy HH:mm:ss" };

        public static bool IsEmpty(this string value)
        {
            return value == null || value.Trim().Length == 0;
        }

        public static bool IsNullDate(DateTime value)
        {
            return value <= NULL_Date;
        }

        public static bool IsNullInt(int value)
        {
            return value == NULL_Int;
        }

        /// <summary>
        /// Reads a date from the client's internal form "yyyyMMdd", ISO text, or the current
        /// culture's form. Empty or unreadable text gives false and NULL_Date.
        /// </summary>
        public static bool DateTryParse(string value, out DateTime result)
        {
            result = NULL_Date;
            if (IsEmpty(value)) return false;
            value = value.Trim();
            if (DateTime.TryParseExact(value, DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)) return true;
            if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out result)) return true;
            result = NULL_Date;
            return false;
        }

        public static DateTime DateParse(this string value)
        {
            DateTime result;
            DateTryParse(value, out result);
            return result;
        }

        /// <summary>The date part of the first argument with the time of the second.</summary>
        public static DateTime JoinDateTimeComposite(DateTime date, BxTime time)
        {
            if (time == null || time.IsNull()) return date.Date;
            return date.Date.AddHours(time.Hour).AddMinutes(time.Minute);
        }

        /// <summary>
        /// Reads "HH:mm", "H:mm", "HHmm" or "Hmm" (also with seconds, which are dropped).
        /// Empty or unreadable text gives the null time.
        /// </summary>
        public static BxTime TimeParse(string value)
        {
            if (IsEmpty(value)) return new BxTime();
            value = value.Trim();
            int hour, minute;
            string[] parts = value.Split(':');
            if (parts.Length >= 2)
            {
                if (int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out hour) && int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minute) && hour < 24 && minute < 60)
                    return new BxTime(hour, minute);
                return new BxTime();
            }
            int hhmm;
            if (value.Length <= 4 && int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out hhmm) && hhmm / 100 < 24 && hhmm % 100 < 60)
                return new BxTime(hhmm);
            return new BxTime();
        }

        /// <summary>
        /// Drops everything from a number text that is not a digit, sign or separator (currency,
        /// units, spaces). With pure the result is also machine-readable: group separators
        /// removed and "." as the decimal point ("1.234,50 EUR" gives "1234.50").
        /// </summary>
        public static string CleanNumber(string number, bool pure)
        {
            if (number == null) return string.Empty;
            StringBuilder sb = new StringBuilder();
            foreach (char c in number)
                if (char.IsDigit(c) || c == '-' || c == '.' || c == ',') sb.Append(c);
            string cleaned = sb.ToString();
            if (!pure) return cleaned;

            // The last separator is the decimal point when a group separator can't be meant:
            // both kinds present, or only one separator followed by other than three digits.
            int lastDot = cleaned.LastIndexOf('.'), lastComma = cleaned.LastIndexOf(',');
            int decimalPos = Math.Max(lastDot, lastComma);
            bool bothKinds = lastDot >= 0 && lastComma >= 0;
            if (decimalPos >= 0 && !bothKinds && (cleaned.IndexOf(cleaned[decimalPos]) != decimalPos || cleaned.Length - decimalPos - 1 == 3))
                decimalPos = -1;

            sb.Length = 0;
            for (int i = 0; i < cleaned.Length; i++)
            {
                char c = cleaned[i];
                if (i == decimalPos) sb.Append('.');
                else if (c == '-') { if (sb.Length == 0) sb.Append(c); }
                else if (char.IsDigit(c)) sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Null, DBNull, empty text, the null values of date and time, and the null int or zero (an empty integer field) are empty.</summary>
        public static bool IsEmpty(this object value)
        {
            if (value == null || value is DBNull) return true;
            if (value is string) return IsEmpty((string)value);
            if (value is int) return IsEmpty((int)value);
            if (value is DateTime) return IsNullDate((DateTime)value);
            if (value is BxTime) return ((BxTime)value).IsNull();
            return false;
        }

        /// <summary>Zero is an empty amount or quantity (a grid's empty row, a field left blank).</summary>
        public static bool IsEmpty(this decimal value)
        {
            return value == 0;
        }

        public static bool IsEmpty(this int value)
        {
            return IsNullInt(value) || value == 0;
        }

        /// <summary>Case-insensitive key comparison, for codes the database compares without case.</summary>
        public static readonly IEqualityComparer<string> DictionaryEqualityComparer = StringComparer.OrdinalIgnoreCase;
        /// <summary>Case-insensitive key order, matching DictionaryEqualityComparer.</summary>
        public static readonly IComparer<string> SortedListComparer = StringComparer.OrdinalIgnoreCase;

        public static int StringCompareCaseInsensitive(string a, string b)
        {
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        public static string StringJoin(string first, string separator, string second)
        {
            return first + separator + second;
        }

        /// <summary>"Y", "true", "1" and "tYES" (any case) are true; everything else is false.</summary>
        public static bool BoolParse(this string value)
        {
            if (IsEmpty(value)) return false;
            switch (value.Trim().ToUpperInvariant())
            {
                case "Y": case "YES": case "TRUE": case "1": case "TYES": return true;
                default: return false;
            }
        }

        /// <summary>A value read from a grid or data source: a bool as it is, anything else by its text.</summary>
        public static bool BoolParse(object value)
        {
            return value is bool ? (bool)value : BoolParse(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>"Y" or "N", the way the database stores a flag.</summary>
        public static string BoolToString(bool value)
        {
            return value ? "Y" : "N";
        }

        private static bool NumberTryParse(string value, out decimal result)
        {
            result = 0;
            if (IsEmpty(value)) return false;
            return decimal.TryParse(value.Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out result)
                || decimal.TryParse(value.Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out result);
        }

        /// <summary>Reads an integer; empty or unreadable text gives 0.</summary>
        public static int IntParse(this string value)
        {
            int result;
            return IntTryParse(value, out result) ? result : 0;
        }

        public static bool IntParseable(this string value)
        {
            int result;
            return IntTryParse(value, out result);
        }

        private static bool IntTryParse(string value, out int result)
        {
            result = 0;
            return !IsEmpty(value) && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>Reads a number with "." (or the current culture's separator); unreadable text gives 0.</summary>
        public static decimal DecimalParse(this string value)
        {
            decimal result;
            return NumberTryParse(value, out result) ? result : 0m;
        }

        public static double DoubleParse(this string value)
        {
            return (double)DecimalParse(value);
        }

        public static bool DoubleParseable(this string value)
        {
            decimal result;
            return NumberTryParse(value, out result);
        }

        public static double DecimalToDouble(decimal value)
        {
            return (double)value;
        }

        public static decimal DoubleToDecimal(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) return 0m;
            return (decimal)value;
        }

        /// <summary>Invariant text ("." decimal point, no grouping), the value form of the client's fields.</summary>
        public static string DecimalToString(this decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string DoubleToString(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Invariant text without trailing zeros: 2.50 gives "2.5", 3.0 gives "3".</summary>
        public static string DoubleToStringStripZeros(double value)
        {
            return DoubleToDecimal(value).ToString("0.############################", CultureInfo.InvariantCulture);
        }

        public static string DoubleToStringStripZeros(decimal value)
        {
            return value.ToString("0.############################", CultureInfo.InvariantCulture);
        }

        public static string IntToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Rounds half away from zero (2.5 gives 3).</summary>
        public static decimal Round(decimal value)
        {
            return Math.Round(value, 0, MidpointRounding.AwayFromZero);
        }

        public static decimal Round(this decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static double Round(double value)
        {
            return Math.Round(value, 0, MidpointRounding.AwayFromZero);
        }

        public static double Round(double value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>The middle value, or the mean of the two middle values; 0 for no values.</summary>
        public static decimal Median(IEnumerable<decimal> values)
        {
            List<decimal> sorted = values.OrderBy(v => v).ToList();
            if (sorted.Count == 0) return 0m;
            int mid = sorted.Count / 2;
            return sorted.Count % 2 == 1 ? sorted[mid] : (sorted[mid - 1] + sorted[mid]) / 2;
        }

        /// <summary>0 for null, DBNull or empty text; otherwise the value converted.</summary>
        public static int ToInt(this object value)
        {
            if (IsEmpty(value)) return 0;
            if (value is string) return IntParse((string)value);
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimal(this object value)
        {
            if (IsEmpty(value)) return 0m;
            if (value is string) return DecimalParse((string)value);
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Empty text for null or DBNull, else invariant text of the value.</summary>
        public static string ToString(object value)
        {
            if (value == null || value is DBNull) return string.Empty;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Prefix, the number padded with zeros to numberLength digits, suffix: (7, "OP", "-A", 4) gives "OP0007-A".</summary>
        public static string ComposeNewNumber(int number, string prefix, string suffix, int numberLength)
        {
            return (prefix ?? string.Empty) + number.ToString(CultureInfo.InvariantCulture).PadLeft(Math.Max(numberLength, 0), '0') + (suffix ?? string.Empty);
        }

        /// <summary>A color as a Windows COLORREF (red in the low byte), the form COM controls take.</summary>
        public static int ColorToInt32(Color color)
        {
            return color.R | (color.G << 8) | (color.B << 16);
        }

        public static bool DateParseable(string value)
        {
            DateTime result;
            return DateTryParse(value, out result);
        }

        /// <summary>Reads a date in the given .NET format; NULL_Date when it does not match.</summary>
        public static DateTime DateParse(this string value, string format)
        {
            DateTime result;
            if (!IsEmpty(value) && DateTime.TryParseExact(value.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            return NULL_Date;
        }

        /// <summary>"yyyyMMdd", the client's internal date text; empty for the null date.</summary>
        public static string DateToString(DateTime value)
        {
            return IsNullDate(value) ? string.Empty : value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public static string DateToString(DateTime value, string format)
        {
            return IsNullDate(value) ? string.Empty : value.ToString(format, CultureInfo.InvariantCulture);
        }

        public static DateTime SplitDateTimeIntoDatePart(this DateTime value)
        {
            return value.Date;
        }

        public static BxTime SplitDateTimeIntoTimePart(this DateTime value)
        {
            return new BxTime(value.Hour, value.Minute);
        }

        /// <summary>
        /// True when the two periods, each given as from-date/time and to-date/time, share more
        /// than a boundary instant (touching periods do not overlap).
        /// </summary>
        public static bool AreTimeSpansOverLapped(DateTime dateFrom1, BxTime timeFrom1, DateTime dateTo1, BxTime timeTo1,
                                                  DateTime dateFrom2, BxTime timeFrom2, DateTime dateTo2, BxTime timeTo2)
        {
            DateTime from1 = JoinDateTimeComposite(dateFrom1, timeFrom1), to1 = JoinDateTimeComposite(dateTo1, timeTo1);
            DateTime from2 = JoinDateTimeComposite(dateFrom2, timeFrom2), to2 = JoinDateTimeComposite(dateTo2, timeTo2);
            return from1 < to2 && from2 < to1;
        }

        /// <summary>The day's name in the user interface language, abbreviated when asked.</summary>
        public static string DayNameLocalized(DayOfWeek day, bool abbreviated)
        {
            DateTimeFormatInfo format = CultureInfo.CurrentUICulture.DateTimeFormat;
            return abbreviated ? format.GetAbbreviatedDayName(day) : format.GetDayName(day);
        }

        /// <summary>The month's name (1 to 12) in the user interface language.</summary>
        public static string MonthNameLocalized(int month)
        {
            return CultureInfo.CurrentUICulture.DateTimeFormat.GetMonthName(month);
        }

        public static void DebugWriteLine(string text)
        {
            Trace.WriteLine(text);
        }

        public static void LogError(string text)
        {
            Trace.TraceError(text);
        }
    }
}
