/*
 * Draws one day of production as a time chart: each configured work center gets a band on the left
 * with its code, and the production order groups run across it as bars, placed by time at 35
 * pixels per hour from the planning start. InitializeForSBO must run before RefreshData, which
 * rebuilds the work center overviews from the day's results, resizes the scroll ranges and
 * repaints. OnPaint then draws each band, moved by the scroll bar values, and a red line at the
 * afternoon shift start. While painting it also stores each bar's rectangle and text, so MouseMove
 * can hit-test them and show a tooltip that a 4-second timer hides again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using SAPbouiCOM;
using TxBOImplementations;
using BxLib;
using BxLib.Errors;
using BxLib.Exceptions;
using BxLibCore;
using BxPPSDataSets;
using BxPPSSystemDataSets;
using BxPPSLocalization;
using BxPPSDALModules;
using BxPPSExceptions;
using BxPPSFlexProdMonitor.DrawingComponents;
using BxLib.CustomControls;
using BxLib.Widgets;
using BxPPSBLLModules;

using Drawing = System.Drawing;


namespace ValmeTor.BxPPSForms.FlexProd {
    public partial class UC_FPProductionOverview : UserControl {

        /// <summary>
        /// Horizontal time scale. For example, 30 minutes gives 17.5 pixels, and Convert.ToInt32
        /// rounds that to 18 in GetPositionOfTime.
        /// </summary>
        public const int PIXEL_PER_HOURS = 35;
        /// <summary>
        /// Width of the left column that holds the work center codes. It is also the x position of
        /// the planning start time and the left edge of the horizontal scroll bar.
        /// </summary>
        public const int WORKCENERHEADER_WIDTH = 100;
        public const int GENERAL_MARGIN = 2;

        /// <summary>
        /// Looked up with the indexer while drawing bar labels and tooltips, so every product code
        /// in the day's orders must be a key, or painting throws KeyNotFoundException.
        /// </summary>
        private Dictionary<String, FPItem> myItemsByItemCode;
        /// <summary>
        /// Indexed by date.Date in RefreshData, so the requested day must be present as a key.
        /// </summary>
        private SortedDictionary<DateTime, BxPPSDataSets.ProductionScheduleResults> myDayResults;
        private ProductionDisplayConfiguration myConfiguration;

        /// <summary>
        /// Origin of the time axis. GetPositionOfTime measures every position from this value.
        /// </summary>
        private DateTime myStartTime;
        private DateTime myAfternoonShiftStartTime;

        /// <summary>
        /// Stays null until InitializeForSBO, which is why AdjustScrollBars checks for null when
        /// the constructor calls it.
        /// </summary>
        private List<FPWorkCenterOverview> myWorkCenterOverviews;

        private BxPPSBLLModules.FlexProd myFlexProd;

        private ValmeTor myApplication;


        private BxPPSBLLModules.FlexProd FlexProd {
            get {
                return this.myFlexProd;
            }
        }

        private ValmeTor App {
            get {
                return this.myApplication;
            }
        }

        /// <summary>
        /// Stores the application, results and configuration, and loads the item lookup once.
        /// RefreshData depends on all of these being set first.
        /// </summary>
        public void InitializeForSBO(ValmeTor App, SortedDictionary<DateTime, BxPPSDataSets.ProductionScheduleResults> dayResults, BxPPSDataSets.ProductionDisplayConfiguration configuration) {
            this.myApplication = App;
            this.myDayResults = dayResults;
            this.myConfiguration = configuration;

            this.myFlexProd = new BxPPSBLLModules.FlexProd(App.BLLModulesManager.GetBLLModule());

            this.myItemsByItemCode = myFlexProd.GetItemsByItemCode(this.myConfiguration);
            this.myWorkCenterOverviews = new List<FPWorkCenterOverview>();
            
        }

        /// <summary>
        /// Rebuilds the chart for one day. The axis origin is the given day combined with the
        /// configured planning start hour and minute; the date's own time of day and the configured
        /// seconds are ignored.
        /// </summary>
        public void RefreshData(DateTime date) {
            App.StartProgressBar(BxPPSLocalization.L.LoadingData, 5);
            try {
                this.myStartTime = new DateTime(date.Year, date.Month, date.Day, this.myConfiguration.PlanningStartTime.Hour, this.myConfiguration.PlanningStartTime.Minute, 0);
                // Used only for the red vertical line in OnPaint.
                this.myAfternoonShiftStartTime = new DateTime(date.Year, date.Month, date.Day, this.myConfiguration.AfternoonShiftStartTime.Hour, this.myConfiguration.AfternoonShiftStartTime.Minute, 0);

                // The configured order of work center codes sets the top-to-bottom order of the
                // bands.
                this.myWorkCenterOverviews.Clear();
                foreach (string workCenterCode in this.myConfiguration.ProductionOverviewWorkcenters) {
                    FPWorkCenterOverview workCenterOverview = new FPWorkCenterOverview(workCenterCode);
                    myWorkCenterOverviews.Add(workCenterOverview);
                }
                App.IncrementProgressBar();

                List<FPProductionOrderGroup> productionOrderGroups = new List<FPProductionOrderGroup>();
                Dictionary<string, FPProductionOrderGroup> productionOrderGroupsDictionary = new Dictionary<string, FPProductionOrderGroup>();
                // Orders with the same product code, assembly line code and ordering sequence
                // share one group; for example, product A, line L1 and sequence 3 give the key "A
                // L1 3". The dictionary finds a group by this key, and the list keeps the groups
                // in the order they were first seen.
                foreach (FPProductionOrder productionOrder in this.myDayResults[date.Date].ProductionOrders) {
                    string identifier = productionOrder.ProductCode + " " + productionOrder.AssemblyLineCode + " " + productionOrder.OrderingSequence.ToString();
                    if (!productionOrderGroupsDictionary.ContainsKey(identifier)) {
                        FPProductionOrderGroup newGroup = new FPProductionOrderGroup();
                        productionOrderGroupsDictionary.Add(identifier, newGroup);
                        productionOrderGroups.Add(newGroup);
                    }
                    productionOrderGroupsDictionary[identifier].AddProductionOrder(productionOrder);

                }
                App.IncrementProgressBar();

                // Every work center overview is offered every group. The drawing code reads each
                // overview's ProductionOrderGroups as a list of rows.
                foreach (FPProductionOrderGroup productionOrderGroup in productionOrderGroups) {
                    foreach (FPWorkCenterOverview workCenterOverview in myWorkCenterOverviews) {
                        workCenterOverview.AddProductionOrderGroup(productionOrderGroup);
                    }
                }

            } finally {
                // The progress bar closes even if loading throws. In that case the exception skips
                // the scroll bar update and the repaint below.
                App.StopProgressBar();
            }

            // The vertical range depends on the new row counts, so it must be recalculated after
            // the overviews are rebuilt.
            this.AdjustScrollBars();
            this.Invalidate(true);


        }

        /// <summary>
        /// Light blue pen shared by the outer frame and the header column lines.
        /// </summary>
        private Pen BorderPen = new Pen(Color.FromArgb(186, 210, 232));


        /// <summary>
        /// The timer interval means a tooltip is cleared 4 seconds after the timer starts.
        /// </summary>
        public UC_FPProductionOverview() {
            InitializeComponent();
            myToolTipRectangles = new List<ToolTipRectangle>();
            myToolTipTimer = new System.Windows.Forms.Timer();
            myToolTipTimer.Interval = 4000;
            myToolTipTimer.Tick += new EventHandler(ToolTipTimer_Tick);

            this.AdjustScrollBars();
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            // Rectangles are collected again during each paint, so hit-testing always matches the
            // current scroll offsets.
            this.myToolTipRectangles.Clear();

            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // The whole client area is filled with the parent's color, then a white area is drawn
            // that leaves out the 17-pixel strips used by the scroll bars. A parent control must
            // be set.
            using (Brush backgroundBrush = new SolidBrush(this.Parent.BackColor)) {
                e.Graphics.FillRectangle(backgroundBrush, this.ClientRectangle);
            }
            e.Graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, this.Width - 17, this.Height - 17));

            e.Graphics.DrawRectangle(this.BorderPen, new Rectangle(0, 0, this.Width - 17, this.Height - 17));

            // Clipping keeps the bars inside the frame and off the scroll bars. It is reset before
            // the tooltip is drawn.
            e.Graphics.SetClip(new Rectangle(1, 1, this.Width - this.VScrollBar.Width - 2, this.Height - this.HScrollBar.Height - 2));


            if (this.DesignMode == false) {
                // Scrolling moves everything up or left. With a vertical value of 20, the first
                // row starts at y = -19.
                int y = 1 - this.VScrollBar.Value;
                int x = 1 - this.HScrollBar.Value;

                foreach (FPWorkCenterOverview workCenterOverView in this.myWorkCenterOverviews) {
                    DrawWorkCenter(e.Graphics, workCenterOverView, ref y, x);
                }
                // If the bands end above the bottom, an empty header fills the rest of the left
                // column so it reaches the bottom.
                if (y < Height - 16) {
                    DrawWorkCenterHeader(e.Graphics, "", Height - 16, y);
                }

                // GetPositionOfTime already includes the header width. For example, a planning
                // start of 06:00 and a shift start of 14:00 give 8 × 35 + 100 = 380, minus the
                // horizontal scroll value.
                int afternoonShiftIndicatorX = GetPositionOfTime(myAfternoonShiftStartTime) - HScrollBar.Value;
                using (Pen pen = new Pen(Color.FromArgb(128, Color.Red))) {
                    pen.Width = 3;
                    e.Graphics.DrawLine(pen, afternoonShiftIndicatorX, 1, afternoonShiftIndicatorX, Height - this.HScrollBar.Height - 2);
                }
            }
            e.Graphics.ResetClip();

            // The tooltip sits 16 pixels to the right of the cursor. It flips to the left when it
            // would reach within 24 pixels of the vertical scroll bar. Math.Min moves it up only
            // when it would run below the top of the horizontal scroll bar.
            if (ToolTipText != null && ToolTipText != "") {
                SizeF stringSize = e.Graphics.MeasureString(ToolTipText, Font);

                int toolTipX = 16;
                if (Width - VScrollBar.Width < (myMouseLocation.X + stringSize.Width + 24f)) {
                    toolTipX = -((int)stringSize.Width) - 8;

                }

                int toolTipY = Math.Min(0, Height - HScrollBar.Height - (int)stringSize.Height - 8 - myMouseLocation.Y);

                DrawToolTip(e.Graphics, this.ToolTipText, myMouseLocation.X + toolTipX, myMouseLocation.Y + toolTipY, (int)stringSize.Width + 8, (int)stringSize.Height + 8, e.ClipRectangle);
            }

        }

        /// <summary>
        /// Draws every row of a work center at the same y and moves y down by fontHeight * 3 + 4
        /// for each row. The shared ref y stacks the bands. This height must match the formula in
        /// AdjustScrollBars; for example, with fontHeight 15 and 2 rows, the band is 2 × 49 + 2 =
        /// 100 pixels.
        /// </summary>
        private void DrawWorkCenter(Graphics g, FPWorkCenterOverview workCenterOverView, ref int y, int x) {
            int startY = y;
            // Measuring "8y" gives a line height that includes both tall letters and descenders.
            int fontHeight = Convert.ToInt32(g.MeasureString("8y", Font).Height);

            foreach (List<FPProductionOrderGroup> productionOrderGroups in workCenterOverView.ProductionOrderGroups) {

                foreach (FPProductionOrderGroup productionOrderGroup in productionOrderGroups) {

                    DrawProductionOrderGroup(g, workCenterOverView, productionOrderGroup, x, y, fontHeight);
                }

                y += fontHeight * 3 + 2 * 2;
            }

            // A work center with no rows still takes the height of one empty row.
            y += 2 + ((workCenterOverView.ProductionOrderGroups.Count == 0) ? fontHeight * 3 + 2 * 2 : 0);

            // The header is drawn after the bars, so it covers any part of a bar that lies left of
            // the time origin.
            DrawWorkCenterHeader(g, workCenterOverView.WorkCenterCode, y, startY);

            using (Pen pen = new Pen(Color.FromArgb(198, 198, 189))) {
                g.DrawLine(pen, WORKCENERHEADER_WIDTH, (y - 1), this.Width - this.VScrollBar.Width, (y - 1));
            }
        }

        /// <summary>
        /// The -2 + 2 in the x positions cancel out, so the divider sits at WORKCENERHEADER_WIDTH -
        /// 1. A band with no height gets only the two lines and no fill or text.
        /// </summary>
        private void DrawWorkCenterHeader(Graphics g, string workCenterCode, int y, int startY) {


            g.DrawLine(this.BorderPen, (WORKCENERHEADER_WIDTH - 1) - 2 + 2, startY, (WORKCENERHEADER_WIDTH - 1) - 2 + 2, y);
            g.DrawLine(this.BorderPen, 0, y - 1, (WORKCENERHEADER_WIDTH - 1) - 2 + 2, y - 1);


            Rectangle workCenterCodeRectangle = new Rectangle(1, startY, WORKCENERHEADER_WIDTH - 2, y - startY - 1);
            if (workCenterCodeRectangle.Height > 0) {
                using (LinearGradientBrush gradient = new LinearGradientBrush(new Point(1, startY), new Point(1, y - 1), Color.FromArgb(245, 245, 245), Color.FromArgb(230, 233, 236))) {
                    g.FillRectangle(gradient, workCenterCodeRectangle);


                    // The inner gradient is inset by one pixel on each side, and the code text is
                    // centered in this smaller rectangle.
                    workCenterCodeRectangle.Offset(1, 1);
                    workCenterCodeRectangle.Width -= 2;
                    workCenterCodeRectangle.Height -= 2;

                    if (workCenterCodeRectangle.Height > 1) {

                        using (LinearGradientBrush gradient2 = new LinearGradientBrush(new Point(2, startY + 1), new Point(2, y - 3), Color.FromArgb(237, 239, 241), Color.FromArgb(232, 235, 238))) {
                            g.FillRectangle(gradient2, workCenterCodeRectangle);
                        }
                    }
                }

                DrawText(g, Font, Brushes.Black, workCenterCodeRectangle, workCenterCode, ContentAlignment.MiddleCenter, true, false);
            }
        }

        /// <summary>
        /// The bar spans this work center's start and finish times and is two lines tall, starting
        /// 2 pixels below the row top. The row's third line shows the start and finish times in
        /// HH:mm at the left and right.
        /// </summary>
        private void DrawProductionOrderGroup(Graphics g, FPWorkCenterOverview workCenterOverView, FPProductionOrderGroup productionOrderGroup, int x, int y, int fontHeight) {
            DateTime startTime = productionOrderGroup.GetStartTimeForWorkCenter(workCenterOverView.WorkCenterCode);
            DateTime finishTime = productionOrderGroup.GetFinishTimeForWorkCenter(workCenterOverView.WorkCenterCode);

            int startX = GetPositionOfTime(startTime) + x;
            int endX = GetPositionOfTime(finishTime) + x;

            // ColorIndex must be a valid index into DrawBase.COLOR_TABLE.
            Color backColor = DrawBase.COLOR_TABLE[productionOrderGroup.ColorIndex];

            // The + 1 makes the width include the finish pixel.
            Rectangle rectangle = new Rectangle(startX, y + 2, endX - startX + 1, fontHeight * 2);

            DrawBar(g, rectangle, 1, Color.Black, backColor, true, 1);

            string toolTipText =
                productionOrderGroup.ProductCode + " - " + myItemsByItemCode[productionOrderGroup.ProductCode].ItemName + Environment.NewLine +
                BxPPSLocalization.L.OrderingSequence + ": " + productionOrderGroup.OrderingSequence.ToString() + Environment.NewLine +
                BxPPSLocalization.L.Team + ": " + productionOrderGroup.TeamIdentifier + Environment.NewLine +
                BxPPSLocalization.L.Start + ": " + startTime.ToShortDateString() + " " + startTime.ToShortTimeString() + Environment.NewLine +
                BxPPSLocalization.L.End + ": " + finishTime.ToShortDateString() + " " + finishTime.ToShortTimeString() + Environment.NewLine +
                BxPPSLocalization.L.NumberOfProductionOrders + ": " + productionOrderGroup.Count.ToString() + Environment.NewLine +
                BxPPSLocalization.L.AssemblyLine + ": " + productionOrderGroup.AssemblyLineCode;
            // The stored rectangle already includes the scroll offset, so it matches mouse
            // coordinates directly.
            this.myToolTipRectangles.Add(new ToolTipRectangle(rectangle, toolTipText));

            DrawText(g, Font, Brushes.White, rectangle, productionOrderGroup.ProductCode + " - " + myItemsByItemCode[productionOrderGroup.ProductCode].ItemName, ContentAlignment.MiddleCenter, true, true);

            // Moving down two font heights puts the times on the row's third line. TopLeft and
            // TopRight add a 4-pixel inset.
            rectangle.Offset(0, fontHeight * 2);
            DrawText(g, Font, Brushes.Black, rectangle, startTime.ToString("HH:mm"), ContentAlignment.TopLeft, false, false);
            DrawText(g, Font, Brushes.Black, rectangle, finishTime.ToString("HH:mm"), ContentAlignment.TopRight, false, false);


        }

        /// <summary>
        /// Converts minutes from the origin into pixels and adds the header width. Times before the
        /// origin give x values below 100, under the header.
        /// </summary>
        private int GetPositionOfTime(DateTime time) {
            double totalMinutes = (time - myStartTime).TotalMinutes;
            return Convert.ToInt32(totalMinutes / 60.0 * UC_FPProductionOverview.PIXEL_PER_HOURS) + UC_FPProductionOverview.WORKCENERHEADER_WIDTH;
        }



        protected override void OnResize(EventArgs e) {
            base.OnResize(e);

            this.AdjustScrollBars();
        }

        /// <summary>
        /// Places the scroll bars along the right and bottom edges; the horizontal bar starts after
        /// the header column. The vertical range is the total band height, and the horizontal range
        /// is 24 × 35 = 840 pixels. Runs from the constructor, OnResize and RefreshData.
        /// </summary>
        private void AdjustScrollBars() {

            // The 10 is replaced by the measured height before it is used.
            int fontHeight = 10;
            using (Graphics g = this.CreateGraphics()) {
                fontHeight = Convert.ToInt32(g.MeasureString("8y", Font).Height);
            }

            this.VScrollBar.Left = this.Width - this.VScrollBar.Width;
            this.VScrollBar.Top = 0;
            this.VScrollBar.Height = this.Height - this.HScrollBar.Height;

            this.HScrollBar.Left = UC_FPProductionOverview.WORKCENERHEADER_WIDTH;
            this.HScrollBar.Top = this.Height - this.HScrollBar.Height;
            this.HScrollBar.Width = this.Width - this.VScrollBar.Width - UC_FPProductionOverview.WORKCENERHEADER_WIDTH;

            int totalHeight = 0;
            if (myWorkCenterOverviews != null) {
                foreach (FPWorkCenterOverview workCenterOverView in myWorkCenterOverviews) {

                    // Uses the same row height as DrawWorkCenter and counts a band with no rows as
                    // one row.
                    totalHeight += Math.Max(1, workCenterOverView.ProductionOrderGroups.Count) * (fontHeight * 3 + 2 * 2) + 2;
                }
            }
            totalHeight = Math.Max(0, totalHeight);
            if (this.VScrollBar.Maximum != totalHeight)
                this.VScrollBar.Maximum = totalHeight;


            int totalWidth = 24 * UC_FPProductionOverview.PIXEL_PER_HOURS;
            totalWidth = Math.Max(0, totalWidth);
            if (this.HScrollBar.Maximum != totalWidth)
                this.HScrollBar.Maximum = totalWidth;


        }

        /// <summary>
        /// OnPaint reads the scroll bar values directly, so a repaint is all that is needed.
        /// </summary>
        private void VScrollBar_ValueChanged(object sender, EventArgs e) {
            this.Invalidate(true);
        }

        private void HScrollBar_ValueChanged(object sender, EventArgs e) {
            this.Invalidate(true);
        }

        #region Tooltip Stuff

        /// <summary>
        /// Holds a bar's area in control coordinates and the text shown when the pointer is over
        /// it.
        /// </summary>
        private class ToolTipRectangle {

            public Rectangle Rectangle;
            public string Text;

            public ToolTipRectangle(Rectangle rectangle, string text) {
                this.Rectangle = rectangle;
                this.Text = text;
            }

        }

        private List<ToolTipRectangle> myToolTipRectangles;
        private string myToolTipText;
        /// <summary>
        /// The setter only acts when the text changes: non-empty text starts the hide timer, empty
        /// text stops it, and both repaint. Repeated moves over the same bar do not change the
        /// text, so the tooltip hides about 4 seconds after it first appears.
        /// </summary>
        private string ToolTipText {
            get {
                return this.myToolTipText;
            }
            set {
                if (this.myToolTipText != value) {
                    this.myToolTipText = value;
                    if (this.myToolTipText != null && this.myToolTipText.Length > 0)
                        myToolTipTimer.Start();
                    else
                        myToolTipTimer.Stop();
                    this.Invalidate(true);
                }
            }
        }

        private Timer myToolTipTimer;
        private Point myMouseLocation;

        /// <summary>
        /// Keeps the pointer position so OnPaint can place the tooltip. Where bars overlap, the
        /// first rectangle stored wins, which is the one painted earliest.
        /// </summary>
        private void UC_FPProductionOverview_MouseMove(Object sender, MouseEventArgs e) {
            myMouseLocation = e.Location;

            foreach (ToolTipRectangle toolTipRectangle in this.myToolTipRectangles) {
                if (toolTipRectangle.Rectangle.Contains(e.Location)) {
                    ToolTipText = toolTipRectangle.Text;
                    return;
                }
            }

            ToolTipText = "";
        }

        /// <summary>
        /// Clearing the text removes the tooltip on the next repaint, which the setter requests.
        /// </summary>
        protected void ToolTipTimer_Tick(Object sender, EventArgs e) {
            ToolTipText = "";
            myToolTipTimer.Stop();
        }



        /// <summary>
        /// First fills a shadow shape, moved 4 pixels down and right with 3-pixel corners, then the
        /// tooltip box with a white-to-gray gradient, a gray border and text inset by 4 pixels.
        /// </summary>
        private void DrawToolTip(Graphics g, string text, int left, int top, int width, int height, Rectangle rectangle) {
            using (GraphicsPath path = RoundRect(new Rectangle(left, top, width, height), 2, 2, 2, 2))
            using (GraphicsPath path2 = RoundRect(new Rectangle(left + 4, top + 4, width, height), 3, 3, 3, 3)) {
                ColorBlend blend = new ColorBlend();
                blend.Colors = new Color[]{
				    Color.FromArgb(0,0,0,0),
				    Color.FromArgb(64,0,0,0),
				    Color.FromArgb(128,0,0,0),
				    Color.FromArgb(192,0,0,0) };

                // The shadow color stops are scaled by the larger side, so the shadow fades in
                // over its outer 8 pixels. For a width of 200, the stops are 0, 0.02, 0.04 and 1,
                // measured from the edge toward the center.
                if (width > height) {
                    blend.Positions = new float[]{
					0F,
					4F / width,
					8F / width,
					1F};
                }
                else {
                    blend.Positions = new float[]{
					0F,
					4F / height,
					8F / height,
					1F};
                }

                System.Drawing.Drawing2D.PathGradientBrush brush = new System.Drawing.Drawing2D.PathGradientBrush(path2);
                brush.InterpolationColors = blend;

                // Places the gradient center back from the shadow's bottom-right corner by half
                // the larger side.
                int xy = width > height ? width / 2 : height / 2;
                brush.CenterPoint = new PointF(left + width + 4 - xy, top + height + 4 - xy);

                LinearGradientBrush gradient = new LinearGradientBrush(new Rectangle(left, top, width, height), Color.FromArgb(255, 255, 255), Color.FromArgb(230, 230, 230), LinearGradientMode.Vertical);

                g.FillPath(brush, path2);
                g.FillPath(gradient, path);

                using (Pen pen = new Pen(Color.FromArgb(118, 118, 118))) {
                    g.DrawPath(pen, path);
                }

                using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(118, 118, 118))) {
                    g.DrawString(text, this.Font, textBrush, left + 4, top + 4);
                }

                brush.Dispose();
                gradient.Dispose();
            }
        }


        /// <summary>
        /// The rectangle shrinks by one pixel because DrawPath draws on the edge itself, and a
        /// full-size path would draw one pixel past the given area. With glow set, the fill runs
        /// diagonally from a color halfway between the back color and gray 224 to the back color
        /// itself; for example, (0, 100, 200) starts at (112, 162, 212).
        /// </summary>
        protected void DrawBar(Graphics g, Rectangle rectangle, int cornerRadius, Color borderColor, Color backColor, bool glow, int borderThickness) {

            rectangle.Width -= 1;
            rectangle.Height -= 1;

            using (GraphicsPath path = RoundRect(rectangle, cornerRadius, cornerRadius, cornerRadius, cornerRadius)) {
                LinearGradientBrush gradientBrush = null;
                if (glow) {
                    using (gradientBrush = new LinearGradientBrush(rectangle.Location, new Point(rectangle.Right, rectangle.Bottom), Color.FromArgb(backColor.A, (backColor.R + 224) / 2, (backColor.G + 224) / 2, (backColor.B + 224) / 2), backColor)) {
                        g.FillPath(gradientBrush, path);
                    }
                }
                else {
                    using (SolidBrush brush = new SolidBrush(backColor)) {
                        g.FillPath(brush, path);
                    }
                }
            }

            if (borderThickness > 0) {
                using (GraphicsPath path = RoundRect(rectangle, cornerRadius, cornerRadius, cornerRadius, cornerRadius)) {
                    using (Pen pen = new Pen(borderColor)) {
                        pen.Width = borderThickness;
                        g.DrawPath(pen, path);
                    }
                }
            }
        }

        /// <summary>
        /// Each corner is a Bezier curve with its own radius: r1 top-left, r2 top-right, r3
        /// bottom-right, r4 bottom-left. The last line ends where the first curve starts, so the
        /// outline is complete. The caller disposes the returned path.
        /// </summary>
        protected GraphicsPath RoundRect(RectangleF r, float r1, float r2, float r3, float r4) {
            float x = r.X;
            float y = r.Y;
            float width = r.Width;
            float height = r.Height;
            GraphicsPath path = new GraphicsPath();

            path.AddBezier(x, y + r1, x, y, x + r1, y, x + r1, y);
            path.AddLine(x + r1, y, x + width - r2, y);

            path.AddBezier(x + width - r2, y, x + width, y, x + width, y + r2, x + width, y + r2);
            path.AddLine(x + width, y + r2, x + width, y + height - r3);

            path.AddBezier(x + width, y + height - r3, x + width, y + height, x + width - r3, y + height, x + width - r3, y + height);
            path.AddLine(x + width - r3, y + height, x + r4, y + height);

            path.AddBezier(x + r4, y + height, x, y + height, x, y + height - r4, x, y + height - r4);
            path.AddLine(x, y + height - r4, x, y + r1);

            return path;
        }

        /// <summary>
        /// With shadow set, the same text is first drawn in black one pixel down and right. With
        /// autoEllipse set, characters are removed from the end and the text is measured again with
        /// "..." appended until it fits; for example, "ABCDEFG" may become "ABC...". Empty text
        /// that still does not fit becomes "...". Apart from the centered cases, most alignments
        /// add a 4-pixel inset.
        /// </summary>
        protected void DrawText(Graphics g, Font font, Brush foreColor, Rectangle rectangle, string text, ContentAlignment textAlign, bool autoEllipse, bool shadow) {
            if (shadow)
                DrawText(g, font, Brushes.Black, new Rectangle(rectangle.Left + 1, rectangle.Top + 1, rectangle.Width, rectangle.Height), text, textAlign, autoEllipse, false);

            // The 3000-pixel layout width keeps the measured width from being limited by wrapping.
            SizeF stringSize = g.MeasureString(text, font, 3000, StringFormat.GenericTypographic);

            if (autoEllipse) {
                bool ellipsed = false;
                while (stringSize.Width > rectangle.Width && text.Length > 0) {
                    text = text.Substring(0, text.Length - 1);
                    stringSize = g.MeasureString(text + "...", font);
                    ellipsed = true;
                }

                if (ellipsed) text += "...";
            }

            int x = rectangle.Left;
            int y = rectangle.Top;


            switch (textAlign) {
                case ContentAlignment.BottomCenter:
                    x = rectangle.Left + (rectangle.Width - (int)stringSize.Width) / 2;
                    y = rectangle.Top + rectangle.Height - (int)stringSize.Height - 4;
                    break;
                case ContentAlignment.BottomLeft:
                    x = rectangle.Left + 4;
                    y = rectangle.Top + rectangle.Height - (int)stringSize.Height - 4;
                    break;
                case ContentAlignment.BottomRight:
                    x = rectangle.Left + rectangle.Width - (int)stringSize.Width;
                    y = rectangle.Top + rectangle.Height - (int)stringSize.Height - 4;
                    break;
                case ContentAlignment.MiddleCenter:
                    x = rectangle.Left + (rectangle.Width - (int)stringSize.Width) / 2;
                    y = rectangle.Top + (rectangle.Height - (int)stringSize.Height) / 2;
                    break;
                case ContentAlignment.MiddleLeft:
                    x = rectangle.Left + 4;
                    y = rectangle.Top + (rectangle.Height - (int)stringSize.Height) / 2;
                    break;
                case ContentAlignment.MiddleRight:
                    x = rectangle.Left + rectangle.Width - (int)stringSize.Width;
                    y = rectangle.Top + (rectangle.Height - (int)stringSize.Height) / 2;
                    break;
                case ContentAlignment.TopLeft:
                    y += 4;
                    x = rectangle.Left + 4;
                    break;
                case ContentAlignment.TopCenter:
                    y += 4;
                    x = rectangle.Left + (rectangle.Width - (int)stringSize.Width) / 2;
                    break;
                case ContentAlignment.TopRight:
                    y += 4;
                    x = rectangle.Left + rectangle.Width - (int)stringSize.Width - 4;
                    break;
            }

            g.DrawString(text, font, foreColor, x, y, StringFormat.GenericTypographic);
        }
        #endregion
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Each scroll bar's Value is the pixel offset that OnPaint subtracts from the drawing
        /// origin.
        /// </summary>
        private BxLib.CustomControls.TxVScrollBar VScrollBar;
        private BxLib.CustomControls.TxHScrollBar HScrollBar;
    }
}
