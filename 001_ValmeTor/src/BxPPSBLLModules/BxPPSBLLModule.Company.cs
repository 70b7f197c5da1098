// Company settings (OADM): holiday calendar, perpetual inventory and the decimal places of quantities.
using System;
using BxDALInterfaces;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The code of the company's holiday calendar (OADM.HldCode), or "" when none is set.</summary>
        public string CompanyGetHolidayCode(BxDBConnectionParams dbParams)
        {
            return Convert.ToString(Scalar(dbParams, "SELECT \"HldCode\" FROM \"OADM\""));
        }

        /// <summary>True when the company keeps a perpetual inventory (OADM.ContInvnt 'Y').</summary>
        public bool CompanyGetUsePerpetualInventory(BxDBConnectionParams dbParams)
        {
            return Convert.ToString(Scalar(dbParams, "SELECT \"ContInvnt\" FROM \"OADM\"")) == "Y";
        }

        /// <summary>The number of decimal places of quantities (OADM.QtyDec).</summary>
        public int GetAccuracyOfQuantities(BxDBConnectionParams dbParams)
        {
            return Convert.ToInt32(Scalar(dbParams, "SELECT \"QtyDec\" FROM \"OADM\"") ?? 0);
        }
    }
}
