/*
 * Shows resource allocation conflicts in a read-only grid. It either lets the user confirm or
 * cancel a pending work center unavailability change, or reallocates the released production
 * orders involved in conflicts. Conflicts come from the UnavailabilityConfirmationStatus handed
 * over by the parent form, or else from a query run on each refresh. RefreshData copies them row
 * by row into the grid's data table. In confirmation mode the OK and Refresh buttons act as
 * Confirm and Cancel: both set IsConfirmed on the shared status object and pass it back to
 * Frm_WorkCenterUnavailable. Reallocation runs MRP over the distinct released orders on either
 * side of each conflict and then reloads the grid.
 */
namespace ValmeTor.BxPPSForms {
	using SAPbouiCOM;
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Xml.XPath;
	using BxLib;
	using BxLibCore;
	using global::ValmeTor.BusinessObjects.UI;
	using global::ValmeTor.BusinessServiceFramework;
	using global::ValmeTor.BusinessServiceFramework.MRP;
	using global::ValmeTor.UISupport;
	using BxPPSDataSets;
	using BxPPSDataSets.BSConfigurationTableAdapters;
	using BxPPSDataSets.BxPPSDataSetTableAdapters;
	using BxPPSDataSets.DataObjects;
	using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
	using BxPPSLocalization;
	
	
	public class Frm_ResourceAllocationConflicts : BxFormUI {
		
		/// <summary>
		/// Resources Allocation Conflicts
		/// </summary>
		public const string FORM_TYPE_CODE = "BXPPSRAC";
		public const string UID_Label = "Lab1";
		public const string UID_ConflictsGrid = "RACgrid";
		public const string UID_Refresh = "RACRefrsh";
		public const string UID_ReallocateCflPOs = "RACReall";
		private BxPPSGridDA myConflictsGrid;
		protected BxFormUI myParentForm;
		protected BxLabel myLabel;
		protected BxPPSDataSet.ResourceAllocationDataTable myConflictingAllocations;
		/// <summary>
		/// Same object the parent form holds, so flags set here are seen by the parent. It is null
		/// when the two-argument constructor is used.
		/// </summary>
		private UnavailabilityConfirmationStatus myConfirmationStatus;
		
		public ValmeTor App {
			get {
				return ((ValmeTor)(base.App));
			}
		}
		
		/// <summary>
		/// Returns a bool telling if the form is used to confirm the changes made in the 
		/// work center unavailability form
		/// </summary>
		protected bool IsForConfirmation {
			// A status object without a ProposedAllocation does not count, and the form then
			// behaves as if opened without one.
			get {
				return ((this.myConfirmationStatus != null) 
							&& (this.myConfirmationStatus.ProposedAllocation != null));
			}
		}
		
		/// <summary>
		/// Passes a null status, so a form built this way always queries its conflicts and never
		/// acts as a confirmation dialog.
		/// </summary>
		public Frm_ResourceAllocationConflicts(BxApplication app, BxFormUI parentForm) : 
				this(app, parentForm, null) {
		}
		
		/// <summary>
		/// The parent and status travel to the base class as an object array that PreInitialize
		/// unpacks by position. The parent form is disabled while this one is open.
		/// </summary>
		public Frm_ResourceAllocationConflicts(BxApplication app, BxFormUI parentForm, UnavailabilityConfirmationStatus confirmationStatus) : 
				base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, L.AllocationConflicts, 600, 400, 0001, null, new object[] {
						parentForm,
						confirmationStatus}) {
			if ((parentForm != null)) {
				parentForm.DisableForServerForm(this);
			}
		}
		
		protected override void PreInitialize(object instanceParam) {
			base.PreInitialize(instanceParam);
			// Index 0 is the parent form and index 1 the status, matching the array built in the
			// constructor; a null status is allowed.
			object[] paramValues = ((object[])(instanceParam));
			this.myParentForm = ((BxFormUI)(paramValues[0]));
			this.myConfirmationStatus = ((UnavailabilityConfirmationStatus)(paramValues[1]));
		}
		
		/// <summary>
		/// Grid columns are added in the order that RefreshData's AddCell indexes 0 to 23 follow
		/// (resource type at 0, conflicting reason name at 23), so keep both in step when adding or
		/// moving a column. The resource type column is hidden unless multi-dimension allocation is
		/// on. Reason and conflicting document columns are present but hidden.
		/// </summary>
		public override void InitializeComponent() {
			this.SupportedModes = ((int)(BxFormMode.fm_OK_MODE));
			BxItemBox rootContainer = new BxItemBox(this.App, this, new BxLayoutConditions(1, true, 1));
			this.myLabel = rootContainer.AddLabel(L.ThisNewUnavailabilityWillCreateTheFollowingConflictsAreYouSureYouWantToContinue, Frm_ResourceAllocationConflicts.UID_Label);
			BxPPSDataSet.ResourceAllocationDataTable resourceAllocTable = BxPPSDataSet.Me.ResourceAllocation;
			this.myConflictsGrid = new BxPPSGridDA(this.App, this, new BxLayoutConditions(1, true, 1), UID_ConflictsGrid,
				19, false, null);
			BxGridColumn tempColumn;
			tempColumn = this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ResourceTypeColumn, BoLinkedObject.lf_None);
			tempColumn.Editable = false;
			tempColumn.ComboDisplayDescription = true;

			if (!this.App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation) {
				tempColumn.Visible = false;
			}
			if (this.App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation) {
				this.myConflictsGrid.AddColumnForDataColumnResourceCode(resourceAllocTable.WorkCenterCodeColumn, tempColumn, L.ResourceCode).Editable = false;
				this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.WorkCenterNameTransColumn, BoLinkedObject.lf_None, L.ResourceName).Editable = false;
			} else {
				this.myConflictsGrid.AddColumnForDataColumnResourceCode(resourceAllocTable.WorkCenterCodeColumn, tempColumn).Editable = false;
				this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.WorkCenterNameTransColumn, BoLinkedObject.lf_None).Editable = false;
			}
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.CodeColumn, BoLinkedObject.lf_None).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumnProdOrderDocNum(resourceAllocTable.ProductionOrderDocNumColumn,
				BxPPSProdOrderDocNumFilter.tp_AllOpen).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ProductionOrderOperationIDColumn, BoLinkedObject.lf_BPLOV).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.DateFromColumn, BoLinkedObject.lf_None).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.TimeFromColumn, BoLinkedObject.lf_None).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.DateToColumn, BoLinkedObject.lf_None).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.TimeToColumn, BoLinkedObject.lf_None).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.IsManualColumn, BoLinkedObject.lf_None).Editable = false;
			tempColumn = this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ReasonCodeColumn, BoLinkedObject.lf_BPLOV);
			tempColumn.Editable = false;
			tempColumn.Visible = false;
			tempColumn = this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ReasonNameTransColumn, BoLinkedObject.lf_None);
			tempColumn.Editable = false;
			tempColumn.Visible = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingAllocIDTransColumn, BoLinkedObject.lf_BPLOV).Editable = false;
			tempColumn = this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingDocEntryTransColumn, BoLinkedObject.lf_None);
			tempColumn.Editable = false;
			tempColumn.Visible = false;
			tempColumn = this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingDocNumberTransColumn, BoLinkedObject.lf_None);
			tempColumn.Editable = false;
			tempColumn.Visible = false;
			tempColumn = this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingProdOpIDTransColumn, BoLinkedObject.lf_ProductionOrder);
			tempColumn.Editable = false;
			tempColumn.Visible = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingDateFromTransColumn, BoLinkedObject.lf_None).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingTimeFromTransColumn, BoLinkedObject.lf_None).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingDateToTransColumn, BoLinkedObject.lf_None).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingTimeToTransColumn, BoLinkedObject.lf_None).Editable = false;

			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingIsManualTransColumn, BoLinkedObject.lf_None).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingReasonCodeTransColumn, BoLinkedObject.lf_BPLOV).Editable = false;
			this.myConflictsGrid.AddColumnForDataColumn(resourceAllocTable.ConflictingReasonNameTransColumn, BoLinkedObject.lf_None).Editable = false;
			
			this.AddOKButton();
			this.AddButton(L.Refresh, UID_Refresh);
			this.AddButton(L.ReallocateConflictingProductionOrders, UID_ReallocateCflPOs);
			
			base.InitializeComponent();
		}
		
		public global::ValmeTor.BusinessServiceFramework.BxPPSServiceManager ServiceManager {
			get {
				return this.App.ServiceManager;
			}
		}
		
		/// <summary>
		/// Add mode and navigation are turned off because the form only shows a computed list.
		/// </summary>
		protected override void OnLoadCompleted() {
			base.OnLoadCompleted();
			this.EnableAddModeMenu = false;
			this.EnableNavigationButtons = false;
			this.myConflictsGrid.AutoResizeColumns();
		}
		
		/// <summary>
		/// Data is loaded before the buttons are relabelled. In confirmation mode OK reads Confirm,
		/// Refresh reads Cancel and reallocation is hidden. Otherwise the question label is hidden
		/// because no change is pending.
		/// </summary>
		protected override void AfterLoadCompleted() {
			base.AfterLoadCompleted();
			this.RefreshData();
			this.FormMode = BxLib.BxFormMode.fm_OK_MODE;
			if (this.IsForConfirmation) {
				((Button)(this.FindItem(this.OKButtonID).Specific)).Caption = L.Confirm;
				((Button)(this.FindItem(Frm_ResourceAllocationConflicts.UID_Refresh).Specific)).Caption = L.Cancel;
				this.FindItem(UID_ReallocateCflPOs).Visible = false;
			}
			else {
				this.myLabel.Visible = false;
			}
		}
		
		/// <summary>
		/// Uses two passes over the same rows: the first counts rows for InitRows, the second fills
		/// cells, and its skip test is the negation of the counting test. Example: with
		/// multi-dimension allocation off and 5 conflicts of which 2 are not work centers,
		/// InitRows(3) is called and ridx runs 0 to 2. UnFreeze sits in finally so the form is
		/// unfrozen even if the query throws.
		/// </summary>
		private void RefreshData() {
			try {
				this.Freeze();
				SBODataTable sboData = this.myConflictsGrid.GetDataTableData();
				// In confirmation mode the parent's precomputed conflicts are reused and no query
				// is run.
				if (this.IsForConfirmation) //si viene de la confirmación de un cambio en el form unavailability
					this.myConflictingAllocations = this.myConfirmationStatus.Conflicts;
				else //si viene del botón en el propio form de este form
					this.myConflictingAllocations = App.BLLModulesManager.GetBLLModule<BLLQueriesModule>().
						ResourceAllocationQueryAllocationConflict(this.App.DBConnectionParams);
				int totalRows = 0;
				foreach(BxPPSDataSet.ResourceAllocationRow row in myConflictingAllocations.Rows) {
					if (this.App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation || row.ResourceType==BxPPSDataSet.VVOperationResourceTypeEnum.tp_WorkCenter)
						totalRows++;
				}
				sboData.InitRows(totalRows);
				int ridx = 0;
				foreach(BxPPSDataSet.ResourceAllocationRow row in myConflictingAllocations.Rows) {
					if (!this.App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation && row.ResourceType!=BxPPSDataSet.VVOperationResourceTypeEnum.tp_WorkCenter)
						continue;
					sboData.AddCell(ridx, 0, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ResourceTypeColumn), BxPPSDataSet.VVOperationResourceType.ToInt(row.ResourceType).ToString());
					sboData.AddCell(ridx, 1, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.WorkCenterCodeColumn), row.ResourceCodeTrans);
					// The resource name is looked up per row by code and type; an unknown resource
					// gives an empty name.
					BxPPSDataSet.IResourceRow res = this.App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceGetByCode(this.App.DBConnectionParams, row.ResourceCodeTrans, row.ResourceType);
					sboData.AddCell(ridx, 2, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.WorkCenterNameTransColumn), res!=null ? res.Name : "");
					sboData.AddCell(ridx, 3, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.CodeColumn), row.Code);
					// Optional cells are only written when the source value is not empty, leaving
					// that grid cell blank. Here both order number and operation ID depend on the
					// order number alone.
					if (!BxUIComponentBase.IsEmpty(row.ProductionOrderDocNum)) {
						sboData.AddCell(ridx, 4, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ProductionOrderDocNumColumn), BxCoreUtility.ToString(row.ProductionOrderDocNum));
						sboData.AddCell(ridx, 5, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ProductionOrderOperationIDColumn), row.ProductionOrderOperationID);
					}
					sboData.AddCell(ridx, 6, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.DateFromColumn), BxCoreUtility.ToString(row.DateFrom));
					sboData.AddCell(ridx, 7, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.TimeFromColumn), row.TimeFrom.SBODisplayFormat);
					sboData.AddCell(ridx, 8, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.DateToColumn), BxCoreUtility.ToString(row.DateTo));
					sboData.AddCell(ridx, 9, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.TimeToColumn), row.TimeTo.SBODisplayFormat);
					sboData.AddCell(ridx, 10, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.IsManualColumn), BxCoreUtility.ToString(row.IsManual));
					if (!BxUIComponentBase.IsEmpty(row.ReasonCode))
						sboData.AddCell(ridx, 11, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ReasonCodeColumn), row.ReasonCode);
					if (!BxUIComponentBase.IsEmpty(row.ReasonNameTrans))
						sboData.AddCell(ridx, 12, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ReasonNameTransColumn), row.ReasonNameTrans);
					sboData.AddCell(ridx, 13, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingAllocIDTransColumn), row.ConflictingAllocIDTrans);
					// A conflicting document entry gates three cells: entry, number and operation
					// ID.
					if (!BxUIComponentBase.IsEmpty(row.ConflictingDocEntryTrans)) {
						sboData.AddCell(ridx, 14, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingDocEntryTransColumn), BxCoreUtility.ToString(row.ConflictingDocEntryTrans));
						sboData.AddCell(ridx, 15, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingDocNumberTransColumn), BxCoreUtility.ToString(row.ConflictingDocNumberTrans));
						sboData.AddCell(ridx, 16, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingProdOpIDTransColumn), row.ConflictingProdOpIDTrans);
					}
					sboData.AddCell(ridx, 17, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingDateFromTransColumn), BxCoreUtility.ToString(row.ConflictingDateFromTrans));
					sboData.AddCell(ridx, 18, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingTimeFromTransColumn), row.ConflictingTimeFromTrans.SBODisplayFormat);
					sboData.AddCell(ridx, 19, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingDateToTransColumn), BxCoreUtility.ToString(row.ConflictingDateToTrans));
					sboData.AddCell(ridx, 20, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingTimeToTransColumn), row.ConflictingTimeToTrans.SBODisplayFormat);
					sboData.AddCell(ridx, 21, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingIsManualTransColumn), BxCoreUtility.ToString(row.ConflictingIsManualTrans));
					if (!BxUIComponentBase.IsEmpty(row.ConflictingReasonCodeTrans))
						sboData.AddCell(ridx, 22, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingReasonCodeTransColumn), row.ConflictingReasonCodeTrans);
					if (!BxUIComponentBase.IsEmpty(row.ConflictingReasonNameTrans))
						sboData.AddCell(ridx, 23, BxCoreUtility.GetNormalizedColumnName(myConflictingAllocations.ConflictingReasonNameTransColumn), row.ConflictingReasonNameTrans);
					ridx++;
				}
				// The whole grid content is replaced by the freshly built table, so earlier rows
				// do not survive a refresh.
				this.myConflictsGrid.SetDataTableData(sboData);
				this.myConflictsGrid.AutoResizeColumnsAndSetRowHeadersWidth();
			}
			finally {
				this.UnFreeze();
			}
		}
		
		/// <summary>
		/// Grid links are handled only after the action and are not passed to the base. The
		/// ProductionOrderDocEntry and ConflictingDocNumberTrans columns are skipped. Both
		/// allocation ID columns open the unavailability form with the cell value. Both reason
		/// columns open the reasons form without a value. Both operation ID columns open the
		/// operation details. Links from other items go to the base handler.
		/// </summary>
		public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			if (eventData.ItemUID == Frm_ResourceAllocationConflicts.UID_ConflictsGrid) {
				if (!eventData.BeforeAction && eventData.ColUID!=BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocEntryColumn)
					&& eventData.ColUID!=BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ConflictingDocNumberTransColumn)) {
					string valueDocEntry = this.myConflictsGrid.GetValueString(eventData.ColUID, eventData.Row);
					if (eventData.ColUID==BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.CodeColumn))
						this.App.ServiceManager.UIFactory.NewFrm_WorkCenterUnavailable(this, valueDocEntry);
					else
					if (eventData.ColUID==BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ConflictingAllocIDTransColumn))
						this.App.ServiceManager.UIFactory.NewFrm_WorkCenterUnavailable(this, valueDocEntry);
					else
					if (eventData.ColUID==BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ReasonCodeColumn))
						this.App.ServiceManager.UIFactory.NewFrm_Reasons();
					else
					if (eventData.ColUID==BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ConflictingReasonCodeTransColumn))
						this.App.ServiceManager.UIFactory.NewFrm_Reasons();
					else
					if (eventData.ColUID==BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ProductionOrderOperationIDColumn))
						this.App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(valueDocEntry);
					else
					if (eventData.ColUID==BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ConflictingProdOpIDTransColumn))
						this.App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(valueDocEntry);
				}
			} else {
				base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
			}
		}
		
		/// <summary>
		/// Refresh, Cancel and reallocation react after the action. OK reacts before it, so the
		/// parent has the confirmed status before the base class processes the OK press. The base
		/// handler runs for every event.
		/// </summary>
		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			if (!(eventData.BeforeAction)) {
				if (eventData.ItemUID == UID_Refresh) {
					if (!this.IsForConfirmation) {
						this.RefreshData();
					} else {
						//If it is canceled, the user must return to the form where he was editing WorkCenterUnavailable
						//as the editions finished in that form before opening this conflicts form. In order to do it,
						//we return into the conflicts form the status and the conflicts status saved before opening
						//this form when OK was pressed to confirm the editions in the other form
						this.myConfirmationStatus.IsConfirmed = false;
						// The form is closed first. The parent is notified only when it is a
						// Frm_WorkCenterUnavailable, with IsConfirmed false so it can resume
						// editing.
						this.Close();
						if (this.myParentForm is Frm_WorkCenterUnavailable) {
							((Frm_WorkCenterUnavailable)(this.myParentForm)).OnConflictsConfirmationFormClosed(this.myConfirmationStatus);							
						}
					}
				} else if (eventData.ItemUID == UID_ReallocateCflPOs) {
					// Response 1 is the first button, L.Yes; any other answer does nothing.
					int response = this.App.MessageBox(L.ReleasedProductionOrdersReallocationWarning, 1, L.Yes, L.No);
					if (response == 1) {
						this.ReAllocateConflicts();
					}
				}
			} else {
				if (eventData.ItemUID == this.OKButtonID) {
					if (this.IsForConfirmation) {
						//If it is confirmed, the user's modifications in the conflicting form are saved
						this.myConfirmationStatus.IsConfirmed = true;
                        ((Frm_WorkCenterUnavailable)(this.myParentForm)).OnConflictsConfirmationFormClosed(this.myConfirmationStatus);
					}
				}
			}
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		/// <summary>
		/// Collects distinct released production orders from both sides of each conflict, with one
		/// progress step per conflict row. It runs MRP on them only when at least one was found. A
		/// statistics object is created only when the reasoning allocator is enabled, and its log
		/// is then shown as a report. The grid is always reloaded afterwards, even when nothing was
		/// reallocated.
		/// </summary>
		private void ReAllocateConflicts() {
			if (this.myConflictingAllocations != null) {
				List<ProductionOrdersObjectRow> poList = new List<ProductionOrdersObjectRow>();
				List<int> poEntryList = new List<int>();
				try {
					this.App.StartProgressBar(L.LoadingData, this.myConflictingAllocations.Rows.Count);
					foreach (BxPPSDataSet.ResourceAllocationRow row in this.myConflictingAllocations.Rows) {
						this.AddProductionOrderIfNeeded(poList, poEntryList, row.ProductionOrderDocEntry);
						this.AddProductionOrderIfNeeded(poList, poEntryList, row.ConflictingDocEntryTrans);
						this.App.IncrementProgressBar();
					}
				} finally {
					this.App.StopProgressBar();
				}
                BxPPSMRPStatistics stats = null;
				// With an empty list the error is shown and MRP is skipped, but RefreshData still
				// runs below.
				if (poList.Count == 0) {
					App.ShowErrorText(L.NoProductionOrderFoundToReallocate);
				} else {
					try {
						App.StartProgressBar(L.Calculating, 3);
						App.IncrementProgressBar();
                        if(this.App.ReasoningProdOrderAllocator)
                            stats = new BxPPSMRPStatistics(this.App.DIApplication, true);
                        App.ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrderList(poList, false, stats);
					} finally {
						App.StopProgressBar();
					}
				}
                if (stats != null) //si el asignador de reasoning
                {
                    App.ServiceManager.UIFactory.NewFrm_AllocationReport(stats.GetAllLogEntries());
                }
				this.RefreshData();
			} else {
				App.ShowErrorText(L.NoProductionOrderFoundToReallocate);
			}
		}
				
		/// <summary>
		/// This method adds the content of a production ordes row into a list of production orders if the production order
		/// was not added already in the corresponding list
		/// </summary>
		/// <param name="poList">The list of production orders rows</param>
		/// <param name="poEntryList">The list of production orders DocEntries</param>
		/// <param name="docEntry">The DocEntry of the production order to add</param>
		private void AddProductionOrderIfNeeded(List<ProductionOrdersObjectRow> poList, List<int> poEntryList, int docEntry) {
			// poEntryList mirrors poList by DocEntry so each order is loaded once. Example:
			// conflicts (10, 20) and (10, 30) load orders 10, 20 and 30 a single time each. Empty
			// entries are ignored. Orders that are not released are never recorded, so they are
			// fetched again if they appear in another row.
			if (!BxUIComponentBase.IsEmpty(docEntry) && poEntryList.IndexOf(docEntry) == -1) {
				BxPPSDataSet.ProductionOrdersRow rowToAdd = 
						this.App.BLLModulesManager.GetProdOrderBLLModule().
						ProdOrderGetByDocEntryWithProdOrderLines(this.App.DBConnectionParams, docEntry);
				ProductionOrdersObjectRow poRow = null;
				if (rowToAdd != null) {
					poRow = new ProductionOrdersObjectRow();
					poRow.LoadFromDataRowWithAllProperties(rowToAdd);
					// All values are copied into poRow first, so only the object row goes forward
					// once the data row is deleted.
					rowToAdd.Delete();
					rowToAdd = null;
				}
				if (poRow != null && poRow.ProductionOrderStatusSBO == global::BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.tp_Released) {
					//we are going to reasign so we need to load the operation data of the lines
					BxPPSBSMRP.LoadOperationData(poRow.ProductionOrders_Lines, this.App.DBConnectionParams);
					poList.Add(poRow);
					poEntryList.Add(docEntry);
				}
			}
		}
		
		/// <summary>
		/// An inner class used to store the status of the work center unavailability editions since they
		/// can be canceled from the conflicts form. In that case the user must return to the editing form with
		/// the editions he had made.
		/// </summary>
		public class UnavailabilityConfirmationStatus {
			
			/// <summary>
			/// Its presence is what puts the conflicts form into confirmation mode.
			/// </summary>
			public BxPPSDataSet.ResourceAllocationRow ProposedAllocation;
			
			public BxPPSDataSet.ResourceAllocationRow OldAllocation;
			
			/// <summary>
			/// Shown in the grid in place of the queried conflicts.
			/// </summary>
			public BxPPSDataSet.ResourceAllocationDataTable Conflicts;
			
			public bool IsForUpdate;
			
			/// <summary>
			/// Starts false. It is set true by Confirm and false by Cancel just before the status
			/// is handed back to the parent.
			/// </summary>
			public bool IsConfirmed;
			
			public UnavailabilityConfirmationStatus(BxPPSDataSet.ResourceAllocationRow proposedAllocation, BxPPSDataSet.ResourceAllocationRow oldAllocation, BxPPSDataSet.ResourceAllocationDataTable conflicts, bool isForUpdate) {
				this.ProposedAllocation = proposedAllocation;
				this.OldAllocation = oldAllocation;
				this.Conflicts = conflicts;
				this.IsForUpdate = isForUpdate;
				this.IsConfirmed = false;
			}
		}
	}
}
