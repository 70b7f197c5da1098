/*
 * Shows MRP results in a read-only grid where each item takes a bold item row followed by hidden
 * detail rows for initial stock, receipts, gross requirements and final stock, with one column per
 * day, week or month. Initialize builds the nested WFMRPResultsGridUI and then selects a period,
 * which fires cboPeriod_SelectedIndexChanged and so Run, CollectErrorIDs and Draw. Every detail
 * row keeps its item row in Tag, and expand, collapse, sorting, find, painting and the context
 * menu all tell item rows from detail rows by that Tag. The grid UI also keeps per-column
 * quantities so the display-after-MRP box can rewrite cell values without rebuilding the grid.
 */
namespace ValmeTor.BxPPSForms
{
    using BxLib;
    using BxLibCore;
    using global::ValmeTor.BusinessServiceFramework;
    using global::ValmeTor.BusinessServiceFramework.MRP;
    using BxPPSDataSets;
    using BxPPSLocalization;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Windows.Forms;

    /// <summary>
    /// User control that hosts the results grid and handles its UI events, while the nested grid UI
    /// owns column and row construction and the numbers behind the cells.
    /// </summary>
    public class UC_MRPResult : TxUserControl
    {
        /// <summary>
        /// Created in Initialize only when a BxPPSMRPStatistics object is passed in.
        /// </summary>
        protected UC_MRPResult.WFMRPResultsGridUI myGridUI = null;
        protected BxPPSMRPStatistics myMRPStatistics = null;
        /// <summary>
        /// Header brushes and pen made in Initialize and disposed in UC_MRPResult_Disposed; the
        /// gradients span 18 pixels, the row height InitializeRow sets.
        /// </summary>
        protected Brush myHeaderBrush;
        protected Brush myHeaderBrushSelected;
        protected Pen myHeaderPen;
        /// <summary>
        /// Row and column of the last right-clicked cell, read by the context menu handlers;
        /// cmCopy_Click sets the row to -1, after which the menu handlers return until the next
        /// right-click.
        /// </summary>
        protected int myContextRow;
        protected int myContextColumn;
        private Panel pnlTop;
        private Label lblLegend;
        private Label lblMRPResults;
        private Panel pnlTopDecoration;
        private PictureBox picMRPLogo;
        private CheckBox chkDisplayAfterMRP;
        private Label lblPeriod;
        private ComboBox cboPeriod;
        private Label lblDateFromTo;
        private Label lblCalculataionDate;
        private Label lblFindItem;
        private Label lblCalculatedAt;
        private TextBox txtFindItem;
        private Label lblPlanningHorizon;
        private Panel pnlBottomDecoration2;
        private Panel pnlBottomDecoration1;
        private Panel pnlBottom;
        private TxWinButton btnCollapseAll;
        private TxWinButton btnExpandAll;
        private TxWinButton btnClose;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem cmCopy;
        private ToolStripMenuItem cmCheck;
        private ToolStripMenuItem cmTrace;
        private ToolStripMenuItem cmMaterialAccount;
        private ImageList gridImageList;
        private DataGridView dataGrid;
        protected ValmeTor App { get { return (ValmeTor)this.myApp; } }
        /// <summary>
        /// The combo's index is cast straight to the enum, so its items must stay in the enum's
        /// order; Initialize writes each localized name at its enum value's index.
        /// </summary>
        protected MRPResultsGridUIBase.TimePeriodEnum Period { get { return (MRPResultsGridUIBase.TimePeriodEnum)this.cboPeriod.SelectedIndex; } }
        private System.ComponentModel.IContainer components = null;

        public UC_MRPResult()
        {
        }

        public UC_MRPResult(BxApplication app, BxFormUI parentForm)
            : base(app, parentForm)
        {
        }

        /// <summary>
        /// Builds the designer controls and hooks Disposed so the grid UI and the drawing objects
        /// are released together with the control.
        /// </summary>
        protected override void InitializeControls()
        {
            this.InitializeComponent();
            this.Disposed += UC_MRPResult_Disposed;
        }

        /// <summary>
        /// Releases the grid UI's base data and clears its collections, then disposes the brushes
        /// and pen that Initialize created.
        /// </summary>
        void UC_MRPResult_Disposed(object sender, EventArgs e)
        {
            this.myGridUI.Release();
            this.myGridUI.ReleaseResources();
            this.myHeaderBrush.Dispose();
            this.myHeaderBrushSelected.Dispose();
            this.myHeaderPen.Dispose();
        }

        /// <summary>
        /// Takes the statistics from param (any other type leaves them null), builds the header
        /// brushes, localizes the texts, styles the grid and, when statistics exist, creates the
        /// grid UI and picks a period, and that selection draws the grid.
        /// </summary>
        public override void Initialize(object param)
        {
            this.myMRPStatistics = param as BxPPSMRPStatistics;
            this.myHeaderBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, 18), GetColorByType(TxColorType.BasicColumnEnd), GetColorByType(TxColorType.BasicColumn));
            // The selected-header gradient runs from the base color raised by 12 to the base
            // lowered by 70 per channel, clamped to 0..255: a channel of 200 gives 212 to 130, one
            // of 250 tops out at 255, one of 50 bottoms out at 0.
            Color color1 = GetColorByType(TxColorType.BasicColumnSelected);
            this.myHeaderBrushSelected = new LinearGradientBrush(new Point(0, 0), new Point(0, 18),
                                        Color.FromArgb(Math.Min(255, color1.R + 12), Math.Min(255, color1.G + 12), Math.Min(255, color1.B + 12)),
                                        Color.FromArgb(Math.Max(0, color1.R - 70), Math.Max(0, color1.G - 70), Math.Max(0, color1.B - 70)
                                        ));
            this.myHeaderPen = new Pen(GetColorByType(TxColorType.BasicColumnEnd));

            // Switches the culture before the localized strings below are read.
            this.App.ChangeCultureInfo();
            this.Text = L.BXMRPResults;
            this.lblCalculatedAt.Text = L.CalculatedAt;
            this.lblFindItem.Text = L.FindItem;
            this.lblMRPResults.Text = L.MRPResults;
            this.lblPeriod.Text = L.Period;
            this.lblPlanningHorizon.Text = L.PlanningHorizon;

            this.btnClose.ButtonText = L.Close;
            this.btnCollapseAll.ButtonText = L.CollapseAll;
            this.btnExpandAll.ButtonText = L.ExpandAll;
            // Replaces the designer's Day, Week and Month texts in place, each at its enum value's
            // index.
            this.cboPeriod.Items[(int)MRPResultsGridUIBase.TimePeriodEnum.Day] = L.Day;
            this.cboPeriod.Items[(int)MRPResultsGridUIBase.TimePeriodEnum.Week] = L.Week;
            this.cboPeriod.Items[(int)MRPResultsGridUIBase.TimePeriodEnum.Month] = L.Month;

            this.cmCheck.Text = L.Check;
            this.cmCopy.Text = L.Copy;
            this.cmTrace.Text = L.Trace;
            // The trace item stays hidden; right-clicking a data cell already calls
            // ShowOrUpdateTraceWindow in dataGrid_CellMouseClick.
            this.cmTrace.Visible = false;
            this.cmMaterialAccount.Text = L.MaterialAccount;

            this.chkDisplayAfterMRP.Text = L.DisplayAfterMRP;


            // Auto-sizing is off so the fixed column widths from DrawGrid and the 18-pixel rows
            // stay as set.
            this.dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            this.dataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;

            // Theme colors replace the colors of the designer's default cell style.
            this.dataGrid.DefaultCellStyle.ForeColor = GetColorByType(TxColorType.WindowIsReadonly);
            this.dataGrid.DefaultCellStyle.BackColor = GetColorByType(TxColorType.WindowIsReadonlyBackground);
            this.dataGrid.DefaultCellStyle.SelectionBackColor = GetColorByType(TxColorType.BasicColumnSelected);
            this.dataGrid.DefaultCellStyle.SelectionForeColor = GetColorByType(TxColorType.BasicDecorationElementLabel);
            this.dataGrid.GridColor = GetColorByType(TxColorType.DetailShadow);

            if (this.myMRPStatistics != null)
            {
                // The grid UI gets the same grid and image list this control handles events for,
                // so both sides work on the same rows and images.
                this.myGridUI = new WFMRPResultsGridUI(this.App, this.myMRPStatistics, this.dataGrid, this.gridImageList);
                // The calculation time falls back to the application's current time when the
                // statistics carry no parameters.
                this.lblCalculataionDate.Text = this.App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(this.myMRPStatistics.Parameters != null ?
                                                                                                                  this.myMRPStatistics.Parameters.DateNow :
                                                                                                                  this.App.GetDateTimeNow());
                // Shows the planning horizon as the from date, a dash and the to date.
                this.lblDateFromTo.Text = this.App.ServiceManager.OpenBxSBOValueFormater().DateToString(this.myMRPStatistics.Parameters.FromDate) + " - " + this.App.ServiceManager.OpenBxSBOValueFormater().DateToString(this.myMRPStatistics.Parameters.ToDate);
            }

            this.lblLegend.Text = L.MRPResultLegend;

            // The flat skin swaps the logo, the header panel image and several colors; other skins
            // keep the designer look.
            if (this.myColorSkin == TxColorSkin.Flat)
            {
                this.dataGrid.BackgroundColor = Color.FromArgb(208, 214, 220);
                this.picMRPLogo.Image = global::ValmeTor.Properties.Resources.MRP88;
                this.pnlTop.Height = 78;
                this.pnlTop.BackgroundImage = global::ValmeTor.Properties.Resources.MRP88Panel;
                this.pnlTopDecoration.Visible = false;
                this.pnlBottom.BackColor = Color.FromArgb(234, 241, 246);
                this.pnlBottomDecoration1.BackColor = Color.White;
                this.pnlTopDecoration.Visible = false;
                this.pnlBottomDecoration2.Visible = true;
                this.lblMRPResults.ForeColor = Color.Black;
                this.lblMRPResults.BackColor = Color.Transparent;
            }

            if (this.myMRPStatistics != null)
            {
                // Setting SelectedIndex fires cboPeriod_SelectedIndexChanged, which draws the
                // grid; only Day grouping selects Day, every other grouping starts in Week, and
                // the user can still pick Month.
                if (this.myMRPStatistics.Parameters.GroupDataIntoPeriodsOf == BxPPSDataSet.VVMRPScenarioTimePeriodEnum.Day)
                    this.cboPeriod.SelectedIndex = (int)MRPResultsGridUIBase.TimePeriodEnum.Day;
                else
                    this.cboPeriod.SelectedIndex = (int)MRPResultsGridUIBase.TimePeriodEnum.Week;
            }
        }

        /// <summary>
        /// Draws the grid for a period behind a wait cursor and a two-step progress bar, with
        /// layout suspended while rows are built. The finally block restores the cursor, resumes
        /// layout and stops the progress bar even when drawing throws. Does nothing while no grid
        /// UI exists.
        /// </summary>
        public void Run(MRPResultsGridUIBase.TimePeriodEnum period)
        {
            if (this.myGridUI != null)
            {
                Cursor originalCursor = this.Cursor;
                this.Cursor = Cursors.WaitCursor;
                this.dataGrid.SuspendLayout();

                this.App.StartProgressBar(L.LoadingData, 2);
                try
                {
                    this.myGridUI.CollectErrorIDs();
                    this.myGridUI.Draw(period);
                }
                finally
                {
                    this.Cursor = originalCursor;
                    dataGrid.ResumeLayout(true);
                    this.App.StopProgressBar();
                }
            }
        }

        /// <summary>
        /// Redraws with the period currently selected in the combo box.
        /// </summary>
        public void DrawGrid()
        {
            this.Run(this.Period);
        }

        private void dataGrid_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {

        }

        /// <summary>
        /// Shows every detail row and sets each item row's expander image to Expanded; rows are
        /// told apart by Tag, which is set only on detail rows.
        /// </summary>
        private void btnExpandAll_Click(object sender, EventArgs e)
        {
            Cursor originalCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                foreach (DataGridViewRow row in this.dataGrid.Rows)
                {
                    if (row.Tag != null)
                        row.Visible = true;
                    else
                        ((DataGridViewImageCell)row.Cells[0]).Value = this.gridImageList.Images[(int)MRPResultsGridUIBase.ExpandImageIndex.Expanded];
                }
            }
            finally
            {
                this.Cursor = originalCursor;
            }
        }

        /// <summary>
        /// Counterpart of btnExpandAll_Click: hides every detail row and sets each item row's
        /// expander image to Hidden.
        /// </summary>
        private void btnCollapseAll_Click(object sender, EventArgs e)
        {
            Cursor originalCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                foreach (DataGridViewRow row in this.dataGrid.Rows)
                {
                    if (row.Tag != null)
                        row.Visible = false;
                    else
                        ((DataGridViewImageCell)row.Cells[0]).Value = this.gridImageList.Images[(int)MRPResultsGridUIBase.ExpandImageIndex.Hidden];
                }
            }
            finally
            {
                this.Cursor = originalCursor;
            }
        }

        /// <summary>
        /// Builds the last part of a sort key: 0 for an item row, and for a detail row 1, 2, 3 or 4
        /// by the first character of its row-type label (space, plus, minus, anything else). In
        /// descending order the number becomes 4 minus itself; since the grid reverses the
        /// comparison in that order, the item row (then 4) still sorts before its detail rows and
        /// the detail rows keep their ascending order.
        /// </summary>
        protected string LineIndex(DataGridViewRow row)
        {
            int result = 0;
            if (row.Tag != null)
            {
                string s = row.Cells[1].Value.ToString();
                if (s.StartsWith(" "))
                    result = 1;
                else if (s.StartsWith("+"))
                    result = 2;
                else if (s.StartsWith("-"))
                    result = 3;
                else
                    result = 4;
            }

            if (this.dataGrid.SortOrder == SortOrder.Descending)
                result = 4 - result;

            return "$#$" + result;
        }

        /// <summary>
        /// Marks the event handled so the grid uses this result instead of its own comparison. Rows
        /// of different items order by the item row's value in the sorted column, then by item
        /// code; rows of one item share that prefix and order by LineIndex. DrawGrid makes only the
        /// code and description columns sortable.
        /// </summary>
        private void dataGrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            DataGridViewRow row1 = this.dataGrid.Rows[e.RowIndex1];
            DataGridViewRow row2 = this.dataGrid.Rows[e.RowIndex2];

            // Detail rows sort by their item row's value in the sorted column and its item code,
            // so a whole block moves together. Example: the item row "A100" becomes
            // "A100$#$A100$#$0" and its detail rows become "A100$#$A100$#$1" and up.
            DataGridViewRow parent1 = row1.Tag == null ? row1 : (DataGridViewRow)row1.Tag;
            DataGridViewRow parent2 = row2.Tag == null ? row2 : (DataGridViewRow)row2.Tag;
            string value1 = BxCoreUtility.ToString(parent1.Cells[e.Column.Index].Value) + "$#$" + BxCoreUtility.ToString(parent1.Cells[WFMRPResultsGridUI.COL_ItemCode].Value) + LineIndex(row1);
            string value2 = BxCoreUtility.ToString(parent2.Cells[e.Column.Index].Value) + "$#$" + BxCoreUtility.ToString(parent2.Cells[WFMRPResultsGridUI.COL_ItemCode].Value) + LineIndex(row2);
            e.SortResult = string.Compare(value1, value2);
            e.Handled = true;
        }

        /// <summary>
        /// Selects and scrolls to the first item row, in the grid's current order, whose code
        /// starts with the typed text, ignoring case; detail rows are skipped. An empty box matches
        /// the first item row, since every string starts with the empty string, and text matching
        /// no item leaves the selection as it was.
        /// </summary>
        private void txtFindItem_TextChanged(object sender, EventArgs e)
        {
            Cursor originalCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                foreach (DataGridViewRow row in this.dataGrid.Rows)
                {
                    if (row.Tag == null && row.Cells[1].Value.ToString().StartsWith(this.txtFindItem.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        // Clears any current selection before the match is selected.
                        while (this.dataGrid.SelectedRows.Count != 0)
                        {
                            this.dataGrid.SelectedRows[0].Selected = false;
                        }
                        row.Selected = true;
                        // Scrolling makes the matched row's expander cell the first one shown.
                        dataGrid.FirstDisplayedCell = row.Cells[0];
                        break;
                    }
                }
            }
            finally
            {
                this.Cursor = originalCursor;
            }
        }

        /// <summary>
        /// Asks for confirmation with No as the default button and closes only on Yes.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, L.DoYouReallyWantToCloseThisForm, L.MRPResults, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                this.Close();
        }

        /// <summary>
        /// Each period change rebuilds the grid with the values InitializeRow writes; when the
        /// display-after-MRP box is unchecked, ReInitializeRows then rewrites the stock and receipt
        /// cells with recommendations taken out.
        /// </summary>
        private void cboPeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Run(this.Period);
            if (!chkDisplayAfterMRP.Checked)
                this.myGridUI.ReInitializeRows();
        }

        /// <summary>
        /// A click on the expander column of an item row toggles its block: if the row below is
        /// visible, the following ResultLine.RowCount - 1 rows are hidden and the image set to
        /// Hidden, otherwise they are shown and set to Expanded. The block must directly follow its
        /// item row, which holds in draw order and after a sort through SortCompare, since that
        /// keeps blocks together.
        /// </summary>
        private void dataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0 && dataGrid.Rows[e.RowIndex].Tag == null)
            {
                if (dataGrid.Rows[e.RowIndex + 1].Visible)
                {
                    ((DataGridViewImageCell)dataGrid.Rows[e.RowIndex].Cells[0]).Value = gridImageList.Images[(int)MRPResultsGridUIBase.ExpandImageIndex.Hidden];
                    for (int i = 1; i < (int)MRPResultsGridUIBase.ResultLine.RowCount; i++)
                    {
                        dataGrid.Rows[e.RowIndex + i].Visible = false;
                    }
                }
                else
                {
                    ((DataGridViewImageCell)dataGrid.Rows[e.RowIndex].Cells[0]).Value = gridImageList.Images[(int)MRPResultsGridUIBase.ExpandImageIndex.Expanded];
                    for (int i = 1; i < (int)MRPResultsGridUIBase.ResultLine.RowCount; i++)
                    {
                        dataGrid.Rows[e.RowIndex + i].Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Custom painting: header cells get a vertical gradient and a right border line; data
        /// cells holding CellUserData and a value get a gradient, lighter and darker shades of the
        /// selection color when the row is selected; item-code cells of item rows get a yellow
        /// arrow before the code. Whatever is not marked Handled is painted by the grid as usual.
        /// </summary>
        private void dataGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                // Built per header cell so the gradient spans that cell's own top and bottom.
                LinearGradientBrush brush = new LinearGradientBrush(new Point(0, e.CellBounds.Top), new Point(0, e.CellBounds.Bottom), GetColorByType(TxColorType.BasicColumnEnd), GetColorByType(TxColorType.BasicColumn));
                try
                {
                    e.Graphics.FillRectangle(brush, e.CellBounds);
                    // Right - 1 keeps the separator line inside the cell bounds.
                    e.Graphics.DrawLine(this.myHeaderPen, new Point(e.CellBounds.Right - 1, e.CellBounds.Top), new Point(e.CellBounds.Right - 1, e.CellBounds.Bottom));
                    e.PaintContent(e.ClipBounds);
                    e.Handled = true;
                }
                finally
                {
                    if (brush != null)
                        ((IDisposable)brush).Dispose();
                }
            }
            else
            {
                if (dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag is MRPResultsGridUIBase.CellUserData && (!BxCoreUtility.IsEmpty(e.Value)))
                {
                    if (!dataGrid.Rows[e.RowIndex].Selected)
                    {
                        e.PaintBackground(e.CellBounds, false);
                        using (LinearGradientBrush lginBrush = new LinearGradientBrush(new Point(0, e.CellBounds.Top), new Point(0, e.CellBounds.Bottom), GetColorByType(TxColorType.BasicColumnEnd), GetColorByType(TxColorType.BasicColumn)))
                        {
                            // Width and height minus one leave a one-pixel strip at the right and
                            // bottom edges unfilled.
                            e.Graphics.FillRectangle(lginBrush, new Rectangle(e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width - 1, e.CellBounds.Height - 1));
                        }
                        e.PaintContent(e.ClipBounds);
                        e.Handled = true;
                    }
                    else
                    {
                        e.PaintBackground(e.ClipBounds, false);
                        Color baseColor = GetColorByType(TxColorType.BasicColumnSelected);
                        // Uses the same clamped +12 / -70 shift as the selected header brush built
                        // in Initialize.
                        using (LinearGradientBrush lginBrush = new LinearGradientBrush(new Point(0, e.CellBounds.Top),
                                                                                       new Point(0, e.CellBounds.Bottom),
                                                                                       Color.FromArgb(Math.Min(255, baseColor.R + 12), Math.Min(255, baseColor.G + 12), Math.Min(255, baseColor.B + 12)),
                                                                                       Color.FromArgb(Math.Max(0, baseColor.R - 70), Math.Max(0, baseColor.G - 70), Math.Max(0, baseColor.B - 70))
                                                                                       ))
                        {
                            e.Graphics.FillRectangle(lginBrush, new Rectangle(e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width - 1, e.CellBounds.Height - 1));
                        }
                        e.PaintContent(e.ClipBounds);
                        e.Handled = true;
                    }
                }

                // A highlighted cell skips the item-code arrow painting below.
                if (this.myGridUI.HiglhightedCells.Contains(dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex]))
                {
                }
                else if (e.ColumnIndex == 1 && dataGrid.Rows[e.RowIndex].Tag == null)
                {
                    // Empty item codes fall through to the grid's default painting.
                    if (e.Value != null && e.Value.ToString() != "")
                    {
                        e.PaintBackground(e.ClipBounds, dataGrid.Rows[e.RowIndex].Selected);

                        // The arrow sits 2 pixels in and is centered vertically; the text starts
                        // one pixel after the arrow's width, the same bound
                        // dataGrid_CellMouseClick uses to tell an arrow click apart.
                        e.Graphics.DrawImage(global::ValmeTor.Properties.Resources.YellowArrow,
                                             e.CellBounds.X + 2,
                                             e.CellBounds.Y + (e.CellBounds.Height - global::ValmeTor.Properties.Resources.YellowArrow.Height) / 2);

                        // The measured text height is used to center the string vertically in the
                        // cell.
                        SizeF size = e.Graphics.MeasureString(e.Value.ToString(), e.CellStyle.Font);

                        int arrowWidth = global::ValmeTor.Properties.Resources.YellowArrow.Width + 1;

                        e.Graphics.DrawString(e.Value.ToString(),
                                              e.CellStyle.Font,
                                              Brushes.Black,
                                              (RectangleF)new Rectangle(e.CellBounds.Left + arrowWidth,
                                                                        e.CellBounds.Top + (e.CellBounds.Height - (int)size.Height) / 2,
                                                                        e.CellBounds.Width - arrowWidth,
                                                                        (int)size.Height));
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores header clicks, records the cell for the context menu on right-click, then acts
        /// on the cell: a data cell with CellUserData and a value opens the detail form on
        /// left-click or the trace window on right-click, and a click on the arrow part of an
        /// item-code cell opens the items form for that code. Errors go to App.HandleException; an
        /// error in the data-cell branch also ends the handler.
        /// </summary>
        private void dataGrid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
                return;

            if (e.Button == MouseButtons.Right)
            {
                myContextRow = e.RowIndex;
                myContextColumn = e.ColumnIndex;
            }

            MRPResultsGridUIBase.CellUserData cellData = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as MRPResultsGridUIBase.CellUserData;
            if (cellData != null && !BxCoreUtility.IsEmpty(dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value))
            {
                try
                {
                    App.ChangeCultureInfo();
                    if (e.Button == MouseButtons.Left)
                    {
                        App.ServiceManager.UIFactory.NewFrm_MPRResultsDetail(cellData, this.myMRPStatistics.ItemDescriptionsDict, this.myMRPStatistics.ErrorLog, this.myGridUI.ProdOrderErrorDocEntries, myMRPStatistics.GetAllLogEntries(), this.myGridUI, this.chkDisplayAfterMRP.Checked);
                    }
                    else if (e.Button == MouseButtons.Right)
                    {
                        this.myGridUI.ShowOrUpdateTraceWindow(cellData);
                    }
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                    return;
                }
            }

            if (e.ColumnIndex == 1 && dataGrid.Rows[e.RowIndex].Tag == null)
            {
                try
                {
                    App.ChangeCultureInfo();
                    // Only clicks from the cell's left edge up to the arrow's width plus one pixel
                    // count; clicks on the code text itself do nothing here.
                    if (e.Location.X < dataGrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true).Left + global::ValmeTor.Properties.Resources.YellowArrow.Width + 1)
                    {
                        this.App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Items, null, dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
                    }
                }
                catch (Exception ex)
                {
                    App.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Copies the right-clicked cell's value, or an empty string for null, with copy set so it
        /// stays on the clipboard after the application exits, then clears the remembered row.
        /// </summary>
        private void cmCopy_Click(object sender, EventArgs e)
        {
            if (myContextRow < 0)
                return;

            Clipboard.SetDataObject(dataGrid.Rows[myContextRow].Cells[myContextColumn].Value == null ? "" : dataGrid.Rows[myContextRow].Cells[myContextColumn].Value, true);

            myContextRow = -1;
        }

        /// <summary>
        /// Toggles a green background on the right-clicked item row; detail rows, whose Tag holds
        /// their item row, are left alone. A second check on a green row restores the grid's
        /// default back color.
        /// </summary>
        private void cmCheck_Click(object sender, EventArgs e)
        {
            if (myContextRow < 0)
                return;

            if (dataGrid.Rows[myContextRow] != null &&
                dataGrid.Rows[myContextRow].Tag is DataGridViewRow)
            {
                return;
            }

            if (Equals(dataGrid.Rows[myContextRow].DefaultCellStyle.BackColor, Color.Green))
            {
                dataGrid.Rows[myContextRow].DefaultCellStyle.BackColor = dataGrid.DefaultCellStyle.BackColor;
            }
            else
                dataGrid.Rows[myContextRow].DefaultCellStyle.BackColor = Color.Green;
        }

        /// <summary>
        /// A right-click on a cell records it and opens the context menu at the pointer;
        /// right-clicks on headers or empty space open nothing from this handler.
        /// </summary>
        private void dataGrid_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                DataGridView.HitTestInfo hittest = dataGrid.HitTest(e.X, e.Y);
                if (hittest.Type == DataGridViewHitTestType.Cell && hittest.ColumnIndex >= 0 && hittest.RowIndex >= 0)
                {
                    myContextRow = hittest.RowIndex;
                    myContextColumn = hittest.ColumnIndex;
                    this.contextMenu.Show(this.dataGrid, new Point(e.X, e.Y));
                }
            }
        }

        /// <summary>
        /// Asks for confirmation and cancels the closing when the answer is No.
        /// </summary>
        private void WinFrm_MRPResults_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (MessageBox.Show(this, L.DoYouReallyWantToCloseThisForm, L.MRPResults, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Rewrites the stock and receipt cells in the mode the box now shows; no redraw is needed
        /// since the grid UI kept the numbers.
        /// </summary>
        private void chkDisplayAfterMRP_CheckedChanged(object sender, EventArgs e)
        {
            this.myGridUI.ReInitializeRows();
        }

        /// <summary>
        /// Resolves the right-clicked row to its item row through Tag, collects that item's
        /// recommendations and opens the material account form over the scenario's from and to
        /// dates with them.
        /// </summary>
        private void cmMaterialAccount_Click(object sender, EventArgs e)
        {
            if (myContextRow < 0)
                return;

            DataGridViewRow row = dataGrid.Rows[myContextRow].Tag == null ? dataGrid.Rows[myContextRow] : (DataGridViewRow)dataGrid.Rows[myContextRow].Tag;

            string itemCode = row.Cells[1].Value.ToString();
            List<SResPlan> recommendations = this.myGridUI.GetRecommendationsForRow(itemCode);

            this.App.ServiceManager.UIFactory.NewFrm_MaterialAccount(itemCode,
                                                                     this.myMRPStatistics.Parameters.FromDate,
                                                                     this.myMRPStatistics.Parameters.ToDate,
                                                                     true,
                                                                     this.myMRPStatistics.Parameters.ScenarioID,
                                                                     recommendations);
        }

        /// <summary>
        /// Disposes the components created on this container, the context menu and the image list
        /// among them, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates the panels, labels, combo box, buttons, context menu, image
        /// list and grid, sets their positions and wires their events; Initialize later overrides
        /// texts and colors.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UC_MRPResult));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.pnlTop = new Panel();
            this.lblLegend = new Label();
            this.lblMRPResults = new Label();
            this.pnlTopDecoration = new Panel();
            this.chkDisplayAfterMRP = new CheckBox();
            this.lblPeriod = new Label();
            this.cboPeriod = new ComboBox();
            this.lblDateFromTo = new Label();
            this.lblCalculataionDate = new Label();
            this.lblFindItem = new Label();
            this.lblCalculatedAt = new Label();
            this.txtFindItem = new TextBox();
            this.lblPlanningHorizon = new Label();
            this.pnlBottomDecoration2 = new Panel();
            this.pnlBottomDecoration1 = new Panel();
            this.pnlBottom = new Panel();
            this.btnCollapseAll = new TxWinButton();
            this.btnExpandAll = new TxWinButton();
            this.btnClose = new TxWinButton();
            this.contextMenu = new ContextMenuStrip(this.components);
            this.cmCopy = new ToolStripMenuItem();
            this.cmCheck = new ToolStripMenuItem();
            this.cmTrace = new ToolStripMenuItem();
            this.cmMaterialAccount = new ToolStripMenuItem();
            this.gridImageList = new ImageList(this.components);
            this.picMRPLogo = new PictureBox();
            this.dataGrid = new DataGridView();
            this.pnlTop.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMRPLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlTop.BackColor = Color.FromArgb(132, 173, 198);
            this.pnlTop.Controls.Add(this.lblLegend);
            this.pnlTop.Controls.Add(this.lblMRPResults);
            this.pnlTop.Location = new Point(121, 0);
            this.pnlTop.Margin = new Padding(2, 4, 2, 4);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new Size(779, 56);
            this.pnlTop.TabIndex = 12;
            // 
            // lblLegend
            // 
            this.lblLegend.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblLegend.BackColor = Color.Transparent;
            this.lblLegend.Location = new Point(2, 19);
            this.lblLegend.Margin = new Padding(2, 0, 2, 0);
            this.lblLegend.Name = "lblLegend";
            this.lblLegend.Size = new Size(773, 28);
            this.lblLegend.TabIndex = 1;
            this.lblLegend.Text = "Legend";
            this.picMRPLogo.Image = global::ValmeTor.Properties.Resources.MRP;
            this.picMRPLogo.Location = new Point(0, 0);
            this.picMRPLogo.Margin = new Padding(2, 4, 2, 4);
            this.picMRPLogo.Name = "picMRPLogo";
            this.picMRPLogo.Size = new Size(157, 102);
            this.picMRPLogo.TabIndex = 11;
            this.picMRPLogo.TabStop = false;
            this.gridImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("gridImageList.ImageStream")));
            this.gridImageList.TransparentColor = Color.Transparent;
            this.gridImageList.Images.SetKeyName(0, "Collapsed.png");
            this.gridImageList.Images.SetKeyName(1, "Expanded.png");
            this.gridImageList.Images.SetKeyName(2, "Null.png");
            this.gridImageList.Images.SetKeyName(3, "YellowArrow.png");
            this.lblMRPResults.AutoSize = true;
            this.lblMRPResults.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.lblMRPResults.ForeColor = Color.White;
            this.lblMRPResults.Location = new Point(2, 7);
            this.lblMRPResults.Margin = new Padding(2, 0, 2, 0);
            this.lblMRPResults.Name = "lblMRPResults";
            this.lblMRPResults.Size = new Size(77, 13);
            this.lblMRPResults.TabIndex = 0;
            this.lblMRPResults.Text = "MRP Results";
            // 
            // pnlTopDecoration
            // 
            this.pnlTopDecoration.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlTopDecoration.BackColor = Color.FromArgb(255, 153, 0);
            this.pnlTopDecoration.Location = new Point(121, 56);
            this.pnlTopDecoration.Margin = new Padding(2, 4, 2, 4);
            this.pnlTopDecoration.Name = "pnlTopDecoration";
            this.pnlTopDecoration.Size = new Size(779, 1);
            this.pnlTopDecoration.TabIndex = 13;
            // 
            // chkDisplayAfterMRP
            // 
            this.chkDisplayAfterMRP.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.chkDisplayAfterMRP.Checked = true;
            this.chkDisplayAfterMRP.CheckState = CheckState.Checked;
            this.chkDisplayAfterMRP.Location = new Point(696, 126);
            this.chkDisplayAfterMRP.Margin = new Padding(2, 4, 2, 4);
            this.chkDisplayAfterMRP.Name = "chkDisplayAfterMRP";
            this.chkDisplayAfterMRP.Size = new Size(185, 16);
            this.chkDisplayAfterMRP.TabIndex = 28;
            this.chkDisplayAfterMRP.Text = "Display after MRP";
            this.chkDisplayAfterMRP.UseVisualStyleBackColor = true;
            this.chkDisplayAfterMRP.CheckedChanged += new EventHandler(this.chkDisplayAfterMRP_CheckedChanged);
            // 
            // lblPeriod
            // 
            this.lblPeriod.Location = new Point(312, 127);
            this.lblPeriod.Margin = new Padding(2, 0, 2, 0);
            this.lblPeriod.Name = "lblPeriod";
            this.lblPeriod.Size = new Size(62, 11);
            this.lblPeriod.TabIndex = 22;
            this.lblPeriod.Text = "&Period";
            this.cboPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPeriod.FormattingEnabled = true;
            this.cboPeriod.Items.AddRange(new object[] {
            "Day",
            "Week",
            "Month"});
            this.cboPeriod.Location = new Point(379, 125);
            this.cboPeriod.Margin = new Padding(2, 4, 2, 4);
            this.cboPeriod.Name = "cboPeriod";
            this.cboPeriod.Size = new Size(167, 20);
            this.cboPeriod.TabIndex = 21;
            this.cboPeriod.SelectedIndexChanged += new EventHandler(this.cboPeriod_SelectedIndexChanged);
            // 
            // lblDateFromTo
            // 
            this.lblDateFromTo.AutoSize = true;
            this.lblDateFromTo.Font = new Font("Tahoma", 7.5F, FontStyle.Bold);
            this.lblDateFromTo.Location = new Point(136, 114);
            this.lblDateFromTo.Margin = new Padding(2, 0, 2, 0);
            this.lblDateFromTo.Name = "lblDateFromTo";
            this.lblDateFromTo.Size = new Size(68, 12);
            this.lblDateFromTo.TabIndex = 25;
            this.lblDateFromTo.Text = "DateFormTo";
            // 
            // lblCalculataionDate
            // 
            this.lblCalculataionDate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblCalculataionDate.Font = new Font("Tahoma", 7.5F);
            this.lblCalculataionDate.Location = new Point(805, 113);
            this.lblCalculataionDate.Margin = new Padding(2, 0, 2, 0);
            this.lblCalculataionDate.Name = "lblCalculataionDate";
            this.lblCalculataionDate.Size = new Size(76, 11);
            this.lblCalculataionDate.TabIndex = 27;
            this.lblCalculataionDate.Text = "1978.12.20";
            this.lblCalculataionDate.TextAlign = ContentAlignment.TopRight;
            // 
            // lblFindItem
            // 
            this.lblFindItem.Location = new Point(23, 127);
            this.lblFindItem.Margin = new Padding(2, 0, 2, 0);
            this.lblFindItem.Name = "lblFindItem";
            this.lblFindItem.Size = new Size(110, 11);
            this.lblFindItem.TabIndex = 23;
            this.lblFindItem.Text = "&Find Item No.";
            // 
            // lblCalculatedAt
            // 
            this.lblCalculatedAt.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblCalculatedAt.Font = new Font("Tahoma", 7.5F);
            this.lblCalculatedAt.Location = new Point(694, 113);
            this.lblCalculatedAt.Margin = new Padding(2, 0, 2, 0);
            this.lblCalculatedAt.Name = "lblCalculatedAt";
            this.lblCalculatedAt.Size = new Size(104, 11);
            this.lblCalculatedAt.TabIndex = 26;
            this.lblCalculatedAt.Text = "Calculated at:";
            // 
            // txtFindItem
            // 
            this.txtFindItem.BackColor = Color.FromArgb(255, 243, 156);
            this.txtFindItem.BorderStyle = BorderStyle.None;
            this.txtFindItem.Location = new Point(139, 127);
            this.txtFindItem.Margin = new Padding(2, 4, 2, 4);
            this.txtFindItem.Name = "txtFindItem";
            this.txtFindItem.Size = new Size(167, 13);
            this.txtFindItem.TabIndex = 20;
            this.txtFindItem.TextChanged += new EventHandler(this.txtFindItem_TextChanged);
            // 
            // lblPlanningHorizon
            // 
            this.lblPlanningHorizon.AutoSize = true;
            this.lblPlanningHorizon.Font = new Font("Tahoma", 7.5F);
            this.lblPlanningHorizon.Location = new Point(24, 114);
            this.lblPlanningHorizon.Margin = new Padding(2, 0, 2, 0);
            this.lblPlanningHorizon.Name = "lblPlanningHorizon";
            this.lblPlanningHorizon.Size = new Size(81, 12);
            this.lblPlanningHorizon.TabIndex = 24;
            this.lblPlanningHorizon.Text = "Planning horizon";
            // 
            // pnlBottomDecoration2
            // 
            this.pnlBottomDecoration2.BackColor = Color.FromArgb(177, 188, 204);
            this.pnlBottomDecoration2.Dock = DockStyle.Bottom;
            this.pnlBottomDecoration2.Location = new Point(0, 446);
            this.pnlBottomDecoration2.Margin = new Padding(2, 4, 2, 4);
            this.pnlBottomDecoration2.Name = "pnlBottomDecoration2";
            this.pnlBottomDecoration2.Size = new Size(900, 1);
            this.pnlBottomDecoration2.TabIndex = 32;
            this.pnlBottomDecoration2.Visible = false;
            // 
            // pnlBottomDecoration1
            // 
            this.pnlBottomDecoration1.BackColor = Color.FromArgb(255, 153, 0);
            this.pnlBottomDecoration1.Dock = DockStyle.Bottom;
            this.pnlBottomDecoration1.Location = new Point(0, 447);
            this.pnlBottomDecoration1.Margin = new Padding(2, 4, 2, 4);
            this.pnlBottomDecoration1.Name = "pnlBottomDecoration1";
            this.pnlBottomDecoration1.Size = new Size(900, 1);
            this.pnlBottomDecoration1.TabIndex = 31;
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = Color.FromArgb(156, 156, 156);
            this.pnlBottom.Controls.Add(this.btnCollapseAll);
            this.pnlBottom.Controls.Add(this.btnExpandAll);
            this.pnlBottom.Controls.Add(this.btnClose);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Location = new Point(0, 448);
            this.pnlBottom.Margin = new Padding(2, 4, 2, 4);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new Size(900, 43);
            this.pnlBottom.TabIndex = 30;
            // 
            // btnCollapseAll
            // 
            this.btnCollapseAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCollapseAll.ButtonText = "Collapse all";
            this.btnCollapseAll.Location = new Point(779, 11);
            this.btnCollapseAll.Margin = new Padding(2, 4, 2, 4);
            this.btnCollapseAll.Name = "btnCollapseAll";
            this.btnCollapseAll.Size = new Size(110, 20);
            this.btnCollapseAll.TabIndex = 17;
            this.btnCollapseAll.Click += new EventHandler(this.btnCollapseAll_Click);
            // 
            // btnExpandAll
            // 
            this.btnExpandAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnExpandAll.ButtonText = "Expand all";
            this.btnExpandAll.Location = new Point(662, 11);
            this.btnExpandAll.Margin = new Padding(2, 4, 2, 4);
            this.btnExpandAll.Name = "btnExpandAll";
            this.btnExpandAll.Size = new Size(110, 20);
            this.btnExpandAll.TabIndex = 16;
            this.btnExpandAll.Click += new EventHandler(this.btnExpandAll_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnClose.ButtonText = "Close";
            this.btnClose.Location = new Point(12, 11);
            this.btnClose.Margin = new Padding(2, 4, 2, 4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(64, 20);
            this.btnClose.TabIndex = 15;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new ToolStripItem[] {
            this.cmCopy,
            this.cmCheck,
            this.cmTrace,
            this.cmMaterialAccount});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new Size(166, 92);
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
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToResizeRows = false;
            this.dataGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = Color.Red;
            dataGridViewCellStyle1.Font = new Font("Tahoma", 7.5F);
            dataGridViewCellStyle1.ForeColor = Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(255, 207, 49);
            dataGridViewCellStyle1.SelectionForeColor = Color.Black;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGrid.ContextMenuStrip = this.contextMenu;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.FromArgb(219, 219, 196);
            dataGridViewCellStyle2.Font = new Font("Tahoma", 7.5F);
            dataGridViewCellStyle2.ForeColor = Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = Color.FromArgb(255, 207, 49);
            dataGridViewCellStyle2.SelectionForeColor = Color.Black;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.dataGrid.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGrid.GridColor = Color.FromArgb(153, 153, 137);
            this.dataGrid.Location = new Point(25, 151);
            this.dataGrid.Margin = new Padding(4);
            this.dataGrid.MultiSelect = false;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGrid.ShowCellErrors = false;
            this.dataGrid.ShowCellToolTips = false;
            this.dataGrid.ShowEditingIcon = false;
            this.dataGrid.Size = new Size(856, 274);
            this.dataGrid.TabIndex = 34;
            this.dataGrid.CellMouseClick += new DataGridViewCellMouseEventHandler(this.dataGrid_CellMouseClick);
            this.dataGrid.SortCompare += new DataGridViewSortCompareEventHandler(this.dataGrid_SortCompare);
            this.dataGrid.MouseUp += new MouseEventHandler(this.dataGrid_MouseUp);
            this.dataGrid.CellPainting += new DataGridViewCellPaintingEventHandler(this.dataGrid_CellPainting);
            this.dataGrid.CellClick += new DataGridViewCellEventHandler(this.dataGrid_CellClick);
            this.dataGrid.RowHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.dataGrid_RowHeaderMouseClick);
            // 
            // UC_MRPResult
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(222, 223, 206);
            this.Controls.Add(this.pnlBottomDecoration2);
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this.pnlBottomDecoration1);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.chkDisplayAfterMRP);
            this.Controls.Add(this.lblPeriod);
            this.Controls.Add(this.cboPeriod);
            this.Controls.Add(this.lblDateFromTo);
            this.Controls.Add(this.lblCalculataionDate);
            this.Controls.Add(this.lblFindItem);
            this.Controls.Add(this.lblCalculatedAt);
            this.Controls.Add(this.txtFindItem);
            this.Controls.Add(this.lblPlanningHorizon);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlTopDecoration);
            this.Controls.Add(this.picMRPLogo);
            this.DoubleBuffered = false;
            this.Font = new Font("Tahoma", 7.5F);
            this.Margin = new Padding(2, 4, 2, 4);
            this.Name = "UC_MRPResult";
            this.Size = new Size(900, 491);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.pnlBottom.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picMRPLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region Nested Types

        /// <summary>
        /// Builds and fills the grid for MRPResultsGridUIBase: six frozen leading columns, then one
        /// column per period, and five rows per item starting with the item row. It also keeps, per
        /// item row and column, the quantities ReInitializeRows needs to switch between the values
        /// as drawn and values with recommendations taken out.
        /// </summary>
        public class WFMRPResultsGridUI : MRPResultsGridUIBase
        {
            /// <summary>
            /// Indexes of the leading columns; DrawGrid adds them in this order, and LockedColumns
            /// (6) is the index of the first period column.
            /// </summary>
            public const int COL_Image = 0;
            public const int COL_ItemCode = 1;
            public const int COL_ItemDescription = 2;
            public const int COL_Total = 3;
            public const int COL_HistoricData = 4;
            public const int COL_PastDue = 5;
            protected DataGridView myGrid;
            protected ImageList myImageList;
            /// <summary>
            /// Cells marked by FocusOnItem; dataGrid_CellPainting checks this list.
            /// </summary>
            protected List<DataGridViewCell> myHiglhightedCells;
            /// <summary>
            /// Keyed by the item code for the item row and by code, a dot and the row type name for
            /// detail rows, such as A100 and A100.Receipts; a sort moves the rows but these
            /// references still point at them.
            /// </summary>
            protected BxDictionary<string, DataGridViewRow> myRowByKeyMap;
            /// <summary>
            /// Indexes of weekend and holiday columns, filled only in Day mode.
            /// </summary>
            protected List<int> myHolidayColumnIndex;

            #region Helper Data Types
            /// <summary>
            /// Quantities for one item in one column: Recommendations and TotalRecommendations come
            /// from the item row's pass, the stock and receipt values from the detail rows through
            /// SetRecommendationValues.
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
                    Receipts = 0.0m;
                    FinalStock = 0.0m;
                    InitialStock = 0.0m;
                }
            }
            /// <summary>
            /// Outer key is the item row's index at draw time; inner key is a column index
            /// (historic, past due or a period column).
            /// </summary>
            protected BxDictionary<int, BxDictionary<int, RecommendationValues>> myRecommendationValues;

            /// <summary>
            /// Item row index to the last column holding a value, or -1 when none; the Total column
            /// shows the final stock stored for that column.
            /// </summary>
            protected BxDictionary<int, int> myTotals;
            /// <summary>
            /// Item row index to item code, so ReInitializeRows can look rows up by code after a
            /// sort.
            /// </summary>
            private BxDictionary<int, string> myItemNoByRowIndex;
            private Font myBoldFont;
            #endregion

            /// <summary>
            /// Creates the bold font once from the grid's default font and reuses it for every item
            /// row.
            /// </summary>
            private Font GetBoldFont()
            {
                if (myBoldFont == null)
                    myBoldFont = new Font(myGrid.DefaultCellStyle.Font, FontStyle.Bold);
                return myBoldFont;
            }


            #region Public properties
            /// <summary>
            /// The grid's parent as UC_MRPResult, or null if the grid sits in another control; the
            /// designer adds the grid straight to UC_MRPResult.
            /// </summary>
            public UC_MRPResult ParentForm
            {
                get
                {
                    return this.myGrid.Parent as UC_MRPResult;
                }
            }

            public List<DataGridViewCell> HiglhightedCells
            {
                get
                {
                    return this.myHiglhightedCells;
                }
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Keeps the grid and image list; the remaining maps are created on each DrawGrid.
            /// </summary>
            public WFMRPResultsGridUI(ValmeTor app, BxPPSMRPStatistics mrpStats, DataGridView grid, ImageList imageList)
                : base(app, mrpStats)
            {
                this.myGrid = grid;
                this.myImageList = imageList;
                this.myHiglhightedCells = new List<DataGridViewCell>();
            }

            /// <summary>
            /// Clears the collections without disposing anything; called from the control's
            /// Disposed handler after Release.
            /// </summary>
            public void ReleaseResources()
            {
                if (myHiglhightedCells != null) myHiglhightedCells.Clear();
                if (myRowByKeyMap != null) myRowByKeyMap.Clear();
                if (myRecommendationValues != null) myRecommendationValues.Clear();
            }

            #endregion

            #region MRPResultsGridUIBase implementation

            /// <summary>
            /// Number of leading columns before the first period column, matching the six that
            /// DrawGrid adds.
            /// </summary>
            protected override int LockedColumns
            {
                get { return 6; }
            }

            /// <summary>
            /// Rebuilds the grid from scratch: resets every map, clears rows and columns, widens
            /// minDate and maxDate to whole periods, adds the leading and period columns, adds all
            /// rows in one call and fills them item by item through InitializeRow. The quantities
            /// gathered along the way are what ReInitializeRows later rewrites from.
            /// </summary>
            public override void DrawGrid(DateTime minDate, DateTime maxDate, TimePeriodEnum timePeriod)
            {
                this.myRecommendationValues = new BxDictionary<int, BxDictionary<int, RecommendationValues>>();
                this.myTotals = new BxDictionary<int, int>();
                this.myItemNoByRowIndex = new BxDictionary<int, string>();
                this.myHiglhightedCells = new List<DataGridViewCell>();
                this.myRowByKeyMap = new BxDictionary<string, DataGridViewRow>();
                this.myHolidayColumnIndex = new List<int>();
                this.myGrid.Rows.Clear();
                this.myGrid.Columns.Clear();

                this.myDateColumnCounter = 0;

                DateTime periodFromDate, periodToDate, periodEndDate;

                // Only the period start dates are kept; the second call overwrites the end date of
                // the first.
                CalculatePeriodStartEndDates(minDate, this.myTimePeriodComboBoxSelectedValue, out periodFromDate, out periodEndDate);
                CalculatePeriodStartEndDates(maxDate, this.myTimePeriodComboBoxSelectedValue, out periodToDate, out periodEndDate);

                // Holidays load only when the company has a holiday code; a failure while loading
                // is rethrown with the code and the inner exception's text.
                string companyHolidayCode = this.myApp.BLLModulesManager.GetMasterDataBLLModule().CompanyGetHolidayCode(this.myApp.DBConnectionParams);
                BxPPSHolidays holidays = null;
                if (!BxCoreUtility.IsEmpty(companyHolidayCode))
                {
                    try
                    {
                        holidays = new BxPPSHolidays(this.myApp.BLLModulesManager, this.myApp.DBConnectionParams, companyHolidayCode);
                    }
                    catch (Exception E)
                    {
                        throw new Exception("Cannot load company Holidays from OHLD, Code=" + companyHolidayCode + Environment.NewLine + E.ToString());
                    }
                }

                int index;
                string headerText;
                string sSep;
                List<DataGridViewColumn> colList = new List<DataGridViewColumn>();
                colList.Add(new DataGridViewImageColumn());
                colList.Add(new DataGridViewTextBoxColumn());
                colList.Add(new DataGridViewTextBoxColumn());
                colList.Add(new DataGridViewTextBoxColumn());
                colList.Add(new DataGridViewTextBoxColumn());
                colList.Add(new DataGridViewTextBoxColumn());

                // All six leading columns are frozen so they stay in view while the period columns
                // scroll; only code and description are sortable.
                colList[WFMRPResultsGridUI.COL_Image].Width = 15;
                colList[WFMRPResultsGridUI.COL_Image].SortMode = DataGridViewColumnSortMode.NotSortable;
                ((DataGridViewImageColumn)colList[WFMRPResultsGridUI.COL_Image]).Image = this.myImageList.Images[(int)ExpandImageIndex.Null];
                colList[WFMRPResultsGridUI.COL_Image].Frozen = true;

                colList[WFMRPResultsGridUI.COL_ItemCode].Width = 96;
                colList[WFMRPResultsGridUI.COL_ItemCode].SortMode = DataGridViewColumnSortMode.Automatic;
                colList[WFMRPResultsGridUI.COL_ItemCode].HeaderText = L.ItemCode;
                colList[WFMRPResultsGridUI.COL_ItemCode].Frozen = true;

                colList[WFMRPResultsGridUI.COL_ItemDescription].Width = 96;
                colList[WFMRPResultsGridUI.COL_ItemDescription].SortMode = DataGridViewColumnSortMode.Automatic;
                colList[WFMRPResultsGridUI.COL_ItemDescription].HeaderText = L.ItemDescription;
                colList[WFMRPResultsGridUI.COL_ItemDescription].Frozen = true;

                colList[WFMRPResultsGridUI.COL_HistoricData].Width = 96;
                colList[WFMRPResultsGridUI.COL_HistoricData].SortMode = DataGridViewColumnSortMode.NotSortable;
                colList[WFMRPResultsGridUI.COL_HistoricData].HeaderText = L.HistoricData;
                colList[WFMRPResultsGridUI.COL_HistoricData].Frozen = true;
                colList[WFMRPResultsGridUI.COL_HistoricData].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                colList[WFMRPResultsGridUI.COL_PastDue].Width = 96;
                colList[WFMRPResultsGridUI.COL_PastDue].SortMode = DataGridViewColumnSortMode.NotSortable;
                colList[WFMRPResultsGridUI.COL_PastDue].HeaderText = L.PastDue;
                colList[WFMRPResultsGridUI.COL_PastDue].Frozen = true;
                colList[WFMRPResultsGridUI.COL_PastDue].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                colList[WFMRPResultsGridUI.COL_Total].Width = 40;
                colList[WFMRPResultsGridUI.COL_Total].SortMode = DataGridViewColumnSortMode.NotSortable;
                colList[WFMRPResultsGridUI.COL_Total].HeaderText = L.Summa;
                colList[WFMRPResultsGridUI.COL_Total].Frozen = true;
                colList[WFMRPResultsGridUI.COL_Total].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                var sbof = this.myApp.ServiceManager.OpenBxSBOValueFormater();

                // One column per period from the first period start through the period that starts
                // on or before maxDate; each column records its start date in myColumnIDMap, which
                // FocusOnItem searches by due date.
                for (DateTime date = periodFromDate; date <= periodToDate; date = StepDate(date))
                {
                    DataGridViewTextBoxColumn newColumn = new DataGridViewTextBoxColumn();
                    newColumn.Width = 40;
                    index = colList.Count;
                    colList.Add(newColumn);
                    headerText = "";
                    sSep = sbof.GetDateSeparator();
                    switch (this.myTimePeriodComboBoxSelectedValue)
                    {
                        case TimePeriodEnum.Day:
                            switch (sbof.GetDateTemplate())
                            {
                                case SAPbobsCOM.BoDateTemplate.dt_DDMonthYYYY:
                                    // Day headers follow the date template: day and month name,
                                    // month then day, or day then month by default.
                                    headerText = date.Day.ToString() + sSep + BxCoreUtility.MonthNameLocalized(date.Month);
                                    break;
                                case SAPbobsCOM.BoDateTemplate.dt_MMDDYY:
                                case SAPbobsCOM.BoDateTemplate.dt_MMDDCCYY:
                                case SAPbobsCOM.BoDateTemplate.dt_CCYYMMDD:
                                    headerText = date.Month.ToString() + sSep + date.Day.ToString();
                                    break;
                                case SAPbobsCOM.BoDateTemplate.dt_DDMMYY:
                                default:
                                    headerText = date.Day.ToString() + sSep + date.Month.ToString();
                                    break;
                            }
                            break;
                        case TimePeriodEnum.Week:
                            // Week numbers count 7-day blocks from the start of the year, not
                            // calendar weeks: day of year 1 to 7 gives 1, day 8 gives 2, day 365
                            // gives 53.
                            int weekNo = (date.DayOfYear - 1) / 7 + 1;
                            headerText = weekNo.ToString();
                            break;
                        case TimePeriodEnum.Month:
                            switch (sbof.GetDateTemplate())
                            {
                                case SAPbobsCOM.BoDateTemplate.dt_DDMonthYYYY:
                                    headerText = BxCoreUtility.MonthNameLocalized(date.Month);
                                    break;
                                case SAPbobsCOM.BoDateTemplate.dt_DDMMYY:
                                case SAPbobsCOM.BoDateTemplate.dt_MMDDYY:
                                case SAPbobsCOM.BoDateTemplate.dt_MMDDCCYY:
                                case SAPbobsCOM.BoDateTemplate.dt_CCYYMMDD:
                                default:
                                    headerText = date.Month.ToString();
                                    break;
                            }
                            break;
                    }

                    newColumn.HeaderText = headerText;
                    this.myColumnIDMap.Add(new ColumnIDEntry(date, index));
                    newColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    newColumn.SortMode = DataGridViewColumnSortMode.NotSortable;

                    // Weekend and holiday columns are shaded only in Day mode: light gray with the
                    // skinnable look, white otherwise.
                    if (this.myTimePeriodComboBoxSelectedValue == TimePeriodEnum.Day && holidays != null &&
                        (holidays.IsWeekend(date) || holidays.IsHoliday(date)))
                    {
                        if (this.ParentForm.ColorSkin == TxColorSkin.Skinable)
                            newColumn.DefaultCellStyle.BackColor = Color.LightGray;
                        else
                            newColumn.DefaultCellStyle.BackColor = Color.White;
                        this.myHolidayColumnIndex.Add(index);
                    }
                    this.myDateColumnCounter++;
                }

                this.myGrid.Columns.AddRange(colList.ToArray());

                // we need only non-empty tables
                int totalItems = 0;
                // This count must apply the same two filters as the fill loop below, since rows
                // are added for exactly totalItems blocks and InitializeRow reads them by index.
                foreach (string keyItem in this.myMRPStatistics.ItemListBase)
                {
                    if (!this.myItems.ContainsKey(keyItem))
                        continue;

                    if (this.myMRPStatistics.Parameters.DisplayItemsWithoutRequirements == false)
                        if (!this.myMRPStatistics.ItemsHavingRecommendations.Contains(keyItem))
                            continue;

                    totalItems++;
                }

                int rowIndex = 0;

                // Rows.Add with a count below one throws, so nothing is added when no item passes
                // the filters.
                if (totalItems > 0)
                    this.myGrid.Rows.Add(totalItems * (int)ResultLine.RowCount);

                foreach (string myItemCode in this.myMRPStatistics.ItemListBase)
                {
                    if (!this.myItems.ContainsKey(myItemCode))
                        continue;

                    if (this.myMRPStatistics.Parameters.DisplayItemsWithoutRequirements == false)
                        if (!this.myMRPStatistics.ItemsHavingRecommendations.Contains(myItemCode))
                            continue;

                    SortedList<DateTime, ItemPeriod> periodList = this.myItems[myItemCode];

                    // -1 marks the item as having no total until InitializeRow records a column.
                    this.myTotals.Add(rowIndex, -1);
                    this.myItemNoByRowIndex.Add(rowIndex, myItemCode);

                    // rowIndex is passed by ref and advanced once per InitializeRow, so these five
                    // calls fill five consecutive rows.
                    DataGridViewRow parentRow = InitializeRow(periodList, periodFromDate, periodToDate, null, RowTypeEnum.RecommendedReceipts, myItemCode, ref rowIndex);
                    this.myRowByKeyMap.Add(myItemCode, parentRow);
                    parentRow.DefaultCellStyle.Font = GetBoldFont();

                    DataGridViewRow row = InitializeRow(periodList, periodFromDate, periodToDate, parentRow, RowTypeEnum.InitialStock, null, ref rowIndex);
                    this.myRowByKeyMap.Add(BxCoreUtility.StringJoin(myItemCode, ".", RowTypeEnum.InitialStock.ToString()), row);

                    row = InitializeRow(periodList, periodFromDate, periodToDate, parentRow, RowTypeEnum.Receipts, null, ref rowIndex);
                    this.myRowByKeyMap.Add(BxCoreUtility.StringJoin(myItemCode, ".", RowTypeEnum.Receipts.ToString()), row);

                    row = InitializeRow(periodList, periodFromDate, periodToDate, parentRow, RowTypeEnum.GrossRequirements, null, ref rowIndex);
                    this.myRowByKeyMap.Add(BxCoreUtility.StringJoin(myItemCode, ".", RowTypeEnum.GrossRequirements.ToString()), row);

                    row = InitializeRow(periodList, periodFromDate, periodToDate, parentRow, RowTypeEnum.FinalStock, null, ref rowIndex);
                    this.myRowByKeyMap.Add(BxCoreUtility.StringJoin(myItemCode, ".", RowTypeEnum.FinalStock.ToString()), row);

                    // After five rows rowIndex is five past the item row, so rowIndex - 5 is the
                    // item row's index; its Total cell gets the final stock of the last column
                    // recorded for it.
                    if (this.myTotals[rowIndex - 5] > -1)
                        this.myGrid.Rows[rowIndex - 5].Cells[COL_Total].Value = QtyToString(this.myRecommendationValues[rowIndex - 5][this.myTotals[rowIndex - 5]].FinalStock);
                }
            }

            /// <summary>
            /// Fills one row at index: detail rows get the type label, historic and past-due cells,
            /// period values, CellUserData tags and error colors, and are hidden under parentRow;
            /// the item row gets code, description and period values. It stores quantities in
            /// myRecommendationValues and advances index by one.
            /// </summary>
            protected DataGridViewRow InitializeRow(SortedList<DateTime, ItemPeriod> periodList, DateTime minDate, DateTime maxDate,
                                                    DataGridViewRow parentRow, RowTypeEnum rowType, string itemNo, ref int index)
            {
                DataGridViewRow row = this.myGrid.Rows[index];
                row.Height = 18;
                BxDictionary<int, CellUserData> cellData = new BxDictionary<int, CellUserData>();

                string sValue;

                // The key is this row's index less its row type's numeric value and is used as the
                // item row's index, the same key DrawGrid uses for myTotals and
                // myItemNoByRowIndex.
                int recommendationsCalculationID = index - (int)rowType;
                ItemPeriod itemPeriodPastDate;
                bool hasPast = false;
                // Historic data: only the first row of an item to get here creates the entry,
                // zeros the period's total recommended receipts and seeds the historic column with
                // its receipts.
                if (periodList.TryGetValue(PASTDATAKEY, out itemPeriodPastDate))
                {
                    hasPast = true;
                    if (!myRecommendationValues.ContainsKey(recommendationsCalculationID))
                    {
                        myRecommendationValues.Add(recommendationsCalculationID, new BxDictionary<int, RecommendationValues>());
                        itemPeriodPastDate.TotalRecommendedReceipts = decimal.Zero;
                        if (!this.myRecommendationValues[recommendationsCalculationID].ContainsKey(COL_HistoricData))
                        {
                            this.myRecommendationValues[recommendationsCalculationID].Add(COL_HistoricData, new RecommendationValues(decimal.Zero, decimal.Zero));
                            this.myRecommendationValues[recommendationsCalculationID][COL_HistoricData].Receipts = itemPeriodPastDate.Receipts;
                        }
                    }
                }

                ItemPeriod itemPeriodPastDue;
                bool pastDue = false;
                // Past due: the period's total recommended receipts are set to its own recommended
                // receipts, and the past-due column entry is created once per item.
                if (periodList.TryGetValue(PASTDUEKEY, out itemPeriodPastDue))
                {
                    pastDue = true;
                    if (!myRecommendationValues.ContainsKey(recommendationsCalculationID))
                        myRecommendationValues.Add(recommendationsCalculationID, new BxDictionary<int, RecommendationValues>());
                    itemPeriodPastDue.TotalRecommendedReceipts = itemPeriodPastDue.RecommendedReceipts;
                    if (!this.myRecommendationValues[recommendationsCalculationID].ContainsKey(COL_PastDue))
                        myRecommendationValues[recommendationsCalculationID].Add(COL_PastDue, new RecommendationValues(itemPeriodPastDue.RecommendedReceipts, itemPeriodPastDue.TotalRecommendedReceipts));
                }

                if (rowType != RowTypeEnum.RecommendedReceipts)
                {
                    // The translated row type label goes in the code column; LineIndex sorts
                    // detail rows by its first character.
                    row.Cells[WFMRPResultsGridUI.COL_ItemCode].Value = RowTypeTranslated(rowType);

                    if (hasPast)
                    {
                        InitializeRowCellValue(out sValue, itemPeriodPastDate, null, rowType, cellData, WFMRPResultsGridUI.COL_HistoricData);
                        if (sValue != null)
                            row.Cells[WFMRPResultsGridUI.COL_HistoricData].Value = sValue;
                    }

                    if (pastDue)
                    {
                        decimal sumaValue = InitializeRowCellValue(out sValue, itemPeriodPastDue, null, rowType, cellData, WFMRPResultsGridUI.COL_PastDue);
                        this.SetRecommendationValues(rowType, WFMRPResultsGridUI.COL_PastDue, recommendationsCalculationID, sumaValue);
                        if (sValue != null)
                            row.Cells[WFMRPResultsGridUI.COL_PastDue].Value = sValue;
                    }
                }
                else
                {
                    // "??" is shown when the item has no description.
                    string s;
                    row.DefaultCellStyle.Font = GetBoldFont();

                    if (!this.myMRPStatistics.ItemDescriptionsDict.TryGetValue(itemNo, out s))
                        s = "??";

                    row.Cells[WFMRPResultsGridUI.COL_ItemCode].Value = itemNo;
                    row.Cells[WFMRPResultsGridUI.COL_ItemDescription].Value = s;
                }

                // Detail rows get a skin-dependent back color, stay hidden until expanded and
                // point to their item row through Tag, which is how every handler tells them
                // apart.
                if (parentRow != null)
                {
                    if (this.ParentForm.ColorSkin == TxColorSkin.Flat)
                        row.DefaultCellStyle.BackColor = Color.FromArgb(184, 206, 231);
                    else
                        row.DefaultCellStyle.BackColor = Color.FromArgb(189, 189, 166);
                    row.Visible = false;
                    row.Tag = parentRow;
                }
                else
                {
                    ((DataGridViewImageCell)(row.Cells[0])).Value = myImageList.Images[(int)ExpandImageIndex.Hidden];
                    if (rowType == RowTypeEnum.RecommendedReceipts)
                    {
                        foreach (int columnIndex in cellData.Keys)
                        {
                            if (cellData[columnIndex].Period.HasErrorReceipt)
                            {
                                row.Cells[columnIndex].Style.Font = new Font(myGrid.Font, FontStyle.Bold);
                                row.Cells[columnIndex].Style.ForeColor = Color.Red;
                            }
                        }
                    }
                }

                // Period cells start at the first column after the locked ones.
                int startIdx = LockedColumns;
                if (periodList != null && periodList.Keys.Count >= 1)
                {
                    ItemPeriod lastDate = null;

                    // lastDate is the period passed to InitializeRowCellValue as the previous one:
                    // past due if present, else historic data. myTotals points to that leading
                    // column first, so an item with no period data still gets a total from it.
                    if (pastDue)
                    {
                        lastDate = itemPeriodPastDue;
                        if (rowType == RowTypeEnum.RecommendedReceipts)
                            this.myTotals[recommendationsCalculationID] = WFMRPResultsGridUI.COL_PastDue;
                    }
                    else
                    {
                        if (hasPast)
                            lastDate = itemPeriodPastDate;

                        if (lastDate != null)
                        {
                            if (rowType == RowTypeEnum.RecommendedReceipts)
                                this.myTotals[recommendationsCalculationID] = WFMRPResultsGridUI.COL_HistoricData;
                        }
                    }

                    // Read once before the loop: for detail rows the entry exists once their item
                    // row has run; for an item row without past data it is only created inside the
                    // loop, so this stays false.
                    bool recommendationsContainsKeyCached = myRecommendationValues.ContainsKey(recommendationsCalculationID);

                    // The loop starts at the first period and ends with the period that starts on
                    // maxDate. startIdx advances once per period, even when the period has no
                    // data, so that cells stay lined up with the date columns built in DrawGrid.
                    for (DateTime date = minDate; date <= maxDate; date = StepDate(date))
                    {
                        if (periodList.Keys.Contains(date))
                        {
                            decimal sumaValue = InitializeRowCellValue(out sValue, periodList[date], lastDate, rowType, cellData, startIdx);
                            // The item row records, per column, its recommended quantity and the
                            // period's total recommended receipts, and moves myTotals to the
                            // latest column with data.
                            if (rowType == RowTypeEnum.RecommendedReceipts)
                            {
                                if (!myRecommendationValues.ContainsKey(index))
                                    myRecommendationValues.Add(index, new BxDictionary<int, RecommendationValues>());
                                this.myRecommendationValues[index].Add(startIdx, new RecommendationValues(sumaValue, periodList[date].TotalRecommendedReceipts));
                                this.myTotals[index] = startIdx;
                            }

                            if (sValue != null)
                            {
                                row.Cells[startIdx].Value = sValue;

                                // SetRecommendationValues expects the column entry the item row
                                // created for the same date, so the item row must be drawn before
                                // its detail rows.
                                if (recommendationsContainsKeyCached)
                                {
                                    this.SetRecommendationValues(rowType, startIdx, recommendationsCalculationID, sumaValue);
                                }
                            }

                            // Only the item row advances lastDate period by period; detail rows
                            // keep the past-due or historic period as the previous one throughout.
                            if (rowType == RowTypeEnum.RecommendedReceipts)
                                lastDate = periodList[date];
                        }

                        startIdx += 1;
                    }
                }

                // The tags make the cells clickable and painted as data cells; receipt errors turn
                // the cell red, requirement errors dark orange, and either marks the item row's
                // cell red on yellow.
                if (parentRow != null)
                {
                    foreach (int columnIndex in cellData.Keys)
                    {
                        row.Cells[columnIndex].Tag = cellData[columnIndex];

                        if (cellData[columnIndex].Period.HasErrorReceipt && rowType == RowTypeEnum.Receipts ||
                            cellData[columnIndex].Period.HasErrorRequirement && rowType == RowTypeEnum.GrossRequirements)
                        {
                            row.Cells[columnIndex].Style.ForeColor = rowType == RowTypeEnum.Receipts ? Color.Red : Color.DarkOrange;
                            parentRow.Cells[columnIndex].Style.ForeColor = Color.Red;
                            parentRow.Cells[columnIndex].Style.BackColor = Color.Yellow;
                        }
                    }
                }

                // Advances the caller's row counter.
                index++;

                return row;
            }

            /// <summary>
            /// Stores a detail row's quantity in the matching field; item rows and gross
            /// requirement rows are ignored.
            /// </summary>
            protected void SetRecommendationValues(RowTypeEnum rowType, int colIdx, int rowIndex, decimal qty)
            {
                if (rowType == RowTypeEnum.InitialStock)
                {
                    this.myRecommendationValues[rowIndex][colIdx].InitialStock = qty;
                }
                else if (rowType == RowTypeEnum.Receipts)
                {
                    this.myRecommendationValues[rowIndex][colIdx].Receipts = qty;
                }
                else if (rowType == RowTypeEnum.FinalStock)
                {
                    this.myRecommendationValues[rowIndex][colIdx].FinalStock = qty;
                }
            }

            /// <summary>
            /// Rewrites the initial stock, receipts and final stock cells of every item from
            /// myRecommendationValues, with no redraw. Checked, the stored values show as they are;
            /// unchecked, recommendations are taken out: with InitialStock 50, Receipts 25,
            /// FinalStock 60, Recommendations 10 and TotalRecommendations 30 the cells show 30, 15
            /// and 30. The Total cell follows the same rule for the column in myTotals.
            /// </summary>
            public void ReInitializeRows()
            {
                bool displayAfterMRP = this.ParentForm.chkDisplayAfterMRP.Checked;

                foreach (KeyValuePair<int, BxDictionary<int, RecommendationValues>> entry in this.myRecommendationValues)
                {
                    // entry.Key is the item row's index at draw time; the rows are found by the
                    // item code, as a sort moves them.
                    string itemNo = this.myItemNoByRowIndex[entry.Key];
                    DataGridViewRow rowStockInitial = this.myRowByKeyMap[BxCoreUtility.StringJoin(itemNo, ".", RowTypeEnum.InitialStock.ToString())];
                    DataGridViewRow rowRecommendations = this.myRowByKeyMap[BxCoreUtility.StringJoin(itemNo, ".", RowTypeEnum.Receipts.ToString())];
                    DataGridViewRow rowStockFinal = this.myRowByKeyMap[BxCoreUtility.StringJoin(itemNo, ".", RowTypeEnum.FinalStock.ToString())];
                    foreach (KeyValuePair<int, RecommendationValues> innerEntry in entry.Value)
                    {
                        if (displayAfterMRP)
                        {
                            rowStockInitial.Cells[innerEntry.Key].Value = QtyToString(innerEntry.Value.InitialStock);
                            rowRecommendations.Cells[innerEntry.Key].Value = QtyToString(innerEntry.Value.Receipts);
                            rowStockFinal.Cells[innerEntry.Key].Value = QtyToString(innerEntry.Value.FinalStock);
                        }
                        else
                        {
                            rowStockInitial.Cells[innerEntry.Key].Value = QtyToString(innerEntry.Value.InitialStock - innerEntry.Value.TotalRecommendations + innerEntry.Value.Recommendations);
                            rowRecommendations.Cells[innerEntry.Key].Value = QtyToString(innerEntry.Value.Receipts - innerEntry.Value.Recommendations);
                            rowStockFinal.Cells[innerEntry.Key].Value = QtyToString(innerEntry.Value.FinalStock - innerEntry.Value.TotalRecommendations);
                        }
                    }

                    if (this.myTotals[entry.Key] > -1)
                        if (displayAfterMRP)
                            this.myRowByKeyMap[itemNo].Cells[COL_Total].Value = QtyToString(this.myRecommendationValues[entry.Key][this.myTotals[entry.Key]].FinalStock);
                        else
                            this.myRowByKeyMap[itemNo].Cells[COL_Total].Value = QtyToString(this.myRecommendationValues[entry.Key][this.myTotals[entry.Key]].FinalStock - this.myRecommendationValues[entry.Key][this.myTotals[entry.Key]].TotalRecommendations);
                }
            }

            /// <summary>
            /// Highlights the cell for a resource plan row: a positive delta picks the item's
            /// Receipts row, a negative one its GrossRequirements row, zero the item row itself;
            /// nothing happens if that row is not in the map.
            /// </summary>
            public override void FocusOnItem(BxPPSDataSet.MRPResourcePlanRow resourcePlanRow, bool keepPreviousHighlight)
            {
                if (!keepPreviousHighlight)
                    this.ClearHighlights();

                string myKey = resourcePlanRow.ResourceCode;
                if (resourcePlanRow.DeltaQuantity > decimal.Zero)
                    myKey += "." + RowTypeEnum.Receipts;
                if (resourcePlanRow.DeltaQuantity < decimal.Zero)
                    myKey += "." + RowTypeEnum.GrossRequirements;

                if (!this.myRowByKeyMap.ContainsKey(myKey))
                    return;

                int columnIndex = -1;

                // Takes the last column whose start day is not after the due date; DrawGrid adds
                // columns in date order. With columns starting on days 1, 8 and 15, a due date on
                // day 10 picks the day-8 column, and one before day 1 finds none.
                foreach (ColumnIDEntry id in this.myColumnIDMap)
                {
                    if (id.StartDay > resourcePlanRow.DueDate)
                        break;

                    columnIndex = (int)id.ID;
                }

                if (columnIndex == -1)
                    return;

                this.myHiglhightedCells.Add(this.myRowByKeyMap[myKey].Cells[columnIndex]);
                // Repaints so dataGrid_CellPainting sees the new highlight list.
                this.myGrid.Refresh();
            }

            public override void ClearHighlights()
            {
                this.myHiglhightedCells.Clear();
                this.myGrid.Refresh();
            }

            #endregion

            /// <summary>
            /// Collects an item's MRP recommendations: past due first, then each period from the
            /// one holding Today through the one holding ToDate. The loop stops when the next step
            /// would pass the start of the period after ToDate; with one-day periods, Today on day
            /// 10 and ToDate on day 12, it covers days 10, 11 and 12.
            /// </summary>
            public List<SResPlan> GetRecommendationsForRow(string itemCode)
            {
                List<SResPlan> result = new List<SResPlan>();
                if (this.myItems[itemCode].ContainsKey(PASTDUEKEY))
                {
                    this.CreateResPlansForDate(itemCode, result, PASTDUEKEY);
                }

                DateTime currentPeriodStart, newDate, periodToDate;
                CalculatePeriodStartEndDates(this.Today, this.myTimePeriodComboBoxSelectedValue, out currentPeriodStart, out periodToDate);
                CalculatePeriodStartEndDates(this.ToDate.AddDays(1), this.myTimePeriodComboBoxSelectedValue, out newDate, out periodToDate);
                for (DateTime date = currentPeriodStart; StepDate(date) <= newDate; date = StepDate(date))
                {
                    this.CreateResPlansForDate(itemCode, result, date);
                }

                return result;
            }
            /// <summary>
            /// Adds one period's recommendations, walking its receipt and requirement lists
            /// together by due date like a merge, so two date-ordered lists give a date-ordered
            /// result; on equal dates the requirement goes first. Receipts get a positive
            /// DeltaQuantity, requirements a negative one, and purchase orders become purchase
            /// recommendations, everything else production ones.
            /// </summary>
            private void CreateResPlansForDate(string itemCode, List<SResPlan> result, DateTime dateKey)
            {
                if (this.myItems[itemCode].Keys.Contains(dateKey))
                {
                    ItemPeriod itemPeriod = this.myItems[itemCode][dateKey];
                    int requirementsIdx = 0;
                    int receiptsIdx = 0;

                    while (receiptsIdx < itemPeriod.ReceiptDataRows.Count || requirementsIdx < itemPeriod.RequirementDataRows.Count)
                    {
                        bool negativeResult = false;
                        BxPPSDataSet.MRPResourcePlanRow row;
                        if (receiptsIdx < itemPeriod.ReceiptDataRows.Count && (
                                requirementsIdx >= itemPeriod.RequirementDataRows.Count ||
                                requirementsIdx < itemPeriod.RequirementDataRows.Count && itemPeriod.ReceiptDataRows[receiptsIdx].DueDate < itemPeriod.RequirementDataRows[requirementsIdx].DueDate))
                        {
                            row = itemPeriod.ReceiptDataRows[receiptsIdx];
                            receiptsIdx++;
                        }
                        else
                        {
                            negativeResult = true;
                            row = itemPeriod.RequirementDataRows[requirementsIdx];
                            requirementsIdx++;
                        }

                        // Rows of any other origin are skipped after their index has advanced, so
                        // the merge still moves on.
                        if (row.OrderOrigin != BxPPSDataSet.VVOrderOriginEnum.MRPRecommendation) continue;

                        SResPlan mrpResource = new SResPlan();
                        if (row.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.PurchasingOrder)
                            mrpResource.MRPResourceType = BxPPSDataSet.VVMRPResourceTypeEnum.Recommendation_ToPurchase;
                        else
                            mrpResource.MRPResourceType = BxPPSDataSet.VVMRPResourceTypeEnum.Recommendation_ToProduce;
                        mrpResource.DueDate = row.DueDate;
                        mrpResource.DueTime = row.DueTime;
                        mrpResource.Quantity = row.Quantity;
                        mrpResource.DeltaQuantity = mrpResource.Quantity;
                        if (negativeResult)
                            mrpResource.DeltaQuantity *= -1m;
                        mrpResource.Warehouse = row.WarehouseCode;
                        result.Add(mrpResource);
                    }
                }
            }
        }

        #endregion
    }
}
