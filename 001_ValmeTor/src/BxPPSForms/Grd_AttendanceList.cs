/*
 * Shows the AttendanceRpt table that Frm_AttendanceList builds, one column per report field plus a
 * picture column for the state flag. After the form has loaded, the grid maps its columns to the
 * table, is disabled and allows one selected row at a time. Refresh loads a new table and reports
 * when it is empty. A link press on the operation code column opens the work log for that row's
 * employee at the parent form's DateTimeBound instead of the column's own link.
 */
using System;
using System.Windows.Forms;
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Grid for displaying employee attendance data.
    /// </summary>
    public class Grd_AttendanceList : BxPPSGridDA
    {
        /// <summary>
        /// UID of this grid.
        /// </summary>
        public const string UID_Grid = "BXPGrid";

        /// <summary>
        /// Kept so that the link handler can read DateTimeBound from the form.
        /// </summary>
        protected Frm_AttendanceList myParentForm;

        /// <summary>
        /// Creates a new grid.
        /// </summary>
        /// <param name="app">BxPPSI instance.</param>
        /// <param name="parent">The form containing the grid.</param>
        public Grd_AttendanceList(ValmeTor app, Frm_AttendanceList parent)
            : base(app, parent, new BxLayoutConditions(2, true), UID_Grid, 27) 
        { myParentForm = parent; }

        /// <summary>
        /// Prepares the grid for visual display.
        /// </summary>
        public override void InitializeComponent()
        {
            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.CodeColumn).Visible = false;

            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.EmployeeIDTransColumn, BoLinkedObject.lf_Employee);
            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.EmployeeNameTransColumn);

            AddColumn(L.StateAbrev, BxCoreUtility.GetNormalizedColumnName(
                BxPPSDataSet.Me.AttendanceRpt.StatePictureTransColumn), BoGridColumnType.gct_Picture);
            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.StateTransColumn);
            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.ReasonTransColumn);

            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.ActualInTransColumn);
            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.ActualOutTransColumn);

            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.CalculatedInTransColumn);
            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.CalculatedOutTransColumn);

            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.PlanInTransColumn);
            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.PlanOutTransColumn);

            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.OperationCodeTransColumn, BoLinkedObject.lf_BusinessPartner);
            AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.OperationNameTransColumn);
        }

        /// <summary>
        /// Setting the bubble value to false stops the column's declared business-partner link, so
        /// only the work-log form opens.
        /// </summary>
        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

            if (eventData.BeforeAction && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.AttendanceRpt.OperationCodeTransColumn))
            {
                int employeeID = GetValueInt(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.AttendanceRpt.EmployeeIDTransColumn), eventData.Row);
                DateTime dt = myParentForm.DateTimeBound;

                App.ServiceManager.UIFactory.NewFrm_AttendanceWorkLog(employeeID, dt);
                bubbleEvent.Value = false;
            }
        }

        /// <summary>
        /// Column mappings are computed only here, once the form has loaded.
        /// </summary>
        public override void OnLoadCompleted(BxFormUI form)
        {
            base.OnLoadCompleted(form);

            CalculateDataColumnMappings(BxPPSDataSet.Me.AttendanceRpt);
            Enabled = false;
            SelectionMode = BoMatrixSelect.ms_Single;
        }

        /// <summary>
        /// Replaces the grid contents with the table and shows a notice when it has no rows.
        /// </summary>
        public void Refresh(BxPPSDataSet.AttendanceRptDataTable table)
        {
            LoadFromDataTable(table, true);
            if (table.Rows.Count == 0)
                App.ShowBlueText(L.NoDataFound);
        }
    }
}
