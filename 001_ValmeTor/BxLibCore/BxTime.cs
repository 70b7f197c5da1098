using System;
using System.Globalization;

namespace BxLibCore
{
    /// <summary>
    /// A time of day in hours and minutes, as the client stores it: an integer HHMM
    /// (1430 is 14:30). A time made with no value is the null time.
    /// </summary>
    [Serializable]
    public class BxTime : IComparable, IComparable<BxTime>
    {
        private bool myIsNull;
        private int myHour;
        private int myMinute;

        public BxTime()
        {
            myIsNull = true;
        }

        public BxTime(int hour, int minute)
        {
            myHour = hour;
            myMinute = minute;
        }

        /// <summary>From the client's integer format HHMM, e.g. 905 is 09:05.</summary>
        public BxTime(int sboTime)
            : this(sboTime / 100, sboTime % 100)
        {
        }

        /// <summary>From "HH:mm", "H:mm", "HHmm" or "HMM"; an empty text gives the null time.</summary>
        public BxTime(string time)
        {
            BxTime parsed = BxCoreUtility.TimeParse(time);
            myIsNull = parsed.myIsNull;
            myHour = parsed.myHour;
            myMinute = parsed.myMinute;
        }

        public int Hour
        {
            get { return myHour; }
            set { myHour = value; myIsNull = false; }
        }

        public int Minute
        {
            get { return myMinute; }
            set { myMinute = value; myIsNull = false; }
        }

        public bool IsNull()
        {
            return myIsNull;
        }

        public int TotalMinutes
        {
            get { return myHour * 60 + myMinute; }
        }

        /// <summary>HHMM as an integer, the way the client stores a time.</summary>
        public int SBOInternalFormatInteger
        {
            get { return myHour * 100 + myMinute; }
        }

        /// <summary>HHMM as text, the value a time field of the client takes.</summary>
        public string SBOInternalFormat
        {
            get { return SBOInternalFormatInteger.ToString("0000", CultureInfo.InvariantCulture); }
        }

        /// <summary>"HH:mm", the way the client shows a time.</summary>
        public string SBODisplayFormat
        {
            get { return myIsNull ? string.Empty : myHour.ToString("00", CultureInfo.InvariantCulture) + ":" + myMinute.ToString("00", CultureInfo.InvariantCulture); }
        }

        /// <summary>The time on the null date (the date part carries no meaning).</summary>
        public DateTime AsDateTime
        {
            get { return BxCoreUtility.NULL_Date.AddHours(myHour).AddMinutes(myMinute); }
        }

        /// <summary>A new time moved by minutes, wrapping around midnight.</summary>
        public BxTime AddMinutes(int minutes)
        {
            int total = ((TotalMinutes + minutes) % (24 * 60) + 24 * 60) % (24 * 60);
            return new BxTime(total / 60, total % 60);
        }

        /// <summary>A new time moved back by minutes, wrapping around midnight.</summary>
        public BxTime SubMinutes(int minutes)
        {
            return AddMinutes(-minutes);
        }

        /// <summary>Seconds from one time to the other; a to-time before the from-time is on the next day.</summary>
        public static int GetDifferenceInSeconds(BxTime from, BxTime to)
        {
            int diff = (to.TotalMinutes - from.TotalMinutes) * 60;
            if (diff < 0) diff += 24 * 3600;
            return diff;
        }

        /// <summary>-1, 0 or 1; the null time comes before every other time.</summary>
        public int CompareTo(BxTime other)
        {
            if (ReferenceEquals(other, null)) return 1;
            if (myIsNull || other.myIsNull) return myIsNull == other.myIsNull ? 0 : (myIsNull ? -1 : 1);
            return Math.Sign(TotalMinutes.CompareTo(other.TotalMinutes));
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as BxTime);
        }

        /// <summary>Order of CompareTo (the null time first).</summary>
        public static bool operator <(BxTime a, BxTime b) { return a.CompareTo(b) < 0; }
        public static bool operator >(BxTime a, BxTime b) { return a.CompareTo(b) > 0; }

        public override bool Equals(object obj)
        {
            BxTime other = obj as BxTime;
            return !ReferenceEquals(other, null) && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            return myIsNull ? -1 : TotalMinutes;
        }

        public override string ToString()
        {
            return SBODisplayFormat;
        }
    }
}
