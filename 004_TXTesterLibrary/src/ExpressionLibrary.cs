/*
 * Supplies helpers for script expressions: incrementing a numeric suffix behind a fixed-length
 * prefix, converting and building date formats, rounding and cleaning numbers, and joining a date
 * with a time. Failures throw a plain Exception whose message carries the offending input, rather
 * than returning a fallback.
 */
using System;
using System.Globalization;

using BxLibCore;

namespace TXTesterLibrary
{
    class ExpressionLibrary
    {

        /// <summary>
        /// Splits currentValue into its first prefixLength characters and the rest, parses the rest
        /// as an int, adds numberIncrement and zero-pads to numberLength digits. Example: "AB0042",
        /// 2, 4, 1, true, "XY" gives prefix "AB", number 42, inner format "{0}{1:D4}" and "AB0043";
        /// with withPrefix false it gives "0043". Padding never truncates, so 99999 with length 4
        /// prints five digits.
        /// </summary>
        public string GetNextNumber(string currentValue, int prefixLength, int numberLength, int numberIncrement, bool withPrefix, string defaultPrefix)
        {
            string prefix = string.Empty;
            string number = null;
            int parsedNumber = 0;

            // A null or empty value counts as 0 and takes defaultPrefix, so the first call returns
            // the increment alone, e.g. "0001".
            if (!string.IsNullOrEmpty(currentValue))
            {
                if (prefixLength > 0 && currentValue.Length < prefixLength)
                {
                    throw new Exception(string.Format("Invalid prefix: {0} <-> {1}", currentValue, prefixLength));
                }

                prefix = currentValue.Substring(0, prefixLength);
                number = currentValue.Substring(prefixLength);

                parsedNumber = 0;
                // A suffix that is not an integer, is out of int range or is empty (such as "AB"
                // with prefixLength 2) fails here.
                if (!Int32.TryParse(number, out parsedNumber))
                {
                    throw new Exception(string.Format("Invalid number: {0} -> {1}", currentValue, number));
                }
            }
            else {
                prefix = defaultPrefix;
            }

            // Checked first so that defaultPrefix.Length below is never read on null.
            if (withPrefix && defaultPrefix == null)
            {
                throw new Exception(string.Format("'With prefix' must have non zero 'Default prefix'"));
            }

            if (withPrefix && (prefixLength != prefix.Length || prefixLength != defaultPrefix.Length))
            {
                throw new Exception(string.Format("Invalid prefix length: {0}, {1} <-> {2}", prefix, defaultPrefix, prefixLength));
            }

            return string.Format(string.Format("{{0}}{{1:D{0}}}", numberLength), withPrefix ? prefix : string.Empty, parsedNumber + numberIncrement);
        }

        /// <summary>
        /// These shorter overloads leave the prefix out of the result; GetNextNumber("7") gives "8"
        /// and an empty value gives "1".
        /// </summary>
        public string GetNextNumber(string currentValue, int prefixLength, int numberLength, int numberIncrement)
        {
            return GetNextNumber(currentValue, prefixLength, numberLength, numberIncrement, false, string.Empty);
        }

        public string GetNextNumber(string currentValue, int prefixLength, int numberLength)
        {
            return GetNextNumber(currentValue, prefixLength, numberLength, 1, false, string.Empty);
        }

        public string GetNextNumber(string currentValue)
        {
            return GetNextNumber(currentValue, 0, 1, 1, false, string.Empty);
        }

        public string NormalizeDate(string date, string format)
        {
            DateTime outDate;
            if (DateTime.TryParseExact(date, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out outDate))
            {
                return new TxDate(outDate).date;
            }

            throw new Exception(string.Format("Invalid date or format: {0} <-> {1}", date, format));
        }

        public string CreateDateFormat(string format, string separator)
        {
            // Maps a date mask to .NET custom format letters; lowercase m becomes M because m
            // means minutes. "DD/mm/YYYY" with "." gives "dd.MM.yyyy".
            return format.Replace('Y', 'y').Replace('m', 'M').Replace('D', 'd').Replace("/", separator);
        }

        public string CreateDateFormat(string format)
        {
            return CreateDateFormat(format, "/");
        }

        public string CleanNumber(string number, bool pure)
        {
            return BxCoreUtility.CleanNumber(number, pure);
        }

        public string RoundNumber(string number, int decimals)
        {
            decimal _number = 0;

            if (decimal.TryParse(number, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out _number))
            {
                // AwayFromZero rounds halves outward: "2.345" to 2 decimals gives 2.35 and "-2.5"
                // to 0 gives -3.
                _number = Math.Round(_number, decimals, MidpointRounding.AwayFromZero);
                return TXTestScriptExecutor.DecimalToString(_number);
            }

            throw new Exception(string.Format("Not a number: {0}", number));
        }

        public DateTime CreateDateTime(string date, int sboTime)
        {
            DateTime dt = BxCoreUtility.NULL_Date;
            if (BxCoreUtility.DateTryParse(date, out dt))
            {
                BxTime time = new BxTime(sboTime);
                dt = BxCoreUtility.JoinDateTimeComposite(dt, time);
            }
            return dt;
        }

        public TxDate CreateTxDate(string date)
        {
            return new TxDate(date);
        }
    }
}
