/*
 * Dialog that collects a new status, allocation strategy, start date, due date and due time for
 * production orders and passes them to the allocation-management form that opened it. That parent
 * form arrives as the instance parameter. When OK is pressed, the field values are copied into a
 * ChangeParams object, the dialog closes, and the parent's ChangeMultipleSelectedItemsParams
 * receives them. Due-time entries are checked as they are validated.
 */
using System;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSDataSets.Compatibility;
using BxPPSLocalization;
using SAPbouiCOM;
using TxLocalization;

namespace ValmeTor.BxPPSForms
{
    public class Frm_ProductionOrderCockpitChangeParams: BxLib.BxFormUI
    {
        protected const string FORM_TYPE_CODE = "BXPPCCHG";
        protected BxLabeledItem myStatus;
        protected BxLabeledItem myAllocationStrategy;
        protected BxLabeledItem myStartDate;
        protected BxLabeledItem myDueDate;
        protected BxLabeledItem myDueTime;
        protected Frm_ProductionOrderAllocationManagement myParentForm;

        public Frm_ProductionOrderCockpitChangeParams(BxApplication app, Frm_ProductionOrderAllocationManagement parentForm) 
            : base(app, BxFormBorderStyle.bbs_FixedNoTitle, FORM_TYPE_CODE, L.ProductionManagementCockpit, 300, 200, 2, null, parentForm)
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            // The parent is stored before base.PreInitialize runs. The cast throws if the instance
            // parameter is not an allocation-management form.
            myParentForm = (Frm_ProductionOrderAllocationManagement) instanceParam;
            base.PreInitialize(instanceParam);
        }
        public override void InitializeComponent()
        {
            var items = new BxItemBox(App, this, new BxLayoutConditions(rowItemCount: 2, expand: false, rows: 5, fullPage: false));
            myStatus = items.AddLabeledComboBoxForDataColumn(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn);
            myStatus.SetValidValues(BxPPSDataSet.VVProductionOrderStatus.Me, false);
            myAllocationStrategy = items.AddLabeledComboBoxForDataColumn(BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn);
            myAllocationStrategy.SetValidValues(BxPPSDataSet.VVAllocationStrategy.Me, false);
            myStartDate = items.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrders.StartDateSBOColumn);
            myDueDate = items.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn);
            myDueTime = items.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrders.DueTimeColumn);

            AddOKButton();
            AddCancelButton();

            AutoManaged = false;
            base.InitializeComponent();
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            // An empty entry is added to the status combo after loading, so the status can be left
            // blank.
            myStatus.DataEntryAsComboBox.ValidValues.Add("", "");
        }

        public class ChangeParams
        {
            public string ProductionOrderStatus;
            public int AllocationStrategy;
            public System.DateTime StartDate;
            public System.DateTime DueDate;
            public BxTime DueTime;
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction && eventData.ItemUID == OKButtonID)
            {
                var chgParams = new ChangeParams();
                chgParams.AllocationStrategy = myAllocationStrategy.ValueAsInt;
                chgParams.ProductionOrderStatus = myStatus.ValueAsString;
                chgParams.StartDate = myStartDate.ValueAsDateTime;
                chgParams.DueDate = myDueDate.ValueAsDateTime;
                // An empty due-time field yields a default BxTime instead of being parsed.
                chgParams.DueTime = myDueTime.ValueAsString.IsEmpty() ? new BxTime() : myDueTime.ValueAsTime;
                
                // All values are captured before the dialog closes, so the parent works from
                // ChangeParams rather than from this form's items.
                Close();
                myParentForm.ChangeMultipleSelectedItemsParams(chgParams);
            }
            else
            {
                base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            }
        }

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                // Only the due-time field is checked, and only in the before-action phase, after
                // the base validation has run.
                if (eventData.ItemUID == BxPPSDataSet.Me.ProductionOrders.DueTimeColumn.GetNormalizedColumnName())
                {
                    try
                    {
                        BxTime ft = myDueTime.ValueAsTime;
                        var now = ((ValmeTor)App).GetDateTimeNow();
                        // Building today's date with the entered hour and minute throws
                        // ArgumentOutOfRangeException for out-of-range parts, for example hour 25
                        // or minute 60. The resulting value is discarded.
                        var test = new DateTime(now.Year, now.Month, now.Day, ft.Hour, ft.Minute, 0);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Setting the bubble event to false rejects the entry, and the error text
                        // is shown.
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.TimeValueInvalid);
                    }
                }
            }
        }
    }
}
