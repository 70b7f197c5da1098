/*
 * Base grid for editing an operation's resource requirements, where each row holds a feature, a
 * resource, a resource type, an amount, a mandatory flag and whether the resource is needed for
 * setup, job and teardown. Subclasses supply the backing DataTable and its DataColumns through the
 * abstract properties. InitializeComponent builds one grid column per DataColumn, and
 * OnLoadCompleted maps the columns to the table. Change and erase events keep the read-only name
 * columns in step with the chosen feature or resource. On save, fully blank rows are skipped, and
 * rows lacking a code or name get a sequence number. Pressing an item appends a defaulted row once
 * the last row has a feature code.
 */
using System;
using System.Collections.Generic;
using System.Data;

using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
	public abstract class Grd_OperationResourceRequirementsGridBase : BxPPSGridDA
	{
		
        /// <summary>
        /// Grid columns created in InitializeComponent, one for each abstract DataColumn below;
        /// they are null until it runs.
        /// </summary>
        protected BxGridColumn myCodeColumn;
        protected BxGridColumn myNameColumn;
        protected BxGridColumn myFeatureCodeColumn;
        protected BxGridColumn myFeatureNameColumn;
        protected BxGridColumn myResourceCodeColumn;
        protected BxGridColumn myResourceNameColumn;
        protected BxGridColumn myIsMandatoryResourceColumn;
        protected BxGridColumn myResourceTypeColumn;
        protected BxGridColumn myAmountColumn;
        protected BxGridColumn myIsNeededForSetupColumn;
        protected BxGridColumn myIsNeededForJobColumn;
        protected BxGridColumn myIsNeededForTeardownColumn;
        
        /// <summary>
        /// Receives the code of each row that was given a new sequence number in
        /// SetCustomFieldsOnSave.
        /// </summary>
        protected List<string> myCreatedRows;
        protected List<string> myDeletedRows;
        
        /// <summary>
        /// Hides the base App with the same object cast to ValmeTor; the cast uses "as", so it
        /// yields null if the application is another type.
        /// </summary>
        protected new ValmeTor App { get { return base.App as ValmeTor; } }
        
		#region Constructors
        public Grd_OperationResourceRequirementsGridBase( BxLib.BxApplication app, BxLib.BxUIComponent parent, BxLib.BxLayoutConditions layoutConditions, System.String uid, System.Int32 rows, System.Boolean systemGrid, System.Object instanceParam) : 
				base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
		{
			
		}
        #endregion
		
		#region DataColumn properties for pps_operationresourcerequirements table
        /// <summary>
        /// Subclasses supply the requirements table and its columns; InitializeComponent and
        /// OnLoadCompleted read them, so they must be usable before either runs.
        /// </summary>
        protected abstract System.Data.DataTable myRequirementsDataTable { get; }
        protected abstract System.Data.DataColumn myCodeDataColumn { get; }
        protected abstract System.Data.DataColumn myNameDataColumn { get; }
        protected abstract System.Data.DataColumn myFeatureCodeDataColumn { get; }
        protected abstract System.Data.DataColumn myFeatureNameDataColumn { get; }
        protected abstract System.Data.DataColumn myResourceCodeDataColumn { get; }
        protected abstract System.Data.DataColumn myResourceNameDataColumn { get; }
        protected abstract System.Data.DataColumn myIsMandatoryResourceDataColumn { get; }

        protected abstract System.Data.DataColumn myResourceTypeDataColumn { get; }
        protected abstract System.Data.DataColumn myAmountDataColumn { get; }
        protected abstract System.Data.DataColumn myIsNeededForSetupDataColumn { get; }
        protected abstract System.Data.DataColumn myIsNeededForJobDataColumn { get; }
        protected abstract System.Data.DataColumn myIsNeededForTeardownDataColumn { get; }
		#endregion
		
		#region Override Functions
        /// <summary>
        /// The resource type column is created before the feature code and resource code columns
        /// because both are passed that column. DisableSomeFields runs once every column exists,
        /// and the base initialisation comes last.
        /// </summary>
        public override void InitializeComponent()
        {
        	myCodeColumn = base.AddColumnForDataColumn(myCodeDataColumn, BoLinkedObject.lf_None);
        	myNameColumn = base.AddColumnForDataColumn(myNameDataColumn, BoLinkedObject.lf_None);
        	myResourceTypeColumn = base.AddColumnForDataColumn(myResourceTypeDataColumn, BoLinkedObject.lf_None);
        	myResourceTypeColumn.ComboDisplayDescription 	= true;
        	myResourceTypeColumn.ComboNoTranslation 		= true;
        	BxValidValues validValues_1 = new BxValidValues();
			string key = BxPPSDataSet.VVOperationResourceType.Me.GetType().Name + "_";
 			validValues_1.Add((int)BxPPSDataSet.VVOperationResourceTypeEnum.Employee, BxResourceManagerSet.Me.GetLocalizedString(key + ((int)BxPPSDataSet.VVOperationResourceTypeEnum.Employee).ToString()));
        	validValues_1.Add((int)BxPPSDataSet.VVOperationResourceTypeEnum.Tool, BxResourceManagerSet.Me.GetLocalizedString(key + ((int)BxPPSDataSet.VVOperationResourceTypeEnum.Tool).ToString()));
        	validValues_1.Add((int)BxPPSDataSet.VVOperationResourceTypeEnum.Constraint, BxResourceManagerSet.Me.GetLocalizedString(key + ((int)BxPPSDataSet.VVOperationResourceTypeEnum.Constraint).ToString()));
        	myResourceTypeColumn.ValidValues = validValues_1;
            myFeatureCodeColumn = AddColumnForDataColumnFeatureCode(myFeatureCodeDataColumn, myResourceTypeColumn);
            myFeatureCodeColumn.TriggerCFLEvents		= true;
            myFeatureNameColumn = base.AddColumnForDataColumn(myFeatureNameDataColumn, BoLinkedObject.lf_None);
            myResourceCodeColumn = AddColumnForDataColumnResourceCode(myResourceCodeDataColumn, myResourceTypeColumn);
            myResourceNameColumn = base.AddColumnForDataColumn(myResourceNameDataColumn, BoLinkedObject.lf_None);
            myIsMandatoryResourceColumn = base.AddColumnForDataColumn(myIsMandatoryResourceDataColumn, BoLinkedObject.lf_None);
            myAmountColumn = base.AddColumnForDataColumn(myAmountDataColumn, BoLinkedObject.lf_None);
            myIsNeededForSetupColumn = base.AddColumnForDataColumn(myIsNeededForSetupDataColumn, BoLinkedObject.lf_None);
            myIsNeededForJobColumn = base.AddColumnForDataColumn(myIsNeededForJobDataColumn, BoLinkedObject.lf_None);
            myIsNeededForTeardownColumn = base.AddColumnForDataColumn(myIsNeededForTeardownDataColumn, BoLinkedObject.lf_None);
            DisableSomeFields();
            base.InitializeComponent();
        }
        
        /// <summary>
        /// Hands the row's current feature code to SetFeatureCodeForChooseFromList before the base
        /// call handles the chooser request.
        /// </summary>
        public override void OnChooseFromListFormRequested(System.String columnID, System.Int32 row, System.String currentValue)
        {
            SetFeatureCodeForChooseFromList(base.GetValueString(myFeatureCodeColumn.UniqueID, row));
            base.OnChooseFromListFormRequested(columnID, row, currentValue);
        }

        public override void OnLoadCompleted(BxFormUI form)
        {
            base.OnLoadCompleted(form);
            // The mapping runs only after the base load handling has finished.
            CalculateDataColumnMappings(myRequirementsDataTable);
        }
        #endregion
        
		#region Support Functions
        /// <summary>
        /// Code and name are hidden and read-only because SetCustomFieldsOnSave fills them. Feature
        /// name and resource name are read-only because the change and erase handlers write them.
        /// </summary>
        public virtual void DisableSomeFields()
        {
            myCodeColumn.Editable 		= false;
            myCodeColumn.Visible			= false;
            myNameColumn.Editable 		= false;
            myNameColumn.Visible			= false;
            myFeatureNameColumn.Editable 	= false;
            myResourceNameColumn.Editable = false;
        }
        
        /// <summary>
        /// For the resource code column, the chooser shows only active records from the table that
        /// matches the row's resource type. Any other type throws a localized exception. Every
        /// other column falls through to the base filter.
        /// </summary>
        public override string ResourceGetWhereClauseForCFL(System.String columnID, System.Int32 row, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            if (columnID == myResourceCodeColumn.UniqueID)
            {
                switch (resourceType)
                {
                    case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
                        return BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.WorkCenter.IsActiveColumn, true);
                    case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                        return BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.EmpResource.IsActiveColumn, true);
                    case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                        return BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.Tool.IsActiveColumn, true);
                    case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                        return BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.Constraint.IsActiveColumn, true);
                    default:
                        throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(resourceType.ToString()));
                }
            }
            return base.ResourceGetWhereClauseForCFL(columnID, row, resourceType);
        }
        
        /// <summary>
        /// Negative offsets return false, so a caller can pass RowCount - 1 without reading a row.
        /// </summary>
        protected Boolean CheckFeatureCodeFieldFilled(Int32 rowOfs)
        {
            if (rowOfs >= 0)
            {
                String featureCode = GetValueString(myFeatureCodeDataColumn, rowOfs);
            	return !BxCoreUtility.IsEmpty(featureCode);
            }
            else
            {
            	return false;
            }
        }
        
        /// <summary>
        /// An empty grid always gets a row. Otherwise a row is appended only when the last row has
        /// a feature code, so at most one blank row trails. For example, with 3 rows where row 2
        /// has a feature code, one row is added and there are 4.
        /// </summary>
        public void AppendRowIfNeeded()
        {
            if (RowCount > 0)
            {
                if (!CheckFeatureCodeFieldFilled(RowCount - 1))
                {
                    return;
                }
            }

            AppendRows(1);
        }
        
        /// <summary>
        /// Code and name must be filled before the base writes the row into the table.
        /// </summary>
        protected override void OnSaveRowToDataTable(DataTable table, DataRow row, int i)
        {
            SetCustomFieldsOnSave(row);
            base.OnSaveRowToDataTable(table, row, i);
        }
        
        /// <summary>
        /// A row is skipped only when its code, its name and the grid's feature code at offset i
        /// are all empty; in every other case the base decides.
        /// </summary>
        protected override Boolean CanSaveFilledRowToDataTable(DataRow row, Int32 i)
        {
            var _row	= row as BxIDataRow;
            String featureCode = GetValueString(myFeatureCodeDataColumn, i);
            
            if ((BxCoreUtility.IsEmpty(_row.Code))
            &&  (BxCoreUtility.IsEmpty(_row.Name))
            &&  (BxCoreUtility.IsEmpty(featureCode)))
            {
                return false;
            }
            return base.CanSaveFilledRowToDataTable(row, i);
        }
        
        /// <summary>
        /// If either the code or the name is empty, both are overwritten with the next sequence
        /// number, and that code is recorded in myCreatedRows.
        /// </summary>
        protected virtual void SetCustomFieldsOnSave(DataRow row)
        {
            var _row	= row as BxIDataRow;
            if ((BxCoreUtility.IsEmpty(_row.Code))
            ||  (BxCoreUtility.IsEmpty(_row.Name)))
            {
                BxCoreUtility.SetCodeAndName(_row, App.BLLModulesManager.GetSequenceService().GetNextNumber(), false);
                myCreatedRows.Add(_row.Code);
            }
        }
        
        /// <summary>
        /// The appended rows are the last rowsAppended rows. For example, with RowCount 5 after
        /// appending 2, defaults go to rows 4 and 3.
        /// </summary>
        protected override void OnRowsAppended(Int32 rowsAppended)
        {
            base.OnRowsAppended(rowsAppended);
            Int32 lastRow = RowCount;
            for (Int32 i = 1; i <= rowsAppended; i++)
            {
                SetRowDefaultValues(lastRow - i);
            }
        }
        
        /// <summary>
        /// A new row starts as a non-mandatory Employee requirement with amount 1, needed for
        /// setup, job and teardown.
        /// </summary>
        protected virtual void SetRowDefaultValues(Int32 row)
        {
            SetValueInt(myResourceTypeDataColumn,        row, BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.Employee));
            SetValueBool(myIsMandatoryResourceDataColumn, row, false);
            SetValueBool(myIsNeededForSetupDataColumn,   row, true);
            SetValueBool(myIsNeededForJobDataColumn,     row, true);
            SetValueBool(myIsNeededForTeardownDataColumn,row, true);
            SetValueDecimal(myAmountDataColumn,          row, 1.0M);
        }
        #endregion
		
		#region Event Handling
        /// <summary>
        /// Only the after-action phase appends a row, so the check sees the state after the press.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
            {
                AppendRowIfNeeded();
            }
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        /// <summary>
        /// Only a change in this grid's feature code column updates the feature name. The base
        /// handler runs in all cases.
        /// </summary>
        public override void OnFeatureCodeChanged(System.String columnUID, System.Int32 row, BxPPSDataSet.ResourceFeatureRow feature)
        {
                if (columnUID == myFeatureCodeColumn.UniqueID)
                {
                    SetValueString(myFeatureNameDataColumn, row, feature.Name);
                }
                base.OnFeatureCodeChanged(columnUID, row, feature);
        }
        
        /// <summary>
        /// Clearing the feature code also clears the shown feature name.
        /// </summary>
        public override void OnFeatureCodeErased(System.String columnUID, System.Int32 row)
        {
                if (columnUID == myFeatureCodeColumn.UniqueID)
                {
                    SetValueString(myFeatureNameDataColumn, row, "");
                }
                base.OnFeatureCodeErased(columnUID, row);
        }
        
        /// <summary>
        /// Each resource-type handler copies the picked record's name into the resource name
        /// column, but only for this grid's resource code column.
        /// </summary>
        public override void OnResourceCodeChanged_Employee(System.String columnUID, System.Int32 row, BxPPSDataSet.EmpResourceRow emp)
        {
                if (columnUID == myResourceCodeColumn.UniqueID)
                {
                    SetValueString(myResourceNameDataColumn, row, emp.Name);
                }
                base.OnResourceCodeChanged_Employee(columnUID, row, emp);
        }
        
        public override void OnResourceCodeChanged_WorkCenter(System.String columnUID, System.Int32 row, BxPPSDataSet.WorkCenterRow wc)
        {
                if (columnUID == myResourceCodeColumn.UniqueID)
                {
                    SetValueString(myResourceNameDataColumn, row, wc.Name);
                }
                base.OnResourceCodeChanged_WorkCenter(columnUID, row, wc);
        }
        
        public override void OnResourceCodeChanged_Tool(System.String columnUID, System.Int32 row, BxPPSDataSet.ToolRow tool)
        {
                if (columnUID == myResourceCodeColumn.UniqueID)
                {
                    SetValueString(myResourceNameDataColumn, row, tool.Name);
                }
                base.OnResourceCodeChanged_Tool(columnUID, row, tool);
        }
        
        public override void OnResourceCodeChanged_Constraint(System.String columnUID, System.Int32 row, BxPPSDataSet.ConstraintRow con)
        {
                if (columnUID == myResourceCodeColumn.UniqueID)
                {
                    SetValueString(myResourceNameDataColumn, row, con.Name);
                }
                base.OnResourceCodeChanged_Constraint(columnUID, row, con);
        }
        
        /// <summary>
        /// Clearing the resource code blanks the resource name; WorkCenter, Employee, Tool and
        /// Constraint share this one erase path.
        /// </summary>
        public override void OnResourceCodeErased(System.String columnUID, System.Int32 row)
        {
                if (columnUID == myResourceCodeColumn.UniqueID)
                {
                    SetValueString(myResourceNameDataColumn, row, "");
                }
                base.OnResourceCodeErased(columnUID, row);
        }

        /// <summary>
        /// Only rows with a feature code count. Once a flag is true it is never reset, and the loop
        /// stops as soon as all three are true. For example, if row 0 needs setup only and row 1
        /// needs job and teardown, the loop ends when it reaches row 2.
        /// </summary>
        public virtual void ContainsRequirementsByType(out Boolean containsSetupRequirements, out Boolean containsJobRequirements, out Boolean containsTeardownRequirements)
        {
        	containsSetupRequirements 		= false;
        	containsJobRequirements 		= false;
        	containsTeardownRequirements 	= false;
            for (Int32 i = 0, ii = RowCount; i < ii; i++)
            {
            	if ((containsSetupRequirements) && (containsJobRequirements) && (containsTeardownRequirements)) break;
                // --- here are the counted requirements
                if (!BxCoreUtility.IsEmpty(GetValueString(myFeatureCodeDataColumn, i)))
                {
                    if (!containsSetupRequirements) 		containsSetupRequirements = GetValueBool(myIsNeededForSetupDataColumn, i);
                    if (!containsJobRequirements) 			containsJobRequirements = GetValueBool(myIsNeededForJobDataColumn, i);
                    if (!containsTeardownRequirements)	containsTeardownRequirements = GetValueBool(myIsNeededForTeardownDataColumn, i);
                }
            }
            return;
        }
        
        /// <summary>
        /// Validate the amount for the employee groups to be smaller than or equal to 1. To do so, we must
        /// check the combination of the resource type = employee and the amount to make sure that we are only
        /// validating the employee groups
        /// </summary>
        /// <param name="bubbleEvent"></param>
        public void ValidateAmounts(BxBubbleEvent bubbleEvent)
        {
            // Every Employee row whose amount is over 1 shows its own error, so several bad rows
            // give several messages. An amount of exactly 1 passes. bubbleEvent is only ever set
            // to false here, never back to true.
            for (int i = 0; i < RowCount; i++)
            {
                var empType     = BxPPSDataSet.VVOperationResourceType.ToEnum(GetValueInt(myResourceTypeDataColumn, i));
                var amount      = GetValueDecimal(myAmountDataColumn, i);

                if ( empType == BxPPSDataSet.VVOperationResourceTypeEnum.Employee
                 && amount > 1.0m)
                {
                    App.ShowErrorText(BxPPSLocalization.L.AmountCannotBeGreaterThan1ForEmployeeRequi);
                    bubbleEvent.Value = false;
                }
            }
        }

		#endregion
		
	}
}
