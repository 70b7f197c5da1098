/*
 * Undoes batch issues of one item for the given PDC bookings through its grid, then reloads the
 * parent form. The constructor packs the opener's values into an object array, PreInitialize
 * copies them into fields, and AfterLoadCompleted fills the grid from the item and the per-batch
 * dictionary. Unlike the sibling forms, OK does not process the bookings again, and the parent
 * reloads whether the undo succeeded or not.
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
    public class Frm_UndoingBatchIssues : BxPPSFormDA
    {
        public const string FORM_TYPE_CODE = "BXPPSUBI";
        public const string UID_Comment = "BXPPSCMT";
        protected BxLabeledItem myComment;
        /// <summary>
        /// Never assigned in this class; the opener must set it before OK is pressed, because the
        /// OK handler always calls Reload on it.
        /// </summary>
        public Frm_PDCManagingRejectedBatchPDCTransactions ParentForm;
        protected Grd_UndoingBatchIssues myGridUndoingBatchIssues;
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
        public Frm_UndoingBatchIssues(BxApplication app, List<string> bookingCodes, string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber, string warehouse)
			: base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, L.UndoingBatchIssues, 800, 250, 4, null, new object[] { bookingCodes, itemCode, itemName, quantitiesAllMissingQuantitiesByBatchNumber, warehouse })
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
		/// The comment is the only editable header field; the grid holds the rows to undo.
		/// </summary>
		public override void InitializeComponent()
		{
			BxItemBox Itembox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, true));
			myGridUndoingBatchIssues = new Grd_UndoingBatchIssues(App, this, new BxLayoutConditions(4, true, 5, false), 10);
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
			EnableFormPreferencesForMatrixID("GRDUBI");
			
			// The grid gets item, name and dictionary; the warehouse is stored but not passed
			// here.
			myGridUndoingBatchIssues.FillGrid(myItemCode,myItemName,myQuantitiesAllMissingQuantitiesByBatchNumber);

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
						// A single step, so the bar is never incremented before the finally block
						// stops it.
						App.StartProgressBar(L.UndoingBatchIssues,1);
						result = Undo(out errorMessage);
						// Reload runs even when Undo returns false, so the parent is refreshed
						// before the error message appears.
						ParentForm.Reload();
					}
					finally
					{
						App.StopProgressBar();
					}
					
					// Shown after the finally block, so the progress bar is already closed.
					if (!result) App.MessageBox(errorMessage);					
				}
			}
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		public bool Undo(out String errorMessage)
		{
			errorMessage = null;
			// Booking codes, item and the comment read at OK time are passed; no warehouse is
			// given to the grid's Undo.
			return myGridUndoingBatchIssues.Undo(myBookingCodes, myItemCode, myComment.ValueAsString, out errorMessage);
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

	}
}
