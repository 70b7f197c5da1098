/*
 * Shows the results of an MRP run in a grid where each item takes a block of five rows: a bold
 * parent row followed by four detail rows that start hidden and point back to the parent through
 * their Tag. ParameterInitialize takes the statistics object, styles and labels the form, creates
 * the nested WFMRPResultsGridUI and then selects a period, and that selection change calls Run,
 * which has the grid UI rebuild columns and rows for the period. During a draw the grid UI fills
 * dictionaries keyed by each block's parent row index, plus a map from item keys to rows;
 * ReInitializeRows, FocusOnItem and the material-account lookup read them afterwards, so a draw
 * must come first. The form's handlers expand and collapse blocks, keep blocks together when
 * sorting, paint data and highlighted cells, and open detail, trace and material-account windows
 * for clicked cells.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    public class WinFrm_MRPResults : TxWinForm
    {
        #region Protected members
        /// <summary>
        /// Created in ParameterInitialize before a period is selected, so the first
        /// SelectedIndexChanged already finds it; Run skips drawing while it is null.
        /// </summary>
        protected WFMRPResultsGridUI myGridUI;
        /// <summary>
        /// Comes from the init parameter through an "as" cast, so it is null when another type is
        /// passed in.
        /// </summary>
        protected BxPPSMRPStatistics myMRPStatistics;
        /// <summary>
        /// Gradient brushes and the pen are built once in ParameterInitialize, reused by every
        /// CellPainting call and disposed in Dispose.
        /// </summary>
        protected Brush myHeaderBrush;
        protected Brush myHeaderBrushSelected;
        protected Pen myHeaderPen;
        /// <summary>
        /// Row and column of the last right-clicked cell, read by the context menu items;
        /// cmCopy_Click sets the row to -1 afterwards so a repeated copy does nothing until the
        /// next right click.
        /// </summary>
        protected int myContextRow;
        protected int myContextColumn;
        #endregion
        #region Protected Properties
        protected ValmeTor App
        {
            get
            {
                return (ValmeTor)myApp;
            }
        }
        /// <summary>
        /// Casts the combo box index straight to the enum, so the order of the combo items has to
        /// match the enum values.
        /// </summary>
        protected MRPResultsGridUIBase.TimePeriodEnum Period
        {
            get
            {
                return (MRPResultsGridUIBase.TimePeriodEnum)cboPeriod.SelectedIndex;
            }
        }
        #endregion
        #region Constructor
        public WinFrm_MRPResults()
        {
            InitializeComponent();
        }
        #endregion
        #region Protected methods

        /// <summary>
        /// Called with the statistics object; the final SelectedIndex assignment triggers
        /// cboPeriod_SelectedIndexChanged, which draws the grid, so that step has to stay after
        /// myGridUI is created.
        /// </summary>
        protected override void ParameterInitialize(object initParams)
        {
            myMRPStatistics = initParams as BxPPSMRPStatistics;

            // The gradient runs 18 pixels from top to bottom, matching the 18-pixel column header
            // and row heights, so each cell shows one full gradient.
            myHeaderBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, 18), GetColorByType(TxColorType.GridHeaderBegin),
                GetColorByType(TxColorType.GridHeaderEnd));

            Color bc = GetColorByType(TxColorType.HighlightedSelection);
            // Starts 12 units lighter and ends 70 units darker than the selection colour, clamped
            // to 0..255; a selection colour of (255, 207, 49), for example, gives a gradient from
            // (255, 219, 61) to (185, 137, 0).
            myHeaderBrushSelected = new LinearGradientBrush(new Point(0, 0), new Point(0, 18), Color.FromArgb(Math.Min(255, bc.R + 12), Math.Min(255, bc.G + 12),
                Math.Min(255, bc.B + 12)), Color.FromArgb(Math.Max(0, bc.R - 70), Math.Max(0, bc.G - 70), Math.Max(0, bc.B - 70)));
            myHeaderPen = new Pen(GetColorByType(TxColorType.GridHeaderBegin));

            App.ChangeCultureInfo();
            this.Text = L.BXMRPResults;
            lblCalculatedAt.Text = L.CalculatedAt;
            lblFindItem.Text = L.FindItem;
            lblMRPResults.Text = L.MRPResults;
            lblPeriod.Text = L.Period;
            lblPlanningHorizon.Text = L.PlanningHorizon;

            btnClose.ButtonText = L.Close;
            btnCollapseAll.ButtonText = L.CollapseAll;
            btnExpandAll.ButtonText = L.ExpandAll;

            // Replaces the designer's Day, Week and Month items in place by enum index, so their
            // positions and the Period cast stay aligned.
            cboPeriod.Items[(int)MRPResultsGridUIBase.TimePeriodEnum.Day] = L.Day;
            cboPeriod.Items[(int)MRPResultsGridUIBase.TimePeriodEnum.Week] = L.Week;
            cboPeriod.Items[(int)MRPResultsGridUIBase.TimePeriodEnum.Month] = L.Month;

            cmCheck.Text = L.Check;
            cmCopy.Text = L.Copy;
            cmTrace.Text = L.Trace;
            // The Trace entry stays hidden and has no Click handler; right-clicking a data cell
            // updates the trace window through dataGrid_CellMouseClick instead.
            cmTrace.Visible = false;
			
			cmMaterialAccount.Text = L.MaterialAccount;
            
			chkDisplayAfterMRP.Text = L.DisplayAfterMRP;
            

            dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            dataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            dataGrid.DefaultCellStyle.ForeColor = GetColorByType(TxColorType.MainText);
            dataGrid.DefaultCellStyle.BackColor = GetColorByType(TxColorType.WindowBackground);
            dataGrid.DefaultCellStyle.SelectionBackColor = GetColorByType(TxColorType.HighlightedSelection);
            dataGrid.DefaultCellStyle.SelectionForeColor = GetColorByType(TxColorType.SelectionText);
            dataGrid.GridColor = GetColorByType(TxColorType.Stripes);

            // Built after the grid styles are set and before the period is chosen, because
            // choosing the period immediately draws through this object.
            myGridUI = new WFMRPResultsGridUI(App, myMRPStatistics, dataGrid, gridImageList);
            // Uses the run's DateNow when parameters exist and the application's current time
            // otherwise.
            lblCalculataionDate.Text = App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(myMRPStatistics.Parameters != null ? myMRPStatistics.Parameters.DateNow : App.GetDateTimeNow());
            lblDateFromTo.Text = App.ServiceManager.OpenBxSBOValueFormater().DateToString(myMRPStatistics.Parameters.FromDate) + " - " +
                App.ServiceManager.OpenBxSBOValueFormater().DateToString(myMRPStatistics.Parameters.ToDate);

            lblLegend.Text = L.MRPResultLegend;

            // The Royale skin swaps in the larger logo and panel background, so the top panel
            // grows to 78 pixels and the decoration line is hidden.
            if (myColorSkin == TxColorSkin.Royale)
            {
                dataGrid.BackgroundColor = Color.FromArgb(208, 214, 220);
                picMRPLogo.Image = global::ValmeTor.Properties.Resources.MRP88;
                pnlTop.Height = 78;
                pnlTop.BackgroundImage = global::ValmeTor.Properties.Resources.MRP88Panel;
                pnlTopDecoration.Visible = false;
                pnlBottom.BackColor = Color.FromArgb(234, 241, 246);
                pnlBottomDecoration1.BackColor = Color.White;
                pnlTopDecoration.Visible = false;
                pnlBottomDecoration2.Visible = true;
                lblMRPResults.ForeColor = Color.Black;
                lblMRPResults.BackColor = Color.Transparent;
            }

            // The combo box starts at no selection, so either assignment changes the index and
            // fires the redraw; a run grouped by days opens in Day mode and every other grouping
            // opens in Week mode.
            if (myMRPStatistics.Parameters.GroupDataIntoPeriodsOf == BxPPSDataSet.VVMRPScenarioTimePeriodEnum.Day)
            {
                cboPeriod.SelectedIndex = (int)MRPResultsGridUIBase.TimePeriodEnum.Day;
            }
            else
                cboPeriod.SelectedIndex = (int)MRPResultsGridUIBase.TimePeriodEnum.Week;
        }

        /// <summary>
        /// Rebuilds the whole grid for the given period under a wait cursor, with layout suspended
        /// and a progress bar running.
        /// </summary>
        public void Run(MRPResultsGridUIBase.TimePeriodEnum period)
        {
            if (myGridUI != null)
            {
                Cursor curCursor = Cursor;
                this.Cursor = Cursors.WaitCursor;
                dataGrid.SuspendLayout();
                App.StartProgressBar(L.LoadingData, 2);
                try
                {
                    // Error IDs are collected before drawing, so the draw already has them
                    // available.
                    myGridUI.CollectErrorIDs();
                    myGridUI.Draw(period);
                }
                finally
                {
                    // Cursor, layout and progress bar are restored even when drawing throws, and
                    // the exception still reaches the caller.
                    this.Cursor = curCursor;
                    dataGrid.ResumeLayout(true);
                    App.StopProgressBar();
                }
            }
        }

        /// <summary>
        /// Redraws with whatever period the combo box currently shows.
        /// </summary>
        public void DrawGrid()
        {
            Run(Period);
        }
        #endregion
        #region Event handlers

        private void dataGrid_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            
        }

        /// <summary>
        /// Detail rows (Tag holds the parent row) become visible, and parent rows get image 1, the
        /// expanded marker in gridImageList.
        /// </summary>
        private void btnExpandAll_Click(object sender, EventArgs e)
        {
            Cursor curCursor = Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                foreach (DataGridViewRow row in dataGrid.Rows)
                {
                    if (row.Tag != null)
                        row.Visible = true;
                    else
                        (row.Cells[WFMRPResultsGridUI.COL_Image] as DataGridViewImageCell).Value = gridImageList.Images[1];
                }
            }
            finally
            {
                this.Cursor = curCursor;
            }
        }

        /// <summary>
        /// Mirror of btnExpandAll_Click: detail rows are hidden and parent rows get image 0, the
        /// collapsed marker.
        /// </summary>
        private void btnCollapseAll_Click(object sender, EventArgs e)
        {
            Cursor curCursor = Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                foreach (DataGridViewRow row in dataGrid.Rows)
                {
                    if (row.Tag != null)
                        row.Visible = false;
                    else
                        (row.Cells[WFMRPResultsGridUI.COL_Image] as DataGridViewImageCell).Value = gridImageList.Images[0];
                }
            }
            finally
            {
                this.Cursor = curCursor;
            }
        }

        /// <summary>
        /// Builds the suffix that orders rows inside one item block while sorting: parent rows get
        /// 0, detail rows get 1 to 4 according to the first character of their label in column 1.
        /// </summary>
        protected string LineIndex(DataGridViewRow row)
        {
            int index = 0;

            if (row.Tag != null)
            {
                string itemCode = row.Cells[1].Value.ToString();
                // Detail rows hold their translated row-type label in the item code column, so
                // only its first character decides the position.
                if (itemCode.StartsWith(" "))
                    index = 1;
                else if (itemCode.StartsWith("+"))
                    index = 2;
                else if (itemCode.StartsWith("-"))
                    index = 3;
                else
                    index = 4; // Root line
            }

            // The grid reverses the comparison result for a descending sort, so the index is
            // mirrored to keep the parent first; a parent gets "$#$4" and a "+" row "$#$2", and
            // after the reversal the parent still comes ahead.
            if (dataGrid.SortOrder == SortOrder.Descending)
                index = 4 - index;

            return "$#$" + index.ToString();
        }

        private void dataGrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            DataGridViewRow row1 = dataGrid.Rows[e.RowIndex1];
            DataGridViewRow row2 = dataGrid.Rows[e.RowIndex2];

            // Detail rows sort by their parent's value in the sorted column and item code plus their own suffix,
            // so after any sort every block stays together with the parent first;
            // dataGrid_CellClick relies on this when it toggles the four rows below a parent.
            string val1 = (row1.Tag == null) ? e.CellValue1.ToString() + "$#$" + row1.Cells[WFMRPResultsGridUI.COL_ItemCode].Value.ToString() + LineIndex(row1) :
                (row1.Tag as DataGridViewRow).Cells[e.Column.Index].Value.ToString() + "$#$" + (row1.Tag as DataGridViewRow).Cells[WFMRPResultsGridUI.COL_ItemCode].Value.ToString() + LineIndex(row1);
            string val2 = (row2.Tag == null) ? e.CellValue2.ToString() + "$#$" + row2.Cells[WFMRPResultsGridUI.COL_ItemCode].Value.ToString() + LineIndex(row2) :
                (row2.Tag as DataGridViewRow).Cells[e.Column.Index].Value.ToString() + "$#$" + (row2.Tag as DataGridViewRow).Cells[WFMRPResultsGridUI.COL_ItemCode].Value.ToString() + LineIndex(row2);

            // Keys compare as strings, so sorting by item code puts "A1$#$A1$#$0" (the parent)
            // before its details "A1$#$A1$#$1".."4" and all of them before the next item's
            // "B2$#$B2$#$0".
            e.SortResult = string.Compare(val1, val2);
            e.Handled = true;
        }

        /// <summary>
        /// Jumps to the first parent row, in current display order, whose item code starts with the
        /// typed text, ignoring case; an empty text matches the first parent row.
        /// </summary>
        private void txtFindItem_TextChanged(object sender, EventArgs e)
        {
            Cursor curCursor = Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                foreach (DataGridViewRow row in dataGrid.Rows)
                {
                    // Only parent rows are matched, and these are never hidden, so scrolling to
                    // them cannot hit an invisible row.
                    if (row.Tag == null && row.Cells[1].Value.ToString().StartsWith(txtFindItem.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        // Deselecting shrinks SelectedRows, so the loop keeps clearing index 0
                        // until nothing is selected.
                        while (dataGrid.SelectedRows.Count != 0)
                        {
                            dataGrid.SelectedRows[0].Selected = false;
                        }

                        row.Selected = true;
                        // Scrolls the found row to the top of the grid; the loop then stops, so
                        // only the first match is shown.
                        dataGrid.FirstDisplayedCell = row.Cells[0];
                        break;
                    }
                }
            }
            finally
            {
                this.Cursor = curCursor;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A period change rebuilds all rows, which loses the current expand, collapse and sort
        /// state.
        /// </summary>
        private void cboPeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            Run(Period);
            // Right after the rebuild, an unchecked box makes ReInitializeRows rewrite the stock
            // rows with the recommended quantities taken out.
            if(!chkDisplayAfterMRP.Checked)
                myGridUI.ReInitializeRows();            
        }

        /// <summary>
        /// Clicking the image cell of a parent row toggles the four detail rows that follow it;
        /// this relies on every block being contiguous, which dataGrid_SortCompare keeps true.
        /// </summary>
        private void dataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                if (dataGrid.Rows[e.RowIndex].Tag == null)
                {
                    // The first detail row's visibility stands for the whole block, so a block
                    // partly changed elsewhere is set back to one state.
                    if (dataGrid.Rows[e.RowIndex + 1].Visible)
                    {
                        (dataGrid.Rows[e.RowIndex].Cells[0] as DataGridViewImageCell).Value = gridImageList.Images[0];
                        for (int i = 1; i < 5; i++)
                        {
                            dataGrid.Rows[e.RowIndex + i].Visible = false;
                        }
                    }
                    else
                    {
                        (dataGrid.Rows[e.RowIndex].Cells[0] as DataGridViewImageCell).Value = gridImageList.Images[1];
                        for (int i = 1; i < 5; i++)
                        {
                            dataGrid.Rows[e.RowIndex + i].Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints column headers with the gradient, data cells that carry CellUserData with the
        /// header or selection gradient, and cells in HiglhightedCells in yellow.
        /// </summary>
        private void dataGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                // Header::
                e.Graphics.FillRectangle(myHeaderBrush, e.CellBounds);
                // A 1-pixel line on the right edge separates header cells, because the gradient
                // fill covers the default header borders.
                e.Graphics.DrawLine(myHeaderPen, new Point(e.CellBounds.Right - 1, e.CellBounds.Top), new Point(e.CellBounds.Right - 1, e.CellBounds.Bottom));
                e.PaintContent(e.ClipBounds);
                e.Handled = true;
            }
            else
            {
                // Only cells whose Tag is CellUserData and whose value is not empty get the
                // gradient; InitializeRow sets such tags only on detail rows.
                if (dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag is MRPResultsGridUIBase.CellUserData && !e.Value.IsEmpty())
                {
                    if (!dataGrid.Rows[e.RowIndex].Selected)
                    {
                        e.PaintBackground(e.ClipBounds, false);
                        // The rectangle is one pixel smaller in width and height so the grid lines
                        // on the right and bottom edges stay visible.
                        e.Graphics.FillRectangle(myHeaderBrush, new Rectangle(e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width - 1, e.CellBounds.Height - 1));
                        e.PaintContent(e.ClipBounds);
                        e.Handled = true;
                    }
                    else
                    {
                        e.PaintBackground(e.ClipBounds, false);
                        e.Graphics.FillRectangle(myHeaderBrushSelected, new Rectangle(e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width - 1, e.CellBounds.Height - 1));
                        e.PaintContent(e.ClipBounds);
                        e.Handled = true;
                    }
                }

                // Highlighted cells are painted again on top of any gradient, so the yellow wins.
                if (myGridUI.HiglhightedCells.Contains(dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex]))
                {
                    DataGridViewCell cell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    // The cell style is changed only for this one paint and restored right after,
                    // so the yellow never stays in the stored style.
                    Color colorBackup = cell.Style.BackColor;
                    Color cielgAsIttekerulnaazUresCellaSzinetolNeMondjaVissza = cell.Style.ForeColor;
                    cell.Style.BackColor = Color.Yellow;
                    cell.Style.ForeColor = Color.Black;
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                    cell.Style.BackColor = colorBackup;
                    cell.Style.ForeColor = cielgAsIttekerulnaazUresCellaSzinetolNeMondjaVissza;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Right clicks record the cell for the context menu; left and right clicks on data cells
        /// then open the detail window or the trace window.
        /// </summary>
        private void dataGrid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                if (e.Button == MouseButtons.Right)
                {
                    myContextRow = e.RowIndex;
                    myContextColumn = e.ColumnIndex;
                }

                MRPResultsGridUIBase.CellUserData cuserData = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as MRPResultsGridUIBase.CellUserData;
                // Only cells with CellUserData and a non-empty value react, which leaves out
                // parent rows, labels and blank periods.
                if (cuserData != null && !dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.IsEmpty())
                {
                    try
                    {
                        App.ChangeCultureInfo();
                        if (e.Button == MouseButtons.Left)
                        {
                            // Left click opens the detail form with the cell's data, the
                            // statistics' descriptions, error log and log entries, and the current
                            // state of the after-MRP box.
                            App.ServiceManager.UIFactory.NewFrm_MPRResultsDetail(cuserData, myMRPStatistics.ItemDescriptionsDict, myMRPStatistics.ErrorLog,
                                myGridUI.ProdOrderErrorDocEntries, myMRPStatistics.GetAllLogEntries(), myGridUI, chkDisplayAfterMRP.Checked);
                        }
                        else if (e.Button == MouseButtons.Right)
                        {
                            // Right click also updates the trace window; the context menu is
                            // opened separately from dataGrid_MouseUp.
                            myGridUI.ShowOrUpdateTraceWindow(cuserData);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while opening these windows goes to the application's
                        // exception handler instead of escaping the mouse event.
                        App.HandleException(ex);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the right-clicked cell's value to the clipboard, or an empty string when the
        /// value is null.
        /// </summary>
        private void cmCopy_Click(object sender, EventArgs e)
        {
            if (myContextRow >= 0)
            {
                // With the second argument true, the data stays on the clipboard after the
                // application exits.
                Clipboard.SetDataObject(dataGrid.Rows[myContextRow].Cells[myContextColumn].Value == null ? "" :
                    dataGrid.Rows[myContextRow].Cells[myContextColumn].Value, true);
                myContextRow = -1;
            }
        }

        /// <summary>
        /// Toggles a green background on a right-clicked parent row as a manual check mark; detail
        /// rows are left alone.
        /// </summary>
        private void cmCheck_Click(object sender, EventArgs e)
        {
            if (myContextRow >= 0)
            {
                if (dataGrid.Rows[myContextRow] == null || !(dataGrid.Rows[myContextRow].Tag is DataGridViewRow))
                {
                    // A green row goes back to the grid's default back colour, and any other row
                    // turns green.
                    if (Object.Equals(dataGrid.Rows[myContextRow].DefaultCellStyle.BackColor, Color.Green))
                    {
                        dataGrid.Rows[myContextRow].DefaultCellStyle.BackColor = dataGrid.DefaultCellStyle.BackColor;
                    }
                    else
                        dataGrid.Rows[myContextRow].DefaultCellStyle.BackColor = Color.Green;
                }
            }
        }


        /// <summary>
        /// Opens the context menu only when the right click lands on a real cell, storing that cell
        /// for the menu handlers first.
        /// </summary>
        private void dataGrid_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                DataGridView.HitTestInfo hti = dataGrid.HitTest(e.X, e.Y);
                if (hti.Type == DataGridViewHitTestType.Cell && hti.ColumnIndex >= 0 && hti.RowIndex >= 0)
                {
                    myContextRow = hti.RowIndex;
                    myContextColumn = hti.ColumnIndex;
                    contextMenu.Show(dataGrid, new Point(e.X, e.Y));
                }
            }
        }

        /// <summary>
        /// Every close, including btnClose, asks for confirmation; No is the default button, and
        /// answering No cancels the close.
        /// </summary>
        private void WinFrm_MRPResults_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (MessageBox.Show(this, L.DoYouReallyWantToCloseThisForm, L.MRPResults, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Switches the stock rows between the stored values and values with the recommendations
        /// taken out, without redrawing the grid.
        /// </summary>
        private void chkDisplayAfterMRP_CheckedChanged(object sender, EventArgs e)
        {
            myGridUI.ReInitializeRows();
        }

        /// <summary>
        /// Opens the material account for the item of the right-clicked row; a detail row resolves
        /// to its parent through the Tag, so the item code is always read from a parent row.
        /// </summary>
        private void cmMaterialAccount_Click(object sender, EventArgs e)
        {
            if (myContextRow >= 0)
            {
                DataGridViewRow row = dataGrid.Rows[myContextRow].Tag == null ? dataGrid.Rows[myContextRow] : dataGrid.Rows[myContextRow].Tag as DataGridViewRow;
                string itemCode = row.Cells[WFMRPResultsGridUI.COL_ItemCode].Value.ToString();
                						
				// The production-order receipts and requirements of this item from the drawn
				// results are passed to the material account form.
				List<SResPlan> baseResPlanList = myGridUI.GetRecommendationsForRow(itemCode);

                App.ServiceManager.UIFactory.NewFrm_MaterialAccount(itemCode, myMRPStatistics.Parameters.FromDate, myMRPStatistics.Parameters.ToDate, 
                    true, myMRPStatistics.Parameters.ScenarioID, baseResPlanList);
            }
        }

        #endregion
        #region WFMRPResultsGridUI class
        /// <summary>
        /// Builds and refreshes the results grid: six fixed columns, one column per period, and a
        /// five-row block per item, with per-block dictionaries that the form's handlers rely on
        /// after each draw.
        /// </summary>
        public class WFMRPResultsGridUI : MRPResultsGridUIBase
        {
            /// <summary>
            /// Indexes of the fixed columns; date columns start at LockedColumns, which is 6.
            /// </summary>
            public const int COL_Image = 0;
            public const int COL_ItemCode = 1;
            public const int COL_ItemDescription = 2;
            public const int COL_Total = 3;
            public const int COL_HistoricData = 4;
            public const int COL_PastDue = 5;
            #region Public properties

            /// <summary>
            /// The grid must be a direct child of this form, as InitializeComponent sets up;
            /// otherwise this is null and the skin checks in DrawGrid and InitializeRow throw.
            /// </summary>
            public WinFrm_MRPResults ParentForm
            {
                get
                {
                    return myGrid.Parent as WinFrm_MRPResults;
                }
            }

            #endregion

            /// <summary>
            /// Returns the live list; DrawGrid replaces it with a new one, so a reference kept
            /// across draws goes stale.
            /// </summary>
            public List<DataGridViewCell> HiglhightedCells
            {
                get
                {
                    return myHiglhightedCells;
                }
            }
            #region Protected members

            protected DataGridView myGrid;
            protected ImageList myImageList;
            protected List<DataGridViewCell> myHiglhightedCells;
            /// <summary>
            /// Maps the item code to its parent row and "code.RowTypeName" to each detail row, for
            /// example "A100.Receipts"; rebuilt by every DrawGrid.
            /// </summary>
            protected BxDictionary<string, DataGridViewRow> myRowByKeyMap;
            /// <summary>
            /// Indexes of date columns coloured as weekend or holiday; only filled in Day mode.
            /// </summary>
            protected List<int> myHolidayColumnIndex;
            /// <summary>
            /// Keyed by the parent row index of a block, then by grid column index, holding the
            /// figures ReInitializeRows needs to recompute the stock rows.
            /// </summary>
            protected BxDictionary<int, BxDictionary<int, RecommendationValues>> myRecommendationValues;
            /// <summary>
            /// Parent row index mapped to the column whose FinalStock feeds the total column, or -1
            /// when the block has no such column.
            /// </summary>
            protected BxDictionary<int, int> myTotals;
            /// <summary>
            /// Parent row index mapped to the item code, so ReInitializeRows can find the block's
            /// rows in myRowByKeyMap.
            /// </summary>
            private BxDictionary<int, string> myItemNoByRowIndex;
            private Font myBoldFont;
            #endregion

            #region Constructor
            /// <summary>
            /// Only the highlight list exists after construction; the other maps are created by
            /// DrawGrid, which has to run before ReInitializeRows, FocusOnItem or
            /// GetRecommendationsForRow.
            /// </summary>
            public WFMRPResultsGridUI(ValmeTor app, BxPPSMRPStatistics mrpStats, DataGridView grid, ImageList imageList)
                : base(app, mrpStats)
            {
                myGrid = grid;
                myImageList = imageList;
                myHiglhightedCells = new List<DataGridViewCell>();
            }
            #endregion
            #region Protected methods

            /// <summary>
            /// The six fixed columns come before the first date column, so InitializeRow starts
            /// filling periods at column 6.
            /// </summary>
            protected override int LockedColumns
            {
                get
                {
                    return 6;
                }
            }

            /// <summary>
            /// Created lazily from the grid's default font and then shared by all parent rows of
            /// every draw.
            /// </summary>
            private Font GetBoldFont()
            {
                if (myBoldFont == null)
                    myBoldFont = new Font(myGrid.DefaultCellStyle.Font, FontStyle.Bold);
                return myBoldFont;
            }

            /// <summary>
            /// Rebuilds the grid from scratch: resets all maps and highlights, creates the fixed
            /// and period columns, pre-adds five rows per shown item and fills each block through
            /// InitializeRow.
            /// </summary>
            public override void DrawGrid(DateTime minDate, DateTime maxDate, TimePeriodEnum timePeriod)
            {
                myRecommendationValues = new BxDictionary<int, BxDictionary<int, RecommendationValues>>();
                myTotals = new BxDictionary<int, int>();
                myItemNoByRowIndex = new BxDictionary<int, string>();
                myHiglhightedCells = new List<DataGridViewCell>();
                myRowByKeyMap = new BxDictionary<string, DataGridViewRow>();
                myHolidayColumnIndex = new List<int>();
                myGrid.Rows.Clear();
                myGrid.Columns.Clear();
                myDateColumnCounter = 0;
                DateTime startDate, endDate, periodEnd;
                // Both ends are moved to the start of their period, and the loops here and in
                // InitializeRow step between those starts, so column positions and period keys
                // line up.
                CalculatePeriodStartEndDates(minDate, myTimePeriodComboBoxSelectedValue, out startDate, out periodEnd);
                CalculatePeriodStartEndDates(maxDate, myTimePeriodComboBoxSelectedValue, out endDate, out periodEnd);

                // Load holidays:
                string holidayCode = myApp.BLLModulesManager.GetMasterDataBLLModule().CompanyGetHolidayCode(myApp.DBConnectionParams);
                // Holidays are loaded only when the company has a holiday code; without one no
                // column gets weekend or holiday colouring.
                BxPPSHolidays holidays = null;
                if (!holidayCode.IsEmpty())
                {
                    try
                    {
                        holidays = new global::ValmeTor.BusinessServiceFramework.BxPPSHolidays(
                            myApp.BLLModulesManager, myApp.DBConnectionParams, holidayCode);
                    }
                    catch (Exception ex)
                    {
                        // A load failure is rethrown with the holiday code and the original
                        // exception text in the message.
                        throw new Exception("Cannot load company Holidays from OHLD, Code=" + holidayCode + Environment.NewLine + ex.ToString());
                    }
                }

                // Create columns::
                List<DataGridViewColumn> newColumns = new List<DataGridViewColumn>();

                newColumns.Add(new DataGridViewImageColumn());
                newColumns.Add(new DataGridViewTextBoxColumn());
                newColumns.Add(new DataGridViewTextBoxColumn());
                newColumns.Add(new DataGridViewTextBoxColumn());
                newColumns.Add(new DataGridViewTextBoxColumn());
                newColumns.Add(new DataGridViewTextBoxColumn());

                // Locked columns
                newColumns[COL_Image].Width = 15;
                // The image column shows image 2 of gridImageList for rows that set no image of
                // their own; parent rows later set image 0.
                newColumns[COL_Image].SortMode = DataGridViewColumnSortMode.NotSortable;
                (newColumns[COL_Image] as DataGridViewImageColumn).Image = myImageList.Images[2];
                newColumns[COL_Image].Frozen = true;

                newColumns[COL_ItemCode].Width = 96;
                // Only item code and description are sortable; all other columns are NotSortable,
                // so dataGrid_SortCompare only ever compares text keys.
                newColumns[COL_ItemCode].SortMode = DataGridViewColumnSortMode.Automatic;
                newColumns[COL_ItemCode].HeaderText = L.ItemCode;
                newColumns[COL_ItemCode].Frozen = true;

                newColumns[COL_ItemDescription].Width = 96;
                newColumns[COL_ItemDescription].SortMode = DataGridViewColumnSortMode.Automatic;
                newColumns[COL_ItemDescription].HeaderText = L.ItemDescription;
                newColumns[COL_ItemDescription].Frozen = true;

                newColumns[COL_HistoricData].Width = 96;
                newColumns[COL_HistoricData].SortMode = DataGridViewColumnSortMode.NotSortable;
                newColumns[COL_HistoricData].HeaderText = L.HistoricData;
                newColumns[COL_HistoricData].Frozen = true;
                newColumns[COL_HistoricData].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                newColumns[COL_PastDue].Width = 96;
                newColumns[COL_PastDue].SortMode = DataGridViewColumnSortMode.NotSortable;
                newColumns[COL_PastDue].HeaderText = L.PastDue;
                newColumns[COL_PastDue].Frozen = true;
                newColumns[COL_PastDue].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                // Every fixed column is frozen, so they stay in view while the date columns scroll
                // sideways.
                newColumns[COL_Total].Width = 40;
                newColumns[COL_Total].SortMode = DataGridViewColumnSortMode.NotSortable;
                newColumns[COL_Total].HeaderText = L.Summa;
                newColumns[COL_Total].Frozen = true;
                newColumns[COL_Total].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                // Regular columns
                BxLib.BxSBOValueFormaterService service = myApp.ServiceManager.OpenBxSBOValueFormater();
                // Adds one column per period start from startDate to endDate inclusive; idx is the
                // column's index in the grid.
                for (DateTime i = startDate; i <= endDate; i = StepDate(i))
                {
                    DataGridViewTextBoxColumn newCol = new DataGridViewTextBoxColumn();
                    newCol.Width = 40;
                    int idx = newColumns.Count;
                    newColumns.Add(newCol);

                    string headerText = "";
                    string dateSeparator = service.GetDateSeparator();
                    switch (myTimePeriodComboBoxSelectedValue)
                    {
                        case TimePeriodEnum.Day:
                            // Day headers follow the date template: a day-and-month-name template
                            // gives "5" + separator + month name, month-first templates give "3.5"
                            // and all others "5.3" for 5 March with "." as separator.
                            switch (service.GetDateTemplate())
                            {
                                case (SAPbobsCOM.BoDateTemplate.dt_DDMonthYYYY):
                                    headerText = i.Day.ToString() + dateSeparator + BxCoreUtility.MonthNameLocalized(i.Month);
                                    break;
                                case (SAPbobsCOM.BoDateTemplate.dt_MMDDYY):
                                case (SAPbobsCOM.BoDateTemplate.dt_MMDDCCYY):
                                case (SAPbobsCOM.BoDateTemplate.dt_CCYYMMDD):
                                    headerText = i.Month.ToString() + dateSeparator + i.Day.ToString();
                                    break;
                                case (SAPbobsCOM.BoDateTemplate.dt_DDMMYY):
                                default:
                                    headerText = i.Day.ToString() + dateSeparator + i.Month.ToString();
                                    break;
                            }
                            break;
                        case TimePeriodEnum.Week:
                            // Counts 7-day blocks from 1 January: 8 January is day 8 of the year,
                            // giving (8 - 1) / 7 + 1 = 2, and 31 December of a 365-day year gives
                            // week 53.
                            int weekID = ((i.DayOfYear - 1) / 7 + 1);
                            headerText = weekID.ToString();
                            break;
                        case TimePeriodEnum.Month:
                            // Month headers show the month name for the day-and-month-name
                            // template and the month number otherwise.
                            switch (service.GetDateTemplate())
                            {
                                case (SAPbobsCOM.BoDateTemplate.dt_DDMonthYYYY):
                                    headerText = BxCoreUtility.MonthNameLocalized(i.Month);
                                    break;
                                case (SAPbobsCOM.BoDateTemplate.dt_DDMMYY):
                                case (SAPbobsCOM.BoDateTemplate.dt_MMDDYY):
                                case (SAPbobsCOM.BoDateTemplate.dt_MMDDCCYY):
                                case (SAPbobsCOM.BoDateTemplate.dt_CCYYMMDD):
                                default:
                                    headerText = i.Month.ToString();
                                    break;
                            }
                            break;
                    }
                    // After the header is set, the period start and column index go into
                    // myColumnIDMap in ascending date order, which FocusOnItem depends on when it
                    // scans for a due date.
                    newCol.HeaderText = headerText;

                    // Creating column ID map::
                    myColumnIDMap.Add(new ColumnIDEntry(i, idx));

                    newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    newCol.SortMode = DataGridViewColumnSortMode.NotSortable;
                    // Weekends and holidays shouln't be colored only in the case of days and not with week and month.
                    if (myTimePeriodComboBoxSelectedValue == TimePeriodEnum.Day)
                    {
                        // Only Day mode colours weekends and holidays, because a week or month
                        // column spans several days; the Summer skin uses light gray and all other
                        // skins white.
                        if (holidays != null && (holidays.IsWeekend(i) || holidays.IsHoliday(i)))
                        {
                            if (ParentForm.ColorSkin == TxColorSkin.Summer)
                                newCol.DefaultCellStyle.BackColor = Color.LightGray;
                            else
                                newCol.DefaultCellStyle.BackColor = Color.White;
                            myHolidayColumnIndex.Add(idx);
                        }
                    }
                    myDateColumnCounter++;
                }

                // Columns::
                myGrid.Columns.AddRange(newColumns.ToArray());

                // Calculate the number of item rows
                int rowNumber = 0;
                // Counts the items to show with the same two filters as the fill loop below; the
                // two must match, or the rows pre-added here and the blocks filled later go out of
                // step.
                foreach (string itemNo in myMRPStatistics.ItemListBase)
                {
                    if (!myItems.ContainsKey(itemNo))
                        continue;

                    // Unless items without requirements are to be shown, items missing from
                    // ItemsHavingRecommendations are skipped.
                    if (!myMRPStatistics.Parameters.DisplayItemsWithoutRequirements
                        && !myMRPStatistics.ItemsHavingRecommendations.Contains(itemNo))
                    {
                        continue;
                    }
                    // Each counted item takes five rows; three items give 15 rows with parents at
                    // 0, 5 and 10.
                    ++rowNumber;
                }
                // Check if there is at least one item woth MRP Results.
                if (rowNumber > 0)
                    myGrid.Rows.Add(rowNumber * 5);

                // Initialize the rows:
                int rowCounter = 0;
                // Fills the pre-added rows in order; rowCounter is advanced by InitializeRow, five
                // times per item.
                foreach (string itemNo in myMRPStatistics.ItemListBase)
                {
                    if (!myItems.ContainsKey(itemNo))
                        continue;

                    if (!myMRPStatistics.Parameters.DisplayItemsWithoutRequirements
                        && !myMRPStatistics.ItemsHavingRecommendations.Contains(itemNo))
                    {
                        continue;
                    }

                    SortedList<DateTime, ItemPeriod> item = myItems[itemNo];
                    // The total column starts as "no column" (-1) and is updated by InitializeRow
                    // while it fills the parent row.
                    myTotals.Add(rowCounter, -1);
                    myItemNoByRowIndex.Add(rowCounter, itemNo);
                    // The parent row is built first because the detail rows take it as their Tag
                    // and read the per-block values it creates.
                    DataGridViewRow recommendedReceiptRow = InitializeRow(item, startDate, endDate, null, RowTypeEnum.RecommendedReceipts, itemNo, ref rowCounter);
                    myRowByKeyMap.Add(itemNo, recommendedReceiptRow);
                    recommendedReceiptRow.DefaultCellStyle.Font = GetBoldFont();
                    // The block order is parent, initial stock, receipts, gross requirements,
                    // final stock; the offset of each row from the parent has to equal the row
                    // type's enum value for InitializeRow to find its parent index.
                    DataGridViewRow initialStockRow = InitializeRow(item, startDate, endDate, recommendedReceiptRow, RowTypeEnum.InitialStock, null, ref rowCounter);
                    myRowByKeyMap.Add(itemNo + "." + RowTypeEnum.InitialStock, initialStockRow);
                    DataGridViewRow receiptsRow = InitializeRow(item, startDate, endDate, recommendedReceiptRow, RowTypeEnum.Receipts, null, ref rowCounter);
                    myRowByKeyMap.Add(itemNo + "." + RowTypeEnum.Receipts, receiptsRow);
                    DataGridViewRow grossRequirementsRow = InitializeRow(item, startDate, endDate, recommendedReceiptRow, RowTypeEnum.GrossRequirements, null, ref rowCounter);
                    myRowByKeyMap.Add(itemNo + "." + RowTypeEnum.GrossRequirements, grossRequirementsRow);
                    DataGridViewRow finalStockRow = InitializeRow(item, startDate, endDate, recommendedReceiptRow, RowTypeEnum.FinalStock, null, ref rowCounter);
                    myRowByKeyMap.Add(itemNo + "." + RowTypeEnum.FinalStock, finalStockRow);
                    // After five rows rowCounter - 5 is this block's parent; the total column
                    // shows FinalStock of the column recorded in myTotals, as long as one was
                    // recorded.
                    if (myTotals[rowCounter - 5] > -1)
                        myGrid.Rows[rowCounter - 5].Cells[3].Value =
                            QtyToString(myRecommendationValues[rowCounter - 5][myTotals[rowCounter - 5]].FinalStock);
                }
                // Little hack to enforce the SetForegroungWindow API call, Now MRP Result popups on top of the QG screen.
                TxWinAPI.SetForegroundWindow(myGrid.Parent.Handle);
                TxWinAPI.SetActiveWindow(myGrid.Parent.Handle);
            }

            /// <summary>
            /// Fills the grid row at index for one row type of an item, records per-block values
            /// keyed by the parent's index and increments index through the ref parameter.
            /// </summary>
            protected DataGridViewRow InitializeRow(SortedList<DateTime, ItemPeriod> periodList, DateTime minDate,
                DateTime maxDate, DataGridViewRow parentRow, RowTypeEnum rowType, string itemNo, ref int index)
            {
                DataGridViewRow row = myGrid.Rows[index];
                // 18 pixels matches the height of the gradient brushes used by the form's
                // CellPainting.
                row.Height = 18;

                // Passed to InitializeRowCellValue with each column index; the cell data it ends
                // up holding is attached to the cells of detail rows at the end.
                BxDictionary<int, CellUserData> cells = new BxDictionary<int, CellUserData>();

                // Past data and past due data
                string stringValue;
                // Row index for total column of recommended receipt lines
                int keyRowIdx = index - (int)rowType;

                // Past data creates the block's value dictionary only on its first visit, normally
                // for the parent row, and then seeds the historic column with the past receipts
                // and zero recommendations.
                if (periodList.ContainsKey(PASTDATAKEY))
                {
                    if (!myRecommendationValues.ContainsKey(keyRowIdx))
                    {
                        myRecommendationValues.Add(keyRowIdx, new BxDictionary<int, RecommendationValues>());
                        periodList[PASTDATAKEY].TotalRecommendedReceipts = 0M;

                        // Fill past data column of recommendation value dictionary for summing in total column
                        if (!myRecommendationValues[keyRowIdx].ContainsKey(COL_HistoricData))
                        {
                            myRecommendationValues[keyRowIdx].Add(COL_HistoricData, new RecommendationValues(0M, 0M));
                            myRecommendationValues[keyRowIdx][COL_HistoricData].Receipts = periodList[PASTDATAKEY].Receipts;
                        }
                    }
                }

                // Runs for every row of the block: past-due recommended receipts also become its
                // total recommended receipts, and the past-due column entry is added once.
                if (periodList.ContainsKey(PASTDUEKEY))
                {
                    // Fill past data column of recommendation value dictionary for summing in total column
                    if (!myRecommendationValues.ContainsKey(keyRowIdx))
                        myRecommendationValues.Add(keyRowIdx, new BxDictionary<int, RecommendationValues>());

                    periodList[PASTDUEKEY].TotalRecommendedReceipts = periodList[PASTDUEKEY].RecommendedReceipts;
                    if (!myRecommendationValues[keyRowIdx].ContainsKey(COL_PastDue))
                        myRecommendationValues[keyRowIdx].Add(COL_PastDue, new RecommendationValues(periodList[PASTDUEKEY].RecommendedReceipts, periodList[PASTDUEKEY].TotalRecommendedReceipts));
                }

                // Detail rows show their translated row type in the item code column and fill the
                // historic and past-due columns; the parent row shows the item code and
                // description instead.
                if (rowType != RowTypeEnum.RecommendedReceipts)
                {
                    row.Cells[COL_ItemCode].Value = RowTypeTranslated(rowType);

                    if (periodList.ContainsKey(PASTDATAKEY))
                    {
                        // Filling historical column
                        InitializeRowCellValue(out stringValue, periodList[PASTDATAKEY], null, rowType, cells, COL_HistoricData);
                        if (stringValue != null)
                            row.Cells[COL_HistoricData].Value = stringValue;
                    }

                    if (periodList.ContainsKey(PASTDUEKEY))
                    {
                        // Filling past due column
                        decimal qty = InitializeRowCellValue(out stringValue, periodList[PASTDUEKEY], null,
                            rowType, cells, COL_PastDue);

                        // Only initial stock, receipts and final stock quantities are stored;
                        // SetRecommendationValues ignores the other row types.
                        SetRecommendationValues(rowType, COL_PastDue, keyRowIdx, qty);

                        if (stringValue != null)
                            row.Cells[COL_PastDue].Value = stringValue;
                    }
                }
                //Initialization of first item row
                else
                {
                    string itemName;
                    row.DefaultCellStyle.Font = GetBoldFont();
                    // Items missing from the description dictionary show "??".
                    if (!myMRPStatistics.ItemDescriptionsDict.TryGetValue(itemNo, out itemName))
                        itemName = "??";
                    row.Cells[COL_ItemCode].Value = itemNo;
                    row.Cells[COL_ItemDescription].Value = itemName;
                }

                // Rest of the cells will be filled by referring the first line
                if (parentRow != null)
                {
                    // This is sub item row
                    if (ParentForm.ColorSkin == TxColorSkin.Royale)
                        row.DefaultCellStyle.BackColor = Color.FromArgb(184, 206, 231);
                    else
                        row.DefaultCellStyle.BackColor = Color.FromArgb(189, 189, 166);
                    // Detail rows start hidden, and the Tag pointing at the parent is what every
                    // form handler uses to tell detail rows from parent rows.
                    row.Visible = false;
                    row.Tag = parentRow;
                }
                else
                {
                    // This is a parent item row:
                    (row.Cells[COL_Image] as DataGridViewImageCell).Value = myImageList.Images[0];

                    // Underline items which have an error receipt
                    if (rowType == RowTypeEnum.RecommendedReceipts)
                    {
                        foreach (int colIdx in cells.Keys)
                        {
                            if (cells[colIdx].Period.HasErrorReceipt)
                            {
                                row.Cells[colIdx].Style.Font = new Font(myGrid.Font, FontStyle.Bold);
                                row.Cells[colIdx].Style.ForeColor = Color.Red;
                            }
                        }
                    }
                }
                // Fills one cell per period start, in the same order DrawGrid created the columns;
                // i moves on for every period, so periods without data leave their column empty.
                if (periodList != null && periodList.Keys.Count >= 1)
                {
                    // Initialize other cells:
                    int i = LockedColumns;
                    // The starting previous period is the past-due one if present, else the past
                    // data; the parent row also marks that fixed column as the default total
                    // column.
                    ItemPeriod lastItemInfo = periodList.ContainsKey(PASTDUEKEY) ? periodList[PASTDUEKEY] : null;
                    if (lastItemInfo == null)
                    {
                        lastItemInfo = periodList.ContainsKey(PASTDATAKEY) ? periodList[PASTDATAKEY] : null;
                        if (lastItemInfo != null && rowType == RowTypeEnum.RecommendedReceipts)
                            myTotals[keyRowIdx] = COL_HistoricData;
                    }
                    else
                    {
                        if (rowType == RowTypeEnum.RecommendedReceipts)
                            myTotals[keyRowIdx] = COL_PastDue;
                    }

                    // Checked once before the loop; a detail row finds its parent's dictionary
                    // when the parent had any past data, past due or dated period.
                    bool keyRowIdxExists = myRecommendationValues.ContainsKey(keyRowIdx);
                    for (DateTime currentDate = minDate; currentDate <= maxDate; currentDate = StepDate(currentDate))
                    {
                        if (periodList.Keys.Contains(currentDate))
                        {
                            decimal value = InitializeRowCellValue(out stringValue, periodList[currentDate], lastItemInfo, rowType, cells, i);

                            // The parent row adds a value entry for every dated period it has, so
                            // detail rows using the same period list find an entry at the same
                            // column in SetRecommendationValues.
                            if (rowType == RowTypeEnum.RecommendedReceipts)
                            {
                                if (!myRecommendationValues.ContainsKey(index))
                                    myRecommendationValues.Add(index, new BxDictionary<int, RecommendationValues>());
                                myRecommendationValues[index].Add(i, new RecommendationValues(value, periodList[currentDate].TotalRecommendedReceipts));
                                // Overwritten on each period with data, so it ends at the last
                                // such column, and the total shows that column's final stock.
                                myTotals[index] = i;
                            }

                            // If there's an actual data, we set the grid cell to to yield this value
                            if (stringValue != null)
                            {
                                row.Cells[i].Value = stringValue;
                                if (keyRowIdxExists)
                                {
                                    SetRecommendationValues(rowType, i, keyRowIdx, value);
                                }                                    
                            }

                            // Only the parent row moves the previous period forward; detail rows
                            // keep passing the starting past-due or past-data period.
                            if (rowType == RowTypeEnum.RecommendedReceipts)
                                lastItemInfo = periodList[currentDate];
                        }
                        i++;
                    }
                }

                // Save cell user data and change front color depending on error
                if (parentRow != null)
                {
                    // Cell data is attached only to detail rows; these tags enable the gradient
                    // painting and the detail and trace windows on click.
                    foreach (int i in cells.Keys)
                    {
                        row.Cells[i].Tag = cells[i];
                        // A receipt error colours the receipts cell red and a requirement error
                        // colours the gross requirements cell dark orange; either marks the parent
                        // cell in the same column red on yellow.
                        if ((cells[i].Period.HasErrorReceipt && rowType == RowTypeEnum.Receipts) ||
                            (cells[i].Period.HasErrorRequirement && rowType == RowTypeEnum.GrossRequirements))
                        {
                            row.Cells[i].Style.ForeColor = (rowType == RowTypeEnum.Receipts) ? Color.Red : Color.DarkOrange; ;
                            parentRow.Cells[i].Style.ForeColor = Color.Red;
                            parentRow.Cells[i].Style.BackColor = Color.Yellow;
                        }
                    }
                }

                // Moves the caller's counter to the next row of the block.
                ++index;
                return row;
            }

            /// <summary>
            /// Stores a quantity into the block's entry for the column; only initial stock,
            /// receipts and final stock are kept, other row types are ignored.
            /// </summary>
            protected void SetRecommendationValues(RowTypeEnum rowType, int colIdx, int rowIndex, decimal qty)
            {
                if (rowType == MRPResultsGridUIBase.RowTypeEnum.InitialStock)
                    myRecommendationValues[rowIndex][colIdx].InitialStock = qty;
                else if (rowType == MRPResultsGridUIBase.RowTypeEnum.Receipts)
                    myRecommendationValues[rowIndex][colIdx].Receipts = qty;
                else if (rowType == MRPResultsGridUIBase.RowTypeEnum.FinalStock)
                    myRecommendationValues[rowIndex][colIdx].FinalStock = qty;
            }

            /// <summary>
            /// Rewrites the initial stock, receipts and final stock rows and the total of every
            /// block from the stored values, without rebuilding the grid; gross requirements rows
            /// stay as drawn.
            /// </summary>
            public void ReInitializeRows()
            {
                bool displayAfterMRP = ParentForm.chkDisplayAfterMRP.Checked;

                foreach (KeyValuePair<int, BxDictionary<int, RecommendationValues>> item in myRecommendationValues)
                {
                    // Keys of myRecommendationValues are parent row indexes, the same keys used in
                    // myItemNoByRowIndex.
                    string itemNo = myItemNoByRowIndex[item.Key];
                    DataGridViewRow initialStockRow = myRowByKeyMap[itemNo + "." + RowTypeEnum.InitialStock];
                    DataGridViewRow receiptsRow = myRowByKeyMap[itemNo + "." + RowTypeEnum.Receipts];
                    DataGridViewRow finalStockRow = myRowByKeyMap[itemNo + "." + RowTypeEnum.FinalStock];

                    foreach (KeyValuePair<int, RecommendationValues> itemValues in item.Value)
                    {
                        if (displayAfterMRP)
                        {
                            initialStockRow.Cells[itemValues.Key].Value = QtyToString(itemValues.Value.InitialStock);
                            receiptsRow.Cells[itemValues.Key].Value = QtyToString(itemValues.Value.Receipts);
                            finalStockRow.Cells[itemValues.Key].Value = QtyToString(itemValues.Value.FinalStock);
                        }
                        else
                        {
                            // With recommendations taken out: for initial stock 50, total
                            // recommendations 30, recommendations 10, receipts 25 and final stock
                            // 80, the rows show 30, 15 and 50.
                            initialStockRow.Cells[itemValues.Key].Value = QtyToString(itemValues.Value.InitialStock -
                                itemValues.Value.TotalRecommendations + itemValues.Value.Recommendations);
                            receiptsRow.Cells[itemValues.Key].Value = QtyToString(itemValues.Value.Receipts
                                                                                - itemValues.Value.Recommendations);
                            finalStockRow.Cells[itemValues.Key].Value = QtyToString(itemValues.Value.FinalStock -
                                itemValues.Value.TotalRecommendations);
                        }
                    }

                    // The total follows the same rule as the final stock row, using the column
                    // stored in myTotals.
                    if (myTotals[item.Key] > -1)
                    {
                        if (displayAfterMRP)
                            myRowByKeyMap[itemNo].Cells[COL_Total].Value = QtyToString(myRecommendationValues[item.Key][myTotals[item.Key]].FinalStock);
                        else
                            myRowByKeyMap[itemNo].Cells[COL_Total].Value = QtyToString(myRecommendationValues[item.Key][myTotals[item.Key]].FinalStock -
                                myRecommendationValues[item.Key][myTotals[item.Key]].TotalRecommendations);
                    }
                }
            }

            /// <summary>
            /// Highlights the cell matching a resource plan line: positive delta targets the
            /// receipts row, negative the gross requirements row and zero the parent row.
            /// </summary>
            public override void FocusOnItem(BxPPSDataSet.MRPResourcePlanRow resourcePlanRow, bool keepPreviousHighlight)
            {
                if (!keepPreviousHighlight)
                    ClearHighlights();

                string keyValue = resourcePlanRow.ResourceCode;
                if (resourcePlanRow.DeltaQuantity > 0)
                    keyValue += "." + RowTypeEnum.Receipts;
                if (resourcePlanRow.DeltaQuantity < 0)
                    keyValue += "." + RowTypeEnum.GrossRequirements;
                // Items not shown in the grid are ignored without error.
                if (!myRowByKeyMap.ContainsKey(keyValue))
                    return;
                int column = -1;
                // Picks the last period starting on or before the due date; with weekly columns
                // starting 1, 8 and 15 January, a due date of 10 January selects the 8 January
                // column.
                foreach (ColumnIDEntry i in myColumnIDMap)
                {
                    if (i.StartDay > resourcePlanRow.DueDate)
                    {
                        break;
                    }
                    column = (int)i.ID;
                }
                // A due date before the first period leaves column at -1, and nothing is
                // highlighted.
                if (column == -1)
                    return;
                // Refresh repaints the grid, and CellPainting shows every cell in the list in
                // yellow.
                myHiglhightedCells.Add(myRowByKeyMap[keyValue].Cells[column]);
                myGrid.Refresh();
            }

            /// <summary>
            /// Empties the highlight list and repaints so the yellow cells return to normal.
            /// </summary>
            public override void ClearHighlights()
            {
                myHiglhightedCells.Clear();
                myGrid.Refresh();
            }

            /// <summary>
            /// Collects the item's production-order receipts and requirements as SResPlan entries,
            /// past due first and then each period in date order.
            /// </summary>
            public List<SResPlan> GetRecommendationsForRow(string itemCode)
            {
                List<SResPlan> result = new List<SResPlan>();
                // Handle the pastdue columns
                if (myItems[itemCode].ContainsKey(PASTDUEKEY))
                {
                    CreateResPlansForDate(itemCode, result, PASTDUEKEY);
                }
                DateTime startDate, endDate, periodEnd;
                // Both ends are moved to period starts; ToDate is pushed one day forward before
                // its period start is taken.
                CalculatePeriodStartEndDates(Today, myTimePeriodComboBoxSelectedValue, out startDate, out periodEnd);
                CalculatePeriodStartEndDates(ToDate.AddDays(1.0), myTimePeriodComboBoxSelectedValue, out endDate, out periodEnd);
                // A period is visited while the next step is still on or before endDate, so the
                // period that starts at endDate is not visited.
                for (DateTime key = startDate; StepDate(key) <= endDate; key = StepDate(key))
                {
                    CreateResPlansForDate(itemCode, result, key);
                }
                return result;
            }

            /// <summary>
            /// Merges one period's receipt and requirement rows by due date and turns the
            /// production-order ones into SResPlan entries; periods the item lacks add nothing.
            /// </summary>
            private void CreateResPlansForDate(string itemCode, List<SResPlan> result, DateTime dateKey)
            {
                if (myItems[itemCode].Keys.Contains(dateKey))
                {
                    ItemPeriod item = myItems[itemCode][dateKey];
                    int requirementIndex = 0;
                    int receiptIndex = 0;
                    // Two-pointer merge: with receipts due 2 and 5 March and requirements due 2
                    // and 3 March, the order is requirement 2, receipt 2, requirement 3, receipt
                    // 5.
                    while (receiptIndex < item.ReceiptDataRows.Count || requirementIndex < item.RequirementDataRows.Count)
                    {
                        bool isRequirement = false;
                        BxPPSDataSet.MRPResourcePlanRow row;
                        // A receipt is taken only when it is due strictly earlier or the
                        // requirements are used up, so on equal dates the requirement comes first.
                        if (receiptIndex < item.ReceiptDataRows.Count && (requirementIndex >= item.RequirementDataRows.Count ||
                            (requirementIndex < item.RequirementDataRows.Count && item.ReceiptDataRows[receiptIndex].DueDate < item.RequirementDataRows[requirementIndex].DueDate)))
                        {
                            row = item.ReceiptDataRows[receiptIndex];
                            receiptIndex++;
                        }
                        else
                        {
                            isRequirement = true;
                            row = item.RequirementDataRows[requirementIndex];
                            requirementIndex++;
                        }
                        if (row.OrderOrigin == BxPPSDataSet.VVOrderOriginEnum.ProductionOrder)
                        {
                            SResPlan resPlan = new SResPlan();
                            // A production-order resource becomes a base-receipt plan and any
                            // other resource a base-requirement plan.
                            if (row.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrder)
                                resPlan.MRPResourceType = BxPPSDataSet.VVMRPResourceTypeEnum.GeneratesBaseReceipt;
                            else
                                resPlan.MRPResourceType = BxPPSDataSet.VVMRPResourceTypeEnum.GeneratesBaseRequirement;
                            resPlan.DueDate = row.DueDate;
                            resPlan.DueTime = row.DueTime;
                            resPlan.Quantity = row.Quantity;
                            // The delta carries the direction: a receipt of 10 gives +10 and a
                            // requirement of 4 gives -4.
                            resPlan.DeltaQuantity = resPlan.Quantity;
                            if (isRequirement)
                                resPlan.DeltaQuantity *= -1;
                            resPlan.Warehouse = row.WarehouseCode;
                            result.Add(resPlan);
                        }
                    }
                }
            }

            #endregion

            /// <summary>
            /// Per-cell figures of one block and column: recommendations come from the constructor,
            /// and the three stock figures start at zero until SetRecommendationValues fills them.
            /// </summary>
            public class RecommendationValues
            {
                public decimal Recommendations;
                public decimal TotalRecommendations;
                public decimal InitialStock;
                public decimal Receipts;
                public decimal FinalStock;

                public RecommendationValues(decimal recommendations, decimal totalRecommendations)
                {
                    Recommendations = recommendations;
                    TotalRecommendations = totalRecommendations;
                    InitialStock = 0.0M;
                    Receipts = 0.0M;
                    FinalStock = 0.0M;
                }
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Holds the image list and context menu, which Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DataGridView dataGrid;
        private PictureBox picMRPLogo;
        private Panel pnlTop;
        private Panel pnlTopDecoration;
        private Label lblMRPResults;
        private Panel pnlBottom;
        private ComboBox cboPeriod;
        private Label lblPeriod;
        private Label lblFindItem;
        private TextBox txtFindItem;
        private Panel pnlBottomDecoration1;
        private Label lblPlanningHorizon;
        private Label lblDateFromTo;
        private Label lblCalculatedAt;
        private Label lblCalculataionDate;
        private ImageList gridImageList;
        private Label lblLegend;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem cmCopy;
        private ToolStripMenuItem cmCheck;
        private ToolStripMenuItem cmTrace;
        private Panel pnlBottomDecoration2;
        private TxWinButton btnClose;
        private TxWinButton btnExpandAll;
        private TxWinButton btnCollapseAll;
        private CheckBox chkDisplayAfterMRP;
        private ToolStripMenuItem cmMaterialAccount;

        /// <summary>
        /// Besides the designer components, releases the brushes and pen from ParameterInitialize;
        /// they are null when that method never ran, hence the checks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                if (myHeaderBrush != null)
                    myHeaderBrush.Dispose();
                if (myHeaderBrushSelected != null)
                    myHeaderBrushSelected.Dispose();
                if (myHeaderPen != null)
                    myHeaderPen.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events; the combo items Day, Week, Month must keep
        /// this order for the Period cast, and the after-MRP box starts checked so the first draw
        /// shows stored values.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WinFrm_MRPResults));
            this.dataGrid = new DataGridView();
            this.pnlTopDecoration = new Panel();
            this.pnlBottom = new Panel();
            this.btnCollapseAll = new TxWinButton();
            this.btnExpandAll = new TxWinButton();
            this.btnClose = new TxWinButton();
            this.cboPeriod = new ComboBox();
            this.lblPeriod = new Label();
            this.lblFindItem = new Label();
            this.txtFindItem = new TextBox();
            this.pnlBottomDecoration1 = new Panel();
            this.lblPlanningHorizon = new Label();
            this.lblDateFromTo = new Label();
            this.lblCalculatedAt = new Label();
            this.lblCalculataionDate = new Label();
            this.gridImageList = new ImageList(this.components);
            this.contextMenu = new ContextMenuStrip(this.components);
            this.cmCopy = new ToolStripMenuItem();
            this.cmCheck = new ToolStripMenuItem();
            this.cmTrace = new ToolStripMenuItem();
            this.cmMaterialAccount = new ToolStripMenuItem();
            this.pnlTop = new Panel();
            this.lblLegend = new Label();
            this.lblMRPResults = new Label();
            this.picMRPLogo = new PictureBox();
            this.pnlBottomDecoration2 = new Panel();
            this.chkDisplayAfterMRP = new CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.pnlBottom.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMRPLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToResizeRows = false;
            this.dataGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = Color.Red;
            dataGridViewCellStyle1.Font = new Font("Tahoma", 7.5F);
            dataGridViewCellStyle1.ForeColor = Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(255, 207, 49);
            dataGridViewCellStyle1.SelectionForeColor = Color.Black;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGrid.ColumnHeadersHeight = 18;
            this.dataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.FromArgb(219, 219, 196);
            dataGridViewCellStyle2.Font = new Font("Tahoma", 7.5F);
            dataGridViewCellStyle2.ForeColor = Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = Color.FromArgb(255, 207, 49);
            dataGridViewCellStyle2.SelectionForeColor = Color.Black;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.dataGrid.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGrid.GridColor = Color.FromArgb(153, 153, 137);
            this.dataGrid.Location = new Point(12, 118);
            this.dataGrid.MultiSelect = false;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGrid.RowTemplate.ReadOnly = true;
            this.dataGrid.RowTemplate.Resizable = DataGridViewTriState.False;
            this.dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGrid.ShowEditingIcon = false;
            this.dataGrid.Size = new Size(780, 393);
            this.dataGrid.TabIndex = 0;
            this.dataGrid.CellMouseClick += new DataGridViewCellMouseEventHandler(this.dataGrid_CellMouseClick);
            this.dataGrid.SortCompare += new DataGridViewSortCompareEventHandler(this.dataGrid_SortCompare);
            this.dataGrid.MouseUp += new MouseEventHandler(this.dataGrid_MouseUp);
            this.dataGrid.CellPainting += new DataGridViewCellPaintingEventHandler(this.dataGrid_CellPainting);
            this.dataGrid.CellClick += new DataGridViewCellEventHandler(this.dataGrid_CellClick);
            this.dataGrid.RowHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.dataGrid_RowHeaderMouseClick);
            // 
            // pnlTopDecoration
            // 
            this.pnlTopDecoration.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlTopDecoration.BackColor = Color.FromArgb(255, 153, 0);
            this.pnlTopDecoration.Location = new Point(121, 56);
            this.pnlTopDecoration.Name = "pnlTopDecoration";
            this.pnlTopDecoration.Size = new Size(684, 1);
            this.pnlTopDecoration.TabIndex = 10;
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = Color.FromArgb(156, 156, 156);
            this.pnlBottom.Controls.Add(this.btnCollapseAll);
            this.pnlBottom.Controls.Add(this.btnExpandAll);
            this.pnlBottom.Controls.Add(this.btnClose);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Location = new Point(0, 517);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new Size(804, 35);
            this.pnlBottom.TabIndex = 11;
            // 
            // btnCollapseAll
            // 
            this.btnCollapseAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCollapseAll.ButtonText = "Collapse all";
            this.btnCollapseAll.Location = new Point(682, 9);
            this.btnCollapseAll.Name = "btnCollapseAll";
            this.btnCollapseAll.Size = new Size(110, 19);
            this.btnCollapseAll.TabIndex = 17;
            this.btnCollapseAll.Click += new EventHandler(this.btnCollapseAll_Click);
            // 
            // btnExpandAll
            // 
            this.btnExpandAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnExpandAll.ButtonText = "Expand all";
            this.btnExpandAll.Location = new Point(566, 9);
            this.btnExpandAll.Name = "btnExpandAll";
            this.btnExpandAll.Size = new Size(110, 19);
            this.btnExpandAll.TabIndex = 16;
            this.btnExpandAll.Click += new EventHandler(this.btnExpandAll_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnClose.ButtonText = "Close";
            this.btnClose.Location = new Point(12, 9);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(64, 19);
            this.btnClose.TabIndex = 15;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // cboPeriod
            // 
            this.cboPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPeriod.FormattingEnabled = true;
            this.cboPeriod.Items.AddRange(new object[] { "Day", "Week", "Month" });
            this.cboPeriod.Location = new Point(416, 93);
            this.cboPeriod.Name = "cboPeriod";
            this.cboPeriod.Size = new Size(167, 20);
            this.cboPeriod.TabIndex = 1;
            this.cboPeriod.SelectedIndexChanged += new EventHandler(this.cboPeriod_SelectedIndexChanged);
            // 
            // lblPeriod
            // 
            this.lblPeriod.Location = new Point(300, 96);
            this.lblPeriod.Name = "lblPeriod";
            this.lblPeriod.Size = new Size(110, 12);
            this.lblPeriod.TabIndex = 9;
            this.lblPeriod.Text = "&Period";
            // 
            // lblFindItem
            // 
            this.lblFindItem.Location = new Point(11, 96);
            this.lblFindItem.Name = "lblFindItem";
            this.lblFindItem.Size = new Size(110, 12);
            this.lblFindItem.TabIndex = 11;
            this.lblFindItem.Text = "&Find Item No.";
            // 
            // txtFindItem
            // 
            this.txtFindItem.BackColor = Color.FromArgb(255, 243, 156);
            this.txtFindItem.BorderStyle = BorderStyle.None;
            this.txtFindItem.Location = new Point(127, 96);
            this.txtFindItem.Name = "txtFindItem";
            this.txtFindItem.Size = new Size(167, 13);
            this.txtFindItem.TabIndex = 0;
            this.txtFindItem.TextChanged += new EventHandler(this.txtFindItem_TextChanged);
            // 
            // pnlBottomDecoration1
            // 
            this.pnlBottomDecoration1.BackColor = Color.FromArgb(255, 153, 0);
            this.pnlBottomDecoration1.Dock = DockStyle.Bottom;
            this.pnlBottomDecoration1.Location = new Point(0, 516);
            this.pnlBottomDecoration1.Name = "pnlBottomDecoration1";
            this.pnlBottomDecoration1.Size = new Size(804, 1);
            this.pnlBottomDecoration1.TabIndex = 12;
            // 
            // lblPlanningHorizon
            // 
            this.lblPlanningHorizon.AutoSize = true;
            this.lblPlanningHorizon.Font = new Font("Tahoma", 7.5F);
            this.lblPlanningHorizon.Location = new Point(12, 81);
            this.lblPlanningHorizon.Name = "lblPlanningHorizon";
            this.lblPlanningHorizon.Size = new Size(81, 12);
            this.lblPlanningHorizon.TabIndex = 13;
            this.lblPlanningHorizon.Text = "Planning horizon";
            // 
            // lblDateFromTo
            // 
            this.lblDateFromTo.AutoSize = true;
            this.lblDateFromTo.Font = new Font("Tahoma", 7.5F, FontStyle.Bold);
            this.lblDateFromTo.Location = new Point(124, 81);
            this.lblDateFromTo.Name = "lblDateFromTo";
            this.lblDateFromTo.Size = new Size(68, 12);
            this.lblDateFromTo.TabIndex = 14;
            this.lblDateFromTo.Text = "DateFormTo";
            // 
            // lblCalculatedAt
            // 
            this.lblCalculatedAt.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblCalculatedAt.Font = new Font("Tahoma", 7.5F);
            this.lblCalculatedAt.Location = new Point(598, 81);
            this.lblCalculatedAt.Name = "lblCalculatedAt";
            this.lblCalculatedAt.Size = new Size(105, 12);
            this.lblCalculatedAt.TabIndex = 15;
            this.lblCalculatedAt.Text = "Calculated at:";
            // 
            // lblCalculataionDate
            // 
            this.lblCalculataionDate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblCalculataionDate.Font = new Font("Tahoma", 7.5F);
            this.lblCalculataionDate.Location = new Point(709, 81);
            this.lblCalculataionDate.Name = "lblCalculataionDate";
            this.lblCalculataionDate.Size = new Size(76, 12);
            this.lblCalculataionDate.TabIndex = 16;
            this.lblCalculataionDate.Text = "1978.12.20";
            this.lblCalculataionDate.TextAlign = ContentAlignment.TopRight;
            // 
            // gridImageList
            // 
            this.gridImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("gridImageList.ImageStream")));
            this.gridImageList.TransparentColor = Color.Transparent;
            this.gridImageList.Images.SetKeyName(0, "Collapsed.png");
            this.gridImageList.Images.SetKeyName(1, "Expanded.png");
            this.gridImageList.Images.SetKeyName(2, "Null.png");
            this.gridImageList.Images.SetKeyName(3, "YellowArrow.png");
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new ToolStripItem[] { this.cmCopy, this.cmCheck, this.cmTrace, this.cmMaterialAccount });
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new Size(166, 114);
            // 
            // cmCopy
            // 
            this.cmCopy.Image = global::ValmeTor.Properties.Resources.CopyHS;
            this.cmCopy.Name = "cmCopy";
            this.cmCopy.Size = new Size(165, 22);
            this.cmCopy.Text = "Copy";
            this.cmCopy.Click += new EventHandler(this.cmCopy_Click);
            // 
            // cmCheck
            // 
            this.cmCheck.Image = global::ValmeTor.Properties.Resources.CheckGrammarHS;
            this.cmCheck.Name = "cmCheck";
            this.cmCheck.Size = new Size(165, 22);
            this.cmCheck.Text = "Check";
            this.cmCheck.Click += new EventHandler(this.cmCheck_Click);
            // 
            // cmTrace
            // 
            this.cmTrace.Image = global::ValmeTor.Properties.Resources.FindHS;
            this.cmTrace.Name = "cmTrace";
            this.cmTrace.Size = new Size(165, 22);
            this.cmTrace.Text = "Trace";
            // 
            // cmMaterialAccount
            // 
            this.cmMaterialAccount.Name = "cmMaterialAccount";
            this.cmMaterialAccount.Size = new Size(165, 22);
            this.cmMaterialAccount.Text = "Material Account";
            this.cmMaterialAccount.Click += new EventHandler(this.cmMaterialAccount_Click);
            // 
            // pnlTop
            // 
            this.pnlTop.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlTop.BackColor = Color.FromArgb(132, 173, 198);
            this.pnlTop.Controls.Add(this.lblLegend);
            this.pnlTop.Controls.Add(this.lblMRPResults);
            this.pnlTop.Location = new Point(121, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new Size(684, 56);
            this.pnlTop.TabIndex = 9;
            // 
            // lblLegend
            // 
            this.lblLegend.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblLegend.BackColor = Color.Transparent;
            this.lblLegend.Location = new Point(3, 20);
            this.lblLegend.Name = "lblLegend";
            this.lblLegend.Size = new Size(678, 29);
            this.lblLegend.TabIndex = 1;
            this.lblLegend.Text = "Legend";
            // 
            // lblMRPResults
            // 
            this.lblMRPResults.AutoSize = true;
            this.lblMRPResults.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.lblMRPResults.ForeColor = Color.White;
            this.lblMRPResults.Location = new Point(3, 8);
            this.lblMRPResults.Name = "lblMRPResults";
            this.lblMRPResults.Size = new Size(77, 13);
            this.lblMRPResults.TabIndex = 0;
            this.lblMRPResults.Text = "MRP Results";
            // 
            // picMRPLogo
            // 
            this.picMRPLogo.Image = global::ValmeTor.Properties.Resources.MRP;
            this.picMRPLogo.Location = new Point(0, 0);
            this.picMRPLogo.Name = "picMRPLogo";
            this.picMRPLogo.Size = new Size(121, 78);
            this.picMRPLogo.TabIndex = 8;
            this.picMRPLogo.TabStop = false;
            // 
            // pnlBottomDecoration2
            // 
            this.pnlBottomDecoration2.BackColor = Color.FromArgb(177, 188, 204);
            this.pnlBottomDecoration2.Dock = DockStyle.Bottom;
            this.pnlBottomDecoration2.Location = new Point(0, 515);
            this.pnlBottomDecoration2.Name = "pnlBottomDecoration2";
            this.pnlBottomDecoration2.Size = new Size(804, 1);
            this.pnlBottomDecoration2.TabIndex = 18;
            this.pnlBottomDecoration2.Visible = false;
            // 
            // chkDisplayAfterMRP
            // 
            this.chkDisplayAfterMRP.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.chkDisplayAfterMRP.Checked = true;
            this.chkDisplayAfterMRP.CheckState = CheckState.Checked;
            this.chkDisplayAfterMRP.Location = new Point(600, 96);
            this.chkDisplayAfterMRP.Name = "chkDisplayAfterMRP";
            this.chkDisplayAfterMRP.Size = new Size(185, 16);
            this.chkDisplayAfterMRP.TabIndex = 19;
            this.chkDisplayAfterMRP.Text = "Display after MRP";
            this.chkDisplayAfterMRP.UseVisualStyleBackColor = true;
            this.chkDisplayAfterMRP.CheckedChanged += new EventHandler(this.chkDisplayAfterMRP_CheckedChanged);
            // 
            // WinFrm_MRPResults
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(222, 223, 206);
            this.ClientSize = new Size(804, 552);
            this.Controls.Add(this.chkDisplayAfterMRP);
            this.Controls.Add(this.pnlBottomDecoration2);
            this.Controls.Add(this.lblPeriod);
            this.Controls.Add(this.cboPeriod);
            this.Controls.Add(this.lblDateFromTo);
            this.Controls.Add(this.lblCalculataionDate);
            this.Controls.Add(this.lblFindItem);
            this.Controls.Add(this.lblCalculatedAt);
            this.Controls.Add(this.txtFindItem);
            this.Controls.Add(this.lblPlanningHorizon);
            this.Controls.Add(this.pnlBottomDecoration1);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlTopDecoration);
            this.Controls.Add(this.picMRPLogo);
            this.Controls.Add(this.dataGrid);
            this.Font = new Font("Tahoma", 7.5F);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(820, 590);
            this.Name = "WinFrm_MRPResults";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Fensanix Manufacturing MRP Results";
            this.FormClosing += new FormClosingEventHandler(this.WinFrm_MRPResults_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.pnlBottom.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMRPLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
