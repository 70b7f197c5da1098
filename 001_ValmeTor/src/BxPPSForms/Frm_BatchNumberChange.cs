/*
 * Lets the user change the batch number of one item's missing quantity through its grid, then
 * processes the given PDC bookings again and reloads the parent form. The opener's values travel
 * through the constructor as one object array, PreInitialize copies them into fields,
 * InitializeComponent fills disabled header fields from them, and AfterLoadCompleted loads the
 * grid for the item and warehouse. On OK the grid performs the change, PDCRedo processes each
 * booking again, and ParentForm reloads, all under a two-step progress bar.
 */
using System;
using System.Collections.Generic;
using BxDALInterfaces;
using BxPPSDataSets;
using SAPbobsCOM;
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using Grd = SAPbouiCOM.Grid;
using Mtx = SAPbouiCOM.Matrix;
using ValmeTor.DataSourceForms;
using BxPPSLocalization;
using Label = System.Windows.Forms.Label;
using BxPPSBOImplementations;
using BxPPSDALModules.TransactionExceptionProcessing;
using BxPPSBLLModules;
using BxPPSBLLModules.ModulesDinParameters;
using ValmeTor.BusinessServiceFramework;
using BxPPSDALModules;
using Bx5ReportsTools;
using ValmeTor.UISupport;
using Bx5ModulesUtility.DataElements.Authorizations;
using ValmeTor.ReportsRepositoryService;
using CrystalDecisions.Shared;
using BxPPSDALModules._SBODIAPI;
using BxPPSLogisticsModules.DataCache;
using ValmeTor.ExceptionService;
using BxPPSInterfaces;
using BxExtensionModules;
using BxPPSFlexProdMonitor;
using ValmeTor.ObneTecForms;


namespace ValmeTor.BxPPSForms
{
    public class Frm_BatchNumberChange : BxPPSFormDA
    {
        /// <summary>
        /// Form type passed to the base constructor; the UID constants name the items this form
        /// creates and must stay unique within the form.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPSBNC";
        public const string UID_Comment = "BXPPSCMT";
        public const string UID_ChosenItem = "BXPCHITM";
        public const string UID_BatchNumber = "BXPBTNUM";
        public const string UID_Warehouse = "BXPWH";
        public const string UID_AllMissingQuantity = "BXPPSAMQ";
        public const string UID_AllChangeQuantity = "BXPPSACQ";

        protected BxPPSItemFKFieldSet myChosenItem;
        protected BxLabeledItem myBatchNumberET;
        protected BxLabeledItem myWarehouseET;
        protected BxLabeledItem myAllMissingQuantity;
        protected BxLabeledItem myComment;
        /// <summary>
        /// Never assigned in this class; the opener must set it before OK is pressed, because the
        /// OK handler calls Reload on it.
        /// </summary>
        public Frm_PDCManagingRejectedBatchPDCTransactions ParentForm;
        protected BxLabeledItem myAllChangeQuantity;
        protected Grd_BatchNumberChange myGridBatchNumberChange;

        /// <summary>
        /// Reads the disabled field that InitializeComponent filled from the dictionary entry for
        /// the old batch number.
        /// </summary>
        public decimal AllMissingQuantity
        {
            get
            {
                return myAllMissingQuantity.ValueAsDecimal;
            }
        }

        #region private data member
        private string myItemCode;
        private string myItemName;
        private string myWarehouse;
        private string myBatchNumber;
        private List<string> myBookingCodes = new List<string>();
        //해당아이템의 해당ChosenWarehouse안에 BatchNumber, AllMissingQuantity
        private BxDictionary<string, KeyValuePair<decimal, decimal>> myQuantitiesAllMissingQuantitiesByBatchNumber = new BxDictionary<string, KeyValuePair<decimal, decimal>>();
        #endregion private data member

        #region const
        public const string ROWSHEADER = "RowsHeader";

        #endregion

        /// <summary>
        /// The six arguments are packed into one object array in this order, and PreInitialize
        /// unpacks them by index, so the two must change together.
        /// </summary>
        public Frm_BatchNumberChange(BxApplication app, List<string> bookingCodes, string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber, string warehouse, string batchNumber)
			: base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, L.BatchNumberChange, 800, 300, 4, null, new object[] { bookingCodes, itemCode, itemName, quantitiesAllMissingQuantitiesByBatchNumber, warehouse, batchNumber })
		{
		}
		protected override void PreInitialize(object instanceParam)
		{
			// The booking list and dictionary are cast and stored as references; the strings go
			// through BxCoreUtility.ToString.
			object[] prms = (object[])instanceParam;
			List<string> bookingCodes = (List<string>)prms[0];
			string itemCode = BxCoreUtility.ToString(prms[1]);
			string itemName = BxCoreUtility.ToString(prms[2]);
			BxDictionary<string, KeyValuePair<decimal,decimal>> quantitiesAllMissingQuantitiesByBatchNumber = (BxDictionary<string, KeyValuePair<decimal, decimal>>)prms[3];
			string warehouse = BxCoreUtility.ToString(prms[4]);
			string batchNumber = BxCoreUtility.ToString(prms[5]);

			myBookingCodes = bookingCodes;
			myItemCode = itemCode;
			myItemName = itemName;
			myQuantitiesAllMissingQuantitiesByBatchNumber = quantitiesAllMissingQuantitiesByBatchNumber;
			myWarehouse = warehouse;
			myBatchNumber = batchNumber;
			// The fields are filled before the base call, and InitializeComponent and
			// AfterLoadCompleted read them later.
			base.PreInitialize(instanceParam);
		}

		/// <summary>
		/// Item, old batch number, warehouse and missing quantity are shown disabled; only the
		/// comment is editable, and the change quantity starts at 0 and is changed only through
		/// SetAllChangeQuantity.
		/// </summary>
		public override void InitializeComponent()
		{
			BxItemBox Itembox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, true));
			myChosenItem = AddItemFKFieldSet(Itembox, UID_ChosenItem, L.Item, true, false, false);
			myChosenItem.ValueAsString = myItemCode;
			myChosenItem.RightValueAsString = myItemName;
			myChosenItem.Enable = false;

			myBatchNumberET = Itembox.AddLabeledEditText(L.OldBatchNumber, UID_BatchNumber);
			myBatchNumberET.ValueAsString = myBatchNumber;
			myBatchNumberET.Enable = false;

			myWarehouseET = Itembox.AddLabeledEditText(L.Warehouse, UID_Warehouse);
			myWarehouseET.ValueAsString = myWarehouse;
			myWarehouseET.Enable = false;
			myAllMissingQuantity = Itembox.AddLabeledEditText(L.AllMissingQuantity, UID_AllMissingQuantity);
			myAllMissingQuantity.ValueAsDecimal = myQuantitiesAllMissingQuantitiesByBatchNumber[myBatchNumber].Value;
			myAllMissingQuantity.Enable = false;

			myAllChangeQuantity = Itembox.AddLabeledEditText(L.AllChangeQuantity, UID_AllChangeQuantity);
			myAllChangeQuantity.ValueAsDecimal = 0;
			myAllChangeQuantity.Enable = false;

			myComment = Itembox.AddLabeledEditText(L.Comment, UID_Comment);

			
			myGridBatchNumberChange = new Grd_BatchNumberChange(App, this, new BxLayoutConditions(4, true, 5, false),9);			
			AddOKButton();
			AddCancelButton();
			base.InitializeComponent();
		}


		/// <summary>
		/// When the form is built in code rather than loaded from an SRF file, every item gets
		/// AffectsFormMode = false, so editing the comment or grid does not move the form out of OK
		/// mode.
		/// </summary>
		protected override void OnLoadCompleted()
		{
			if (!LoadedFromSRF)
			{
				foreach (SAPbouiCOM.Item item in SBOFormItems)
				{
					item.AffectsFormMode = false;
				}
			}
			base.OnLoadCompleted();
		}

		/// <summary>
		/// Grid preferences are enabled for the grid ID, then the grid is loaded for the item and
		/// warehouse only.
		/// </summary>
		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			//환경설정
			EnableFormPreferencesForMatrixID("GRDBNC");

			myGridBatchNumberChange.FillGrid(myItemCode,myWarehouse);

		}



		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
            if (eventData.BeforeAction)
            {
				if (eventData.ItemUID == OKButtonID)
				{
					// No success flag is returned, so the re-run and reload always follow unless
					// BatchNumberChange throws.
					try
					{
						// Two steps: the batch change, then the re-run; the finally block closes
						// the bar even if a step throws.
						App.StartProgressBar(L.BatchNumberChange,2);
						BatchNumberChange();
						App.IncrementProgressBar();
						App.ProgressBarSetText(L.PDCRedo);
						// The parent reloads after the re-run, so it shows what PDCRedo posts.
						PDCRedo();
						ParentForm.Reload();
					}
					finally
					{
						App.StopProgressBar();
					}
				}
            }
            // Runs for every press, including OK, after the work above.
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}
		//일반 EditText에서 발생하게 될 이벤트 처리
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// Before validation the form is forced back to OK mode; an exception from setting Mode
			// is swallowed, so validation goes on.
			base.ItemEvent_Validate(eventData, bubbleEvent);
			if (eventData.BeforeAction)
			{
				if (!(SBOForm.Mode == BoFormMode.fm_OK_MODE))
				{
					try
					{
						SBOForm.Mode = BoFormMode.fm_OK_MODE;
					}
					catch (Exception)
					{
						//혹시 모를 에러에 대비							
					}
				}
			}
		}		


		/// <summary>
		/// The change-quantity field is disabled, so this setter is the only way its value changes
		/// after it starts at 0.
		/// </summary>
		public void SetAllChangeQuantity(decimal quantity)
        {
			myAllChangeQuantity.ValueAsDecimal = quantity;
		}


		public void BatchNumberChange()
		{
			// The comment text is read at the moment OK is pressed; booking codes, item and old
			// batch number come from the fields.
			myGridBatchNumberChange.BatchNumberChange(myBookingCodes, myItemCode, myBatchNumber, myComment.ValueAsString);
		}


		/// <summary>
		/// Re-runs each booking one after another; a shared errorMessage is passed by ref and
		/// shown at the end.
		/// </summary>
		private void PDCRedo()
		{
			string errorMessage = null;
			foreach (string bookingCode in myBookingCodes)
			{
				// Each booking row is loaded fresh by its code and processed with a new
				// BxPPSBSMRP's FreeAllocationsForOperation as the callback.
				BxPPSDataSet.PDCBookingRow PdcBooking = App.BLLModulesManager.GetBLLModule().PDCBookingGetByCode(App.DBConnectionParams, bookingCode);

				App.BLLModulesManager.GetPDCBLLModule().PDCBookingProcess(
				App.DBConnectionParams,
				PdcBooking,
				ref errorMessage,
				(new BxPPSBSMRP(App.DIApplication as BxPPSIDICore)).FreeAllocationsForOperation,
				1, 1000);
			}
			// An error reported through errorMessage does not stop the loop; one message is shown
			// after all bookings, and none if it stays empty.
			if (!BxCoreUtility.IsEmpty(errorMessage))
				App.ShowErrorText(errorMessage);
		}

	}
}
