using System;

namespace BxDALInterfaces
{
    /// <summary>
    /// The release of the client that the company database belongs to, on one ordered scale that the several
    /// version enums of the code map onto (2004 = 1, 2005 = 2, 2006 = 3, 2007A/B = 4/5, 8.8 = 6, 8.81 = 7, 9.0 = 8), so it compares with each of them and with numbers.
    /// </summary>
    [Serializable]
    public struct BxSBOVersionNumber : IComparable<BxSBOVersionNumber>
    {
        /// <summary>The release the stand-in client plays (the latest on the scale).</summary>
        public static readonly BxSBOVersionNumber Current = new BxSBOVersionNumber((int)BxLib.BoSBOVersion.sbov9);

        private readonly int myValue;

        public BxSBOVersionNumber(int value)
        {
            myValue = value;
        }

        public int CompareTo(BxSBOVersionNumber other) { return myValue.CompareTo(other.myValue); }
        public override bool Equals(object obj) { return obj is BxSBOVersionNumber && ((BxSBOVersionNumber)obj).myValue == myValue; }
        public override int GetHashCode() { return myValue; }
        public override string ToString() { return myValue.ToString(); }

        public static implicit operator BxSBOVersionNumber(int value) { return new BxSBOVersionNumber(value); }
        public static implicit operator BxSBOVersionNumber(BxLib.BxSBOVersion value) { return new BxSBOVersionNumber((int)value); }
        public static implicit operator BxSBOVersionNumber(BxLib.BxSAPVersionEnum value) { return new BxSBOVersionNumber((int)value); }
        public static implicit operator BxSBOVersionNumber(BxLib.SBOVersionEnum value) { return new BxSBOVersionNumber((int)value); }
        public static implicit operator BxSBOVersionNumber(BxLib.BoSBOVersion value) { return new BxSBOVersionNumber((int)value); }
        public static implicit operator BxSBOVersionNumber(BxLib.BxESBOVersion value) { return new BxSBOVersionNumber((int)value); }
        public static implicit operator BxSBOVersionNumber(BxLib.BxPPSSBOVersion value) { return new BxSBOVersionNumber((int)value); }
        public static implicit operator BxSBOVersionNumber(BxLib.BxB1Wizard.BxSuppotedSBOVersions value) { return new BxSBOVersionNumber((int)value); }
        public static implicit operator BxSBOVersionNumber(SBOMajorVersion value) { return new BxSBOVersionNumber((int)value); }
        /// <summary>The DI API's release 9.0 is 9.0 on the scale.</summary>
        public static implicit operator BxSBOVersionNumber(SAPbobsCOM.BoSuppSysInfo value) { return new BxSBOVersionNumber((int)BxLib.BoSBOVersion.sbov9); }
        public static explicit operator int(BxSBOVersionNumber value) { return value.myValue; }

        public static bool operator <(BxSBOVersionNumber a, BxSBOVersionNumber b) { return a.myValue < b.myValue; }
        public static bool operator >(BxSBOVersionNumber a, BxSBOVersionNumber b) { return a.myValue > b.myValue; }
        public static bool operator <=(BxSBOVersionNumber a, BxSBOVersionNumber b) { return a.myValue <= b.myValue; }
        public static bool operator >=(BxSBOVersionNumber a, BxSBOVersionNumber b) { return a.myValue >= b.myValue; }
        public static bool operator ==(BxSBOVersionNumber a, BxSBOVersionNumber b) { return a.myValue == b.myValue; }
        public static bool operator !=(BxSBOVersionNumber a, BxSBOVersionNumber b) { return a.myValue != b.myValue; }
    }

    /// <summary>The client's major releases as the MRP parameters name them (2005 SP1 = 2005 on the scale).</summary>
    public enum SBOMajorVersion { SBO_PER2005SP1 = 2 }

    public partial class BxDBConnectionParams
    {
        /// <summary>The client's release (the stand-in client is the latest).</summary>
        public BxSBOVersionNumber SBOVersion
        {
            get { return BxSBOVersionNumber.Current; }
        }
    }
}

namespace BxLib
{
    // the client's releases as the several parts of the code name them, on the scale of BxSBOVersionNumber
    public enum BxSBOVersion { Sbo2004 = 1, Sbo2005Pl00 = 2 }
    public enum BxSAPVersionEnum { SAP2007A = 4, SAP2007B = 5 }
    public enum SBOVersionEnum { SBOVersion8 = 6, SBOVersion81 = 7 }
    public enum BoSBOVersion { sbov8 = 6, sbov9 = 8 }
    public enum BxESBOVersion { v8_8 = 6 }
    public enum BxPPSSBOVersion { v88x = 6 }

    /// <summary>The releases of the client that the add-on's installation supports.</summary>
    public static class BxB1Wizard
    {
        public enum BxSuppotedSBOVersions { sbov86HO2006_SP01 = 3 }
    }
}
