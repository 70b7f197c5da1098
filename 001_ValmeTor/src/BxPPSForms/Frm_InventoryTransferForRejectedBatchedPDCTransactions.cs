/*
 * Transfers stock of one item between two warehouses through its grid, then processes the given
 * PDC bookings again and reloads the parent form. The constructor packs the opener's values into
 * an object array, PreInitialize copies them into fields, and AfterLoadCompleted fills the grid
 * from the item, the per-batch dictionary and the source warehouse. On OK the re-run and reload
 * follow only a successful transfer, and any failure message is shown after the progress bar
 * closes. A second button opens Frm_InventoryTransferList with the same context.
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
    public class Frm_InventoryTransferForRejectedBatchedPDCTransactions : BxPPSFormDA
    {
        #region public const

        public const string FORM_TYPE_CODE = "BXPPSIT";
        public const string UID_Comment = "BXPPSCMT";
        /// <summary>
        /// Same text as the FORM_TYPE_CODE of Frm_InventoryTransferList, the form this button
        /// opens.
        /// </summary>
        public const string UID_BtnInvnetoryTransferList = "BXPPSITL";
        #endregion

        #region public ctrl
        protected BxLabeledItem myComment;
        /// <summary>
        /// Never assigned in this class; the opener must set it before OK is pressed, because a
        /// successful transfer calls Reload on it.
        /// </summary>
        public Frm_PDCManagingRejectedBatchPDCTransactions ParentForm;
        protected Grd_InventoryTransferForRejectedBatchedPDCTransactions myGridInventoryTransferForRejectedBatchedPDCTransactions;
        #endregion

        #region private data member

        private string myItemCode;
		private string myItemName;
		private string myWarehouse;
		/// <summary>
		/// Passed alone to FillGrid and ahead of myWarehouse to the grid's InventoryTransfer, so
		/// swapping the two changes the transfer direction.
		/// </summary>
		private string mySourceWarehouse;

		//해당아이템의 해당ChosenWarehouse안에 BatchNumber, AllMissingQuantity
		#endregion
		private List<string> myBookingCodes = new List<string>();
		private BxDictionary<string, KeyValuePair<decimal, decimal>> myQuantitiesAllMissingQuantitiesByBatchNumber = new BxDictionary<string, KeyValuePair<decimal, decimal>>();

		#region const
		public const string ROWSHEADER = "RowsHeader";
        #endregion

        /// <summary>
        /// The six arguments go into one object array in this order, and PreInitialize unpacks them
        /// by index.
        /// </summary>
        public Frm_InventoryTransferForRejectedBatchedPDCTransactions(BxApplication app, List<string> bookingCodes, string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber, string warehouse, string sourceWarehouse)
			: base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, L.InventoryTransfer, 800, 250, 4, null, new object[] { bookingCodes, itemCode, itemName, quantitiesAllMissingQuantitiesByBatchNumber, warehouse, sourceWarehouse })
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
			string sourceWarehouse = BxCoreUtility.ToString(prms[5]);

			myBookingCodes = bookingCodes;
			myItemCode = itemCode;
			myItemName = itemName;
			myQuantitiesAllMissingQuantitiesByBatchNumber = quantitiesAllMissingQuantitiesByBatchNumber;
			myWarehouse = warehouse;
			mySourceWarehouse = sourceWarehouse;
			// The fields are filled before the base call, and the later setup and event handlers
			// read them.
			base.PreInitialize(instanceParam);
		}

		/// <summary>
		/// The comment is the only editable header field; besides OK and Cancel, a third button
		/// opens the transfer list.
		/// </summary>
		public override void InitializeComponent()
		{
			BxItemBox Itembox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, true));
			myGridInventoryTransferForRejectedBatchedPDCTransactions = new Grd_InventoryTransferForRejectedBatchedPDCTransactions(App, this, new BxLayoutConditions(4, true, 5, false),10);
			myComment = Itembox.AddLabeledEditText(L.Comment, UID_Comment);
			AddOKButton();
			AddCancelButton();
			AddButton(L.InventoryTransferList, UID_BtnInvnetoryTransferList);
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
			EnableFormPreferencesForMatrixID("GRDIT");
			
			// The grid is filled from the source warehouse with the per-batch dictionary, not from
			// myWarehouse.
			myGridInventoryTransferForRejectedBatchedPDCTransactions.FillGrid(myItemCode, myItemName, myQuantitiesAllMissingQuantitiesByBatchNumber, mySourceWarehouse);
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
						App.StartProgressBar(L.InventoryTransfer, 2);
						result = InventoryTransfer(out errorMessage);
						// Re-run and parent reload happen only when the transfer returns true;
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

					// Shown after the finally block, so the progress bar is already closed; the
					// text comes from the grid's transfer.
					if (!result) App.MessageBox(errorMessage);

				}
				else if (eventData.ItemUID == UID_BtnInvnetoryTransferList)
				{
					// Opens the list with the same booking codes, item and both warehouses; no
					// reference to the new form is kept.
					new Frm_InventoryTransferList(App, myBookingCodes, myItemCode, myItemName,myWarehouse,mySourceWarehouse);
				}
			}
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		public bool InventoryTransfer(out String errorMessage)
		{
			// The comment is read when OK is pressed; the grid decides success and fills
			// errorMessage.
			return myGridInventoryTransferForRejectedBatchedPDCTransactions.InventoryTransfer(myBookingCodes, myItemCode,mySourceWarehouse, myWarehouse, myComment.ValueAsString, out errorMessage);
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




		private void PDCRedo()
		{
			string errorMessage = null;
			foreach (string bookingCode in myBookingCodes)
			{
				// Each booking row is loaded fresh by its code before processing.
				BxPPSDataSet.PDCBookingRow PdcBooking = App.BLLModulesManager.GetBLLModule().PDCBookingGetByCode(App.DBConnectionParams, bookingCode);

				App.BLLModulesManager.GetPDCBLLModule().PDCBookingProcess(
				App.DBConnectionParams,
				PdcBooking,
				ref errorMessage,
				(new BxPPSBSMRP(App.DIApplication as BxPPSIDICore)).FreeAllocationsForOperation,
				1, 1000);
				// Each booking's error is shown at once and then cleared, so the next booking
				// starts with a null errorMessage and no message carries over.
				if (!string.IsNullOrEmpty(errorMessage))
				{
					App.MessageBox(errorMessage);
					errorMessage = null;
				}
			}
		}

	}
}
