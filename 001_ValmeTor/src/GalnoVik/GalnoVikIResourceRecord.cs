/*
 * Describes a GalnoVik resource: its code, a header built from a format string, shifts keyed by
 * string, operation codes, expanded and unlimited flags and a first allocated begin time.
 */
using System;
using System.Collections.Generic;


namespace GalnoVik
{
    public interface GalnoVikIResourceRecord
    {
        string Code { get; }
        string GetHeaderString(string formatString);
        Dictionary<string, GalnoVikShiftRecord> Shifts { get; }
        List<string> Operations { get; }
        bool IsExpanded { get; }
        bool IsUnlimited { get; }
        DateTime FirstAllocatedBeginDateTime { get; }
        void TestFirstAllocatedBeginDateTime(GalnoVikShiftRecord shiftRecord, DateTime beginDateTime);
    }
}
