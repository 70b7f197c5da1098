/*
 * Provides a dialog that edits one PDC booking: posting code, date and time, machine and person
 * durations, and, when allowed, completed and rejected quantities. The constructor packs the
 * booking code, the parent administration form and a serial/batch flag into an object array, which
 * PreInitialize unpacks before InitializeComponent builds one column of labeled fields bound to
 * PDCBooking columns. AfterLoadCompleted reads the booking and its production order operation's
 * time unit, decides whether quantities may change, and fills the fields through Load. On OK the
 * booking is read again, overwritten through Save, updated, and the operation statistics are
 * recalculated before the dialog closes and the parent form is told to refresh.
 */
using System;
using BxLib;
using BxLibCore;
using BxPPSLocalization;
using BxPPSDataSets;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Class used from PDC administration to modify a booking
    /// </summary>
    public class Frm_PDCAdministrationEditItem : BxFormUI
    {
        /// <summary>
        /// Quantities as shown at load time; on OK they are compared with the fields to tell the
        /// statistics recalculation which quantity changed.
        /// </summary>
        protected decimal myOriginalCompletedQty;
        protected decimal myOriginalRejectedQty;

        protected string myPDCBookingCode;
        protected BxPPSDataSet.PDCBookingRow myPDCBooking;
        /// <summary>
        /// Time unit of the booking's operation; durations are stored in base time and shown in
        /// this unit, so Load and Save must use the same value.
        /// </summary>
        protected string myOperationTimeUoM;

        protected BxLabeledItem myCodeItem;
        protected BxLabeledItem myPostingCodeItem;
        protected BxLabeledItem myPostingDateItem;
        protected BxLabeledItem myPostingTimeItem;
        protected BxLabeledItem myOperationTimeUoMItem;
        protected BxLabeledItem myMachineDurationItem;
        protected BxLabeledItem myPersonDurationItem;
        protected BxLabeledItem myCompletedQuantityItem;
        protected BxLabeledItem myRejectedQuantityItem;

        /// <summary>
        /// Set in AfterLoadCompleted; while false, Save leaves the row's quantities as they are in
        /// the database.
        /// </summary>
        protected bool myAllowToChangeQuantities = false;

        public const string FORM_TYPE_CODE = "BXPPSPDCAE";
        protected Frm_PDCAdministration myParentForm;
        protected bool hasSerialBatchItem;

        protected new ValmeTor App { get { return (ValmeTor)base.App; } }

        /// <param name="pdcBookingCode">PDC booking we modify</param>
        /// <param name="pdcForm">PDC form instance on which we can invoke public methods, to do refreshes inside.</param>
        public Frm_PDCAdministrationEditItem(BxApplication app, string pdcBookingCode, Frm_PDCAdministration pdcForm, bool hasSerialBatchItem)
            : base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, L.ModifyPDCBooking, 300, 170, 1, null,
                new object[] {pdcBookingCode, pdcForm, hasSerialBatchItem })
        {

        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            // Unpacks the array in the order the constructor builds it: booking code, parent form,
            // serial/batch flag.
            if (instanceParam is object[])
            {
                object[] objs = (object[])instanceParam;
                myPDCBookingCode = (string)objs[0];
                myParentForm = (Frm_PDCAdministration)objs[1];
                hasSerialBatchItem = (bool)objs[2];
            }
        }

        public override void InitializeComponent()
        {
            //Column1
            BxItemBox column1 = new BxItemBox(App, this, new BxLayoutConditions(BxItemBox.COLUMN_COUNT_1, true, 5, false));

            BxPPSDataSet.PDCBookingDataTable dataTable = BxPPSDataSet.Me.PDCBooking;
            
            myCodeItem = column1.AddLabeledItemForDataTableColumn(dataTable.CodeColumn);
            myPostingCodeItem = column1.AddLabeledItemForDataTableColumn(dataTable.PostingCodeColumn);
            myPostingDateItem = column1.AddLabeledItemForDataTableColumn(dataTable.PostingDateColumn);
            myPostingTimeItem = column1.AddLabeledItemForDataTableColumn(dataTable.PostingTimeColumn);
            myOperationTimeUoMItem = column1.AddLabeledItemForDataTableColumn(dataTable.TimeUoMTransColumn);
            myMachineDurationItem = column1.AddLabeledItemForDataTableColumn(dataTable.MachineDurationColumn);
            myPersonDurationItem = column1.AddLabeledItemForDataTableColumn(dataTable.PersonDurationColumn);
            myCompletedQuantityItem = column1.AddLabeledItemForDataTableColumn(dataTable.CompletedQuantityColumn);
            myRejectedQuantityItem = column1.AddLabeledItemForDataTableColumn(dataTable.RejectedQuantityColumn);

            AddOKButton();
            AddCancelButton();

            AutoManaged = false;
            FormMode = BxFormMode.OK;

            base.InitializeComponent();
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            // Buttons act only on the after-action event, once the base handling has run.
            if (!eventData.BeforeAction && eventData.ItemUID == OKButtonID)
                OnUpdateButtonPressed();

            if (!eventData.BeforeAction && eventData.ItemUID == CancelButtonID)
                OnCancelButtonPressed();
        }

        protected void OnUpdateButtonPressed()
        {
            // The booking is read fresh and the field values are written over it; a missing
            // booking throws before anything is saved.
            myPDCBooking = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetByCode(App.DBConnectionParams, myPDCBookingCode);
            if (myPDCBooking == null)
                throw new System.Exception("Cannot load booking for code=" + myPDCBookingCode);
            Save(myPDCBooking);

            try
            {
                App.StartProgressBar(L.ModifyingPDCBooking, 1);
                App.BLLModulesManager.GetPDCBLLModule().PDCBookingUpdate(App.DBConnectionParams, myPDCBooking);

                // Each flag is true only if its field differs from the value at load, e.g.
                // completed 10 changed to 12 with rejected 0 kept gives (true, false).
                App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationRecalculateStatistics(App.DBConnectionParams, myPDCBooking.ProductionOrderOperationID, 
                   myOriginalCompletedQty != myCompletedQuantityItem.ValueAsDecimal, myOriginalRejectedQty != myRejectedQuantityItem.ValueAsDecimal);

                // The parent is notified only after the update and recalculation succeed; if
                // either throws, the progress bar still stops but the dialog stays open.
                Close();
                myParentForm.OnPDCBookingEntryModified();
            }
            finally
            {
                App.StopProgressBar();
            }
        }

        protected void OnCancelButtonPressed()
        {
            Close();
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            myPostingDateItem.DataEntryItem.Click(BoCellClickType.ct_Regular);

            // Code, posting code and time unit are shown but cannot be edited; Save still writes
            // them back.
            myCodeItem.Enable = false;
            myPostingCodeItem.Enable = false;
            myPostingCodeItem.DataEntryItem.DisplayDesc = true;
            myOperationTimeUoMItem.Enable = false;

            myPDCBooking = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetByCode(App.DBConnectionParams, myPDCBookingCode);

            if (myPDCBooking == null)
                throw new System.Exception("Cannot load booking for code=" + myPDCBookingCode);

            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow po = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, myPDCBooking.ProductionOrderOperationID);
            myOperationTimeUoM = po.OperationTimeUoM;

            // Quantities may change only when the parent reports no materials or products for this
            // booking and the caller passed no serial/batch item.
            myAllowToChangeQuantities = !myParentForm.DoesBookingHaveMaterialsOrProducts(myPDCBookingCode);
            myAllowToChangeQuantities = myAllowToChangeQuantities && !hasSerialBatchItem;
            // Fields are filled before the quantity fields are disabled, so locked quantities
            // still show their values.
            Load(myPDCBooking);
            if (!myAllowToChangeQuantities)
            {
                myCompletedQuantityItem.Enable = false;
                myRejectedQuantityItem.Enable = false;
            }
        }

        protected void Load(BxPPSDataSet.PDCBookingRow row)
        {
            myCodeItem.ValueAsString = row.Code;
            // The posting code enum is shown as an int; Save turns it back with ToEnum.
            myPostingCodeItem.ValueAsInt = BxPPSDataSet.VVPDCPostingCode.ToInt(row.PostingCode);            
            myOperationTimeUoMItem.ValueAsString = myOperationTimeUoM;
                // Stored durations are in base time and shown converted into the operation's unit;
                // Save converts back with ConvertToBaseTime.
                myMachineDurationItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(
                    row.MachineDuration, myOperationTimeUoM);
                myPersonDurationItem.ValueAsDecimal = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(
                    row.PersonDuration, myOperationTimeUoM);
            myPostingDateItem.ValueAsDateTime = row.PostingDate;
            myPostingTimeItem.ValueAsTime = row.PostingTime;
            // The chained assignment records the original quantity for the change check in
            // OnUpdateButtonPressed.
            myOriginalCompletedQty = myCompletedQuantityItem.ValueAsDecimal = row.CompletedQuantity;
            myOriginalRejectedQty = myRejectedQuantityItem.ValueAsDecimal = row.RejectedQuantity;
        }

        protected void Save(BxPPSDataSet.PDCBookingRow row)
        {
            row.Code = myCodeItem.ValueAsString;
            row.PostingCode = BxPPSDataSet.VVPDCPostingCode.ToEnum(myPostingCodeItem.ValueAsInt);
                row.MachineDuration = App.BLLModulesManager.GetUnitConversionModule().ConvertToBaseTime(
                    myMachineDurationItem.ValueAsDecimal, myOperationTimeUoM);
                row.PersonDuration = App.BLLModulesManager.GetUnitConversionModule().ConvertToBaseTime(
                    myPersonDurationItem.ValueAsDecimal, myOperationTimeUoM);
            row.PostingDate = myPostingDateItem.ValueAsDateTime;
            row.PostingTime = myPostingTimeItem.ValueAsTime;
            // When quantities are locked, the row keeps its loaded quantities whatever the fields
            // hold.
            if (myAllowToChangeQuantities)
            {
                row.CompletedQuantity = myCompletedQuantityItem.ValueAsDecimal;
                row.RejectedQuantity = myRejectedQuantityItem.ValueAsDecimal;
            }
        }
    }
}
