/*
 * Runs a step-by-step shop-floor data-collection wizard on one form. Read-only summary boxes sit
 * above a tab strip of step folders, and each Display*Form method makes one folder the only
 * editable, selected tab and then refreshes the summary from the wizard object's booking rows.
 * Back, Next, Clear and most item events go to whichever folder is selected. Back and Clear also
 * go to the wizard object, which receives this form. The work-center step exists only when the
 * UseProductionOrderDocEntryAndLineForPDC configuration flag is set, so every direct use of that
 * folder must check the same flag. The production order series is tracked in a field, and the
 * production order link button uses it to find the order by number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using ValmeTor.UISupport;
using ValmeTor.BLLModules;
using BxPPSDataSets.DataObjects;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms {
	/// <summary>
	/// Also acts as a choose-from-list client. Its summary fields are built disabled, so they only
	/// display what the wizard steps and the Display* methods write into them.
	/// </summary>
	public class Frm_PDCSimpleShopFloorWizard : BxPPSFormDA, BxIChooseFromListClient
	{
		#region Fields

		/// <summary>
		/// Unique IDs of the form's buttons and summary items. Several are also used as user data
		/// source names in CreateUDSForUDSFields and AddDebugFields, so an ID and its data source
		/// binding must change together.
		/// </summary>
		public const string UID_BTBACK = "BXBACK";
		public const string UID_BTNEXT = "BXNEXT";
		public const string UID_BTCLEAR = "BXCLR";
		public const string UID_PDCPOSTINGDATE = "BXPSTDT";
		public const string UID_PDCPOSTINGTIME = "BXPSTTM";
		public const string UID_PDCPOSTINGCODE = "BXPSTCD";
		public const string UID_PRODORDEROPERATIONCODE = "BXPBXID";
		public const string UID_PRODUCTCODE = "BXPRCODE";
		public const string UID_PRODUCTNAME = "BXPRNAME";
		public const string UID_EMPID = "BXEMPID";
		public const string UID_CURRENTPOSTINGCODE = "BXCPOSCO";
		public const string UID_CURRENTPOSTINGDATE = "BXCPOSDA";
		public const string UID_CURRENTPOSTINGTIME = "BXCPOSTI";
		public const string UID_PLANNEDQTY = "BXPLNQTY";
		public const string UID_COMPLETEDQTY = "BXCOMQTY";
		public const string UID_REJECTEDQTY = "BXREJQTY";
		public const string UID_MACHINEDURATION = "BXMACHDUR";
		public const string UID_PERSONDURATION = "BXPERSDUR";

		/// <summary>
		/// Starts as NULL_Int. It is updated by a choose-from-list pick on the production order
		/// field, by OnProdOrderDocNumChanged and by SetProductionOrderSeries. ItemEvent_Click
		/// reads it together with the document number to find the order to open.
		/// </summary>
		private int myProductionOrderSeries = BxCoreUtility.NULL_Int;
		protected BxPPSEmployeeFKFieldSet myEmployeeFKFieldSet;
		protected BxPPSDateTimeFieldSet myLastPDCPostingDateTimeFieldSet;
		protected BxLabeledItem myLastPDCPostingCodeItem;
		protected BxPPSProdOrderFKFieldSet myProdOrderFKFieldSet;
		protected BxLabeledItem myProdOrderDocLineItem;
		protected BxLabeledItem myProdOrderOperationCodeItem;
		protected BxLabeledItem myAllocationCodeItem;
		protected BxPPSItemFKFieldSet myOperationFKFieldSet;
		protected BxPPSItemFKFieldSet myProductFKFieldSet;
		protected BxPPSWorkCenterFKFieldSet myWorkCenterFKFieldSet;
		protected BxPPSDateTimeFieldSet myPostingDateTimeFieldSet;
		protected BxLabeledItem myPostingCodeItem;
		protected BxLabeledItem myPlannedQtyItem;
		protected BxLabeledItem myCompletedQtyItem;
		protected BxLabeledItem myRejectedQtyItem;
		protected BxLabeledItem myMachineDurationItem;
		protected BxLabeledItem myPersonDurationItem;

		protected BxTabStrip myBxPPSFolderTabStrip;

		/// <summary>
		/// Holds the step folders in wizard order. The loops in this class stop at the first
		/// selected folder, so only one folder receives each forwarded event.
		/// </summary>
		protected List<Fdr_PDCWizardBase> myFolderList;

		protected Fdr_PDCWizardEmployeeIdentification mySubFolderEmpId;
		protected Fdr_PDCWizardAllocationSelection mySubFolderAlloc;
		/// <summary>
		/// Created and listed only when UseProductionOrderDocEntryAndLineForPDC is true, and null
		/// otherwise. Code that uses it directly, as OnLoadCompleted does, has to test the same
		/// flag.
		/// </summary>
		protected Fdr_PDCWizardWorkCenterSelection mySubFolderWorkCenter;
		protected Fdr_PDCWizardPostingCodeSelection mySubFolderPostingCode;
		protected Fdr_PDCWizardOperationQuantities mySubFolderOperationQuantities;
		protected Fdr_PDCWizardIssuedMaterialsQuantities mySubFolderIssuedMaterialsQuantities;
		protected Fdr_PDCWizardReceivedProductsQuantities mySubFolderReceivedProductsQuantities;
		protected Fdr_PDCWizardTransactionConfirmation mySubFolderTransactionConfirmation;

		/// <summary>
		/// Created in PreInitialize as the terminal wizard implementation and used through this
		/// interface type.
		/// </summary>
		protected Wiz_PDCSimpleShopFloorFoldersTerminalInterface myWizard;

		/// <summary>
		/// Makes the folder reset in ItemEvent_KeyDown run only once for the form's lifetime,
		/// because nothing here sets it back to false.
		/// </summary>
		private bool myFoldersStatesHaveAlreadyBeenRestored = false;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Hides the base App with a cast to this add-on's application type, so configuration,
		/// services and business-logic modules can be reached without casting at each call.
		/// </summary>
		protected new ValmeTor App { get { return (ValmeTor)base.App; } }

		/// <summary>
		/// Getters expose the summary field sets and items to other code. They return whatever
		/// AddDebugFields stored, so they are null until InitializeComponent has run.
		/// </summary>
		public BxPPSEmployeeFKFieldSet EmployeeFKFieldSet
		{
			get
			{
				return myEmployeeFKFieldSet;
			}
		}

		public BxPPSDateTimeFieldSet LastPDCPostingDateTimeFieldSet
		{
			get
			{
				return myLastPDCPostingDateTimeFieldSet;
			}
		}

		public BxLabeledItem LastPDCPostingCodeItem
		{
			get
			{
				return myLastPDCPostingCodeItem;
			}
		}

		public BxPPSProdOrderFKFieldSet ProdOrderFKFieldSet
		{
			get
			{
				return myProdOrderFKFieldSet;
			}
		}

		public BxLabeledItem ProdOrderDocLineItem
		{
			get
			{
				return myProdOrderDocLineItem;
			}
		}

		public BxLabeledItem ProdOrderOperationCodeItem
		{
			get
			{
				return myProdOrderOperationCodeItem;
			}
		}

		public BxLabeledItem AllocationCodeItem
		{
			get
			{
				return myAllocationCodeItem;
			}
		}

		public BxPPSItemFKFieldSet OperationFKFieldSet
		{
			get
			{
				return myOperationFKFieldSet;
			}
		}
		
		public BxPPSItemFKFieldSet ProductFKFieldSet
		{
			get
			{
				return myProductFKFieldSet;
			}
		}

		public BxPPSWorkCenterFKFieldSet WorkCenterFKFieldSet
		{
			get
			{
				return myWorkCenterFKFieldSet;
			}
		}

		public BxPPSDateTimeFieldSet PostingDateTimeFKFieldSet
		{
			get
			{
				return myPostingDateTimeFieldSet;
			}
		}

		public BxLabeledItem PostingCodeItem
		{
			get
			{
				return myPostingCodeItem;
			}
		}

		public BxLabeledItem CompletedQtyItem
		{
			get
			{
				return myCompletedQtyItem;
			}
		}

		public BxLabeledItem RejectedQtyItem
		{
			get
			{
				return myRejectedQtyItem;
			}
		}

		public BxLabeledItem MachineDurationItem
		{
			get
			{
				return myMachineDurationItem;
			}
		}

		public BxLabeledItem PersonDurationItem
		{
			get
			{
				return myPersonDurationItem;
			}
		}

		public Fdr_PDCWizardIssuedMaterialsQuantities SubFolderIssuedMaterialsQuantities
		{
			get
			{
				return mySubFolderIssuedMaterialsQuantities;
			}
		}

		public Fdr_PDCWizardReceivedProductsQuantities SubFolderReceivedProductsQuantities
		{
			get
			{
				return mySubFolderReceivedProductsQuantities;
			}
		}

		public Fdr_PDCWizardWorkCenterSelection SubFolderWorkCenter
		{
			get
			{
				return mySubFolderWorkCenter;
			}
		}

		public Wiz_PDCSimpleShopFloorFoldersTerminalInterface Wizard
		{
			get
			{
				return myWizard;
			}
		}

		#endregion Properties

		#region Constructor

		/// <summary>
		/// The body is empty; the wizard, the folders and all items are created in PreInitialize
		/// and InitializeComponent.
		/// </summary>
		public Frm_PDCSimpleShopFloorWizard(BxApplication app) : base(app, BxFormBorderStyle.FixedTitleResizable, "BXPPSPDCWZ", BxPPSLocalization.L.SimplePDCShopFloorWizard, 600, 400, 3)
		{

		}
		#endregion Constructor

		/// <summary>
		/// Creates the wizard and the empty folder list before the base call. InitializeComponent
		/// adds folders to myFolderList and would fail if the list did not exist yet.
		/// </summary>
		protected override void PreInitialize(object instanceParam)
		{
			myWizard = new Wiz_PDCSimpleShopFloorFoldersTerminal(App);
			myFolderList = new List<Fdr_PDCWizardBase>();

			base.PreInitialize(instanceParam);
		}

		/// <summary>
		/// Builds the summary boxes first, then the tab strip and the step folders, then the Clear,
		/// Back and Next buttons, and only then calls the base. The order in which folders are
		/// added to myFolderList is the order in which the selection loops search them.
		/// SupportedModes is set to 0 after the base call so that it keeps this value.
		/// </summary>
		public override void InitializeComponent()
		{
			AddDebugFields(1);

			myBxPPSFolderTabStrip = new BxTabStrip(App, this, new BxLayoutConditions(3, true, 5, false));

			mySubFolderEmpId = new Fdr_PDCWizardEmployeeIdentification(App, myBxPPSFolderTabStrip);
			mySubFolderAlloc = new Fdr_PDCWizardAllocationSelection(App, myBxPPSFolderTabStrip);
			if (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
				mySubFolderWorkCenter = new Fdr_PDCWizardWorkCenterSelection(App, myBxPPSFolderTabStrip);
			mySubFolderPostingCode = new Fdr_PDCWizardPostingCodeSelection(App, myBxPPSFolderTabStrip);
			mySubFolderOperationQuantities = new Fdr_PDCWizardOperationQuantities(App, myBxPPSFolderTabStrip);
			mySubFolderIssuedMaterialsQuantities = new Fdr_PDCWizardIssuedMaterialsQuantities(App, myBxPPSFolderTabStrip);
			mySubFolderReceivedProductsQuantities = new Fdr_PDCWizardReceivedProductsQuantities(App, myBxPPSFolderTabStrip);
			mySubFolderTransactionConfirmation = new Fdr_PDCWizardTransactionConfirmation(App, myBxPPSFolderTabStrip);

			myFolderList.Add(mySubFolderEmpId);
			myFolderList.Add(mySubFolderAlloc);
			if (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
				myFolderList.Add(mySubFolderWorkCenter);
			myFolderList.Add(mySubFolderPostingCode);
			myFolderList.Add(mySubFolderOperationQuantities);
			myFolderList.Add(mySubFolderIssuedMaterialsQuantities);
			myFolderList.Add(mySubFolderReceivedProductsQuantities);
			myFolderList.Add(mySubFolderTransactionConfirmation);

			AddBigClearButton();
			AddBigBackButton();
			AddBigNextButton();

			base.InitializeComponent();

			SupportedModes = 0;
		}

		/// <summary>
		/// First step. It shows Next but leaves the button captions unchanged, and refreshes no
		/// summary, because no booking data is needed at this point.
		/// </summary>
		public void DisplayLoginForm()
		{
			DisableFoldersExceptOne(mySubFolderEmpId);
			mySubFolderEmpId.Folder.Select();
			mySubFolderEmpId.OnLoadCompleted();
			SetNextButtonEnabled(true);
			SBOForm.DefButton = UID_BTNEXT;
			OnFolderChanged();
		}
		/// <summary>
		/// The summary is refreshed only when a work-center allocation is already selected, for
		/// example when this step is reached again. Focus moves to the item "BXALLCHC", which the
		/// allocation folder has to provide.
		/// </summary>
		public void DisplayAllocationForm()
		{
			DisableFoldersExceptOne(mySubFolderAlloc);
			mySubFolderAlloc.Folder.Select();
			mySubFolderAlloc.OnLoadCompleted();
			SetNextButtonEnabled(true);
			SetNextButtonCaption(BxPPSLocalization.L.BTNEXT_CAPTION_NEXT);
			SetBackButtonCaption(BxPPSLocalization.L.BTBACK_CAPTION_BACK);
			if (myWizard.IsWorkCenterAllocationSelected)
				DisplaySummary(false, false);
			SBOForm.DefButton = UID_BTNEXT;
			OnFolderChanged();
			SBOForm.ActiveItem = "BXALLCHC";
		}
		/// <summary>
		/// Reachable only when the configuration flag created mySubFolderWorkCenter. The summary is
		/// refreshed only when the booking row already holds a work center, and focus moves to the
		/// item "BXIDCODE".
		/// </summary>
		public void DisplayWorkCenterForm()
		{
			DisableFoldersExceptOne(mySubFolderWorkCenter);
			mySubFolderWorkCenter.Folder.Select();
			mySubFolderWorkCenter.OnLoadCompleted();
			SetNextButtonEnabled(true);
			SetNextButtonCaption(BxPPSLocalization.L.BTNEXT_CAPTION_NEXT);
			SetBackButtonCaption(BxPPSLocalization.L.BTBACK_CAPTION_BACK);
			if (!BxCoreUtility.IsEmpty(myWizard.PDCBookingRow.WorkCenter))
				DisplaySummary(false, false);
			SBOForm.DefButton = UID_BTNEXT;
			OnFolderChanged();
			SBOForm.ActiveItem = "BXIDCODE";
		}
		/// <summary>
		/// Next is both disabled and hidden here, so this step has to advance some other way. One
		/// such way is a posting code picked through a choose-from-list without an item ID, which
		/// OnCFLElementsPicked passes to the wizard. Passing (false, false) to DisplaySummary shows
		/// the posting code as NotSpecified and clears the quantities. DefButton is not set here.
		/// </summary>
		public void DisplayPostingCodeForm()
		{
			DisableFoldersExceptOne(mySubFolderPostingCode);
			mySubFolderPostingCode.Folder.Select();
			mySubFolderPostingCode.OnLoadCompleted();
			SetNextButtonEnabled(false);
			SetNextButtonCaption(BxPPSLocalization.L.BTNEXT_CAPTION_NEXT);
			SetBackButtonCaption(BxPPSLocalization.L.BTBACK_CAPTION_BACK);
			DisplaySummary(false, false);
			OnFolderChanged();
		}
		/// <summary>
		/// The flag tells the folder whether to show its duration and quantity inputs. The summary
		/// shows the chosen posting code, but the quantities stay cleared until later steps.
		/// </summary>
		public void DisplayOperationQuantitiesForm(bool areVisibleDurationAndQuantity)
		{
			DisableFoldersExceptOne(mySubFolderOperationQuantities);
			mySubFolderOperationQuantities.Folder.Select();
			mySubFolderOperationQuantities.OnLoadCompleted(areVisibleDurationAndQuantity);
			SetNextButtonEnabled(true);
			SetNextButtonCaption(BxPPSLocalization.L.BTNEXT_CAPTION_NEXT);
			SetBackButtonCaption(BxPPSLocalization.L.BTBACK_CAPTION_BACK);
			DisplaySummary(true, false);
			SBOForm.DefButton = UID_BTNEXT;
			OnFolderChanged();
		}
		/// <summary>
		/// Resets both the material-issue folder and the product-receipt folder, so data from an
		/// earlier pass through the wizard is not shown again.
		/// </summary>
		public void ClearIssuedAndReceivedMaterials()
		{
			mySubFolderIssuedMaterialsQuantities.ClearData();
			mySubFolderReceivedProductsQuantities.ClearData();
		}
		/// <summary>
		/// The materials list is handed to the folder as it is. From this step on, the summary
		/// shows the posting code, the posting date and time, the quantities and the durations.
		/// </summary>
		public void DisplayIssuedMaterialsForm(BxPPSDataObjectSet.ProductionOrders_LinesObjectList materials)
		{
			DisableFoldersExceptOne(mySubFolderIssuedMaterialsQuantities);
			mySubFolderIssuedMaterialsQuantities.Folder.Select();
			mySubFolderIssuedMaterialsQuantities.OnLoadCompleted(materials);
			SetNextButtonEnabled(true);
			SetNextButtonCaption(BxPPSLocalization.L.BTNEXT_CAPTION_NEXT);
			SetBackButtonCaption(BxPPSLocalization.L.BTBACK_CAPTION_BACK);
			DisplaySummary(true, true);
			SBOForm.DefButton = UID_BTNEXT;
			OnFolderChanged();
		}
		public void DisplayReceivedProductsForm()
		{
			DisableFoldersExceptOne(mySubFolderReceivedProductsQuantities);
			mySubFolderReceivedProductsQuantities.Folder.Select();
			mySubFolderReceivedProductsQuantities.OnLoadCompleted();
			SetNextButtonEnabled(true);
			SetNextButtonCaption(BxPPSLocalization.L.BTNEXT_CAPTION_NEXT);
			SetBackButtonCaption(BxPPSLocalization.L.BTBACK_CAPTION_BACK);
			DisplaySummary(true, true);
			SBOForm.DefButton = UID_BTNEXT;
			OnFolderChanged();
		}
		/// <summary>
		/// The last step: Next is relabelled with the finish caption. The Next handling still goes
		/// to this folder, so pressing it again is handled by the folder itself.
		/// </summary>
		public void DisplayConfirmationForm()
		{
			DisableFoldersExceptOne(mySubFolderTransactionConfirmation);
			mySubFolderTransactionConfirmation.Folder.Select();
			mySubFolderTransactionConfirmation.OnLoadCompleted();
			SetNextButtonEnabled(true);
			SetNextButtonCaption(BxPPSLocalization.L.BTNEXT_CAPTION_FINISH);
			SetBackButtonCaption(BxPPSLocalization.L.BTBACK_CAPTION_BACK);
			DisplaySummary(true, true);
			SBOForm.DefButton = UID_BTNEXT;
			OnFolderChanged();
		}
		/// <summary>
		/// Folders are matched by their folder item UniqueID, not by reference. The editable
		/// attribute is set for every form mode (-1), so exactly one tab stays editable when the
		/// argument is in myFolderList, and none when it is not.
		/// </summary>
		public void DisableFoldersExceptOne(Fdr_PDCWizardBase folderToEnable)
		{
			foreach (Fdr_PDCWizardBase fdrBase in myFolderList)
			{
				if (fdrBase.FolderItem.UniqueID == folderToEnable.FolderItem.UniqueID)
				{
					fdrBase.FolderItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
				}
				else
				{
					fdrBase.FolderItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
				}
			}
		}

		/// <summary>
		/// A null ItemUID marks a pick that is not bound to a form item, which is how a posting
		/// code arrives. The "Code" column of the first row is sent to the wizard, and an empty
		/// result is ignored. This path returns without calling the base.
		/// </summary>
		public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
		{
			if (context.ItemUID == null)
			{
				if ((result != null) && (result.Rows.Count > 0))
				{
					DataRow row = result.Rows[0];
					string id = row["Code"].ToString();
					myWizard.OnPostingCodeSelected(this, 13, id);
				}
				return;
			}
			// For bound items the base fills the field first, and the series is then read from the
			// combo the base may have changed. Any exception from either step is caught and
			// dropped, so a failed pick shows the user nothing.
			try
			{
				base.OnCFLElementsPicked(result, context);

				if (context.ItemUID == myProdOrderFKFieldSet.DataEntryItemUniqueID)
				{
					myProductionOrderSeries = GetCurrentSeriesProductionOrder();
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Converts the value of the selected entry in the series combo to an int through
		/// BxCoreUtility.ToInt.
		/// </summary>
		private int GetCurrentSeriesProductionOrder()
		{
			return BxCoreUtility.ToInt(myProdOrderFKFieldSet.SeriesComboBox.Selected.Value);
		}

		/// <summary>
		/// EN: Sets the Production Orders series.
		/// </summary>
		/// <param name="series">JA: Serieのスーパーキー</param>
		public void SetProductionOrderSeries(int series)
		{
			// The combo is selected by value (psk_ByValue), so the series argument is matched
			// against the combo's valid values, and that same number is stored as the
			// tracked series.
			myProdOrderFKFieldSet.SeriesComboBox.Select(series.ToString(), BoSearchKey.psk_ByValue);
			myProductionOrderSeries = series;
		}

						
		/// <summary>
		/// The base handles the new document number first. When the change comes from this form's
		/// production order field, the tracked series is copied from the loaded order row so that
		/// later lookups by number use the right series.
		/// </summary>
		public override void OnProdOrderDocNumChanged(string uid, BxPPSDataObjectSet.ProductionOrdersObjectRow po)
		{
			base.OnProdOrderDocNumChanged(uid, po);

			if (uid == myProdOrderFKFieldSet.DataEntryItemUniqueID)
			{
				myProductionOrderSeries = po.SeriesSBO;
			}
		}

		/// <summary>
		/// EN: Returns the currently selected production order series when the request comes from this form's production order field; otherwise the base result.
		/// </summary>
		/// <param name="editTextUID">JA: Item.UniqueIDプロパティ</param>
		/// <returns>EN: Serie Super Key.<br />JA: Serieのスーパーキー</returns>
		public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
		{
			if (myProdOrderFKFieldSet.DataEntryItemUniqueID == editTextUID)
			{
				return GetCurrentSeriesProductionOrder();
			}
			else
				return base.SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
		}

		#region BxILinkedNumbersMananingBehavior

		/// <summary>
		/// The number chooser bound to the data entry item "PDCWZEID" sets the employee ID directly
		/// on the identification folder; other choosers go to the base. The decimal is converted to
		/// int, which drops the fraction, so 1042.9 becomes 1042.
		/// </summary>
		public override void OnNumberChosen(string itemUID, object columnID, int row, decimal chosenNumber)
		{
			if (myNumberChooserLabeledItems[itemUID].DataEntryItemUniqueID == "PDCWZEID")
			{
				mySubFolderEmpId.EmpID = (int)chosenNumber;
			}
			else
			{
				base.OnNumberChosen(itemUID, columnID, row, chosenNumber);
			}
		}

		#endregion 

		#region Other Methods

		/// <summary>
		/// Resets every summary field except the employee. Both posting-code combos get the integer
		/// value of NotSpecified and the duration unit captions are blanked, which matches
		/// DisplaySummary with both flags false and no booking data.
		/// </summary>
		protected void EmptySummary()
		{
			myProdOrderFKFieldSet.SetValues("0", BxConstants.C_Empty);
			SetUDSIntValue(myProdOrderDocLineItem, 0);
			SetUDSStringValue(myProdOrderOperationCodeItem, BxConstants.C_Empty);
			SetUDSStringValue(myAllocationCodeItem, BxConstants.C_Empty);
			myOperationFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
			myWorkCenterFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
			SetUDSIntValue(myPostingCodeItem, BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSet.VVPDCPostingCodeEnum.NotSpecified));
			myPostingDateTimeFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
			SetUDSDecimalValue(myPlannedQtyItem, 0.0m);
			SetUDSDecimalValue(myCompletedQtyItem, 0.0m);
			SetUDSDecimalValue(myRejectedQtyItem, 0.0m);
			SetUDSDecimalValue(myMachineDurationItem, 0.0m);
			myMachineDurationItem.ValueSelectorAsStaticText.Caption = BxConstants.C_Empty;
			SetUDSDecimalValue(myPersonDurationItem, 0.0m);
			myPersonDurationItem.ValueSelectorAsStaticText.Caption = BxConstants.C_Empty;
			myProductFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
			myLastPDCPostingDateTimeFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
			SetUDSIntValue(myLastPDCPostingCodeItem, BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSet.VVPDCPostingCodeEnum.NotSpecified));
		}

		/// <summary>
		/// Fills the summary from the wizard's current booking row. The flags control how much is
		/// shown: the posting-code step passes (false, false), the operation-quantities step passes
		/// (true, false), and the later steps pass (true, true). The product and last-posting
		/// sections are checked separately, so each one keeps its old values when its source row is
		/// null.
		/// </summary>
		protected void DisplaySummary(bool displayCurrentPostingCode, bool displayCurrentQuantities)
		{
			if (myWizard.PDCBookingRow != null)
			{
				myEmployeeFKFieldSet.SetValues(myWizard.PDCBookingRow.EmployeeID.ToString(), myWizard.PDCBookingRow.EmployeeNameTrans);

				BxPPSDataObjectSet.ProductionOrdersObjectRow oRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, myWizard.PDCBookingRow.ProductionOrderDocEntry);
				myProdOrderFKFieldSet.SetValuesForProdOrder(oRow);
				SetUDSIntValue(myProdOrderDocLineItem, myWizard.PDCBookingRow.ProductionOrderDocLine + 1);
				SetUDSStringValue(myProdOrderOperationCodeItem, myWizard.PDCBookingRow.ProductionOrderOperationID);
				SetUDSStringValue(myAllocationCodeItem, myWizard.PDCBookingRow.AllocationCode);
				myOperationFKFieldSet.SetValues(myWizard.PDCBookingRow.OperationCode, myWizard.PDCBookingRow.OperationNameTrans);
				myWorkCenterFKFieldSet.SetValues(myWizard.PDCBookingRow.WorkCenter, myWizard.PDCBookingRow.WorkCenterNameTrans);
				// Attention to this situtation:
				// when the document is cancelled, a user can still open the PDC module and get information about the OP previously cancelled. 
				// In this situation, the planned quantity will be set to 0.0 
				// to avoid such problem the code was changed to use the method below. 

				Decimal plannedQty = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetPlannedInHouseQuantity(App.DBConnectionParams, myWizard.PDCBookingRow.ProductionOrderOperationID);
				SetUDSDecimalValue(myPlannedQtyItem, plannedQty);

				// Without the flag the combo shows NotSpecified rather than an empty value.
				if (displayCurrentPostingCode)
				{
					SetUDSIntValue(myPostingCodeItem, BxPPSDataSet.VVPDCPostingCode.ToInt(myWizard.PDCBookingRow.PostingCode));
				}
				else
				{
					SetUDSIntValue(myPostingCodeItem, BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSet.VVPDCPostingCodeEnum.NotSpecified));
				}
				// Both durations are displayed in the booking's converted time unit, and that
				// unit's name is written as the caption of each duration item.
				if (displayCurrentQuantities)
				{
					myPostingDateTimeFieldSet.SetValuesForDateAndTime(myWizard.PDCBookingRow.PostingDate, myWizard.PDCBookingRow.PostingTime);
					SetUDSDecimalValue(myCompletedQtyItem, myWizard.PDCBookingRow.CompletedQuantity);
					SetUDSDecimalValue(myRejectedQtyItem, myWizard.PDCBookingRow.RejectedQuantity);
					SetUDSDecimalValue(myMachineDurationItem, myWizard.PDCBookingRow.ConvertedMachineDurationTrans);
					myMachineDurationItem.ValueSelectorAsStaticText.Caption = myWizard.PDCBookingRow.TimeUoMTrans;
					SetUDSDecimalValue(myPersonDurationItem, myWizard.PDCBookingRow.ConvertedPersonDurationTrans);
					myPersonDurationItem.ValueSelectorAsStaticText.Caption = myWizard.PDCBookingRow.TimeUoMTrans;
				}
				else
				{
					myPostingDateTimeFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
					SetUDSDecimalValue(myCompletedQtyItem, 0.0m);
					SetUDSDecimalValue(myRejectedQtyItem, 0.0m);
					SetUDSDecimalValue(myMachineDurationItem, 0.0m);
					myMachineDurationItem.ValueSelectorAsStaticText.Caption = BxConstants.C_Empty;
					SetUDSDecimalValue(myPersonDurationItem, 0.0m);
					myPersonDurationItem.ValueSelectorAsStaticText.Caption = BxConstants.C_Empty;
				}
			}
			if (myWizard.ProductionOrdersLineForOperation != null)
			{
				myProductFKFieldSet.SetValues(myWizard.ProductionOrdersLineForOperation.MainProductCodeTrans, myWizard.ProductionOrdersLineForOperation.MainProductNameTrans);
			}
			if (myWizard.LastPDCBookingRow != null)
			{
				myLastPDCPostingDateTimeFieldSet.SetValuesForDateAndTime(myWizard.LastPDCBookingRow.PostingDate, myWizard.LastPDCBookingRow.PostingTime);
				SetUDSIntValue(myLastPDCPostingCodeItem, BxPPSDataSet.VVPDCPostingCode.ToInt(myWizard.LastPDCBookingRow.PostingCode));
			}
		}

		#endregion

		#region Form Methods

		/// <summary>
		/// Turns off the add and find mode menus and widens every folder tab by 150. The
		/// work-center tab is widened only under the configuration flag, because its folder is null
		/// otherwise.
		/// </summary>
		protected override void OnLoadCompleted()
		{
			base.OnLoadCompleted();

			EnableAddModeMenu = false;
			EnableFindModeMenu = false;
			int titleFoldersWiderBy = 150;
			mySubFolderAlloc.FolderItem.Width += titleFoldersWiderBy;
			if (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
				mySubFolderWorkCenter.FolderItem.Width += titleFoldersWiderBy;
			mySubFolderEmpId.FolderItem.Width += titleFoldersWiderBy;
			mySubFolderIssuedMaterialsQuantities.FolderItem.Width += titleFoldersWiderBy;
			mySubFolderOperationQuantities.FolderItem.Width += titleFoldersWiderBy;
			mySubFolderPostingCode.FolderItem.Width += titleFoldersWiderBy;
			mySubFolderReceivedProductsQuantities.FolderItem.Width += titleFoldersWiderBy;
			mySubFolderTransactionConfirmation.FolderItem.Width += titleFoldersWiderBy;
		}

		/// <summary>
		/// Opens the wizard on the employee identification step once the form has finished loading.
		/// </summary>
		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			DisplayLoginForm();
		}

		#endregion Form Methods

		#region Event Handling

		/// <summary>
		/// After-action handling first sends the three wizard buttons to their handlers. It then
		/// opens the details form for the operation-code link button, and turns on form preferences
		/// for the grids "GRDPDCMATS" and "GRDPDCPRDS" while the form is frozen. The forwarding
		/// loop below runs after the button handlers, so if Next selected another folder, that new
		/// folder receives the event.
		/// </summary>
		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
			if (!eventData.BeforeAction)
			{
				if (eventData.ItemUID == UID_BTBACK)
					OnBackButtonPressed();
				else if (eventData.ItemUID == UID_BTNEXT)
					OnNextButtonPressed();
				else if (eventData.ItemUID == UID_BTCLEAR)
					OnClearButtonPressed();
				else if ((myProdOrderOperationCodeItem != null) && (eventData.ItemUID == myProdOrderOperationCodeItem.LinkedButtonUniqueID))
				{
					App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(GetUDSStringValue(myProdOrderOperationCodeItem));
				}
				else if (eventData.ItemUID == "GRDPDCMATS" || eventData.ItemUID == "GRDPDCPRDS")
				{
					try
					{
						Freeze();
						EnableFormPreferencesForMatrixID(eventData.ItemUID, true);
					}
					finally
					{
						UnFreeze();
					}
				}
			}
			// The after-action Back press is the only event kept from the folders. Every
			// before-action press and every other after-action press goes on to the selected
			// folder.
			if (eventData.BeforeAction || eventData.ItemUID != UID_BTBACK)
			{
				// We aren't notifying the Back button event to the folders because routines related to back button will clear some fields in the summary and then the folders won't be able to find the fields to use in the event.
				foreach (Fdr_PDCWizardBase fdr in myFolderList)
				{
					if (fdr.Folder.Selected)
					{
						fdr.OnItemPressed(eventData, bubbleEvent);
						break;
					}
				}
			}
		}

		/// <summary>
		/// After the base has handled the request, it goes only to the selected folder, so each
		/// step opens its own lists.
		/// </summary>
		public override void OnChooseFromListFormRequested(string editTextUID, bool triggeredByEditText, string currentText)
		{
			base.OnChooseFromListFormRequested(editTextUID, triggeredByEditText, currentText);
			foreach (Fdr_PDCWizardBase fdr in myFolderList)
			{
				if (fdr.Folder.Selected)
				{
					fdr.OnChooseFromListFormRequested(editTextUID, triggeredByEditText, currentText);
					break;
				}
			}
		}


		/// <summary>
		/// Validation goes to the base and then only to the selected folder; folders that are not
		/// selected never validate.
		/// </summary>
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Validate(eventData, bubbleEvent);
			foreach (Fdr_PDCWizardBase fdr in myFolderList)
			{
				if (fdr.Folder.Selected)
				{
					fdr.OnValidate(eventData, bubbleEvent);
					break;
				}
			}
		}

		/// <summary>
		/// The allocation folder receives every click, whichever tab is selected. Before the
		/// action, a click on the production order link button cancels the default link handling.
		/// The order is looked up by its shown document number and the tracked series, and the
		/// standard production order form is opened by its absolute entry. If nothing matches,
		/// nothing opens.
		/// </summary>
		public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Click(eventData, bubbleEvent);

			mySubFolderAlloc.OnClick(eventData, bubbleEvent);

			if (eventData.BeforeAction)
			{
				if (eventData.ItemUID == myProdOrderFKFieldSet.LinkedButtonUniqueID)
				{
					bubbleEvent.Value = false;
					BxPPSDataObjectSet.ProductionOrdersObjectRow oRow = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries(App.DBConnectionParams, myProdOrderFKFieldSet.ValueAsInt, myProductionOrderSeries);
					if (oRow != null)
						App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, oRow.AbsoluteEntrySBO.ToString());
				}
			}
		}

		/// <summary>
		/// The identification and allocation folders receive every key, whichever tab is selected.
		/// The first after-action key press also makes the employee folder the only editable tab,
		/// once.
		/// </summary>
		public override void ItemEvent_KeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_KeyDown(eventData, bubbleEvent);

			mySubFolderEmpId.OnKeyDown(eventData, bubbleEvent);
			mySubFolderAlloc.OnKeyDown(eventData, bubbleEvent);

			if (!eventData.BeforeAction && !myFoldersStatesHaveAlreadyBeenRestored)
			{
				myFoldersStatesHaveAlreadyBeenRestored = true;
				DisableFoldersExceptOne(mySubFolderEmpId);
			}
		}

		/// <summary>
		/// Runs frozen so the grid layout updates in one repaint. When both grids are visible the
		/// materials grid wins; when neither is, form preferences are turned off.
		/// </summary>
		protected virtual void EnableFormPreferencesForTransactionConfirmationFolder(bool isMaterialGridVisible, bool isProductsGridVisible)
		{
			try
			{
				Freeze();
				if (!isMaterialGridVisible && !isProductsGridVisible)
					EnableFormPreferences(false);
				else if (isMaterialGridVisible)
					EnableFormPreferencesForMatrixID("GRDPDCMATS", true);
				else if (isProductsGridVisible)
					EnableFormPreferencesForMatrixID("GRDPDCPRDS", true);
			}
			finally
			{
				UnFreeze();
			}
		}

		/// <summary>
		/// Runs frozen. Unselected tabs are disabled, and nothing in this method enables them
		/// again. For the selected folder, the confirmation folder "BXFDRPDCCO" has its preferences
		/// set from which of its grids are visible. Any other folder that has a grid is left as it
		/// is, and a folder without a grid turns form preferences off.
		/// </summary>
		protected void OnFolderChanged()
		{
			try
			{
				Freeze();
				foreach (Fdr_PDCWizardBase fdrBase in myFolderList)
				{
					if (!fdrBase.Folder.Selected)
					{
						if (fdrBase.FolderItem.Enabled)
							fdrBase.FolderItem.Enabled = false;
					}
					else
					{
						string firstGridUID = fdrBase.GetFirstGridUID();
						if (!BxCoreUtility.IsEmpty(firstGridUID))
						{
							if (fdrBase.FolderItem.UniqueID == "BXFDRPDCCO")
							{
								EnableFormPreferencesForTransactionConfirmationFolder(mySubFolderTransactionConfirmation.MaterialsGrid.Visible, mySubFolderTransactionConfirmation.ProductsGrid.Visible);
							}
						}
						else
							EnableFormPreferences(false);
					}
				}
			}
			finally
			{
				UnFreeze();
			}
		}

		/// <summary>
		/// Every double-click goes to the confirmation folder, whichever tab is selected.
		/// </summary>
		public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_DoubleClick(eventData, bubbleEvent);

			mySubFolderTransactionConfirmation.OnDoubleClick(eventData, bubbleEvent);
		}

		#endregion

		#region Button Methods

		/// <summary>
		/// InitializeComponent adds the big buttons in the order Clear, Back, Next. Back starts
		/// with the back caption.
		/// </summary>
		protected virtual void AddBigBackButton()
		{
			AddBigButton(BxPPSLocalization.L.BTBACK_CAPTION_BACK, UID_BTBACK);
		}


		protected virtual void AddBigNextButton()
		{
			AddBigButton(BxPPSLocalization.L.BTNEXT_CAPTION_NEXT, UID_BTNEXT);
		}

		protected virtual void AddBigClearButton()
		{
			AddBigButton(BxPPSLocalization.L.BTCLEAR_CAPTION, UID_BTCLEAR);
		}


		/// <summary>
		/// Enabled and Visible always change together, so a disabled Next is also hidden. If the
		/// item does not exist, nothing happens.
		/// </summary>
		public void SetNextButtonEnabled(bool enabled)
		{
			Item btnItem = FindItem(UID_BTNEXT);
			if (btnItem != null)
			{
				btnItem.Enabled = enabled;
				btnItem.Visible = enabled;
			}
		}

		/// <summary>
		/// Unlike SetNextButtonEnabled, there is no check that the item exists, so the Next button
		/// must already have been created.
		/// </summary>
		public void SetNextButtonCaption(string newCaption)
		{
			Button btn = (Button)FindItem(UID_BTNEXT).Specific;
			btn.Caption = newCaption;
		}

		public void SetBackButtonCaption(string newCaption)
		{
			Button btn = (Button)FindItem(UID_BTBACK).Specific;
			btn.Caption = newCaption;
		}

		/// <summary>
		/// The selected folder handles Back first, and only then does the wizard move back with
		/// this form. The folder therefore still sees the current step's data before the wizard
		/// changes it.
		/// </summary>
		protected virtual void OnBackButtonPressed()
		{
			foreach (Fdr_PDCWizardBase fdr in myFolderList)
			{
				if (fdr.Folder.Selected)
				{
					fdr.OnBackButtonPressed();
					break;
				}
			}
			myWizard.Back(this);
		}

		/// <summary>
		/// Only the selected folder is told; the wizard is not called here, so each folder decides
		/// how the wizard moves forward.
		/// </summary>
		protected virtual void OnNextButtonPressed()
		{
			foreach (Fdr_PDCWizardBase fdr in myFolderList)
			{
				if (fdr.Folder.Selected)
				{
					fdr.OnNextButtonPressed();
					break;
				}
			}
		}

		/// <summary>
		/// Clears the wizard's booking, then the summary, and then selects the employee tab.
		/// DisplayLoginForm is not called, so folder editability and button captions are left as
		/// they were.
		/// </summary>
		protected virtual void OnClearButtonPressed()
		{
			myWizard.ClearBooking(this);
			EmptySummary();
			mySubFolderEmpId.Folder.Select();
		}

		#endregion Button Methods

		#region Display Methods

		/// <summary>
		/// A null employee clears both the code and the name.
		/// </summary>
		public virtual void DisplayEmployeeInfo(BxPPSDataSet.EmployeesRow emp)
		{
			if (emp != null)
			{
				myEmployeeFKFieldSet.SetValuesForEmployee(emp);
			}
			else
			{
				EmptyEmployeeInfo();
			}
		}

		public virtual void EmptyEmployeeInfo()
		{
			myEmployeeFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
		}

		/// <summary>
		/// Walks from the allocation code to its operation line and then to the production order,
		/// and fills the summary from them. The line row is copied into an object row and then
		/// deleted from its data table. The last booking is looked up by the allocation's work
		/// center and the operation. An unknown code clears these fields, and here the last posting
		/// code is cleared with an empty string.
		/// </summary>
		public void DisplayWorkCenterAllocationInfo(string workCenterAllocationID)
		{
			BxPPSDataSet.ResourceAllocationRow resAlloc = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationGetByCode(App.DBConnectionParams, workCenterAllocationID);
			if (resAlloc != null)
			{
				BxPPSDataSet.ProductionOrders_LinesRow resOpRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, resAlloc.ProductionOrderOperationID);
				BxPPSDataObjectSet.ProductionOrders_LinesObjectRow poRow = null;
				if (resOpRow != null) {
					poRow = new BxPPSDataObjectSet.ProductionOrders_LinesObjectRow();
					poRow.LoadFromDataRowWithAllProperties(resOpRow);
					resOpRow.Delete();
					resOpRow = null;
				}
				BxPPSDataObjectSet.ProductionOrdersObjectRow oRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, poRow.DocumentAbsoluteEntrySBO);
				myProdOrderFKFieldSet.SetValuesForProdOrder(oRow);
				int visualLineNum = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetVisualLineNumberByObjEntry(App.DBConnectionParams, poRow.BxID);
				SetUDSIntValue(myProdOrderDocLineItem, visualLineNum);
				SetUDSStringValue(myProdOrderOperationCodeItem, poRow.BxID);
				SetUDSStringValue(myAllocationCodeItem, workCenterAllocationID);
				myOperationFKFieldSet.SetValues(poRow.ItemNoSBO, poRow.ItemNameTrans);
				myProductFKFieldSet.SetValues(poRow.MainProductCodeTrans, poRow.MainProductNameTrans);
				myWorkCenterFKFieldSet.SetValues(resAlloc.WorkCenterCode, resAlloc.WorkCenterNameTrans);

				// Attention to this situtation:
				// when the document is cancelled, a user can still open the PDC module and get information about the OP previously cancelled. 
				// In this situation, the planned quantity will be set to 0.0 
				// to avoid such problem the code was changed to use the method below. 
				Decimal plannedQty = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetPlannedInHouseQuantity(App.DBConnectionParams, poRow.BxID);
				SetUDSDecimalValue(myPlannedQtyItem, plannedQty);

				BxPPSDataSet.PDCBookingRow pdcRow = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLast(App.DBConnectionParams, resAlloc.WorkCenterCode, poRow.BxID, false);
				if (pdcRow != null)
				{
					myLastPDCPostingDateTimeFieldSet.SetValuesForDateAndTime(pdcRow.PostingDate, pdcRow.PostingTime);
					SetUDSIntValue(myLastPDCPostingCodeItem, BxPPSDataSet.VVPDCPostingCode.ToInt(pdcRow.PostingCode));
				}
				else
				{
					myLastPDCPostingDateTimeFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
					SetUDSStringValue(myLastPDCPostingCodeItem, BxConstants.C_Empty);
				}
			}
			else
			{
				myProdOrderFKFieldSet.SetValues("0", BxConstants.C_Empty);
				SetUDSIntValue(myProdOrderDocLineItem, 0);
				SetUDSStringValue(myProdOrderOperationCodeItem, BxConstants.C_Empty);
				SetUDSStringValue(myAllocationCodeItem, BxConstants.C_Empty);
				myOperationFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
				myProductFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
				myWorkCenterFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
				SetUDSDecimalValue(myPlannedQtyItem, 0.0m);
				myLastPDCPostingDateTimeFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
				SetUDSStringValue(myLastPDCPostingCodeItem, BxConstants.C_Empty);
			}
		}

		/// <summary>
		/// Does the same as DisplayWorkCenterAllocationInfo, but starts from a document entry, a
		/// line and a work center, with no allocation, so the allocation code is emptied. The work
		/// center name comes from the work-center lookup. An empty work center clears the fields
		/// without any database call.
		/// </summary>
		public void DisplayInfoByDocEntryLineNumWorkCenter(int docEntry, int lineNum, string workCenter)
		{
			if (!BxCoreUtility.IsEmpty(workCenter))
			{
				BxPPSDataSet.ProductionOrders_LinesRow resOpRow = App.BLLModulesManager.GetBLLModule().ProdOrderLineGetByDocEntryAndDocLine(App.DBConnectionParams, docEntry, lineNum);
				BxPPSDataObjectSet.ProductionOrders_LinesObjectRow poRow = null;
				if (resOpRow != null)
				{
					poRow = new BxPPSDataObjectSet.ProductionOrders_LinesObjectRow();
					poRow.LoadFromDataRowWithAllProperties(resOpRow);
					resOpRow.Delete();
					resOpRow = null;
				}
				BxPPSDataObjectSet.ProductionOrderOperationObjectRow ppOpRow = App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, poRow.BxID, true);
				BxPPSDataObjectSet.ProductionOrdersObjectRow oRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, poRow.DocumentAbsoluteEntrySBO);
				myProdOrderFKFieldSet.SetValuesForProdOrder(oRow);
				int visualLineNum = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetVisualLineNumberByObjEntry(App.DBConnectionParams, poRow.BxID);
				SetUDSIntValue(myProdOrderDocLineItem, visualLineNum);
				SetUDSStringValue(myProdOrderOperationCodeItem, poRow.BxID);
				SetUDSStringValue(myAllocationCodeItem, BxConstants.C_Empty);
				myOperationFKFieldSet.SetValues(poRow.ItemNoSBO, poRow.ItemNameTrans);
				myProductFKFieldSet.SetValues(poRow.MainProductCodeTrans, poRow.MainProductNameTrans);
				BxPPSDataSet.WorkCenterRow workCenterRow = App.BLLModulesManager.GetBLLModule().WorkCenterGetByCode(App.DBConnectionParams, workCenter);
				myWorkCenterFKFieldSet.SetValues(workCenterRow.Code, workCenterRow.Name);

				// Attention to this situtation:
				// when the document is cancelled, a user can still open the PDC module and get information about the OP previously cancelled. 
				// In this situation, the planned quantity will be set to 0.0 
				// to avoid such problem the code was changed to use the method below. 
				Decimal plannedQty = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetPlannedInHouseQuantity(App.DBConnectionParams, poRow.BxID);
				SetUDSDecimalValue(myPlannedQtyItem, plannedQty);

				BxPPSDataSet.PDCBookingRow pdcRow = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLast(App.DBConnectionParams, workCenterRow.Code, poRow.BxID, false);
				if (pdcRow != null)
				{
					myLastPDCPostingDateTimeFieldSet.SetValuesForDateAndTime(pdcRow.PostingDate, pdcRow.PostingTime);
					SetUDSIntValue(myLastPDCPostingCodeItem, BxPPSDataSet.VVPDCPostingCode.ToInt(pdcRow.PostingCode));
				}
				else
				{
					myLastPDCPostingDateTimeFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
					SetUDSStringValue(myLastPDCPostingCodeItem, BxConstants.C_Empty);
				}
			}
			else
			{
				myProdOrderFKFieldSet.SetValues("0", BxConstants.C_Empty);
				SetUDSIntValue(myProdOrderDocLineItem, 0);
				SetUDSStringValue(myProdOrderOperationCodeItem, BxConstants.C_Empty);
				SetUDSStringValue(myAllocationCodeItem, BxConstants.C_Empty);
				myOperationFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
				myProductFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
				myWorkCenterFKFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
				SetUDSDecimalValue(myPlannedQtyItem, 0.0m);
				myLastPDCPostingDateTimeFieldSet.SetValues(BxConstants.C_Empty, BxConstants.C_Empty);
				SetUDSStringValue(myLastPDCPostingCodeItem, BxConstants.C_Empty);
			}
		}

		/// <summary>
		/// The product code choose-from-list is limited to rows whose inventory-item column equals
		/// the SQL form of true. All other fields use the base filter.
		/// </summary>
		public override string ItemGetWhereClauseForCFL(string editTextUID)
		{
			if (editTextUID == UID_PRODUCTCODE)
			{
				return BxPPSDataSet.Me.Items.InventoryItemSBOColumn.ColumnName + " = " + BxCoreUtility.ToSQLString(true);
			}
			else
				return base.ItemGetWhereClauseForCFL(editTextUID);
		}
		#endregion Display Methods

		#region Protected Methods

		/// <summary>
		/// Builds the read-only summary from six item boxes and disables every field. The time half
		/// of each date-time pair is also made non-editable in all modes. It calls
		/// CreateUDSForUDSFields last because the bindings there need the items created above. The
		/// EMPID data source is created only when the form is not loaded from an SRF.
		/// </summary>
		protected virtual void AddDebugFields(int boxStacksByItem)
		{

			BxItemBox topInfoBox = new BxItemBox(App, this, false, false, 0.50, new BxLayoutConditions(boxStacksByItem, true, 5, false));

			if (!LoadedFromSRF)
			{
				CreateUserDataSource(UID_EMPID, BoDataType.dt_SHORT_NUMBER, 11);
			}
			myEmployeeFKFieldSet = AddEmployeeFKFieldSet(topInfoBox, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn), BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.EmployeeNameTransColumn), BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn), true, false, false);
			myEmployeeFKFieldSet.Enable = false;

			myProdOrderFKFieldSet = AddProdOrderFKFieldSet(topInfoBox, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn), BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn), true, false, false, true);
			myProdOrderFKFieldSet.Enable = false;
			myProdOrderDocLineItem = topInfoBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocLineColumn, 0, BxLinkedObject.None);
			myProdOrderDocLineItem.Enable = false;
			myProdOrderOperationCodeItem = topInfoBox.AddLabeledEditText(BxPPSLocalization.L.PrOrdOperationID, UID_PRODORDEROPERATIONCODE, 2);
			myProdOrderOperationCodeItem.Enable = false;

			topInfoBox = new BxItemBox(App, this, false, false, 0.50, new BxLayoutConditions(boxStacksByItem, false, 5, true));
			myAllocationCodeItem = topInfoBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn, 0, BxLinkedObject.None);
			myAllocationCodeItem.Enable = false;
			myOperationFKFieldSet = AddItemFKFieldSet(topInfoBox, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn), BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn), BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn), true, false, false, true);
			myOperationFKFieldSet.Enable = false;
			myPlannedQtyItem = topInfoBox.AddLabeledEditText(BxPPSLocalization.L.PlannedQuantity, UID_PLANNEDQTY, 0);
			myPlannedQtyItem.Enable = false;
			myProductFKFieldSet = AddItemFKFieldSet(topInfoBox, UID_PRODUCTCODE, UID_PRODUCTNAME, BxPPSLocalization.L.Product, true, false, false, false);
			myProductFKFieldSet.Enable = false;

			topInfoBox = new BxItemBox(App, this, false, false, 0.50, new BxLayoutConditions(boxStacksByItem, false, 5, true));
			myWorkCenterFKFieldSet = AddWorkCenterFKFieldSet(topInfoBox, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn), BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn), BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn), true, false, false);
			myWorkCenterFKFieldSet.Enable = false;
			myLastPDCPostingCodeItem = topInfoBox.AddLabeledComboBox(BxPPSLocalization.L.LastPostingCode, UID_PDCPOSTINGCODE, 0, BxPPSDataSet.VVPDCPostingCode.Me);
			myLastPDCPostingCodeItem.Enable = false;
			myLastPDCPostingDateTimeFieldSet = AddDateTimeFieldSet(topInfoBox, UID_PDCPOSTINGDATE, UID_PDCPOSTINGTIME, BxPPSLocalization.L.LastPostingDateTime, true, false, false);
			myLastPDCPostingDateTimeFieldSet.Enable = false;
			(SBOFormItems.Item(myLastPDCPostingDateTimeFieldSet.RightDataEntryItemUniqueID)).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);


			topInfoBox = new BxItemBox(App, this, false, false, 0.50, new BxLayoutConditions(boxStacksByItem, true, 5, false));
			myPostingCodeItem = topInfoBox.AddLabeledComboBox(BxPPSLocalization.L.CurrentPostingCode, UID_CURRENTPOSTINGCODE, 0, BxPPSDataSet.VVPDCPostingCode.Me);
			myPostingCodeItem.Enable = false;
			myPostingDateTimeFieldSet = AddDateTimeFieldSet(topInfoBox, UID_CURRENTPOSTINGDATE, UID_CURRENTPOSTINGTIME, BxPPSLocalization.L.CurrentPostingDateTime, true, false, false);
			myPostingDateTimeFieldSet.Enable = false;
			(SBOFormItems.Item(myPostingDateTimeFieldSet.RightDataEntryItemUniqueID)).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);

			topInfoBox = new BxItemBox(App, this, false, false, 0.50, new BxLayoutConditions(boxStacksByItem, false, 5, true));
			myCompletedQtyItem = topInfoBox.AddLabeledEditText(BxPPSLocalization.L.CompletedQuantity, UID_COMPLETEDQTY, 0);
			myCompletedQtyItem.Enable = false;
			myRejectedQtyItem = topInfoBox.AddLabeledEditText(BxPPSLocalization.L.RejectedQuantity, UID_REJECTEDQTY, 0);
			myRejectedQtyItem.Enable = false;

			topInfoBox = new BxItemBox(App, this, false, false, 0.50, new BxLayoutConditions(boxStacksByItem, false, 5, true));
			myMachineDurationItem = topInfoBox.AddLabeledEditText(BxPPSLocalization.L.MachineDuration, UID_MACHINEDURATION, 140);
			myMachineDurationItem.Enable = false;
			myPersonDurationItem = topInfoBox.AddLabeledEditText(BxPPSLocalization.L.PersonDuration, UID_PERSONDURATION, 140);
			myPersonDurationItem.Enable = false;

			CreateUDSForUDSFields();
		}


		/// <summary>
		/// Creates the user data sources for the non-table summary items and binds each item to its
		/// source; this is skipped when the form is loaded from an SRF. The operation code source
		/// is sized from the edit size of the production order operation code column.
		/// </summary>
		protected virtual void CreateUDSForUDSFields()
		{
			if (!LoadedFromSRF)
			{
				CreateUserDataSource(UID_PDCPOSTINGCODE, BoDataType.dt_SHORT_TEXT, 100);
				CreateUserDataSource(UID_PRODORDEROPERATIONCODE, BoDataType.dt_SHORT_TEXT, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.ProductionOrderOperation.CodeColumn));
				myLastPDCPostingCodeItem.DataEntryAsComboBox.DataBind.SetBound(true, null, UID_PDCPOSTINGCODE);
				myProdOrderOperationCodeItem.DataEntryAsEditText.DataBind.SetBound(true, null, UID_PRODORDEROPERATIONCODE);

				CreateUserDataSource(UID_CURRENTPOSTINGCODE, BoDataType.dt_SHORT_TEXT, 100);
				CreateUserDataSource(UID_PLANNEDQTY, BoDataType.dt_QUANTITY, 18);
				CreateUserDataSource(UID_COMPLETEDQTY, BoDataType.dt_QUANTITY, 18);
				CreateUserDataSource(UID_REJECTEDQTY, BoDataType.dt_QUANTITY, 18);
				CreateUserDataSource(UID_MACHINEDURATION, BoDataType.dt_QUANTITY, 18);
				CreateUserDataSource(UID_PERSONDURATION, BoDataType.dt_QUANTITY, 18);
				myPostingCodeItem.DataEntryAsComboBox.DataBind.SetBound(true, null, UID_CURRENTPOSTINGCODE);
				myPlannedQtyItem.DataEntryAsEditText.DataBind.SetBound(true, null, UID_PLANNEDQTY);
				myCompletedQtyItem.DataEntryAsEditText.DataBind.SetBound(true, null, UID_COMPLETEDQTY);
				myRejectedQtyItem.DataEntryAsEditText.DataBind.SetBound(true, null, UID_REJECTEDQTY);
				myMachineDurationItem.DataEntryAsEditText.DataBind.SetBound(true, null, UID_MACHINEDURATION);
				myPersonDurationItem.DataEntryAsEditText.DataBind.SetBound(true, null, UID_PERSONDURATION);
			}
		}

		#endregion Protected Methods

		#region BxIChooseFromListClient

		/// <summary>
		/// Pressing ESC asks for data-loss confirmation only after a user has logged in through the
		/// wizard.
		/// </summary>
		public override bool AlwaysConfirmDataLossOnESCPressed
		{
			get
			{
				return myWizard.IsUserLoggedIn;
			}
		}

		/// <summary>
		/// Explicit implementation of the choose-from-list client interface that only calls the
		/// base form's DisableForServerForm.
		/// </summary>
		void BxLib.BxIChooseFromListClient.DisableForServerForm(BxFormUI serverForm)
		{
			base.DisableForServerForm(serverForm);
		}

		#endregion BxIChooseFromListClient
	}
}
