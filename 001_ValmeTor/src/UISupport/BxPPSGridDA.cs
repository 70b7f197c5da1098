using System;
using System.Data;
using SAPbouiCOM;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxLib;
using BxLibCore;
using BxLib.UI.StandardForms;
using ValmeTor.UI.Forms;
using BxPPSLocalization;
using System.Collections.Generic;
using BxLib.UI;
using DataColumn = System.Data.DataColumn;

namespace ValmeTor.UISupport {
	/// <summary>
	/// BxGridDS PPS modulii.
	/// </summary>
	public class BxPPSGridDA : BxGridDA, BxIChooseFromListClient {

		/// <summary>
		/// PurchOrder docnum UIDS in the grid
		/// </summary>
		protected List<string> myPurchOrderDocNumUIDS = new List<string>();

		/// <summary>
		/// Production Order docnum UIDS in the grid
		/// </summary>
		protected List<string> myProdOrderDocNumUIDS = new List<string>();

		/// <summary>
		/// Stock Transfer docnum UIDS in the grid
		/// </summary>
		protected List<string> myStockTransferDocNumUIDS = new List<string>();

		/// <summary>
		/// UIDs of columns with resource code in the grid and their Type UIDS
		/// </summary>
		protected BxDictionary<string, string> myResourceCodeAndResourceTypeUIDS = new BxDictionary<string, string>();

		/// <summary>
		/// UIDs of feature code columns mapped to the UIDs of their resource type columns.
		/// </summary>
		protected BxDictionary<string, string> myFeatureCodeAndResourceTypeUIDS = new BxDictionary<string, string>();

		/// <summary>
		/// UIDs of columns with reason name in the grid.
		/// </summary>
		protected List<string> myReasonNameUIDS = new List<string>();

		/// <summary>
		/// Last prod. order doc num set per (column UID, row). It is used to tell whether a CFL
		/// pick really changed the value.
		/// </summary>
		protected BxLibCore.BxDictionary<KeyValuePair<string, int>, int> myProdOrderDocNumsCached;

		/// <summary>
		/// Wraps App.
		/// </summary>
		protected new ValmeTor App {
			// Base App is always a ValmeTor for this grid, so the cast is assumed to hold.
			get { return (ValmeTor)base.App; }
		}

		/// <summary>
		/// Creates instance.
		/// </summary>
		public BxPPSGridDA(BxLib.BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid = false, object instanceParam = null)
			: base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam) {
				// The cache starts empty, so the first CFL pick in any cell always raises
				// OnProdOrderDocNumChanged.
				myProdOrderDocNumsCached = new BxDictionary<KeyValuePair<string,int>, int>();
		}

		/// <summary>
		/// Gets resource type enum from the grid according to a column specified.
		/// </summary>
		protected virtual BxPPSDataSet.VVOperationResourceTypeEnum ResourceTypeGetFromColumn(string columnID, int row) {
			BxPPSDataSet.VVOperationResourceTypeEnum result;

			// An empty type cell shows a message in the status bar and returns the enum default
			// instead of throwing.
			int resVVIDAsInt = GetValueInt(columnID, row);
			if (BxCoreUtility.IsEmpty(resVVIDAsInt)) {
				App.ShowBlueText(L.ResourceTypeIsMissingInRowFormat(row));
				result = default(BxPPSDataSet.VVOperationResourceTypeEnum);
			}
			else {
				result = BxPPSDataSet.VVOperationResourceType.ToEnum(resVVIDAsInt);
			}
			return result;
		}

		/// <summary>
		/// Wraps AddGridColumn() for a crystal column.
		/// </summary>
		public virtual BxGridColumn AddColumnForDateAndTime(DataColumn col) {
			// Width 30 fits a date with time including seconds.
			return AddColumn(
				BxResourceManagerSet.Me.GetDataColumnCaption(col, true),
				BxCoreUtility.GetNormalizedColumnName(col),
				BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric
				, 30 /*width big enough for date and time including seconds*/
			);
		}

		/// <summary>
		/// Date and time are stored together as one formatted string in the data table.
		/// </summary>
		public virtual void SetDateAndTimeValue(BxLib.SBODataTableDA dt, int row, DataColumn col, DateTime newDateValue, BxTime newTimeValue) {
			dt.SetValueString(row, col, App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(newDateValue, newTimeValue));
		}

		/// <summary>
		/// Wraps AddGridColumnForCrystalColumn() for a crystal column that has vv checking.
		/// </summary>
		public virtual BxGridColumn AddColumnForDataColumnResourceCode(DataColumn col, BxGridColumn resourceTypeColumn) {
			return AddColumnForDataColumnResourceCode(col, resourceTypeColumn, null);
		}

		/// <summary>
		/// Wraps AddGridColumnForCrystalColumn() for a crystal column that has vv checking.
		/// </summary>
		public virtual BxGridColumn AddColumnForDataColumnResourceCode(DataColumn col, BxGridColumn resourceTypeColumn, string caption) {
			BxGridColumn result = AddColumnForDataColumn(col, BoLinkedObject.lf_Items, caption);
			// Maps the code column to its type column. The type column must already exist, because
			// its UID is read here.
			myResourceCodeAndResourceTypeUIDS.Add(result.UniqueID, resourceTypeColumn.UniqueID);
			result.TriggerCFLEvents = true;
			return result;
		}


		/// <summary>
		/// Wraps AddGridColumnForCrystalColumn() for a crystal column that has vv checking.
		/// </summary>
		public virtual BxGridColumn AddColumnForDataColumnFeatureCode(DataColumn col, BxGridColumn resourceTypeColumn) {
			BxGridColumn result = AddColumnForDataColumn(col, BoLinkedObject.lf_Items);
			// The type column is needed to limit the feature CFL and to check typed features
			// against the row's resource type.
			myFeatureCodeAndResourceTypeUIDS.Add(result.UniqueID, resourceTypeColumn.UniqueID);
			result.TriggerCFLEvents = true;
			return result;
		}

		/// <summary>
		/// Wraps AddGridColumnForCrystalColumn() for a crystal column that has vv checking.
		/// </summary>
		public virtual BxGridColumn AddColumnForDataColumnReasonName(DataColumn col) {
			// Reason columns open the reason form on link and use their own reason CFL in
			// ItemEvent_ChooseFromList.
			BxGridColumn result = AddColumnForDataColumn(col, BoLinkedObject.lf_Items, "ItemCode", null);
			myReasonNameUIDS.Add(result.UniqueID);
			result.TriggerCFLEvents = true;
			return result;
		}

		/// <summary>
		/// Wraps AddGridColumnForCrystalColumn() for a crystal column that has vv checking.
		/// * allows opening forms (in a way)
		/// </summary>
		public virtual BxGridColumn AddColumnForDataColumnProdOrderDocNum(DataColumn col, BxPPSProdOrderDocNumFilter filter) {
			BxFormUI.CFLCondition[] cflConditions;
			// Any other filter value leaves the CFL unfiltered.
			if(filter == BxPPSProdOrderDocNumFilter.tp_ReleasedOnly) {
				cflConditions = new BxFormUI.CFLCondition[] { new BxFormUI.CFLCondition("Status", BoConditionOperation.co_EQUAL, "R") }; 
			} else if(filter == BxPPSProdOrderDocNumFilter.tp_PlannedOnly) {
				cflConditions = new BxFormUI.CFLCondition[] { new BxFormUI.CFLCondition("Status", BoConditionOperation.co_EQUAL, "P") };
			} else {
				cflConditions = null;
			}

			// The CFL for this column is limited by Status according to the filter.
			BxGridColumn result = AddColumnForDataColumn(col, BoLinkedObject.lf_ProductionOrder, "DocNum", cflConditions);
			result.TriggerCFLEvents = true;
			myProdOrderDocNumUIDS.Add(result.UniqueID);
			return result;
		}

		/// <summary>
		/// Wraps AddGridColumnForCrystalColumn() for a crystal column that has vv checking.
		/// * allows opening forms (in a way)
		/// </summary>
		public virtual BxGridColumn AddColumnForDataColumnPurchOrderDocNum(DataColumn col, bool onlyOpen, bool onlyFromBX) {
			BxFormUI.CFLCondition[] cflConditions;
			// Both flags set give two conditions, open status and a non-null BxID. One flag gives
			// a single condition, and neither gives no filter.
			if(onlyOpen & onlyFromBX) {
				cflConditions = new BxFormUI.CFLCondition[] {
					new BxFormUI.CFLCondition(BxPPSDataSet.Me.PurchaseOrders.DocStatusSBOColumn.ColumnName, BoConditionOperation.co_EQUAL, "O"),
					new BxFormUI.CFLCondition(BxPPSDataSet.Me.PurchaseOrders.BxIDColumn.ColumnName, BoConditionOperation.co_NOT_NULL, "")
				};
			} else if(onlyOpen | onlyFromBX) {
				cflConditions = new BxFormUI.CFLCondition[1];
				if (onlyOpen) cflConditions[0] = new BxFormUI.CFLCondition(BxPPSDataSet.Me.PurchaseOrders.DocStatusSBOColumn.ColumnName, BoConditionOperation.co_EQUAL, "O");
				else cflConditions[0] = new BxFormUI.CFLCondition(BxPPSDataSet.Me.PurchaseOrders.BxIDColumn.ColumnName, BoConditionOperation.co_NOT_NULL, "");
			} else cflConditions = null;

			BxGridColumn result = AddColumnForDataColumn(col, BoLinkedObject.lf_PurchaseOrders, "DocNum", cflConditions);
			myPurchOrderDocNumUIDS.Add(result.UniqueID);
			return result;
		}

		/// <summary>
		/// Wraps AddGridColumnForCrystalColumn() for a crystal column that has vv checking.
		/// * allows opening forms (in a way)
		/// </summary>
		public virtual BxGridColumn AddColumnForDataColumnStockTransferDocNum(System.Data.DataColumn col) {
			BxGridColumn result = AddColumnForDataColumn(col, BoLinkedObject.lf_InventoryTransfer, "DocNum", null);
			myStockTransferDocNumUIDS.Add(result.UniqueID);
			return result;
		}

		#region Event Handling
		/// <summary>
		/// Opens related Reason Code form or Open PO from DocNum on LInkPressed.
		/// </summary>
		/// <param name="eventData"></param>
		/// <param name="bubbleEvent"></param>
		public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

			if(eventData.BeforeAction) {
				if(myProdOrderDocNumUIDS.Contains(eventData.ColUID)) {
					// The default link handling is cancelled. The doc num is left in the
					// PostOffice, and activating the menu item opens the form, which reads that
					// number to show the document.
					bubbleEvent.Value = false;
					App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = GetValueInt(eventData.ColUID, eventData.Row);
					App.ActivateMenuItem("4369");
				} else if(myPurchOrderDocNumUIDS.Contains(eventData.ColUID)) {
					bubbleEvent.Value = false;
					App.ServiceManager.PostOffice.PuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = GetValueInt(eventData.ColUID, eventData.Row);
					App.ActivateMenuItem("2305");
				} else if(myStockTransferDocNumUIDS.Contains(eventData.ColUID)) {
					bubbleEvent.Value = false;
					App.ServiceManager.PostOffice.StockTransfer_DocNumToDisplayWhenStockTransferFormOpened = GetValueInt(eventData.ColUID, eventData.Row);
					App.ActivateMenuItem("3080");
				} else if(myResourceCodeAndResourceTypeUIDS.ContainsKey(eventData.ColUID)) {
					string resourceCode = GetValueString(eventData.ColUID, eventData.Row);
					// The resource type comes from the type column paired with this code column in
					// the same row.
					BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(GetValueInt(myResourceCodeAndResourceTypeUIDS[eventData.ColUID], eventData.Row));
					switch(resourceType) {
						case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
							App.ServiceManager.UIFactory.NewFrm_WorkCenter(resourceCode);
							bubbleEvent.Value = false;
							break;
						case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
							App.ServiceManager.UIFactory.NewFrm_EmpResource(resourceCode);
							bubbleEvent.Value = false;
							break;
						case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
							App.ServiceManager.UIFactory.NewFrm_Tool(resourceCode);
							bubbleEvent.Value = false;
							break;
						case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
							App.ServiceManager.UIFactory.NewFrm_Constraint(resourceCode);
							bubbleEvent.Value = false;
							break;
						default:
							// Only the four resource types are handled. Any other value throws.
							throw new Exception(C.ExceptionUnhandledResourceType(resourceType.ToString()));
					}
				} else if(myFeatureCodeAndResourceTypeUIDS.ContainsKey(eventData.ColUID)) {
					bubbleEvent.Value = false;
					string featureCode = GetValueString(eventData.ColUID, eventData.Row);
					App.ServiceManager.UIFactory.NewFrm_ResourceFeature(featureCode);
				} else if(myReasonNameUIDS.Contains(eventData.ColUID)) {
					bubbleEvent.Value = false;
					string reasonName = GetValueString(eventData.ColUID, eventData.Row);
					BxPPSDataSet.ReasonCodesRow reason = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ReasonCodeGetByName(App.DBConnectionParams, reasonName);
					App.ServiceManager.UIFactory.NewFrm_Reasons();
				}
			}
		}

		/// <summary>
		/// Calls DisableForServerForm().
		/// </summary>
		public void DisableForServerForm(BxFormUI serverForm) {
			ContainerForm.DisableForServerForm(serverForm);
		}

		/// <summary>
		/// Validates typed resource, feature, reason and prod. order values, calling the changed or
		/// erased hooks.
		/// </summary>
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			base.ItemEvent_Validate(eventData, bubbleEvent);
			// Nothing here runs when base validation has already rejected the value.
			if(bubbleEvent.Value) {
				if(myResourceCodeAndResourceTypeUIDS.ContainsKey(eventData.ColUID)) {
					// Resource and feature lookups run only after the action, when the edited
					// value is already in the cell.
					if(!eventData.BeforeAction) {
						string resourceCode = GetValueString(eventData.ColUID, eventData.Row);
						// An empty code calls the erased hook. A code that is not found calls
						// nothing, so the cell keeps the typed text.
						if(BxCoreUtility.IsEmpty(resourceCode)) OnResourceCodeErased(eventData.ColUID, eventData.Row);
						else {
							BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(GetValueInt(myResourceCodeAndResourceTypeUIDS[eventData.ColUID], eventData.Row));
							switch(resourceType) {
								case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
									BxPPSDataSet.WorkCenterRow wc = App.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(App.DBConnectionParams, resourceCode);
									if(wc != null) {
										OnResourceCodeChanged_WorkCenter(eventData.ColUID, eventData.Row, wc);
									}
									break;
								case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
									BxPPSDataSet.EmpResourceRow empResource = (BxPPSDataSet.EmpResourceRow)App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum.Employee);
									if(empResource != null) {
										OnResourceCodeChanged_Employee(eventData.ColUID, eventData.Row, empResource);
									}
									break;
								case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
									BxPPSDataSet.ToolRow tool = (BxPPSDataSet.ToolRow)App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum.Tool);
									if(tool != null) {
										OnResourceCodeChanged_Tool(eventData.ColUID, eventData.Row, tool);
									}
									break;
								case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
									BxPPSDataSet.ConstraintRow constraint = (BxPPSDataSet.ConstraintRow)App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint);
									if(constraint != null) {
										OnResourceCodeChanged_Constraint(eventData.ColUID, eventData.Row, constraint);
									}
									break;
								default:
									throw new Exception(C.ExceptionUnhandledResourceType(resourceType.ToString()));
							}
						}
					}
				} else if(myFeatureCodeAndResourceTypeUIDS.ContainsKey(eventData.ColUID)) {
					if(!eventData.BeforeAction) {
						string featureCode = GetValueString(eventData.ColUID, eventData.Row);
						if(BxCoreUtility.IsEmpty(featureCode)) OnFeatureCodeErased(eventData.ColUID, eventData.Row);
						else {
							BxPPSDataSet.ResourceFeatureRow feature = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, featureCode);
							if(feature != null) {
								OnFeatureCodeChanged(eventData.ColUID, eventData.Row, feature);
							}
						}
					}
				} else if(myReasonNameUIDS.Contains(eventData.ColUID)) {
					// Reason and prod. order checks have no BeforeAction test, so they run in both
					// phases of the event.
					string reasonName = GetValueString(eventData.ColUID, eventData.Row);
					if(BxCoreUtility.IsEmpty(reasonName)) OnReasonNameErased(eventData.ColUID, eventData.Row);
				} else if(myProdOrderDocNumUIDS.Contains(eventData.ColUID)) {
					int prodOrderDocNum = GetValueInt(eventData.ColUID, eventData.Row);
					// Only erasing is detected here. Non-empty doc nums are handled in the CFL
					// event.
					if(BxCoreUtility.IsEmpty(prodOrderDocNum)) OnProdOrderDocNumErased(eventData.ColUID, eventData.Row);
				}
			}
		}

		/// <summary>
		/// Must be called when the resource code is changed to WorkCenter Code by the user.
		/// Erros must be shown.
		/// Sets value and switches prevents erasing(empty code).
		/// Then to update operations grid.
		/// </summary>
		public virtual void OnResourceCodeChanged_WorkCenter(string columnUID, int row, BxPPSDataSet.WorkCenterRow wc) {
			SetValueString(columnUID, row, wc.Code);
			// Any accepted change moves an OK-mode form to update mode so it can be saved. Other
			// modes are left as they are.
			if(ContainerForm.FormMode == BxFormMode.fm_OK_MODE) ContainerForm.FormMode = BxFormMode.fm_UPDATE_MODE;
		}

		/// <summary>
		/// Must be called when the resource code is changed to Employee Resource Code by the user.
		/// Erros must be shown.
		/// Sets value and switches prevents erasing(empty code).
		/// Then to update operations grid.
		/// </summary>
		public virtual void OnResourceCodeChanged_Employee(string columnUID, int row, BxPPSDataSet.EmpResourceRow empResource) {
			SetValueString(columnUID, row, empResource.Code);
			if(ContainerForm.FormMode == BxFormMode.fm_OK_MODE) ContainerForm.FormMode = BxFormMode.fm_UPDATE_MODE;
		}

		/// <summary>
		/// Must be called when the resource code is changed to Tool Code by the user.
		/// Erros must be shown.
		/// Sets value and switches prevents erasing(empty code).
		/// Then to update operations grid.
		/// </summary>
		public virtual void OnResourceCodeChanged_Tool(string columnUID, int row, BxPPSDataSet.ToolRow tool) {
			SetValueString(columnUID, row, tool.Code);
			if(ContainerForm.FormMode == BxFormMode.fm_OK_MODE) ContainerForm.FormMode = BxFormMode.fm_UPDATE_MODE;
		}

		/// <summary>
		/// Must be called when the resource code is changed to Constraint Code by the user.
		/// Erros must be shown.
		/// Sets value and switches prevents erasing(empty code).
		/// Then to update operations grid.
		/// </summary>
		public virtual void OnResourceCodeChanged_Constraint(string columnUID, int row, BxPPSDataSet.ConstraintRow constraint) {
			SetValueString(columnUID, row, constraint.Code);
			if(ContainerForm.FormMode == BxFormMode.fm_OK_MODE) ContainerForm.FormMode = BxFormMode.fm_UPDATE_MODE;
		}

		/// <summary>
		/// Must be called when the feature is changed to Code by the user.
		/// Erros must be shown.
		/// Sets value and switches prevents erasing(empty code).
		/// Then to update operations grid.
		/// </summary>
		public virtual void OnFeatureCodeChanged(string columnUID, int row, BxPPSDataSet.ResourceFeatureRow feature) {
			SetValueString(columnUID, row, feature.Code);
			if(ContainerForm.FormMode == BxFormMode.fm_OK_MODE) ContainerForm.FormMode = BxFormMode.fm_UPDATE_MODE;
		}

		/// <summary>
		/// Must be called when resource name is changed to a valid value.
		/// * name can be erased in which case OnReasonNameBeenErased() must be called
		/// </summary>
		public virtual void OnReasonNameChanged(string columnUID, int row, BxPPSDataSet.ReasonCodesRow reason) {
		}

		/// <summary>
		/// Must be called when prod. order is changed to value.
		/// * prod. order doc num can be erased in which case OnProdOrderDocNumBeenErased() must be called
		/// </summary>
		public virtual void OnProdOrderDocNumChanged(string columnUID, int row, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pro) {
		}

		/// <summary>
		/// Hook for derived grids, called after a resource code cell is emptied.
		/// </summary>
		public virtual void OnResourceCodeErased(string columnUID, int row) {
		}

		/// <summary>
		/// Hook called after a feature code cell is emptied.
		/// </summary>
		public virtual void OnFeatureCodeErased(string columnUID, int row) {
		}

		/// <summary>
		/// Hook called when a reason name cell is empty on validation.
		/// </summary>
		public virtual void OnReasonNameErased(string columnUID, int row) {
		}

		/// <summary>
		/// Hook called when a prod. order doc num cell is empty on validation.
		/// </summary>
		public virtual void OnProdOrderDocNumErased(string columnUID, int row) {
		}

		/// <summary>
		/// On reason name chosen from CFL(or changed by user) the system checks if the new value is an empty string.
		/// If name is an empty string then this method is asked whether the empty name value is acceptable.
		/// If it's not then a CFL is opened offering only reasons.
		/// </summary>
		public virtual bool IsReasonNameMandatory(string columnUID, int row) { return true; }

		/// <summary>
		/// Called instead of the reason CFL when the name is empty and not mandatory.
		/// </summary>
		public virtual void ReasonNameClickOnNextColumn(string columnUID, int row) { }

		/// <summary>
		/// Sets both prod. order doc num column and internal matrix (cached).
		/// </summary>
		public virtual void SetProdOrderDocNum(string columnUID, int row, int docNum) {
			SetValueInt(columnUID, row, docNum);
			// The cache key is the column UID plus the row index, so each prod. order cell is
			// tracked on its own.
			KeyValuePair<string, int> key = new KeyValuePair<string, int>(columnUID, row);
			// Setting the cache here keeps it in step with the cell. A later CFL pick of the same
			// number is then treated as unchanged.
			if(!myProdOrderDocNumsCached.ContainsKey(key)) myProdOrderDocNumsCached.Add(key, docNum);
			else myProdOrderDocNumsCached[key] = docNum;
		}

		#endregion

		#region Choose From list (IBxChooseFromListClient)
		public virtual void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context) {
			// Only events for this grid are handled, and only the first picked row is used. Empty
			// or null results are ignored.
			if(context.MatrixID == base.UniqueID && result != null && result.Rows.Count > 0) {
				DataRow resultRow = result.Rows[0];
				// The resource type must be read from the paired type column before the code is
				// applied, because it decides which lookup to use.
				if(myResourceCodeAndResourceTypeUIDS.ContainsKey(context.ItemUID)) { //it's a grid
					BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(GetValueInt(myResourceCodeAndResourceTypeUIDS[context.ItemUID], context.MatrixRow));
					switch(resourceType) {
						case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter: {
								string wcCode = resultRow["Code"].ToString();
								// The cell is written before the lookup, and the handler writes
								// the code from the loaded row again.
								SetValueString(context.ItemUID, context.MatrixRow, wcCode);
								BxPPSDataSet.WorkCenterRow wc = App.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(App.DBConnectionParams, wcCode);
								OnResourceCodeChanged_WorkCenter(context.ItemUID, context.MatrixRow, wc);
								break;
							}
						case BxPPSDataSet.VVOperationResourceTypeEnum.Employee: {
								string erCode = resultRow["Code"].ToString();
								SetValueString(context.ItemUID, context.MatrixRow, erCode);
								BxPPSDataSet.EmpResourceRow empRes = (BxPPSDataSet.EmpResourceRow)App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, erCode, BxPPSDataSet.VVOperationResourceTypeEnum.Employee);
								OnResourceCodeChanged_Employee(context.ItemUID, context.MatrixRow, empRes);
								break;
							}
						case BxPPSDataSet.VVOperationResourceTypeEnum.Tool: {
								string toolCode = resultRow["Code"].ToString();
								SetValueString(context.ItemUID, context.MatrixRow, toolCode);
								BxPPSDataSet.ToolRow tool = (BxPPSDataSet.ToolRow)App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, toolCode, BxPPSDataSet.VVOperationResourceTypeEnum.Tool);
								OnResourceCodeChanged_Tool(context.ItemUID, context.MatrixRow, tool);
								break;
							}
						case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint: {
								string constCode = resultRow["Code"].ToString();
								SetValueString(context.ItemUID, context.MatrixRow, constCode);
								BxPPSDataSet.ConstraintRow constr = (BxPPSDataSet.ConstraintRow)App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, constCode, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint);
								OnResourceCodeChanged_Constraint(context.ItemUID, context.MatrixRow, constr);
								break;
							}
						default:
							throw new Exception(C.ExceptionUnhandledResourceType(resourceType.ToString()));
					}
				} else if(myFeatureCodeAndResourceTypeUIDS.ContainsKey(context.ItemUID)) {
					string featCode = resultRow["Code"].ToString();
					BxPPSDataSet.ResourceFeatureRow feature = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, featCode);
					// The feature is not checked against the resource type here. The CFL opened in
					// OnChooseFromListFormRequested is already limited to that type.
					SetValueString(context.ItemUID, context.MatrixRow, featCode);
					OnFeatureCodeChanged(context.ItemUID, context.MatrixRow, feature);
				} else if(myReasonNameUIDS.Contains(context.ItemUID)) {
					string reasonCode = resultRow["Code"].ToString();
					BxPPSDataSet.ReasonCodesRow reason = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ReasonCodeGetByCode(App.DBConnectionParams, reasonCode);
					// The reason CFL returns a code, but the cell stores the reason name.
					SetValueString(context.ItemUID, context.MatrixRow, reason.Name);
					OnReasonNameChanged(context.ItemUID, context.MatrixRow, reason);
				}
			}
		}

		/// <summary>
		/// Feature filter for the next resource CFL only. It is reset in
		/// OnChooseFromListFormRequested.
		/// </summary>
		string myFeatureCode = null;
		public override void OnChooseFromListFormRequested(string columnID, int row, string currentValue) {
			if(myResourceCodeAndResourceTypeUIDS.ContainsKey(columnID)) {
				BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(GetValueInt(myResourceCodeAndResourceTypeUIDS[columnID], row));
				// The where clause is computed before the switch, so one override can filter all
				// four resource CFLs.
				string whereClause = ResourceGetWhereClauseForCFL(columnID, row, resourceType);
				switch(resourceType) {
					case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
						App.ServiceManager.UIFactory.NewCFL_WorkCenter(this, base.UniqueID, columnID, row, myFeatureCode, null, whereClause);
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
						App.ServiceManager.UIFactory.NewCFL_EmpResource(this, base.UniqueID, columnID, row, myFeatureCode, null, whereClause);
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
						App.ServiceManager.UIFactory.NewCFL_Tool(this, base.UniqueID, columnID, row, myFeatureCode, null, whereClause);
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
						App.ServiceManager.UIFactory.NewCFL_Constraint(this, base.UniqueID, columnID, row, myFeatureCode, null, whereClause);
						break;
					default:
						throw new Exception(C.ExceptionUnhandledResourceType(resourceType.ToString()));
				}
			} else if(myFeatureCodeAndResourceTypeUIDS.ContainsKey(columnID)) {
				// The feature CFL is limited to the resource type chosen in the same row.
				BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(GetValueInt(myFeatureCodeAndResourceTypeUIDS[columnID], row));
				App.ServiceManager.UIFactory.NewCFL_ResourceFeature(this, base.UniqueID, columnID, row, resourceType);
			}
			// The feature filter is cleared after every request. SetFeatureCodeForChooseFromList
			// must be called again before each resource CFL that should be filtered.
			myFeatureCode = null;
			base.OnChooseFromListFormRequested(columnID, row, currentValue);
		}

		/// <summary>
		/// Must be called before resource CFL is opened. CFL will be filtered by this feature.
		/// </summary>
		public virtual void SetFeatureCodeForChooseFromList(string featureCode) {
			this.myFeatureCode = featureCode;
		}

		/// <summary>
		/// Called to get where clauses on opening resource CFL.
		/// If WC null.
		/// If EM null.
		/// If MA is features don't have standunit other than in the filter feature.
		/// If STI not WC with MA for that ST. (ItemCode is the same)
		/// </summary>
		public virtual string ResourceGetWhereClauseForCFL(string columnID, int row, BxPPSDataSet.VVOperationResourceTypeEnum resourceType) { return null; }

		/// <summary>
		/// Supports filtering for Resource CFL(s) according to IA, ResType.
		/// </summary>
		public override void OnChooseFromListBeingTriggered(string columnID, int row, bool tabPressedBefore, bool controlPressedWithTab, ref string currentText, ref bool doCFLPopupForm) {
			if(myResourceCodeAndResourceTypeUIDS.ContainsKey(columnID)) {
				if(BxCoreUtility.IsEmpty(currentText)) {
					// For an empty resource code, the popup opens only when Tab and Ctrl are both
					// pressed. A plain Tab leaves the cell empty.
					if(tabPressedBefore & controlPressedWithTab) doCFLPopupForm = true;
				} else {
					BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(GetValueInt(myResourceCodeAndResourceTypeUIDS[columnID], row));
					switch(resourceType) {
						case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
							BxPPSDataSet.WorkCenterRow wc = App.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(App.DBConnectionParams, currentText);
							// A code that is not found for the row's resource type opens the CFL
							// instead of accepting the typed text.
							if(wc == null) doCFLPopupForm = true;
							break;
						case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
							BxPPSDataSet.EmpResourceRow empRes = (BxPPSDataSet.EmpResourceRow)App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, currentText, BxPPSDataSet.VVOperationResourceTypeEnum.Employee);
							if(empRes == null) doCFLPopupForm = true;
							break;
						case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
							BxPPSDataSet.ToolRow toolRow = (BxPPSDataSet.ToolRow)App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, currentText, BxPPSDataSet.VVOperationResourceTypeEnum.Tool);
							if(toolRow == null) doCFLPopupForm = true;
							break;
						case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
							BxPPSDataSet.ConstraintRow constRow = (BxPPSDataSet.ConstraintRow)App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, currentText, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint);
							if(constRow == null) doCFLPopupForm = true;
							break;
						default:
							throw new Exception(C.ExceptionUnhandledResourceType(resourceType.ToString()));
					}
				}
			} else if(myFeatureCodeAndResourceTypeUIDS.ContainsKey(columnID)) {
				if(BxCoreUtility.IsEmpty(currentText)) {
					// For an empty feature code, a plain Tab is enough to open the popup, unlike
					// resource codes.
					if(tabPressedBefore) doCFLPopupForm = true;
				} else {
					BxPPSDataSet.ResourceFeatureRow feature = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, currentText);
					BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(GetValueInt(myFeatureCodeAndResourceTypeUIDS[columnID], row));
					// The popup also opens when the feature exists but belongs to a different
					// resource type than the one in the linked type column of this row.
					if(feature == null || feature.ResourceType != resourceType) doCFLPopupForm = true;
				}
			}
			// Base is called last, so it sees the doCFLPopupForm value decided above.
			base.OnChooseFromListBeingTriggered(columnID, row, tabPressedBefore, controlPressedWithTab, ref currentText, ref doCFLPopupForm);
		}

		public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			if(eventData.BeforeAction) {
				if(myReasonNameUIDS.Contains(eventData.ColUID)) { //it's a grid
					string reasonName = GetValueString(eventData.ColUID, eventData.Row);
					// The CFL opens whenever a name is present, or when the name is empty but
					// mandatory. An empty, optional name moves on to the next column instead.
					bool nameMandatory = !BxCoreUtility.IsEmpty(reasonName) || IsReasonNameMandatory(eventData.ColUID, eventData.Row); //if name is empty and it's not mandatory cfl is not shown
					if(nameMandatory) App.ServiceManager.UIFactory.NewCFL_Reason(this, base.UniqueID, eventData.ColUID, eventData.Row);
					else ReasonNameClickOnNextColumn(eventData.ColUID, eventData.Row);
					// The event is consumed before the action in every case, so the base CFL
					// handling never runs for reason columns.
					bubbleEvent.Value = false;
					return;
				}
			} else {
				if(myReasonNameUIDS.Contains(eventData.ColUID)) { //it's a grid
					// The after-action phase is consumed as well. The reason value is set in
					// OnCFLElementsPicked, not here.
					bubbleEvent.Value = false;
					return;
				} else if(myProdOrderDocNumUIDS.Contains(eventData.ColUID)) { //it's a grid
					// The CFL returns the DocEntry, while the cell shows the DocNum. The full
					// order is loaded to turn one into the other.
					string result = ((BxChooseFromListEvent)eventData).CFLResult(0); //fetch ProdOrder doc entry
					// An empty result skips this branch and falls through to the base handler
					// instead of consuming the event.
					if(!BxCoreUtility.IsEmpty(result)) {
						int prodOrderDocEntry = BxCoreUtility.IntParse(result);
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow proRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, prodOrderDocEntry); //load the complete prod. order
						SetValueInt(eventData.ColUID, eventData.Row, proRow.DocumentNumberSBO);
						KeyValuePair<string, int> key = new KeyValuePair<string, int>(eventData.ColUID, eventData.Row);
						// The changed hook fires only when no value is cached yet for this column
						// and row, or when the cached number differs. Picking the order already
						// shown does not raise OnProdOrderDocNumChanged again.
						if(!myProdOrderDocNumsCached.ContainsKey(key) || myProdOrderDocNumsCached[key] != proRow.DocumentNumberSBO) {
							OnProdOrderDocNumChanged(eventData.ColUID, eventData.Row, proRow);
						}
						// The cache is updated after the hook runs, so a handler can still compare
						// against the previous number inside OnProdOrderDocNumChanged.
						if(!myProdOrderDocNumsCached.ContainsKey(key)) myProdOrderDocNumsCached.Add(key, proRow.DocumentNumberSBO);
						else myProdOrderDocNumsCached[key] = proRow.DocumentNumberSBO;
						bubbleEvent.Value = false;
						return;
					}
				} else if(myPurchOrderDocNumUIDS.Contains(eventData.ColUID)) { //it's a grid
					string result = ((BxChooseFromListEvent)eventData).CFLResult(0); //fetch PurchOrder doc entry
					if(!BxCoreUtility.IsEmpty(result)) {
						int purchOrderDocEntry = BxCoreUtility.IntParse(result);
						BxPPSDataSet.PurchaseOrdersRow purchOrderRow = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderGetByDocEntry(App.DBConnectionParams, purchOrderDocEntry); //load the complete PurchOrder
						SetValueInt(eventData.ColUID, eventData.Row, purchOrderRow.DocNumSBO);
						bubbleEvent.Value = false;
						return;
					}
				} else if(myStockTransferDocNumUIDS.Contains(eventData.ColUID)) { //it's a grid
					string result = ((BxChooseFromListEvent)eventData).CFLResult(0); //fetch stock transfer doc entry
					if(!BxCoreUtility.IsEmpty(result)) {
						int stockTransferOrderDocEntry = BxCoreUtility.IntParse(result);
						BxPPSDataSet.InventoryTransferRow stockTransferOrderRow = App.BLLModulesManager.GetBLLModule().InventoryTransferGetForDocEntry(App.DBConnectionParams, stockTransferOrderDocEntry); //load the complete stock transfer
						SetValueInt(eventData.ColUID, eventData.Row, stockTransferOrderRow.DocumentNumberSBO);
						bubbleEvent.Value = false;
						return;
					}
				}
			}
			// Reached for columns not handled above and for empty CFL results.
			base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
		}
		#endregion

	}
}
