/*
 * Shows the open PDC bookings of one employee in a read-only grid nested in the identification
 * folder, with one column per booking field. FillGrid rebuilds all rows from a booking table and
 * looks up each operation's visual line number. The selection helpers read and set the selected
 * row by its allocation code, which the outer folder uses to show job info and to choose the job.
 * A link click on the work center code opens the work center form in place of the default link
 * behaviour.
 */
using System;
using System.Linq;

using BxLib;
using BxLibCore;
using BxDALInterfaces;
using BxDALforSBODIAPI;

using SAPbouiCOM;
using BxPPSLocalization;

using BxPPSDataSets;
using BxPPSBOImplementations;
using BxPPSDALModules;

using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms {
    public partial class Fdr_PDCWizardEmployeeIdentification : Fdr_PDCWizardBase {
        protected class Grd_EmployeeOpenJobs : BxPPSGridDA {
            #region Data Members
            protected BxGridColumn myProdOrderDocNumberColumn;

            protected BxGridColumn myProdOrderDocLineColumn;

            protected BxGridColumn myOperationCodeColumn;

            protected BxGridColumn myOperationNameColumn;

            protected BxGridColumn myWorkCenterCodeColumn;

            protected BxGridColumn myWorkCenterNameColumn;

            protected BxGridColumn myAllocationIDColumn;

            protected BxGridColumn myPostingDateColumn;

            protected BxGridColumn myPostingTimeColumn;

            protected BxGridColumn myPostingCodeColumn;

            protected BxGridColumn myProdOrderDocEntryColumn;

            protected BxGridColumn myProdOrderOperationIDColumn; 
            #endregion

            protected new ValmeTor App {
                get {
                    return base.App;
                }
            }

            public const string UID_GRIDEMPLOYEEOPENJOBS = "BXEMPOPJOB";

            public Grd_EmployeeOpenJobs(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows) : base(
                    app, parent, layoutConditions, UID_GRIDEMPLOYEEOPENJOBS, rows) {
                
            }

            /// <summary>
            /// Every column is read-only. The document number column is added with the
            /// released-only production order filter. base.InitializeComponent is called only after
            /// all columns exist.
            /// </summary>
            public override void InitializeComponent() {
                BxGridColumn TheColumn;
                
                myAllocationIDColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn);
                TheColumn.Editable = false;
                
                myOperationCodeColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, BoLinkedObject.lf_Items);
                TheColumn.Editable = false;
                
                myOperationNameColumn = TheColumn = AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn);
                TheColumn.Editable = false;

                myWorkCenterCodeColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, BoLinkedObject.lf_Items);
                TheColumn.Editable = false;
                
                myWorkCenterNameColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn);
                TheColumn.Editable = false;
                
                myPostingDateColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingDateColumn);
                TheColumn.Editable = false;

                myPostingTimeColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingTimeColumn);
                TheColumn.Editable = false;

                myPostingCodeColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingCodeColumn);
                TheColumn.Editable = false;

                myProdOrderDocEntryColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn);
                TheColumn.Editable = false;

                myProdOrderDocNumberColumn = TheColumn = AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, BxPPSProdOrderDocNumFilter.tp_ReleasedOnly);
                TheColumn.Editable = false;

                myProdOrderDocLineColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocLineColumn);
                TheColumn.Editable = false;

                myProdOrderOperationIDColumn = TheColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn);
                TheColumn.Editable = false;

                base.InitializeComponent();
            }

            /// <summary>
            /// Applies only to the work center code column. On the before-action event it cancels
            /// the default link and opens the work center form for that row's code. Other columns
            /// keep the base behaviour.
            /// </summary>
            public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
                base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
                
                if (eventData.ColUID == myWorkCenterCodeColumn.UniqueID) {
                    if (eventData.BeforeAction) {
                        bubbleEvent.Value = false;
                        App.ServiceManager.UIFactory.NewFrm_WorkCenter(GetValueString(myWorkCenterCodeColumn.UniqueID, eventData.Row));
                    }
                }
            }

            /// <summary>
            /// Freezes the form, clears the grid and appends one row per booking. Booking number n
            /// is written to row n. Each row costs one extra lookup for the visual line number,
            /// which is shown instead of the raw operation ID. SetOnlyNonEmptyValuesWithSetValue is
            /// on only for the write loop.
            /// </summary>
            public void FillGrid(BxPPSDataSet.PDCBookingDataTable bookings) {
                ContainerForm.Freeze();
                Empty();

                AppendRows(bookings.Rows.Count);
                int num = 0;

                SetOnlyNonEmptyValuesWithSetValue = true;
                foreach(BxPPSDataSet.PDCBookingRow aRow in bookings) {
                    SetValueString(myAllocationIDColumn.UniqueID, num, aRow.AllocationCode);

                    SetValueInt(myProdOrderDocEntryColumn.UniqueID, num, aRow.ProductionOrderDocEntry);
                    SetValueInt(myProdOrderDocNumberColumn.UniqueID, num, aRow.ProductionOrderDocNum);
                    int visualLineNumber = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetVisualLineNumberByObjEntry(App.DBConnectionParams, aRow.ProductionOrderOperationID);
                    SetValueInt(myProdOrderDocLineColumn.UniqueID, num, visualLineNumber);
                    SetValueString(myProdOrderOperationIDColumn.UniqueID, num, aRow.ProductionOrderOperationID);
                    SetValueString(myOperationCodeColumn.UniqueID, num, aRow.OperationCode);
                    SetValueString(myOperationNameColumn.UniqueID, num, aRow.OperationNameTrans);
                    SetValueString(myWorkCenterCodeColumn.UniqueID, num, aRow.WorkCenter);
                    SetValueString(myWorkCenterNameColumn.UniqueID, num, aRow.WorkCenterNameTrans);

                    SetValueDate(myPostingDateColumn.UniqueID, num, aRow.PostingDate);
                    SetValueTime(myPostingTimeColumn.UniqueID, num, aRow.PostingTime);
                    // The posting code is stored as an integer. The combo's valid values are
                    // assigned after the loop, so that the description is displayed.
                    SetValueInt(myPostingCodeColumn.UniqueID, num, BxPPSDataSet.VVPDCPostingCode.ToInt(aRow.PostingCode));
                    myPostingCodeColumn.ComboDisplayDescription = true;

                    num++;
                }
                SetOnlyNonEmptyValuesWithSetValue = false;

                myPostingCodeColumn.ValidValues = BxPPSDataSet.VVPDCPostingCode.Me;

                AutoResizeColumnsAndSetRowHeadersWidth();

                ContainerForm.UnFreeze();
            }

            /// <summary>
            /// Returns "" when nothing is selected. Otherwise it returns the allocation code of the
            /// first selected row in row order.
            /// </summary>
            public string GetSelectedAllocationCode() {
                if (AsGridRows == null || AsGridRows.SelectedRows == null || AsGridRows.SelectedRows.Count == 0) return "";
                else {
                    int RowNumber = AsGridRows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                    return GetValueString(myAllocationIDColumn.UniqueID, RowNumber);
                }
            }

            /// <summary>
            /// Clears the selection only when one exists.
            /// </summary>
            public void UnSelect() {
                if (AsGridRows == null || AsGridRows.SelectedRows == null || AsGridRows.SelectedRows.Count == 0) return;

                AsGridRows.SelectedRows.Clear();
            }

            /// <summary>
            /// Selects the first row whose allocation code equals code. For example, code "A2" over
            /// rows A1, A2, A2 selects row 1. When no row matches, the current selection is left
            /// unchanged. When a row matches, any existing selection is cleared first so that only
            /// the matching row stays selected.
            /// </summary>
            public void SelectAllocationCode(string code) {
                int TheRowNumber = -1;
                for (int i = 0; i < RowCount; i++) {
                    string RowID = GetValueString(myAllocationIDColumn.UniqueID, i);
                    if (RowID == code) {
                        TheRowNumber = i;
                        break;
                    }
                }

                if (TheRowNumber != -1) {
                    if (AsGridRows != null && AsGridRows.SelectedRows != null && AsGridRows.SelectedRows.Count != 0) {
                        AsGridRows.SelectedRows.Clear();
                    }
                    AsGridRows.SelectedRows.Add(TheRowNumber);
                }
            }
        }
    }
}
