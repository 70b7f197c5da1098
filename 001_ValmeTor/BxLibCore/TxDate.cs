using System;
using System.Globalization;

namespace BxLibCore
{
    /// <summary>
    /// A date in the client's internal text form "yyyyMMdd" (the value a date field takes),
    /// made from a DateTime or from any text BxCoreUtility.DateTryParse reads.
    /// </summary>
    public class TxDate
    {
        public const string FORMAT = "yyyyMMdd";

        /// <summary>The date as "yyyyMMdd"; empty for the null date.</summary>
        public string date;

        public TxDate(DateTime value)
        {
            date = BxCoreUtility.IsNullDate(value) ? string.Empty : value.ToString(FORMAT, CultureInfo.InvariantCulture);
        }

        public TxDate(string value)
            : this(BxCoreUtility.DateParse(value))
        {
        }

        public DateTime AsDateTime
        {
            get { return date.Length == 0 ? BxCoreUtility.NULL_Date : DateTime.ParseExact(date, FORMAT, CultureInfo.InvariantCulture); }
        }

        public override string ToString()
        {
            return date;
        }
    }
}
