/*
 * Replays an MRP debug trace step by step as a time chart: one row per item code, time running
 * from the run's from date to its to date, and each live log item drawn as a coloured arrow with
 * its quantity. The constructor turns trace rows into add, update and separator items.
 * RefreshBitmap applies those items up to the next separator to build each step's set of live
 * items, caches that set by step number, and redraws the canvas, the item column and the date
 * header. New steps are built only going forward, from the previous cached step. Stepping back,
 * scrolling, zooming and resizing redraw from the cache. Drawn positions are written back onto the
 * items for the tooltip hit test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BxLib;
using BxLibCore;

using BxPPSDataSets;

using ValmeTor.BusinessServiceFramework.MRP.MRPCoreDebug;

namespace ValmeTor.BxPPSForms
{
    public class WinFrm_MRPDebug : Form
    {
        #region Variables
        /// <summary>
        /// Height in pixels of one item row. Each row splits into a 16-pixel upper half for items
        /// with quantity 0 or less and a lower half for positive quantities.
        /// </summary>
        protected const int WA_ItemHeight = 32;
        /// <summary>
        /// Extra pixels added to the computed chart width. It is also the margin past the right
        /// edge that GetXFromDate still walks before stopping.
        /// </summary>
        protected const int WA_ItemWidth = 64;
        protected Bitmap myUpLeftCorner = null;
        protected PictureBox myScreen;
        protected HScrollBar myHorizontalScrollBar;
        protected VScrollBar myVerticalScrollBar;
        protected TrackBar myZoomFactor;
        protected Button myCloseButton;
        protected Button myStepBackwardButton;
        protected Button myStepForwardButton;
        protected PictureBox myItemScreen;
        protected ToolTip myToolTip;
        /// <summary>
        /// Seconds per horizontal pixel, indexed by the zoom trackbar value (0 to 13). At index 9,
        /// 1440 seconds make one pixel, so one day spans 60 pixels.
        /// </summary>
        protected long[] myZoomFactors = new long[] { 60, 120, 180, 240, 360, 420, 480, 600, 720, 1440, 4320, 10080, 20160, 40320, 80620, };
        protected PictureBox myDateScreen;
        protected PictureBox myTopLeftScreen;
        /// <summary>
        /// Replay list built from the trace rows in table order; myProcessedItems is the index of
        /// the next item still to be applied.
        /// </summary>
        protected List<IMRPDebugItem> myMRPDebugItems;
        /// <summary>
        /// Maps a step number to the log items alive after that step, keyed by trace ID. A new step
        /// can only be built when the step before it is cached, because its items start from that
        /// step's items.
        /// </summary>
        protected BxDictionary<int, BxDictionary<int, MRPDebugLogItem>> myLogCache;
        /// <summary>
        /// Maps a step number to the text of the separator that closed that step. The text is empty
        /// when the trace ended without a separator.
        /// </summary>
        protected BxDictionary<int, string> myLogMessageCache;
        /// <summary>
        /// Distinct item codes in order of first appearance; a code's index in this list is its row
        /// on every screen.
        /// </summary>
        protected List<string> myItemCodes;
        protected int myProcessedItems;
        protected int myStep;
        /// <summary>
        /// Last step number. It stays -1 until a replay reaches the end of the trace; once myStep
        /// equals it, the forward button is disabled.
        /// </summary>
        protected int myMaxStep;
        protected DateTime myFromDate;
        protected DateTime myToDate;
        protected Font myFont;
        protected BxIDIApplication myApplication;
        #endregion

        #region Constructor
        /// <summary>
        /// Order matters: the trace, dates and item codes are set before InitializeComponent, since
        /// a Resize raised during it calls RefreshBitmap, which reads all of them.
        /// </summary>
        public WinFrm_MRPDebug(BxIDIApplication application, BxPPSDataSet mrpTraceLogDataSet)
            : base()
        {
            this.myApplication = application;
            myFont = new Font(FontFamily.GenericSansSerif, 8F, FontStyle.Regular);
            ImportMRPDebugTraceDataTable(mrpTraceLogDataSet.MRPDebugTrace);
            // Only the first parameter row is read, so that table needs at least one row; these
            // two dates bound the time axis.
            myFromDate = mrpTraceLogDataSet.MRPSummaryDetailsParams[0].FromDateTrans;
            myToDate = mrpTraceLogDataSet.MRPSummaryDetailsParams[0].ToDateTrans;
            myItemCodes = new List<string>();
            // Every trace row adds its item code whatever its trace type, so update and separator
            // rows take part in building the row list too.
            foreach (BxPPSDataSet.MRPDebugTraceRow row in mrpTraceLogDataSet.MRPDebugTrace)
            {
                if (!myItemCodes.Contains(row.ItemCodeTrans)) myItemCodes.Add(row.ItemCodeTrans);
            }
            myLogCache = new BxDictionary<int, BxDictionary<int, MRPDebugLogItem>>();
            myLogMessageCache = new BxDictionary<int, string>();
            InitializeComponent();
            // Step and replay position are reset together so that the step 0 built below starts
            // from the first trace item.
            myStep = 0;
            myProcessedItems = 0;
            // The Resize handler may have built and cached step 0 in InitializeComponent already (under Mono the
            // form is resized there); that step goes with the reset, so step 0 is built once more below.
            myLogCache.Clear();
            myLogMessageCache.Clear();
            // -1 means the end of the trace has not been seen yet, which keeps the forward button
            // enabled.
            myMaxStep = -1;
            RefreshBitmap(MRPDebugStep.Stay);
        }
        #endregion

        #region Properties
        public BxIDIApplication App
        {
            get { return this.myApplication; }
        }
        #endregion

        #region Overriden Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Methods
        #region GUI Helper Methods
        /// <summary>
        /// Handles all screen work: it recomputes the scroll ranges for the current zoom and size,
        /// moves myStep by the enum value of step, takes that step's items from the cache or builds
        /// them by replay, and redraws the three picture boxes. Every event handler of the form
        /// ends up here.
        /// </summary>
        public void RefreshBitmap(MRPDebugStep step)
        {
            // The corner box only ever shows the fixed "Date" panel, so it is drawn on the first
            // call and then kept.
            if (myUpLeftCorner == null)
            {
                myUpLeftCorner = new Bitmap(myTopLeftScreen.Width, myTopLeftScreen.Height);
                Graphics graphics = Graphics.FromImage(myUpLeftCorner);
                Draw3DRectangle(Graphics.FromImage(myUpLeftCorner), 0, 0, myUpLeftCorner.Width, myUpLeftCorner.Height, "Date", false);
                this.myTopLeftScreen.Image = myUpLeftCorner;
            }
            int screenWidth = this.myScreen.Width;
            int screenHeight = this.myScreen.Height;
            // Adds one row height of padding below the last item row. Example: 10 item codes give
            // 352 pixels.
            int workingAreaHeight = myItemCodes.Count * WA_ItemHeight + WA_ItemHeight;
            // The chart width is the from-to span in pixels at the current zoom, plus 64. Example:
            // a 30-day span at 1440 seconds per pixel gives 1800 + 64 = 1864 pixels. With a
            // 627-pixel canvas the scroll maximum becomes 1237.
            int workingAreWidth = (int)((myToDate - myFromDate).TotalSeconds / this.myZoomFactors[this.myZoomFactor.Value]) + WA_ItemWidth;
            int oldMaximum = this.myHorizontalScrollBar.Maximum;
            int oldValue = this.myHorizontalScrollBar.Value;
            // A maximum of 0 means the whole chart fits and there is nothing to scroll.
            this.myHorizontalScrollBar.Maximum = (screenWidth > workingAreWidth) ? 0 : workingAreWidth - screenWidth;
            // Keeps the same relative scroll position when the range changes. Example: old maximum
            // 1000 at value 250 and new maximum 2000 give 500. The product is taken as long so
            // large ranges cannot overflow int. An old maximum of 0 resets to the left edge.
            this.myHorizontalScrollBar.Value = (oldMaximum == 0) ? 0 : Convert.ToInt32((long)this.myHorizontalScrollBar.Maximum * oldValue / oldMaximum);
            oldMaximum = this.myVerticalScrollBar.Maximum;
            oldValue = this.myVerticalScrollBar.Value;
            this.myVerticalScrollBar.Maximum = (screenHeight > workingAreaHeight) ? 0 : workingAreaHeight - screenHeight;
            // Applies the same proportional rescale as the horizontal bar, but in int arithmetic.
            // The value is written only when positive, so a result of 0 leaves the bar as it is.
            int newValue = (oldMaximum == 0) ? 0 : this.myVerticalScrollBar.Maximum * oldValue / oldMaximum;
            if (newValue > 0) this.myVerticalScrollBar.Value = newValue;
            // Assigning a scroll bar Value raises ValueChanged, which calls back in here with
            // Stay. Because those assignments come before this line, any nested call they trigger
            // redraws the step shown before the move.
            myStep += (int)step;
            string actStepMessage = "";
            BxDictionary<int, MRPDebugLogItem> logsOfStep;
            // Steps already visited are served from the cache unchanged, so stepping back never
            // replays anything.
            if (myLogCache.ContainsKey(myStep))
            {
                logsOfStep = myLogCache[myStep];
                actStepMessage = myLogMessageCache[myStep];
            }
            else
            {
                logsOfStep = new BxDictionary<int, MRPDebugLogItem>();
                // Step 0 starts empty. Any later step starts from the previous step's items passed
                // through CloneItem, which requires myStep - 1 to be in the cache already.
                if (myStep != 0)
                {
                    foreach (KeyValuePair<int, MRPDebugLogItem> logItem in myLogCache[myStep - 1])
                    {
                        logsOfStep.Add(logItem.Key, logItem.Value.CloneItem());
                    }
                }
                bool separateStepDetected = false;
                myMessageText.Text = "";
                // Applies trace items from where the last built step stopped, until a separator
                // ends this step or the list runs out. Example: Add 1, Add 2, Separator A, Update
                // 1, Separator B, Remove 2. Step 0 holds items 1 and 2 with message A. Step 1
                // updates item 1 with message B. Step 2 keeps only item 1, has no message, and
                // becomes myMaxStep.
                while ((myProcessedItems < myMRPDebugItems.Count) && (!separateStepDetected))
                {
                    if (myMRPDebugItems[myProcessedItems] is MRPDebugAddItem)
                    {
                        MRPDebugAddItem addItem = myMRPDebugItems[myProcessedItems] as MRPDebugAddItem;
                        // IDs must be unique among the live items. An add for an ID already
                        // present, or an update or remove for an absent ID, aborts the refresh
                        // with an exception.
                        if (logsOfStep.ContainsKey(addItem.ID)) throw new Exception("Item already added with this ID: " + addItem.ID);
                        logsOfStep.Add(addItem.ID, new MRPDebugLogItem(addItem));
                    }
                    else if (myMRPDebugItems[myProcessedItems] is MRPDebugUpdateItem)
                    {
                        MRPDebugUpdateItem updateItem = myMRPDebugItems[myProcessedItems] as MRPDebugUpdateItem;
                        if (!logsOfStep.ContainsKey(updateItem.ID)) throw new Exception("Item is not present for update with this ID: " + updateItem.ID);
                        logsOfStep[updateItem.ID].Update(updateItem);
                    }
                    else if (myMRPDebugItems[myProcessedItems] is MRPDebugRemoveItem)
                    {
                        MRPDebugRemoveItem removeItem = myMRPDebugItems[myProcessedItems] as MRPDebugRemoveItem;
                        if (!logsOfStep.ContainsKey(removeItem.ID)) throw new Exception("Item is not present for remove with this ID: " + removeItem.ID);
                        logsOfStep.Remove(removeItem.ID);
                    }
                    else
                    {
                        // Item types other than add, update, remove and separator are consumed
                        // without any effect on the step.
                        separateStepDetected = myMRPDebugItems[myProcessedItems] is MRPDebugSeparatorItem;
                        if (separateStepDetected)
                        {
                            MRPDebugSeparatorItem separatorItem = myMRPDebugItems[myProcessedItems] as MRPDebugSeparatorItem;
                            // The separator's text becomes the step message; an empty text gives
                            // an empty message.
                            if (!BxCoreUtility.IsEmpty(separatorItem.Text)) actStepMessage = separatorItem.Text; else actStepMessage = "";
                        }
                    }
                    // The separator itself is consumed as well, so the next step begins with the
                    // item after it.
                    myProcessedItems++;
                }
                myLogCache.Add(myStep, logsOfStep);
                myLogMessageCache.Add(myStep, actStepMessage);
                // Ending without a separator means the trace is exhausted, so this step is the
                // last one.
                if (!separateStepDetected) myMaxStep = myStep;
            }
            // Each new bitmap is put in place before the old image is disposed, so a picture box
            // never holds a disposed image.
            Bitmap screenBitmap = DrawScreen(logsOfStep, screenWidth, screenHeight, workingAreWidth, workingAreaHeight);
            Image oldImage = this.myScreen.Image;
            this.myScreen.Image = screenBitmap;
            if (oldImage != null) oldImage.Dispose();
            screenBitmap = DrawItemScreen();
            oldImage = this.myItemScreen.Image;
            this.myItemScreen.Image = screenBitmap;
            if (oldImage != null) oldImage.Dispose();
            screenBitmap = DrawDateScreen();
            oldImage = this.myDateScreen.Image;
            this.myDateScreen.Image = screenBitmap;
            if (oldImage != null) oldImage.Dispose();
            myMessageText.Text = actStepMessage;
            // Forward stays enabled until the last step has been built and is the one shown; back
            // is disabled only at step 0.
            myStepForwardButton.Enabled = !(myMaxStep == myStep);
            myStepBackwardButton.Enabled = (myStep != 0);
            myDateScreen.Refresh();
            myScreen.Refresh();
            myItemScreen.Refresh();
            // DoEvents processes queued window messages before returning. Further clicks or scroll
            // events can therefore run their handlers, and re-enter this method, at this point.
            System.Windows.Forms.Application.DoEvents();
        }
        /// <summary>
        /// Renders the main canvas for one step in this order: row lines, then time grid lines,
        /// then the items in two passes. It stores each item's drawn position in X and Y, or
        /// Int32.MinValue when the item falls outside the canvas, for the mouse hit test. It also
        /// sets the form caption to the step number.
        /// </summary>
        protected Bitmap DrawScreen(BxDictionary<int, MRPDebugLogItem> logsOfStep, int screenWidth, int screenHeight, int workingAreWidth, int workingAreaHeight)
        {
            Bitmap screenBitmap = new Bitmap(screenWidth, screenHeight);
            Graphics graphics = Graphics.FromImage(screenBitmap);
            graphics.Clear(Color.White);
            graphics.DrawRectangle(SystemPens.ControlDarkDark, -1, 0, screenWidth, screenHeight - 1);
            for (int i = 0; i < myItemCodes.Count; i++)
            {
                // For row i, the light line marks the row's bottom edge at (i + 1) * 32. The
                // darker line marks its middle, which separates quantities of 0 or less above from
                // positive ones below.
                int y = i * WA_ItemHeight + WA_ItemHeight - myVerticalScrollBar.Value;
                graphics.DrawLine(SystemPens.ControlLight, 0, y, screenWidth - 2, y);
                graphics.DrawLine(SystemPens.ControlDark, 0, y - 16, screenWidth - 2, y - 16);
            }
            // Grid lines start at midnight of the day before the date at the left edge, clamped to
            // the from date, so the first line lies at or left of the view. DrawDateScreen starts
            // the same way, so its labels line up with these lines.
            DateTime actDate = myFromDate.AddSeconds(myZoomFactors[myZoomFactor.Value] * myHorizontalScrollBar.Value);
            actDate = actDate.Date;
            DateTime endDate = actDate.AddDays(-1);
            if (endDate < myFromDate) endDate = myFromDate;
            bool doIt = true;
            while (doIt)
            {
                int x = GetXFromDate(ref endDate, ref doIt, screenWidth);
                if ((x >= 1) && (x <= screenWidth - 2))
                {
                    // Vertical lines stop at the bottom of the last row rather than at the bottom
                    // of the canvas.
                    graphics.DrawLine(SystemPens.ControlLight, x, 1, x, myItemCodes.Count * WA_ItemHeight - 1);
                }
            }
            List<string> existingItem = new List<string>();
            foreach (KeyValuePair<int, MRPDebugLogItem> logItem in logsOfStep)
            {
                // The +32 matches the offset in GetXFromDate, so items share the grid's time
                // scale. Example: an item three days after the from date, at 1440 seconds per
                // pixel with no scroll, gets x = 180 + 32 = 212. In row 2 with quantity 5 it gets
                // y = 64 + 16 = 80.
                int x = Convert.ToInt32((logItem.Value.Date - myFromDate).TotalSeconds / myZoomFactors[myZoomFactor.Value] - myHorizontalScrollBar.Value + 32);
                int y = myItemCodes.IndexOf(logItem.Value.ItemCode) * WA_ItemHeight - myVerticalScrollBar.Value + ((logItem.Value.Quantity > 0) ? 16 : 0);
                // Items up to about 32 pixels beyond an edge still count as visible, so partly
                // shown arrows are drawn and can be hit-tested.
                if ((x >= -32) && (x <= screenWidth + WA_ItemHeight) && (y >= -32) && (y <= screenHeight + WA_ItemHeight))
                {
                    logItem.Value.X = x;
                    logItem.Value.Y = y;
                    // New items are drawn first so they claim their positions. The first one at a
                    // position gets the pink background; each further one at the same x and y gets
                    // a red frame instead.
                    if (logItem.Value.IsNew)
                    {
                        string key = x.ToString() + "-" + y.ToString();
                        if (existingItem.IndexOf(key) == -1)
                        {
                            DrawItem(graphics, logItem.Value, true);
                            existingItem.Add(key);
                        }
                        else
                        {
                            DrawItem(graphics, logItem.Value, false);
                            graphics.DrawRectangle(Pens.Red, x - 8, y, 15, 15);
                        }
                    }
                }
                else
                {
                    logItem.Value.X = Int32.MinValue;
                    logItem.Value.Y = Int32.MinValue;
                }
            }
            // The second pass draws the other visible items on top. One that lands on a position
            // already taken, by a new item or an earlier one, also gets a red frame, so a red
            // frame always marks stacked items.
            foreach (KeyValuePair<int, MRPDebugLogItem> logItem in logsOfStep)
            {
                if ((logItem.Value.X != Int32.MinValue) && (!logItem.Value.IsNew))
                {
                    string key = logItem.Value.X.ToString() + "-" + logItem.Value.Y.ToString();
                    DrawItem(graphics, logItem.Value, false);
                    if (existingItem.IndexOf(key) == -1) existingItem.Add(key);
                    else graphics.DrawRectangle(Pens.Red, logItem.Value.X - 8, logItem.Value.Y, 15, 15);
                }
            }
            graphics.Dispose();
            Text = "MRP Debug Form - Step: " + myStep;
            return screenBitmap;
        }
        /// <summary>
        /// Draws one item centred on its X: an optional pink 16 by 16 cell for new items, the
        /// arrow, and the quantity as text to the right, aligned to the bottom of the 16-pixel
        /// cell.
        /// </summary>
        private void DrawItem(Graphics graphics, MRPDebugLogItem item, bool isNew)
        {
            if (isNew)
            {
                graphics.FillRectangle(Brushes.Pink, item.X - 8, item.Y, 16, 16);
            }
            DrawArrow(graphics, item.X, item.Y, item.Type, item.Quantity > 0);
            string text = item.Quantity.ToString();
            SizeF size = graphics.MeasureString(text, myFont);
            int y = (int)(item.Y + 16 - size.Height - 1f);
            graphics.DrawString(text, myFont, Brushes.Black, (float)(item.X + 8), (float)y);
        }
        /// <summary>
        /// Draws an upward arrow with its tip at (x, y + 1), a head spanning x - 6 to x + 6 down to
        /// y + 7, and a 4-pixel shaft down to y + 15. The fill colour depends on the log type and,
        /// for generated and collected items, on whether the item sits in the lower half of its
        /// row. Unlisted types stay gray.
        /// </summary>
        private void DrawArrow(Graphics graphics, int x, int y, MRPDebugLogType type, bool bottom)
        {
            Pen borderPen = Pens.Gray;
            Brush fillBrush = Brushes.Gray;
            switch (type)
            {
                case MRPDebugLogType.Generated:
                    borderPen = Pens.LightBlue;
                    fillBrush = Brushes.Blue;
                    if (!bottom) fillBrush = Brushes.BlueViolet;
                    break;

                case MRPDebugLogType.Collected:
                    borderPen = Pens.Pink;
                    fillBrush = Brushes.Red;
                    if (!bottom) fillBrush = Brushes.Purple;
                    break;

                case MRPDebugLogType.Type3:
                    borderPen = Pens.LightGreen;
                    fillBrush = Brushes.Green;
                    break;
            }
            // The last point repeats the first, which closes the outline.
            Point[] points = new Point[8];
            int startY = 0;
            points[0] = new Point(x, y + 1 + startY);
            points[1] = new Point(x + 6, y + 7 + startY);
            points[2] = new Point(x + 2, y + 7 + startY);
            points[3] = new Point(x + 2, y + 15 + startY);
            points[4] = new Point(x - 2, y + 15 + startY);
            points[5] = new Point(x - 2, y + 7 + startY);
            points[6] = new Point(x - 6, y + 7 + startY);
            points[7] = new Point(x, y + 1 + startY);
            graphics.FillPolygon(fillBrush, points);
            graphics.DrawPolygon(borderPen, points);
        }
        /// <summary>
        /// Draws the left column of item-code labels, one 32-pixel panel per row, shifted by the
        /// vertical scroll so the labels follow the canvas rows. Rows out of view are skipped.
        /// </summary>
        private Bitmap DrawItemScreen()
        {
            int screenWidth = this.myItemScreen.Width;
            int screenHeight = this.myItemScreen.Height;
            Bitmap screenBitmap = new Bitmap(screenWidth, screenHeight);
            Graphics graphics = Graphics.FromImage(screenBitmap);
            graphics.Clear(Color.White);
            graphics.DrawRectangle(SystemPens.ControlDarkDark, 0, 0, screenWidth, screenHeight - 1);
            for (int i = 0; i < myItemCodes.Count; i++)
            {
                int y = i * WA_ItemHeight - myVerticalScrollBar.Value;
                if ((y >= -32) && (y <= WA_ItemHeight + screenHeight))
                {
                    Draw3DRectangle(graphics, 0, y, screenBitmap.Width, WA_ItemHeight, myItemCodes[i], false);
                }
            }
            graphics.Dispose();
            return screenBitmap;
        }
        /// <summary>
        /// Draws a raised panel: control-coloured fill, a dark border, light top and left edges and
        /// a shadow on the bottom and right, with the text centred vertically. Left-aligned text is
        /// placed at x = 4 in the bitmap, not relative to x; every caller here passes x = 0.
        /// </summary>
        protected void Draw3DRectangle(Graphics graphics, int x, int y, int width, int height, string text, bool center)
        {
            graphics.FillRectangle(SystemBrushes.Control, x, y, width, height);
            graphics.DrawRectangle(SystemPens.ControlDarkDark, x, y, width - 1, height);
            graphics.DrawLine(SystemPens.ControlLightLight, x + 1, y + 1, x + width - 2, y + 1);
            graphics.DrawLine(SystemPens.ControlDark, x + 1, y + height - 1, x + width - 2, y + height - 1);
            graphics.DrawLine(SystemPens.ControlLightLight, x + 1, y, x + 1, y + height - 1);
            graphics.DrawLine(SystemPens.ControlDark, x + width - 2, y + 1, x + width - 2, y + height - 1);
            SizeF size = graphics.MeasureString(text, myFont);
            if (center)
                graphics.DrawString(text, myFont, Brushes.Black, x + width / 2 - size.Width / 2, y + height / 2 - size.Height / 2);
            else
                graphics.DrawString(text, myFont, Brushes.Black, 4, y + height / 2 - size.Height / 2);
        }
        /// <summary>
        /// Draws the date header by walking the same grid dates as DrawScreen. A grid date at
        /// midnight gets its short date in the upper half; any other gets its short time in the
        /// lower half. Each label gets a tick down to the bottom of the strip.
        /// </summary>
        protected Bitmap DrawDateScreen()
        {
            int screenWidth = this.myDateScreen.Width;
            int screenHeight = this.myDateScreen.Height;
            Bitmap screenBitmap = new Bitmap(screenWidth, screenHeight);
            Graphics graphics = Graphics.FromImage(screenBitmap);
            graphics.Clear(Color.White);
            graphics.DrawRectangle(SystemPens.ControlDarkDark, -1, 0, screenWidth, screenHeight + 1);
            DateTime actDate = myFromDate.AddSeconds(myZoomFactors[myZoomFactor.Value] * myHorizontalScrollBar.Value);
            actDate = actDate.Date;
            DateTime endDate = actDate.AddDays(-1);
            if (endDate < myFromDate) endDate = myFromDate;
            bool doIt = true;
            while (doIt)
            {
                // GetXFromDate advances endDate, so the label uses the value saved before the
                // call, which is the one the returned x belongs to.
                DateTime startDate = endDate;
                int x = GetXFromDate(ref endDate, ref doIt, screenWidth);
                // The wider left margin of 64 pixels lets a label whose tick is just off the left
                // edge still show its right part.
                if ((x >= -64) && (x <= screenWidth - 2))
                {
                    if (startDate.Hour == 0)
                    {
                        string sysText = startDate.ToShortDateString();
                        SizeF size = graphics.MeasureString(sysText, myFont);
                        graphics.DrawString(sysText, myFont, Brushes.Black, (float)(x - size.Width / 2), 2f);
                        graphics.DrawLine(SystemPens.ControlLight, x, (int)(size.Height + 4), x, 31);
                    }
                    else
                    {
                        string sysText = startDate.ToShortTimeString();
                        SizeF size = graphics.MeasureString(sysText, myFont);
                        graphics.DrawString(sysText, myFont, Brushes.Black, (float)(x - size.Width / 2), 16f);
                        graphics.DrawLine(SystemPens.ControlLight, x, (int)(16 + size.Height + 1), x, 31);
                    }
                }
            }
            graphics.Dispose();
            return screenBitmap;
        }
        /// <summary>
        /// Returns the x of actDate, then moves actDate on to the next grid date. It clears doIt
        /// when x is more than 64 pixels past the right edge or when actDate equals the to date.
        /// Below zoom index 8, grid dates are the zoom factor in minutes apart, which is 60 pixels;
        /// from index 8 they are index - 7 months apart. When the date after the next one would
        /// pass the to date, the next date becomes the to date. Example: at index 0, from 08:00 to
        /// 10:30, the lines fall at 08:00, 09:00 and 10:30.
        /// </summary>
        private int GetXFromDate(ref DateTime actDate, ref bool doIt, int screenWidth)
        {
            // The cast applies to TotalSeconds, so whole seconds are divided by the factor in
            // integer division, which truncates the pixel position.
            int x = Convert.ToInt32((int)(actDate - myFromDate).TotalSeconds / myZoomFactors[myZoomFactor.Value]) - myHorizontalScrollBar.Value + 32;
            if (x > screenWidth + WA_ItemWidth)
            {
                doIt = false;
            }
            if (doIt)
            {
                if (actDate == myToDate)
                {
                    doIt = false;
                }
                else
                {
                    if (myZoomFactor.Value < 8) actDate = actDate.AddMinutes(myZoomFactors[myZoomFactor.Value]);
                    else actDate = actDate.AddMonths(myZoomFactor.Value - 7);
                    DateTime nextDate;
                    if (myZoomFactor.Value < 8) nextDate = actDate.AddMinutes(myZoomFactors[myZoomFactor.Value]);
                    else nextDate = actDate.AddMonths(myZoomFactor.Value - 7);
                    if (nextDate > myToDate) actDate = myToDate;
                }
            }
            return x;
        }
        #endregion
        #endregion

        #region Event Handler Methods
        private void WinFrm_MRPDebug_Resize(object sender, EventArgs e)
        {
            this.RefreshBitmap(MRPDebugStep.Stay);
        }
        private void myZoomFactor_ValueChanged(object sender, EventArgs e)
        {
            this.RefreshBitmap(MRPDebugStep.Stay);
        }
        private void myCloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        private void myStepBackwardButton_Click(object sender, EventArgs e)
        {
            this.RefreshBitmap(MRPDebugStep.StepBackward);
        }
        private void myStepForwardButton_Click(object sender, EventArgs e)
        {
            this.RefreshBitmap(MRPDebugStep.StepForward);
        }
        private void myVerticalScrollBar_ValueChanged(object sender, EventArgs e)
        {
            this.RefreshBitmap(MRPDebugStep.Stay);
        }
        private void myHorizontalScrollBar_ValueChanged(object sender, EventArgs e)
        {
            this.RefreshBitmap(MRPDebugStep.Stay);
        }
        #region Mouse Event Methods
        /// <summary>
        /// Gathers the tooltips, one per line, of every visible item whose hit box (X - 8 to X + 8,
        /// Y to Y + 15) holds the cursor, using the positions DrawScreen stored for the current
        /// step. A tooltip is skipped only when it equals the whole text gathered so far. When
        /// nothing is hit, the tooltip is cleared.
        /// </summary>
        private void myScreen_MouseMove(object sender, MouseEventArgs e)
        {
            if (myLogCache.ContainsKey(myStep))
            {
                myOldToolTipText = myToolTipText;
                myToolTipText = "";
                foreach (KeyValuePair<int, MRPDebugLogItem> item in myLogCache[myStep])
                {
                    if (item.Value.X != Int32.MinValue)
                    {
                        if ((e.X >= item.Value.X - 8) && (e.X <= item.Value.X + 8) && (e.Y >= item.Value.Y) && (e.Y < item.Value.Y + 16))
                        {
                            if (myToolTipText != item.Value.ToolTip)
                            {
                                if (myToolTipText != "") myToolTipText += "\r\n";
                                myToolTipText += item.Value.ToolTip;
                            }
                        }
                    }
                }
                if (myToolTipText == "")
                {
                    myToolTip.RemoveAll();
                }
                else
                {
                    // The tooltip is set again only when the text changed since the last move, so
                    // moving within the same items does not reset it.
                    if (myOldToolTipText != myToolTipText) myToolTip.SetToolTip(sender as Control, myToolTipText);
                }
            }
        }
        #endregion
        #endregion

        #region WinForm Designer
        private System.ComponentModel.IContainer components = null;
        private TextBox myMessageText;
        /// <summary>
        /// Text for the current mouse position; myOldToolTipText keeps the previous move's text for
        /// the change check.
        /// </summary>
        protected string myToolTipText = "";
        protected string myOldToolTipText = "";
        /// <summary>
        /// Lays out the date header above the main canvas, the item column to the canvas's left,
        /// the corner box at the top left, scroll bars to the right and below, and a vertical zoom
        /// trackbar (0 to 13, starting at 9) at the far right. The tooltip is created on
        /// components, so Dispose releases it with them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.myScreen = new System.Windows.Forms.PictureBox();
            this.myHorizontalScrollBar = new System.Windows.Forms.HScrollBar();
            this.myVerticalScrollBar = new System.Windows.Forms.VScrollBar();
            this.myZoomFactor = new System.Windows.Forms.TrackBar();
            this.myCloseButton = new System.Windows.Forms.Button();
            this.myStepBackwardButton = new System.Windows.Forms.Button();
            this.myStepForwardButton = new System.Windows.Forms.Button();
            this.myItemScreen = new System.Windows.Forms.PictureBox();
            this.myToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.myDateScreen = new System.Windows.Forms.PictureBox();
            this.myTopLeftScreen = new System.Windows.Forms.PictureBox();
            this.myMessageText = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.myScreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.myZoomFactor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.myItemScreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.myDateScreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.myTopLeftScreen)).BeginInit();
            this.SuspendLayout();
            // 
            // myScreen
            // 
            this.myScreen.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.myScreen.Location = new System.Drawing.Point(88, 44);
            this.myScreen.Margin = new System.Windows.Forms.Padding(0);
            this.myScreen.Name = "myScreen";
            this.myScreen.Size = new System.Drawing.Size(627, 258);
            this.myScreen.TabIndex = 0;
            this.myScreen.TabStop = false;
            this.myScreen.MouseMove += new System.Windows.Forms.MouseEventHandler(this.myScreen_MouseMove);
            // 
            // myHorizontalScrollBar
            // 
            this.myHorizontalScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myHorizontalScrollBar.Location = new System.Drawing.Point(12, 302);
            this.myHorizontalScrollBar.Name = "myHorizontalScrollBar";
            this.myHorizontalScrollBar.Size = new System.Drawing.Size(703, 17);
            this.myHorizontalScrollBar.TabIndex = 1;
            this.myHorizontalScrollBar.ValueChanged += new System.EventHandler(this.myVerticalScrollBar_ValueChanged);
            // 
            // myVerticalScrollBar
            // 
            this.myVerticalScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myVerticalScrollBar.Location = new System.Drawing.Point(715, 12);
            this.myVerticalScrollBar.Name = "myVerticalScrollBar";
            this.myVerticalScrollBar.Size = new System.Drawing.Size(17, 290);
            this.myVerticalScrollBar.TabIndex = 2;
            this.myVerticalScrollBar.ValueChanged += new System.EventHandler(this.myHorizontalScrollBar_ValueChanged);
            // 
            // myZoomFactor
            // 
            this.myZoomFactor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myZoomFactor.Location = new System.Drawing.Point(735, 12);
            this.myZoomFactor.Maximum = 13;
            this.myZoomFactor.Name = "myZoomFactor";
            this.myZoomFactor.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.myZoomFactor.Size = new System.Drawing.Size(45, 290);
            this.myZoomFactor.TabIndex = 3;
            this.myZoomFactor.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.myZoomFactor.Value = 9;
            this.myZoomFactor.ValueChanged += new System.EventHandler(this.myZoomFactor_ValueChanged);
            // 
            // myCloseButton
            // 
            this.myCloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.myCloseButton.Location = new System.Drawing.Point(9, 322);
            this.myCloseButton.Name = "myCloseButton";
            this.myCloseButton.Size = new System.Drawing.Size(75, 23);
            this.myCloseButton.TabIndex = 4;
            this.myCloseButton.Text = "Close";
            this.myCloseButton.UseVisualStyleBackColor = true;
            this.myCloseButton.Click += new System.EventHandler(this.myCloseButton_Click);
            // 
            // myStepBackwardButton
            // 
            this.myStepBackwardButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.myStepBackwardButton.Location = new System.Drawing.Point(90, 322);
            this.myStepBackwardButton.Name = "myStepBackwardButton";
            this.myStepBackwardButton.Size = new System.Drawing.Size(75, 23);
            this.myStepBackwardButton.TabIndex = 5;
            this.myStepBackwardButton.Text = "<<";
            this.myStepBackwardButton.UseVisualStyleBackColor = true;
            this.myStepBackwardButton.Click += new System.EventHandler(this.myStepBackwardButton_Click);
            // 
            // myStepForwardButton
            // 
            this.myStepForwardButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.myStepForwardButton.Location = new System.Drawing.Point(171, 322);
            this.myStepForwardButton.Name = "myStepForwardButton";
            this.myStepForwardButton.Size = new System.Drawing.Size(75, 23);
            this.myStepForwardButton.TabIndex = 6;
            this.myStepForwardButton.Text = ">>";
            this.myStepForwardButton.UseVisualStyleBackColor = true;
            this.myStepForwardButton.Click += new System.EventHandler(this.myStepForwardButton_Click);
            // 
            // myItemScreen
            // 
            this.myItemScreen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.myItemScreen.Location = new System.Drawing.Point(8, 44);
            this.myItemScreen.Margin = new System.Windows.Forms.Padding(0);
            this.myItemScreen.Name = "myItemScreen";
            this.myItemScreen.Size = new System.Drawing.Size(80, 258);
            this.myItemScreen.TabIndex = 7;
            this.myItemScreen.TabStop = false;
            // 
            // myToolTip
            // 
            this.myToolTip.AutomaticDelay = 50;
            this.myToolTip.AutoPopDelay = 5000;
            this.myToolTip.InitialDelay = 50;
            this.myToolTip.IsBalloon = true;
            this.myToolTip.ReshowDelay = 10;
            this.myToolTip.UseAnimation = false;
            this.myToolTip.UseFading = false;
            // 
            // myDateScreen
            // 
            this.myDateScreen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myDateScreen.Location = new System.Drawing.Point(88, 12);
            this.myDateScreen.Margin = new System.Windows.Forms.Padding(0);
            this.myDateScreen.Name = "myDateScreen";
            this.myDateScreen.Size = new System.Drawing.Size(627, 32);
            this.myDateScreen.TabIndex = 10;
            this.myDateScreen.TabStop = false;
            // 
            // myTopLeftScreen
            // 
            this.myTopLeftScreen.Location = new System.Drawing.Point(8, 12);
            this.myTopLeftScreen.Margin = new System.Windows.Forms.Padding(0);
            this.myTopLeftScreen.Name = "myTopLeftScreen";
            this.myTopLeftScreen.Size = new System.Drawing.Size(80, 32);
            this.myTopLeftScreen.TabIndex = 11;
            this.myTopLeftScreen.TabStop = false;
            // 
            // myMessageText
            // 
            this.myMessageText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myMessageText.Location = new System.Drawing.Point(263, 324);
            this.myMessageText.Name = "myMessageText";
            this.myMessageText.ReadOnly = true;
            this.myMessageText.Size = new System.Drawing.Size(469, 20);
            this.myMessageText.TabIndex = 12;
            // 
            // WinFrm_MRPDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 357);
            this.Controls.Add(this.myMessageText);
            this.Controls.Add(this.myTopLeftScreen);
            this.Controls.Add(this.myDateScreen);
            this.Controls.Add(this.myItemScreen);
            this.Controls.Add(this.myStepForwardButton);
            this.Controls.Add(this.myStepBackwardButton);
            this.Controls.Add(this.myCloseButton);
            this.Controls.Add(this.myZoomFactor);
            this.Controls.Add(this.myVerticalScrollBar);
            this.Controls.Add(this.myHorizontalScrollBar);
            this.Controls.Add(this.myScreen);
            this.MinimumSize = new System.Drawing.Size(800, 300);
            this.Name = "WinFrm_MRPDebug";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "MRP Debug Form";
            this.Resize += new System.EventHandler(this.WinFrm_MRPDebug_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.myScreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.myZoomFactor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.myItemScreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.myDateScreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.myTopLeftScreen)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #region Attribute Conversion Methods
        /// <summary>
        /// Turns the trace rows, in table order, into the replay list. Item rows become add items,
        /// typed Collected when their log state is Collected and Generated otherwise. Update rows
        /// become update items. Separator rows become separators carrying the comment as the step
        /// message. ActItem rows, like any other trace type, add nothing. Date and time columns are
        /// joined into one timestamp.
        /// </summary>
        protected void ImportMRPDebugTraceDataTable(BxPPSDataSet.MRPDebugTraceDataTable dtable)
        {
            myMRPDebugItems = new List<IMRPDebugItem>();
            foreach (BxPPSDataSet.MRPDebugTraceRow row in dtable)
            {
                switch (row.TraceTypeTrans)
                {
                    case BxPPSDataSet.VVMRPDebugTraceTypeEnum.TableItem:
                        myMRPDebugItems.Add(new MRPDebugAddItem(row.IDTrans, row.ItemCodeTrans,
                                                                BxCoreUtility.JoinDateTimeComposite(row.DateTrans, row.TimeTrans),
                                                                row.QuantityTrans, row.CommentTrans,
                                                                (row.LogStateTrans == BxPPSDataSet.VVMRPLogStateTypeEnum.Collected) ? MRPDebugLogType.Collected : MRPDebugLogType.Generated));
                        break;

                    case BxPPSDataSet.VVMRPDebugTraceTypeEnum.TableUpdate:
                        myMRPDebugItems.Add(new MRPDebugUpdateItem(row.IDTrans,
                                                                BxCoreUtility.JoinDateTimeComposite(row.DateTrans, row.TimeTrans),
                                                                row.QuantityTrans, row.CommentTrans));
                        break;

                    case BxPPSDataSet.VVMRPDebugTraceTypeEnum.Separator:
                        myMRPDebugItems.Add(new MRPDebugSeparatorItem(row.CommentTrans));
                        break;

                    case BxPPSDataSet.VVMRPDebugTraceTypeEnum.ActItem:
                        break;
                }
            }
        }
        #endregion
    }
}
