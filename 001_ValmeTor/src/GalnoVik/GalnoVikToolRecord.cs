/*
 * Holds one tool resource for the Gantt: its code and name, the operations it supports, and its
 * shifts keyed by string. It also keeps the earliest allocated shift start seen so far. Callers
 * pass shifts one at a time to TestFirstAllocatedBeginDateTime, which keeps a running minimum.
 */
using System;
using System.Collections.Generic;

namespace GalnoVik
{
    public class GalnoVikToolRecord : GalnoVikIResourceRecord
    {
        protected string myCode;
        protected string myName;
        protected List<String> myOperations;
        protected Dictionary<String, GalnoVikShiftRecord> myShifts;

        //
        // Class Properties
        //
        public string Code
        {
            get { return myCode; }
        }

        public string Name
        {
            get { return myName; }
        }

        public List<string> Operations
        {
            get { return myOperations; }
        }

        public Dictionary<string, GalnoVikShiftRecord> Shifts
        {
            get { return myShifts; }
        }

        /// <summary>
        /// Fixed to false for tools; unlike the work-center record, there is no setter for expanded
        /// or unlimited state.
        /// </summary>
        public bool IsExpanded
        {
            get { return false; }
        }

        public bool IsUnlimited
        {
            get { return false; }
        }

        public DateTime FirstAllocatedBeginDateTime { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public GalnoVikToolRecord(string code, string name)
        {
            myCode = code;
            myName = name;
            myOperations = new List<string>();
            myShifts = new Dictionary<string, GalnoVikShiftRecord>();
            // MaxValue means no allocated shift has been seen yet; any qualifying shift is earlier
            // and replaces it.
            FirstAllocatedBeginDateTime = DateTime.MaxValue;
        } // GalnoVikToolRecord

        /// <summary>
        /// The format gets the code as {0} and the name as {1}, so "{0} - {1}" gives, for example,
        /// "T1 - Drill".
        /// </summary>
        public string GetHeaderString(string formatString)
        {
            return String.Format(formatString, myCode, myName);
        } // GetHeaderString

        public void TestFirstAllocatedBeginDateTime(GalnoVikShiftRecord shiftRecord, DateTime beginDateTime)
        {
            // Empty and unavailable shifts never count as allocated, whatever their time.
            if ((shiftRecord.State != GalnoVikShiftState.ExtraEmpty) &&
                (shiftRecord.State != GalnoVikShiftState.NormalEmpty) &&
                (shiftRecord.State != GalnoVikShiftState.Unavailable))
            {
                // Keeps the earliest start that is not before beginDateTime. With shifts at 06:00
                // and 14:00 and beginDateTime 10:00, only 14:00 is kept.
                if ((shiftRecord.BeginDateTime < FirstAllocatedBeginDateTime) && (shiftRecord.BeginDateTime >= beginDateTime))
                    FirstAllocatedBeginDateTime = shiftRecord.BeginDateTime;
            }
        } // TestFirstAllocatedBeginDateTime
    } // GalnoVikToolRecord
}
