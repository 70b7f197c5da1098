/*
 * Holds one work center resource for the Gantt: code, name, features, supported operations and
 * shifts keyed by string. It also holds display state for expansion and for unlimited centers, all
 * settable from outside. The earliest allocated shift start is kept as a running minimum through
 * TestFirstAllocatedBeginDateTime. Callers call it once per shift, passing a lower date bound.
 */
using System;
using System.Collections.Generic;

namespace GalnoVik
{
    public class GalnoVikWorkCenterRecord : GalnoVikIResourceRecord
    {
        protected string myCode;
        protected string myName;
        protected SortedDictionary<string, string> myFeatures;
        protected List<String> myOperations;
        protected Dictionary<String, GalnoVikShiftRecord> myShifts;
        protected bool myIsExpanded;
        protected bool myIsUnlimited;
        protected bool myIsUnlimitedExpanded;
        protected int myUnlimitedRowCount;

        //
        // Class Properties
        //
        public string Code
        {
            get { return myCode; }
        } // Code

        public string Name
        {
            get { return myName; }
        } // Name

        /// <summary>
        /// Sorted by key, so enumerating the features yields them in key order.
        /// </summary>
        public SortedDictionary<string, string> Features
        {
            get { return myFeatures; }
        } // Features

        public List<string> Operations
        {
            get { return myOperations; }
        } // Operations

        public Dictionary<string, GalnoVikShiftRecord> Shifts
        {
            get { return myShifts; }
        } // Shifts

        public bool IsExpanded
        {
            get { return myIsExpanded; }
            set { myIsExpanded = value; }
        } // IsExpanded

        public bool IsUnlimitedExpanded
        {
            get { return myIsUnlimitedExpanded; }
            set { myIsUnlimitedExpanded = value; }
        } // IsUnlimitedExpanded

        public bool IsUnlimited
        {
            get { return myIsUnlimited; }
            set { myIsUnlimited = value; }
        } // IsUnlimited

        public int UnlimitedRowCount
        {
            get { return myUnlimitedRowCount; }
            set { myUnlimitedRowCount = value; }
        } // UnlimitedRowCount

        public DateTime FirstAllocatedBeginDateTime { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public GalnoVikWorkCenterRecord(string code, string name, bool isUnlimited)
        {
            myCode = code;
            myName = name;
            myIsExpanded = false;
            myOperations = new List<string>();
            myFeatures = new SortedDictionary<string, string>();
            myShifts = new Dictionary<string, GalnoVikShiftRecord>();
            // Set from the constructor argument, but IsUnlimited's setter can change it later.
            myIsUnlimited = isUnlimited;
            // Starts at zero; only UnlimitedRowCount's setter changes it.
            myUnlimitedRowCount = 0;
            // MaxValue means no allocated shift has been seen; the first qualifying one replaces
            // it.
            FirstAllocatedBeginDateTime = DateTime.MaxValue;
        } // GalnoVikWorkCenterRecord

        public string GetHeaderString(string formatString)
        {
            // The format gets the code as {0} and the name as {1}.
            return String.Format(formatString, myCode, myName);
        } // GetHeaderString

        public void TestFirstAllocatedBeginDateTime(GalnoVikShiftRecord shiftRecord, DateTime beginDateTime)
        {
            // Empty and unavailable shifts never count as allocated, whatever their time.
            if ((shiftRecord.State != GalnoVikShiftState.ExtraEmpty) &&
                (shiftRecord.State != GalnoVikShiftState.NormalEmpty) &&
                (shiftRecord.State != GalnoVikShiftState.Unavailable))
            {
                // Only starts at or after beginDateTime can lower the minimum. With shifts at
                // 06:00 and 14:00 and beginDateTime 10:00, the value becomes 14:00.
                if ((shiftRecord.BeginDateTime < FirstAllocatedBeginDateTime) && (shiftRecord.BeginDateTime >= beginDateTime))
                    FirstAllocatedBeginDateTime = shiftRecord.BeginDateTime;
            }
        } // TestFirstAllocatedBeginDateTime
    } // GalnoVikWorkCenterRecord
}
