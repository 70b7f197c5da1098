/*
 * Paints the time-axis band above the Gantt rows. It draws a title bar with the current period
 * name, plus one or two rows of gradient labels for each visible day. DrawData turns the visible
 * pixel range into dates with ScreenPixelToDateTime, walks that range one day at a time, and
 * places each label with DateTimeToScreenPixel. Label widths come from ParentGantt.MinutePerPixel
 * and colours from ParentGantt.GetColorByType. Besides drawing, DrawData writes the first visible
 * date into ParentGantt.LayoutState.DateFrom unless a layout restore is in progress.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BxLibCore;
using ObneTecLocalization;

namespace GalnoVik
{
    /// <summary>
    /// Strip of timeline labels: the header pass shows the period name, and the data pass shows
    /// day, hour or shift labels depending on TimePeriod.
    /// </summary>
    public class GalnoVikTimeLineStrip : GalnoVikStrip
    {
        private System.ComponentModel.IContainer components = null;

        public GalnoVikTimeLineStrip()
        {
            InitializeComponent();

            // The label rows are laid out at fixed pixel offsets (rows at y 1 and y 21, 41 pixels
            // in all), so the strip is kept from being resized vertically.
            IsVerticallyResizable = false;
        }

        //
        // Class Properties
        //
        protected string TimePeriodString
        {
            // Falls back to the localized per-shift text when the strip has no ParentGantt;
            // otherwise the Gantt supplies the text for its current period.
            get
            {
                if (ParentGantt == null)
                    return L.PerShift;                    
                else
                    return ParentGantt.TimePeriodString;
            } // get
        } // TimePeriodString


        protected override string Caption
        {
            // Returns an empty caption; the title bar drawn in DrawHeader carries TimePeriodString
            // instead.
            get { return ""; }
        } // Caption

        public override GalnoVikStripType StripType
        {
            get { return GalnoVikStripType.TimeLine; }
        } // StripType

        /// <summary>
        /// Draws only in the row-header pass: a 41-pixel-high title bar with TimePeriodString,
        /// HeaderWidth wide and offset 20 pixels from the clip's left edge.
        /// </summary>
        protected override void DrawHeader(PaintEventArgs e, int startPositionX, int startPositionY,
                                            bool rowHeader, Size canvasSize, bool wholeBars, 
                                            bool isPrinting)
        {
            if (rowHeader)
            {
                // draw title header
                DrawLinearGradientBar(e.Graphics, TimePeriodString,
                                      new Rectangle(20 + e.ClipRectangle.Left, 1 + e.ClipRectangle.Top, HeaderWidth, 41),
                                      e.ClipRectangle, ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeader),
                                      ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderText),
                                      ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderGradientEnd),
                                      ContentAlignment.BottomCenter, false);
                // A printed page has no scrollbar column, so this empty-text bar over the
                // scrollbar is drawn only on screen, with the same colours, so the header band
                // reaches the right edge.
                if (!isPrinting)
                {
                    // draw dummy strip adjacent to the scrollbar
                    DrawLinearGradientBar(e.Graphics, "",
                                          new Rectangle(Width - VerticalScrollBar.Width + 1, 1, VerticalScrollBar.Width - 1, 41),
                                          e.ClipRectangle, ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeader),
                                          ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderText),
                                          ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderGradientEnd),
                                          ContentAlignment.BottomCenter, false);
                }
            }
        } // DrawHeader

        protected override void DrawData(PaintEventArgs e, int startPositionX, int startPositionY,
                                          bool rowHeader, Size canvasSize, bool wholeBars, 
                                          bool isPrinting)
        {
            // In the row-header pass the first HeaderWidth + 20 pixels belong to the header, so
            // the date area starts past them. The result is cut to midnight, so labels start on a
            // day boundary even when the view is scrolled to mid-day.
            DateTime head = ScreenPixelToDateTime(rowHeader ? HeaderWidth + 20 : 0, startPositionX, rowHeader).Date;
            // A null date from the conversion means there is no date under that pixel, so nothing
            // is drawn.
            if (head == BxCoreUtility.NULL_Date)
                return;
            // The right edge leaves out the scrollbar width on screen but not on paper, and is
            // clamped to EndDateTime so labels stop at the end of the range.
            DateTime tail = ScreenPixelToDateTime(canvasSize.Width - (isPrinting ? 0 : VerticalScrollBar.Width), startPositionX, rowHeader);
            if (tail > EndDateTime)
                tail = EndDateTime;

            DateTime firstDayHead = head.Date;

            // Sentinel earlier than any plotted date, so the first hourly day passes the
            // lastPrintedDay check and gets its date bar.
            DateTime lastPrintedDay = new DateTime(1899, 1, 1);

            // Labels are clipped to the paint clip minus the header columns on the left and the
            // scrollbar on the right, so a bar that starts before the visible area is cut off
            // rather than drawn over the header.
            Rectangle actualClipRectangle = new Rectangle(e.ClipRectangle.Left + (rowHeader ? HeaderWidth + 20 : 0),
                                                           e.ClipRectangle.Top,
                                                           e.ClipRectangle.Width - (rowHeader ? HeaderWidth + 20 : 0) - (isPrinting ? 0 : VerticalScrollBar.Width),
                                                           e.ClipRectangle.Height);

            // One calendar day per pass; each of the three period cases and the hidden-day branch
            // move head forward by one day.
            while (head < tail)
            {
                // firstDayHead does not change inside the loop, so every pass writes the same
                // first visible day.
                if (!ParentGantt.LayoutState.RestoreState)  // hack to preserve shift during the time line scroll
                    ParentGantt.LayoutState.DateFrom = firstDayHead;

                // skip non-working days
                if (ParentGantt.Options.ShowDaysWithoutCapacityResources ||
                    !ParentGantt.Data.DatesToHide.ContainsKey(head.Date))
                {
                    switch (TimePeriod)
                    {
                        // Two rows: a 20-pixel date bar on top, and 24 hour bars below it starting
                        // at y 21.
                        case GalnoVikTimePeriod.Hourly:
                            if (lastPrintedDay < head.Date)
                            {
                                // The date bar spans one day, 1440 minutes / MinutePerPixel; at 2
                                // minutes per pixel that is 720 pixels.
                                DrawLinearGradientBar(e.Graphics, Formatter.DateToString(head) + String.Format(" ({0})",
                                                                                 BxLibCore.BxCoreUtility.DayNameLocalized(head.DayOfWeek, true)),
                                                      new Rectangle(DateTimeToScreenPixel(head.Date, startPositionX, rowHeader) + e.ClipRectangle.Left, 1 + e.ClipRectangle.Top,
                                                                    Convert.ToInt32(1440.0 / ParentGantt.MinutePerPixel), 20),
                                                                         actualClipRectangle,
                                                                         ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeader),
                                                                         ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderText),
                                                                         ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderGradientEnd),
                                                                         ContentAlignment.BottomCenter, false);
                                lastPrintedDay = head.Date;
                            }
                            // Hours are labelled 0 to 23. Each bar is 60 / MinutePerPixel wide (30
                            // pixels at 2 minutes per pixel) and starts one pixel left of its
                            // hour.
                            for (int i = 0; i < 24; i++)
                            {
                                DrawLinearGradientBar(e.Graphics, i.ToString(),
                                                      new Rectangle(DateTimeToScreenPixel(head.AddHours(i), startPositionX, rowHeader) - 1 + e.ClipRectangle.Left,
                                                                    21 + e.ClipRectangle.Top,
                                                                    Convert.ToInt32(60.0 / ParentGantt.MinutePerPixel), 21),
                                                                     actualClipRectangle,
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeader),
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderText),
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderGradientEnd),
                                                                     ContentAlignment.BottomCenter, false);
                            }
                            head = head.AddDays(1.0);
                            break;

                        // A date bar sits over three shift bars numbered 1 to 3, which start at
                        // 00:00, 08:00 and 16:00 of the day.
                        case GalnoVikTimePeriod.PerShift:
                            DrawLinearGradientBar(e.Graphics, Formatter.DateToString(head) + String.Format(" ({0})",
                                                                              BxLibCore.BxCoreUtility.DayNameLocalized(head.DayOfWeek, true)),
                                                  new Rectangle(DateTimeToScreenPixel(head.Date, startPositionX, rowHeader) + e.ClipRectangle.Left, 1 + e.ClipRectangle.Top,
                                                                Convert.ToInt32(1440.0 / ParentGantt.MinutePerPixel), 20),
                                                                     actualClipRectangle,
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeader),
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderText),
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderGradientEnd),
                                                                     ContentAlignment.BottomCenter, false);
                            // Each shift is 480 minutes wide; at 4 minutes per pixel that is 120
                            // pixels, and i = 2 starts at midnight plus 8 hours.
                            for (int i = 1; i < 4; i++)
                            {
                                DrawLinearGradientBar(e.Graphics, i.ToString(),
                                                      new Rectangle(DateTimeToScreenPixel(head.Date.AddHours(8 * (i - 1)), startPositionX, rowHeader) + e.ClipRectangle.Left,
                                                                    21 + e.ClipRectangle.Top,
                                                                    Convert.ToInt32(480.0 / ParentGantt.MinutePerPixel), 21),
                                                                     actualClipRectangle,
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeader),
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderText),
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderGradientEnd),
                                                                     ContentAlignment.BottomCenter, false);
                            }
                            head = head.AddDays(1.0);
                            break;

                        // One bar per day, 41 pixels high, showing month, day and weekday name,
                        // with no second row.
                        case GalnoVikTimePeriod.Daily:
                            DrawLinearGradientBar(e.Graphics, Formatter.MonthAndDayToString(head) + String.Format(" ({0})",
                                                                                     BxLibCore.BxCoreUtility.DayNameLocalized(head.DayOfWeek, true)),
                                                  new Rectangle(DateTimeToScreenPixel(head.Date, startPositionX, rowHeader) + e.ClipRectangle.Left, 1 + e.ClipRectangle.Top,
                                                                Convert.ToInt32(1440.0 / ParentGantt.MinutePerPixel), 41),
                                                                     actualClipRectangle,
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeader),
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderText),
                                                                     ParentGantt.GetColorByType(BxLib.TxColorType.ColorGanttTitleHeaderGradientEnd),
                                                                     ContentAlignment.BottomCenter, false);
                            head = head.AddDays(1.0);
                            break;
                    }
                }
                else
                {
                    // skip whole day
                    head = head.AddDays(1.0);
                }
            }
        } // DrawData

        /// <summary>
        /// Disposes the designer container first, then runs the base strip's cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        } // Dispose

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VerticalScrollBar            
            // 
            this.VerticalScrollBar.LargeChange = 1;
            this.VerticalScrollBar.Maximum = 0;
            this.VerticalScrollBar.Size = new System.Drawing.Size(17, 41);
            // 
            // GalnoVikTimeLineStrip
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Yellow;
            this.Name = "GalnoVikTimeLineStrip";
            this.Size = new System.Drawing.Size(552, 42);
            this.ResumeLayout(false);

        }
        #endregion
    } // GalnoVikTimeLineStrip
}
