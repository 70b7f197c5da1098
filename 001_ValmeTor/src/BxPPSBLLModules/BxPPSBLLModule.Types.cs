// The module's constants (picture files, the temporary code of unsaved rows, document remark
// prefixes) and the types its callers use with it (status display, callbacks, date order).
using System;
using System.Collections.Generic;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>What a status message passed to a status display is.</summary>
        public enum BxPPSStatusDisplayMessageType
        {
            Header,
            Info,
            Status,
            SubStatus,
            Progress,
            INCREMENT,
            SWITCHFROMINCREMENTTOMARQUEE,
            UPDATE,
            MESSAGE,
            MESSAGEERROR,
            SimpleMessage,
            TemporaryMessage,
            ErrorMessage,
            Failure,
            BeginOperation,
            OperationStep,
            EndOperation,
            PopStatusLine,
            EndOfProcess
        }

        /// <summary>Shows a status message of a long job; <paramref name="steps"/> is the number of steps for progress messages.</summary>
        public delegate void BxPPSStatusDisplayDelegate(BxPPSStatusDisplayMessageType msgType, string text, int steps);

        /// <summary>Frees the resource allocations of a production order operation.</summary>
        public delegate void FreeAllocationForOperationDelegate(BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation);

        /// <summary>Called after a production order was updated (through the DI API when <paramref name="isDI"/>).</summary>
        public delegate void OnProductionOrderUpdate(BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrder, bool isDI, object userData);

        /// <summary>Orders dates forward (earliest first) or backward (latest first).</summary>
        public class DateSorter : IComparer<DateTime>
        {
            private readonly bool myIsForward;

            public DateSorter(bool isForward)
            {
                myIsForward = isForward;
            }

            public int Compare(DateTime x, DateTime y)
            {
                return myIsForward ? x.CompareTo(y) : y.CompareTo(x);
            }
        }

        /// <summary>The Code (and Name) of a row that has not been stored yet; storing it gives it its real code.</summary>
        public string TempCode
        {
            get { return TEMP_CODE; }
        }

        internal const string TEMP_CODE = "~TEMP~";

        /// <summary>The warehouse management (PMX) interface is not installed.</summary>
        public bool PMXInterfaceEnabled
        {
            get { return false; }
        }

        // Remarks of the inventory documents the add-on creates start with these.
        public string BXPREFIX_StockTransfer { get { return "BX Stock transfer: "; } }
        public string BXPREFIX_InventoryManagementMaterialsIssue { get { return "BX Materials issue: "; } }
        public string BXPREFIX_InventoryManagementMainProductReceipt { get { return "BX Main product receipt: "; } }
        public string BXPREFIX_InventoryManagementByUfProductReceipt { get { return "BX By-/unfinished product receipt: "; } }
        public string BXPREFIX_InventoryManagementGoodsReceiptPO { get { return "BX Goods receipt PO: "; } }

        // Picture files of the add-on (resolved against the add-on's image folder by BxUtility.PathGetFullBxImagePath).
        public string PICPATH_AllocationError { get { return "AllocationError.bmp"; } }
        public string PICPATH_AllocationWarning { get { return "AllocationWarning.bmp"; } }
        public string PICPATH_BallBlack { get { return "BallBlack.bmp"; } }
        public string PICPATH_BallBlue { get { return "BallBlue.bmp"; } }
        public string PICPATH_BallGrey { get { return "BallGrey.bmp"; } }
        public string PICPATH_BallRed { get { return "BallRed.bmp"; } }
        public string PICPATH_BallRedError { get { return "BallRedError.bmp"; } }
        public string PICPATH_BallRedOnHold { get { return "BallRedOnHold.bmp"; } }
        public string PICPATH_BallRedStarted { get { return "BallRedStarted.bmp"; } }
        public string PICPATH_BoMMat { get { return "BoMMat.bmp"; } }
        public string PICPATH_BoMOp { get { return "BoMOp.bmp"; } }
        public string PICPATH_ByProductIconGif { get { return "ByProductIcon.gif"; } }
        public string PICPATH_CostIconGif { get { return "CostIcon.gif"; } }
        public string PICPATH_DownArrow { get { return "DownArrow.bmp"; } }
        public string PICPATH_ErrorIcon { get { return "ErrorIcon.bmp"; } }
        public string PICPATH_InformationIcon { get { return "InformationIcon.bmp"; } }
        public string PICPATH_MRP { get { return "MRP.bmp"; } }
        public string PICPATH_MaterialIcon { get { return "MaterialIcon.bmp"; } }
        public string PICPATH_MaterialIconGif { get { return "MaterialIcon.gif"; } }
        public string PICPATH_MaterialMakeIcon { get { return "MaterialMakeIcon.bmp"; } }
        public string PICPATH_OperationErrorIcon { get { return "OperationErrorIcon.bmp"; } }
        public string PICPATH_OperationIcon { get { return "OperationIcon.bmp"; } }
        public string PICPATH_OperationIconGif { get { return "OperationIcon.gif"; } }
        public string PICPATH_OperationOutsourcedIcon { get { return "OperationOutsourcedIcon.bmp"; } }
        public string PICPATH_PhantomIconGif { get { return "PhantomIcon.gif"; } }
        public string PICPATH_PictureBrowse { get { return "PictureBrowse.bmp"; } }
        public string PICPATH_PictureDelete { get { return "PictureDelete.bmp"; } }
        public string PICPATH_SupplierMaterialIcon { get { return "SupplierMaterialIcon.bmp"; } }
        public string PICPATH_SupplierMaterialIconGif { get { return "SupplierMaterialIcon.gif"; } }
        public string PICPATH_UnfinishedMaterialIcon { get { return "UnfinishedMaterialIcon.bmp"; } }
        public string PICPATH_UnfinishedMaterialIconGif { get { return "UnfinishedMaterialIcon.gif"; } }
        public string PICPATH_UnfinishedProductIconGif { get { return "UnfinishedProductIcon.gif"; } }
        public string PICPATH_UpArrow { get { return "UpArrow.bmp"; } }
        public string PICPATH_WarningIcon { get { return "WarningIcon.bmp"; } }

        // The same pictures as the matrix rows of bills of materials and production orders show them.
        public string ByProductIconPath { get { return PICPATH_ByProductIconGif; } }
        public string CostIconPath { get { return PICPATH_CostIconGif; } }
        public string MaterialIconPath { get { return PICPATH_MaterialIconGif; } }
        public string MaterialMakeIconPath { get { return PICPATH_MaterialMakeIcon; } }
        public string OperationErrorIconPath { get { return PICPATH_OperationErrorIcon; } }
        public string OperationIconPath { get { return PICPATH_OperationIconGif; } }
        public string OperationOutsourcedIconPath { get { return PICPATH_OperationOutsourcedIcon; } }
        public string PhantomIconPath { get { return PICPATH_PhantomIconGif; } }
        public string SupplierMaterialIconPath { get { return PICPATH_SupplierMaterialIconGif; } }
        public string UnfinishedMaterialIconPath { get { return PICPATH_UnfinishedMaterialIconGif; } }
        public string UnfinishedProductIconPath { get { return PICPATH_UnfinishedProductIconGif; } }
    }
}
