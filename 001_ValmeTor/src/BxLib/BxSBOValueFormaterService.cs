using System;
using System.Data;
using System.Globalization;
using BxLibCore;

namespace BxLib
{
    /// <summary>
    /// Shows dates, times and numbers the way the company's display settings say (OADM: date
    /// template DateFormat, DateSep, TimeFormat 0 = 24 hours / 1 = 12 hours, DecSep, ThousSep,
    /// SumDec, QtyDec) and reads numbers typed that way. A setting the company database does not
    /// hold keeps the client's default (dd.mm.yy, 24 hours, decimal point, 2 decimals).
    /// Opened through the service manager (OpenBxSBOValueFormater).
    /// </summary>
    public class BxSBOValueFormaterService : BxService
    {
        private SAPbobsCOM.BoDateTemplate myDateTemplate = SAPbobsCOM.BoDateTemplate.dt_DDMMYY;
        private string myDateSeparator = ".";
        private bool my12Hours;
        private string myDecimalSeparator = ".";
        private string myThousandsSeparator = "";
        private int mySumDecimals = 2;
        private int myQuantityDecimals = 2;

        public BxSBOValueFormaterService(BxApplication app)
        {
            if (app != null)
                ReadCompanySettings(app);
        }

        private void ReadCompanySettings(BxApplication app)
        {
            DataTable adm;
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(app.DBConnectionParams, true))
            {
                adm = tx.Query("SELECT * FROM \"OADM\"");
                tx.Commit();
            }
            if (adm.Rows.Count == 0)
                return;
            DataRow r = adm.Rows[0];
            string s;
            if ((s = Setting(r, "DateFormat")) != null)
                myDateTemplate = (SAPbobsCOM.BoDateTemplate)int.Parse(s, CultureInfo.InvariantCulture);
            if ((s = Setting(r, "DateSep")) != null)
                myDateSeparator = s;
            if ((s = Setting(r, "TimeFormat")) != null)
                my12Hours = s == "1";
            if ((s = Setting(r, "DecSep")) != null)
                myDecimalSeparator = s;
            if (r.Table.Columns.Contains("ThousSep"))
                myThousandsSeparator = r.IsNull("ThousSep") ? "" : Convert.ToString(r["ThousSep"], CultureInfo.InvariantCulture);
            if ((s = Setting(r, "SumDec")) != null)
                mySumDecimals = int.Parse(s, CultureInfo.InvariantCulture);
            if ((s = Setting(r, "QtyDec")) != null)
                myQuantityDecimals = int.Parse(s, CultureInfo.InvariantCulture);
        }

        private static string Setting(DataRow r, string column)
        {
            if (!r.Table.Columns.Contains(column) || r.IsNull(column))
                return null;
            string s = Convert.ToString(r[column], CultureInfo.InvariantCulture);
            return s.Length == 0 ? null : s;
        }

        #region Dates and times

        public SAPbobsCOM.BoDateTemplate GetDateTemplate() { return myDateTemplate; }
        public string GetDateSeparator() { return myDateSeparator; }

        /// <summary>The .NET format of a date in the company's template (dd, MM, yy/yyyy, MMMM for the month's name).</summary>
        public string GetDateFormat()
        {
            string sep = myDateSeparator;
            switch (myDateTemplate)
            {
                case SAPbobsCOM.BoDateTemplate.dt_DDMMCCYY: return "dd" + sep + "MM" + sep + "yyyy";
                case SAPbobsCOM.BoDateTemplate.dt_MMDDYY: return "MM" + sep + "dd" + sep + "yy";
                case SAPbobsCOM.BoDateTemplate.dt_MMDDCCYY: return "MM" + sep + "dd" + sep + "yyyy";
                case SAPbobsCOM.BoDateTemplate.dt_CCYYMMDD: return "yyyy" + sep + "MM" + sep + "dd";
                case SAPbobsCOM.BoDateTemplate.dt_DDMonthYYYY: return "dd" + sep + "MMMM" + sep + "yyyy";
                default: return "dd" + sep + "MM" + sep + "yy";
            }
        }

        /// <summary>The .NET format of a time: HH:mm, or hh:mm tt with 12 hours.</summary>
        public string GetTimeFormat()
        {
            return my12Hours ? "hh:mm tt" : "HH:mm";
        }

        /// <summary>Day and month in the company's order, as an Exontrol chart label (&lt;%dd%&gt;, &lt;%mm%&gt;, &lt;%mmm%&gt;).</summary>
        public string GetExontrolDateFormatWithoutYears()
        {
            string sep = myDateSeparator;
            switch (myDateTemplate)
            {
                case SAPbobsCOM.BoDateTemplate.dt_MMDDYY:
                case SAPbobsCOM.BoDateTemplate.dt_MMDDCCYY:
                case SAPbobsCOM.BoDateTemplate.dt_CCYYMMDD:
                    return "<%mm%>" + sep + "<%dd%>";
                case SAPbobsCOM.BoDateTemplate.dt_DDMonthYYYY:
                    return "<%dd%>" + sep + "<%mmm%>";
                default:
                    return "<%dd%>" + sep + "<%mm%>";
            }
        }

        /// <summary>A date in the company's template; no date (MinValue) gives an empty text.</summary>
        public string DateToString(DateTime date)
        {
            return date == DateTime.MinValue ? "" : date.ToString(GetDateFormat(), CultureInfo.CurrentCulture);
        }

        /// <summary>Day and month only, in the company's order.</summary>
        public string MonthAndDayToString(DateTime date)
        {
            if (date == DateTime.MinValue)
                return "";
            string format = GetDateFormat().Replace("yyyy", "").Replace("yy", "").Trim(myDateSeparator.ToCharArray());
            return date.ToString(format, CultureInfo.CurrentCulture);
        }

        public string DateTimeToString(DateTime dateTime)
        {
            return dateTime == DateTime.MinValue ? "" : DateToString(dateTime) + " " + dateTime.ToString(GetTimeFormat(), CultureInfo.CurrentCulture);
        }

        public string DateTimeToString(DateTime date, BxTime time)
        {
            return DateTimeToString(BxCoreUtility.JoinDateTimeComposite(date, time));
        }

        /// <summary>"from - to"; the end's date is left out when both are on the same day.</summary>
        public string DateTimeRangeToString(DateTime from, DateTime to)
        {
            if (from.Date == to.Date)
                return DateTimeToString(from) + " - " + to.ToString(GetTimeFormat(), CultureInfo.CurrentCulture);
            return DateTimeToString(from) + " - " + DateTimeToString(to);
        }

        #endregion

        #region Numbers

        private int Decimals(BxNumberType type)
        {
            return type == BxNumberType.SumNumber ? mySumDecimals : myQuantityDecimals;
        }

        private NumberFormatInfo DisplayFormat
        {
            get
            {
                NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                nfi.NumberDecimalSeparator = myDecimalSeparator;
                nfi.NumberGroupSeparator = myThousandsSeparator;
                return nfi;
            }
        }

        public string DecimalToString(decimal value)
        {
            return DecimalToString(value, BxNumberType.DefaultNumber);
        }

        /// <summary>The number rounded to the company's decimals for its type, with its separators.</summary>
        public string DecimalToString(decimal value, BxNumberType type)
        {
            int decimals = Decimals(type);
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero).ToString((myThousandsSeparator.Length > 0 ? "N" : "F") + decimals, DisplayFormat);
        }

        /// <summary>The number as the client stores it in a field (a point, no grouping); None: all its digits, no trailing zeros (1.0 and 1 are "1").</summary>
        public string DecimalToStringInternalFormat(decimal value, BxNumberType type)
        {
            if (type == BxNumberType.None)
                return value.ToString("0.############################", CultureInfo.InvariantCulture);
            return Math.Round(value, Decimals(type), MidpointRounding.AwayFromZero).ToString("F" + Decimals(type), CultureInfo.InvariantCulture);
        }

        public string DoubleToString(double value)
        {
            return DecimalToString((decimal)value);
        }

        /// <summary>Reads a number as displayed (company separators) or as stored (a point); empty text is 0.</summary>
        public double DoubleParse(string text)
        {
            return (double)DecimalParse(text);
        }

        private decimal DecimalParse(string text)
        {
            text = (text ?? "").Trim();
            if (text.Length == 0)
                return 0m;
            if (myThousandsSeparator.Length > 0)
                text = text.Replace(myThousandsSeparator, "");
            if (myDecimalSeparator != ".")
                text = text.Replace(myDecimalSeparator, ".");
            return decimal.Parse(text, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
        }

        public bool IntTryParse(string text, out int value)
        {
            return int.TryParse((text ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public bool IntParseable(string text)
        {
            int value;
            return IntTryParse(text, out value);
        }

        public string IntToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public int IntParse(string text)
        {
            return int.Parse((text ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
