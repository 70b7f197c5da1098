/*
 * Lists the serial numbers or batch numbers of one item, chosen by the isSerialNumber flag given
 * to the constructor. The flag is kept in CFL_SerialBatchParams and switches the title, the shown
 * columns, the returned column and the query in GetDataTable. The form skips SRF loading. A
 * showUnavailable flag is kept on the form for the serial number query.
 */
using System;
using System.Data;

using BxLib;
using BxPPSDALModules;
using BxPPSDataSets;


namespace ValmeTor.BxPPSForms
{
    public class CFL_SerialBatchParams : BxCFLFormParamsBase
    {
        protected bool myIsSerialNumber;
        protected string myItemCode;

        public bool IsSerialNumber { get { return myIsSerialNumber; } }
        public string ItemCode { get { return myItemCode; } }

        public CFL_SerialBatchParams(string where, string orderBy, DataTable dataTable, bool isSerialNumber, string itemCode)
            : base(where, orderBy, dataTable)
        {
            myIsSerialNumber = isSerialNumber;
            myItemCode = itemCode;
        }
    }

    public class CFL_SerialBatch : BxCFLFormBase
    {

        public const string FORM_TYPE_CODE = "BXPPSCFLSB";

        /// <summary>
        /// Read only on the serial number path of GetDataTable; batch queries ignore it.
        /// </summary>
        private bool myShowUnavailable;

        protected override Boolean AllowLoadingFromSRF { get { return false; } }

        /// <summary>
        /// Serial mode returns the manufacturer serial number, even though the column shown in that
        /// mode is the internal serial number.
        /// </summary>
        public override DataColumn ReturnColumn
        {
            get
            {
                if (CFLParams.IsSerialNumber)
                {
                    return BxPPSDataSet.Me.SerialNumbers.ManufacturerSerialNumberSBOColumn;
                }

                return BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn;
            }
        }
        protected CFL_SerialBatchParams CFLParams { get { return (CFL_SerialBatchParams)myCFLParams; } }

        protected override DataColumn[] myColumns
        {
            get
            {
                if (CFLParams.IsSerialNumber)
                {
                    return new DataColumn[] { BxPPSDataSet.Me.SerialNumbers.InternalSerialNumberSBOColumn };
                }

                return new DataColumn[]
                 { 
                     BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn,
                     BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn
                 };
            }
        }

        /// <summary>
        /// No where clause or filter text is stored, so rows are limited only by the item code
        /// given to the query.
        /// </summary>
        public CFL_SerialBatch(BxApplication app, BxCFLContextBase context, string itemCode, bool isSerialNumber, bool showUnavailable)
            : base(app, context, FORM_TYPE_CODE, (isSerialNumber) ? BxPPSLocalization.L.SerialNumbersForItemFormat(itemCode) : BxPPSLocalization.L.BatchNumbersForItemFormat(itemCode), null, new CFL_SerialBatchParams(null, null, null, isSerialNumber, itemCode))
        {
            
            myShowUnavailable = showUnavailable;
        }

        /// <summary>
        /// For example, isSerialNumber true with showUnavailable false calls
        /// SerialNumbersQueryByItemCode with the item code and false. isSerialNumber false calls
        /// BatchNumbersQueryByItemCode with the item code alone.
        /// </summary>
        protected override DataTable GetDataTable()
        {
            if (CFLParams.IsSerialNumber)
            {
                return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().SerialNumbersQueryByItemCode(((ValmeTor)App).DBConnectionParams, CFLParams.ItemCode, myShowUnavailable);
            }

            return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().BatchNumbersQueryByItemCode(((ValmeTor)App).DBConnectionParams, CFLParams.ItemCode);
        }

    }
}
