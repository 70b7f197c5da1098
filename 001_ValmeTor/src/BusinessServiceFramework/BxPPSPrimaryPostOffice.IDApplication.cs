/*
 * Holds one-shot values that pass from one form to the next. Code about to open a form stores what
 * that form should show in a property, and the opened form reads it back. The value can be a
 * document number, item, profit center, bin location, employee, BoM duplication parameters or
 * order-recommendation refresh data. Each getter returns the stored value and at once resets its
 * field to the empty value: 0, null, or -1 for the operation line. So a value is handed out only
 * once, and a later read sees nothing pending. Setting a slot again before it is read overwrites
 * the earlier value, since every slot holds a single value.
 */
using System.Windows.Forms;
using BXSRFTools;
using ValmeTor.ApplicationDevelopmentFramework.SBOForms;
using ValmeTor.BusinessOperations.BillOfMaterialsCustomizations;
using ValmeTor.BusinessOperations.OrderRecommendationsCustomizations;
using BxDALInterfaces;
using ValmeTor.ApplicationDevelopmentFramework.NewPPSCoreEntities;
using ValmeTor.BusinessServiceFramework.CustomizedServices;
using ValmeTor.BusinessServiceFramework.CustomizedServices.ProductionOrderManagementCustomizations;
using BxPPSUI.Context;

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// All slots live on the instance, so the code that sets a value and the form that reads it
    /// must reach the same instance.
    /// </summary>
    public class BxPPSPostOffice
    {
        /// <summary>
        /// The application given to the constructor; only read back through App and never replaced.
        /// </summary>
        private ValmeTor myApp;

        /// <summary>
        /// Pending scenario entry for the selection-criteria screen; 0 is both the initial value
        /// and what the getter leaves behind after a read.
        /// </summary>
        private int myOrderRecommendationsSelectionCriteria_ScenarioAbsEntry = 0;
        private SalesOrdersRefreshData myOrderRecommendationsSelectionCriteria_SalesOrdersRefreshData = null;
        private ProductionOrdersRefreshData myOrderRecommendationsSelectionCriteria_ProductionOrdersRefreshData = null;


		/// <summary>
		/// These slots are independent of the selection-criteria ones, so reading one set leaves
		/// the other untouched.
		/// </summary>
		private int myOrderRecommendations_ScenarioAbsEntry = 0;
        private SalesOrdersRefreshData myOrderRecommendations_SalesOrdersRefreshData = null;
        private ProductionOrdersRefreshData myOrderRecommendations_ProductionOrdersRefreshData = null;
        /// <summary>
        /// Typed as object, so any value can be stored and a reader has to cast it to the form type
        /// it expects.
        /// </summary>
        private object myOrderRecommendations_GroupOrderRecommendationsForm = null;

        private string myPrC_ProfitCenterToDisplayWhenPrCFormOpened = null;

        /// <summary>
        /// Starts at -1, not 0 like the document-number slots, and the getter resets it to -1, so
        /// readers should treat -1 as nothing pending.
        /// </summary>
        private int myProductionOrderOperationLineNumToShowInProductionOrderForm = -1;

        private string myIMD_ItemToDisplayWhenIMDFormOpened = null;

        private int myEMP_EmployeeToDisplayWhenEMDFormOpened = 0;

        private int myPrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = 0;
        private int myPuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = 0;
        private int myPuQ_PurchaseQuotationDocNumToDisplayWhenPuQFormOpened = 0;
        private int myPuR_PurchaseRequestDocNumToDisplayWhenPuRFormOpened = 0;
        private int mySaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = 0;

        private int myAPR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened = 0;
        private int myARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened = 0;
        private int myGRPO_DocNumToDisplayWhenGoodsReceiptPOFormOpened = 0;
        private int myGoodsReturn_DocNumToDisplayWhenGoodsReturnFormOpened = 0;
        private int myStockTransfer_DocNumToDisplayWhenStockTransferFormOpened = 0;

        /// <summary>
        /// Reference-type slot; null means nothing pending.
        /// </summary>
        private BxPPSBoMDuplicationParams myBoM_ProductToDuplicateWhenBoMFormOpened = null;

        private string myBinLocation_BinLocationToDisplayWhenBLFormOpened = null;


        /// <summary>
        /// Only stores the application; every slot starts at its empty value from the field
        /// initializers.
        /// </summary>
        public BxPPSPostOffice(ValmeTor app)
        {
            myApp = app;
        }

        public ValmeTor App
        {
            get
            {
                return myApp;
            }
        }

		/// <summary>
		/// The getter is destructive, so read it once into a local rather than evaluating the
		/// property twice, for example in a check followed by use.
		/// </summary>
		public int OrderRecommendationsSelectionCriteria_ScenarioAbsEntry
		{
			get
			{
				// Copy first, then clear: with 42 stored, the first read returns 42 and leaves 0,
				// and a second read returns 0.
				int value = this.myOrderRecommendationsSelectionCriteria_ScenarioAbsEntry;
				this.myOrderRecommendationsSelectionCriteria_ScenarioAbsEntry = 0;
				return value;
			}
			set
			{
				this.myOrderRecommendationsSelectionCriteria_ScenarioAbsEntry = value;
			}
		}

		/// <summary>
		/// Returns the stored refresh data and nulls the field, so a second read returns null.
		/// </summary>
		public SalesOrdersRefreshData OrderRecommendationsSelectionCriteria_SalesOrdersRefreshData
		{
			get
			{
				SalesOrdersRefreshData Retval = this.myOrderRecommendationsSelectionCriteria_SalesOrdersRefreshData;
				this.myOrderRecommendationsSelectionCriteria_SalesOrdersRefreshData = null;
				return Retval;
			}
			set
			{
				this.myOrderRecommendationsSelectionCriteria_SalesOrdersRefreshData = value;
			}
		}

		public ProductionOrdersRefreshData OrderRecommendationsSelectionCriteria_ProductionOrdersRefreshData
		{
			get
			{
				ProductionOrdersRefreshData Retval = this.myOrderRecommendationsSelectionCriteria_ProductionOrdersRefreshData;
				this.myOrderRecommendationsSelectionCriteria_ProductionOrdersRefreshData = null;
				return Retval;
			}
			set
			{
				this.myOrderRecommendationsSelectionCriteria_ProductionOrdersRefreshData = value;
			}
		}

        /// <summary>
        /// Same read-once rule as the selection-criteria scenario entry, but on its own field.
        /// </summary>
        public int OrderRecommendations_ScenarioAbsEntry
        {
            get
            {
                int value = this.myOrderRecommendations_ScenarioAbsEntry;
                this.myOrderRecommendations_ScenarioAbsEntry = 0;
                return value;
            }
            set
            {
				this.myOrderRecommendations_ScenarioAbsEntry = value;
            }
        }

		public SalesOrdersRefreshData OrderRecommendations_SalesOrdersRefreshData
		{
			get
			{
				SalesOrdersRefreshData Retval = this.myOrderRecommendations_SalesOrdersRefreshData;
				this.myOrderRecommendations_SalesOrdersRefreshData = null;
				return Retval;
			}
			set
			{
				this.myOrderRecommendations_SalesOrdersRefreshData = value;
			}
		}

		public ProductionOrdersRefreshData OrderRecommendations_ProductionOrdersRefreshData
		{
			get
			{
				ProductionOrdersRefreshData Retval = this.myOrderRecommendations_ProductionOrdersRefreshData;
				this.myOrderRecommendations_ProductionOrdersRefreshData = null;
				return Retval;
			}
			set
			{
				this.myOrderRecommendations_ProductionOrdersRefreshData = value;
			}
		}

		/// <summary>
		/// The stored object is handed out once; afterwards the field is null, so this slot no
		/// longer keeps a reference to it.
		/// </summary>
		public object OrderRecommendations_GroupOrderRecommendationsForm
		{
			get
			{
				object Retval = this.myOrderRecommendations_GroupOrderRecommendationsForm;
				this.myOrderRecommendations_GroupOrderRecommendationsForm = null;
				return Retval;
			}
			set
			{
				this.myOrderRecommendations_GroupOrderRecommendationsForm = value;
			}
		}

        /// <summary>
        /// Profit center code for the next profit-center form; null after a read or when nothing
        /// was set.
        /// </summary>
        public string PrC_ProfitCenterToDisplayWhenPrCFormOpened
        {
            get
            {
                string retVal = this.myPrC_ProfitCenterToDisplayWhenPrCFormOpened;
                this.myPrC_ProfitCenterToDisplayWhenPrCFormOpened = null;
                return retVal;
            }
            set { this.myPrC_ProfitCenterToDisplayWhenPrCFormOpened = value; }
        }

        public string IMD_ItemToDisplayWhenIMDFormOpened
        {
            get
            {
                string retVal = this.myIMD_ItemToDisplayWhenIMDFormOpened;
                this.myIMD_ItemToDisplayWhenIMDFormOpened = null;
                return retVal;
            }
            set { this.myIMD_ItemToDisplayWhenIMDFormOpened = value; }
        }

        /// <summary>
        /// Employee slot uses 0 as its empty value, like the document numbers below.
        /// </summary>
        public int EMP_EmployeeToDisplayWhenEMDFormOpened
        {
            get
            {
                int retVal = this.myEMP_EmployeeToDisplayWhenEMDFormOpened;
                this.myEMP_EmployeeToDisplayWhenEMDFormOpened = 0;
                return retVal;
            }
            set { this.myEMP_EmployeeToDisplayWhenEMDFormOpened = value; }
        }

        #region PrO Messaging

        /// <summary>
        /// A read resets this to 0, so a stored 0 can't be told apart from an empty slot.
        /// </summary>
        public int PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened
        {
            get
            {
                int value = this.myPrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened;
                this.myPrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = 0;
                return value;
            }
            set
            {
                this.myPrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = value;
            }
        }

        /// <summary>
        /// Set alongside the production-order document number but cleared separately; reading one
        /// leaves the other in place, so a reader wanting both must read each.
        /// </summary>
        public int ProductionOrderOperationLineNumToShowInProductionOrderForm
        {
            get
            {
                // With 3 stored, the first read returns 3 and resets to -1; with nothing stored
                // the read returns -1.
                int value = this.myProductionOrderOperationLineNumToShowInProductionOrderForm;
                this.myProductionOrderOperationLineNumToShowInProductionOrderForm = -1;
                return value;
            }
            set
            {
                this.myProductionOrderOperationLineNumToShowInProductionOrderForm = value;
            }
        }
        #endregion

        #region PuO Messaging

        public int PuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened
        {
            get
            {
                int value = this.myPuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened;
                this.myPuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = 0;
                return value;
            }
            set
            {
                this.myPuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = value;
            }
        }
        #endregion

        #region PuQ Messaging

        public int PuQ_PurchaseQuotationDocNumToDisplayWhenPuQFormOpened
        {
            get
            {
                int value = this.myPuQ_PurchaseQuotationDocNumToDisplayWhenPuQFormOpened;
                this.myPuQ_PurchaseQuotationDocNumToDisplayWhenPuQFormOpened = 0;
                return value;
            }
            set
            {
                this.myPuQ_PurchaseQuotationDocNumToDisplayWhenPuQFormOpened = value;
            }
        }
        #endregion

        #region PuR Messaging

        public int PuR_PurchaseRequestDocNumToDisplayWhenPuRFormOpened
        {
            get
            {
                int value = this.myPuR_PurchaseRequestDocNumToDisplayWhenPuRFormOpened;
                this.myPuR_PurchaseRequestDocNumToDisplayWhenPuRFormOpened = 0;
                return value;
            }
            set
            {
                this.myPuR_PurchaseRequestDocNumToDisplayWhenPuRFormOpened = value;
            }
        }
        #endregion

        #region SaO Messaging

        public int SaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened
        {
            get
            {
                int value = this.mySaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened;
                this.mySaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = 0;
                return value;
            }
            set
            {
                this.mySaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = value;
            }
        }
        #endregion

        public int APR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened
        {
            get
            {
                int value = this.myAPR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened;
                // Resets through the property setter rather than the field; the setter writes the
                // same field, so the effect matches the other getters.
                this.APR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened = 0;
                return value;
            }
            set
            {
                this.myAPR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened = value;
            }
        }

        public int ARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened
        {
            get
            {
                int value = this.myARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened;
                this.myARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened = 0;
                return value;
            }
            set
            {
                this.myARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened = value;
            }
        }

        /// <summary>
        /// Same read-once handling as the other document numbers, with 0 as the empty value.
        /// </summary>
        public int GRPO_DocNumToDisplayWhenGoodsReceiptPOFormOpened
        {
            get
            {
                int value = this.myGRPO_DocNumToDisplayWhenGoodsReceiptPOFormOpened;
                this.myGRPO_DocNumToDisplayWhenGoodsReceiptPOFormOpened = 0;
                return value;
            }
            set
            {
                this.myGRPO_DocNumToDisplayWhenGoodsReceiptPOFormOpened = value;
            }
        }

        public int GoodsReturn_DocNumToDisplayWhenGoodsReturnFormOpened
        {
            get
            {
                int value = this.myGoodsReturn_DocNumToDisplayWhenGoodsReturnFormOpened;
                this.myGoodsReturn_DocNumToDisplayWhenGoodsReturnFormOpened = 0;
                return value;
            }
            set
            {
                this.myGoodsReturn_DocNumToDisplayWhenGoodsReturnFormOpened = value;
            }
        }

        public int StockTransfer_DocNumToDisplayWhenStockTransferFormOpened
        {
            get
            {
                int value = this.myStockTransfer_DocNumToDisplayWhenStockTransferFormOpened;
                this.myStockTransfer_DocNumToDisplayWhenStockTransferFormOpened = 0;
                return value;
            }
            set
            {
                this.myStockTransfer_DocNumToDisplayWhenStockTransferFormOpened = value;
            }
        }

        #region BoM Messaging

        /// <summary>
        /// Duplication parameters for the next BoM form; handed over once, then null.
        /// </summary>
        public BxPPSBoMDuplicationParams BoM_ProductToDuplicateWhenBoMFormOpened
        {
            get
            {
                BxPPSBoMDuplicationParams value = this.myBoM_ProductToDuplicateWhenBoMFormOpened;
                myBoM_ProductToDuplicateWhenBoMFormOpened = null;
                return value;
            }
            set
            {
                this.myBoM_ProductToDuplicateWhenBoMFormOpened = value;
            }
        }
        #endregion



        #region Bin Locations Messaging

        /// <summary>
        /// Bin location code for the next bin-location form, cleared to null on read.
        /// </summary>
        public string BinLocation_BinLocationToDisplayWhenBLFormOpened
        {
            get
            {
                string value = this.myBinLocation_BinLocationToDisplayWhenBLFormOpened;
                this.myBinLocation_BinLocationToDisplayWhenBLFormOpened = null;
                return value;
            }
            set
            {
                this.myBinLocation_BinLocationToDisplayWhenBLFormOpened = value;
            }
        }
        #endregion







        /// <summary>
        /// Bundles a sales order form instance with the document number it should load; both fields
        /// are public and writable, and the constructor only copies its arguments.
        /// </summary>
        public class SalesOrdersRefreshData
        {
            public BxPPSForms.SBOFrm_SalesOrder SalesOrdersForm;
            public int DocNumberToLoad;

            public SalesOrdersRefreshData(BxPPSForms.SBOFrm_SalesOrder salesOrdersForm, int docNumberToLoad)
            {
                this.SalesOrdersForm = salesOrdersForm;
                this.DocNumberToLoad = docNumberToLoad;
            }
        }

        /// <summary>
        /// Same shape as SalesOrdersRefreshData, for a production order form.
        /// </summary>
        public class ProductionOrdersRefreshData
        {
            public BxPPSForms.SBOFrm_ProductionOrder ProductionOrdersForm;
            public int DocNumberToLoad;

            public ProductionOrdersRefreshData(BxPPSForms.SBOFrm_ProductionOrder productionOrdersForm, int docNumberToLoad)
            {
                this.ProductionOrdersForm = productionOrdersForm;
                this.DocNumberToLoad = docNumberToLoad;
            }
        }
    }

}
