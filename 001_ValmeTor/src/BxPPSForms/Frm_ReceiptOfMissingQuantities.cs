/*
 * Posts a goods receipt for one item's missing quantities into a warehouse through its grid, then
 * processes the given PDC bookings again and reloads the parent form. The constructor packs the
 * opener's values into an object array, PreInitialize copies them into fields, and
 * AfterLoadCompleted fills the grid from the item and the per-batch dictionary. On OK the re-run
 * and reload follow only a successful receipt, and a failure message is shown after the progress
 * bar closes.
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
    public class Frm_ReceiptOfMissingQuantities : BxPPSFormDA
    {
        public const string FORM_TYPE_CODE = "BXPPSRMQ";
        public const string UID_Comment = "BXPPSCMT";
        protected BxLabeledItem myComment;
        /// <summary>
        /// Never assigned in this class; the opener must set it before OK is pressed, because a
        /// successful receipt calls Reload on it.
        /// </summary>
        public Frm_PDCManagingRejectedBatchPDCTransactions ParentForm;
        protected Grd_ReceiptOfMissingQuantities myGridReceiptOfMissingQuantities;
        #region private data member
        private string myItemCode;
        private string myItemName;
        private string myWarehouse;
        private List<string> myBookingCodes = new List<string>();
        //해당아이템의 해당ChosenWarehouse안에 BatchNumber, AllMissingQuantity
        private BxDictionary<string, KeyValuePair<decimal, decimal>> myQuantitiesAllMissingQuantitiesByBatchNumber = new BxDictionary<string, KeyValuePair<decimal, decimal>>();
        #endregion private data member

        #region const
        public const string ROWSHEADER = "RowsHeader";
        #endregion

        /// <summary>
        /// The five arguments go into one object array in this order, and PreInitialize unpacks
        /// them by index.
        /// </summary>
        public Frm_ReceiptOfMissingQuantities(BxApplication app, List<string> bookingCodes, string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber, string warehouse)
			: base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, L.ReceiptOfMissingQuantities, 800, 250, 4, null, new object[] { bookingCodes, itemCode, itemName, quantitiesAllMissingQuantitiesByBatchNumber, warehouse })
		{
		}
		protected override void PreInitialize(object instanceParam)
		{
			object[] prms = (object[])instanceParam;
			List<string> bookingCodes = (List<string>)prms[0];
			string itemCode = BxCoreUtility.ToString(prms[1]);
			string itemName = BxCoreUtility.ToString(prms[2]);
			BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber = (BxDictionary<string, KeyValuePair<decimal, decimal>>)prms[3];
			string warehouse = BxCoreUtility.ToString(prms[4]);
			
			myBookingCodes = bookingCodes;
			myItemCode = itemCode;
			myItemName = itemName;
			myQuantitiesAllMissingQuantitiesByBatchNumber = quantitiesAllMissingQuantitiesByBatchNumber;
			myWarehouse = warehouse;
			// The fields are filled before the base call, and the later setup and handlers read
			// them.
			base.PreInitialize(instanceParam);
		}

		/// <summary>
		/// AutoManaged is turned off before any item is added, so the form mode does not drive
		/// which items are enabled; the comment is the only header field.
		/// </summary>
		public override void InitializeComponent()
		{
			this.SBOForm.AutoManaged = false; //자동 관리 해제		
			BxItemBox Itembox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, true));
			myGridReceiptOfMissingQuantities = new Grd_ReceiptOfMissingQuantities(App, this, new BxLayoutConditions(4, true, 5, false), 10);
			myComment = Itembox.AddLabeledEditText(L.Comment, UID_Comment);
			AddOKButton();
			AddCancelButton();
			base.InitializeComponent();
		}


		/// <summary>
		/// When the form is built in code, every item gets AffectsFormMode = false, so edits do not
		/// move the form out of OK mode.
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

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			//환경설정
			EnableFormPreferencesForMatrixID("GRDRMQ");
			
			// The grid gets only item, name and dictionary; the warehouse is used later, when the
			// receipt is posted.
			myGridReceiptOfMissingQuantities.FillGrid(myItemCode,myItemName,myQuantitiesAllMissingQuantitiesByBatchNumber);

		}


		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
				if (eventData.ItemUID == OKButtonID)
				{
					bool result = true;
					string errorMessage = null;

					try
					{
						App.StartProgressBar(L.Receipt, 2);
						result = GoodsReceipt(out errorMessage);
						// Re-run and parent reload happen only when the receipt returns true;
						// after a failure the parent keeps its old data.
						if (result == true)
						{
							App.IncrementProgressBar();
							App.ProgressBarSetText(L.PDCRedo);
							PDCRedo();
							ParentForm.Reload();
						}
					}
					finally
					{
						App.StopProgressBar();
					}
					// Shown after the finally block, so the progress bar is already closed.
					if (!result)	App.MessageBox(errorMessage);
				}
			}
			
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}
		//일반 EditText에서 발생하게 될 이벤트 처리
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// Before validation the form is forced back to OK mode; an exception from setting Mode
			// is swallowed.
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
		

		private bool GoodsReceipt(out String errorMessage)
		{
			// The booking codes are not part of the receipt call; only PDCRedo uses them. The
			// comment is read when OK is pressed.
			return myGridReceiptOfMissingQuantities.GoodsReceipt(myItemCode, myComment.ValueAsString, myWarehouse, out errorMessage);
		}



		/// <summary>
		/// Re-runs every booking passed in by the parent. PDCBookingProcess writes into the same
		/// errorMessage each time; the collected text is shown at the end.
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
			// after all bookings, none if it stays empty.
			if (!BxCoreUtility.IsEmpty(errorMessage))
				App.ShowErrorText(errorMessage);
		}


		
	}
}
