/*
 * Defines the read-only bookings grid for the attendance work log form. It lays out columns bound
 * to the PDCBooking table, calculates the column mappings after the form loads and fills its rows
 * when the form calls Refresh. Link presses on the operation code and production order number
 * columns are handled here, and the default link action is cancelled.
 */
using SAPbouiCOM;
using BxPPSDataSets.DataObjects;
using BxLib;
using BxPPSDataSets;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    public class Grd_AttendanceWorkLog : BxPPSGridDA
    {
        public const string UID_Grid = "BXPGrid";

        protected Frm_AttendanceWorkLog myParentForm;

        public Grd_AttendanceWorkLog(ValmeTor app, Frm_AttendanceWorkLog parent)
            : base(app, parent, new BxLayoutConditions(2, true),
            UID_Grid, 27)
        {
            myParentForm = parent;
        }

        public override void InitializeComponent()
        {
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.CodeColumn, BoLinkedObject.lf_None).Visible = false;
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, BoLinkedObject.lf_BusinessPartner);
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, BoLinkedObject.lf_BusinessPartner);
            BxGridColumn col = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingCodeColumn, BoLinkedObject.lf_None);
            col.ValidValues = BxPPSDataSet.VVPDCPostingCode.Me;
            col.ComboDisplayDescription = true;
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.OperationCompletedQuantityPercentTransColumn, BoLinkedObject.lf_None, "%");
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.OperationStartTimeTransColumn, BoLinkedObject.lf_None, L.Start);
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.OperationFinishTimeTransColumn, BoLinkedObject.lf_None, L.End);
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.OperationDurationTransColumn, BoLinkedObject.lf_None, L.Duration);
        }

        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

            if (eventData.BeforeAction)
            { 
                
                // Column UIDs are compared with the normalized data-column names, the same form
                // that GetValueString and GetValueInt use to read the clicked row's cell.
                if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn))
                {
                    string code = GetValueString(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn), eventData.Row);
                    App.ServiceManager.UIFactory.NewFrm_ManufacturingOperation(code);
                    bubbleEvent.Value = false;
                }

                if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn))
                {
                    int docEntry = GetValueInt(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn), eventData.Row);
                    // The document number is stored in the shared post office first, then the menu
                    // item is activated.
                    App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = docEntry;
                    App.ActivateMenuItem("4369");
                    bubbleEvent.Value = false;
                }
            }
        }

        public override void OnLoadCompleted(BxFormUI form)
        {
            base.OnLoadCompleted(form);
            CalculateDataColumnMappings(BxPPSDataSet.Me.PDCBooking);
            Enabled = false;
            SelectionMode = BoMatrixSelect.ms_Single;
        }

        public void Refresh(BxPPSDataSet.PDCBookingDataTable table)
        {
            LoadFromDataTable(table, true);

            // The grid is loaded even from an empty table; the notice is shown after that.
            if (table.Rows.Count == 0)
                App.ShowBlueText(L.NoDataFound);
        }
    }
}
