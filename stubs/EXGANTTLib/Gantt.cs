// Stand-in for the Exontrol Gantt ActiveX control (interop EXGANTTLib, ProgID "Exontrol.Gantt"), a
// native renderer that cannot run here. It keeps what callers set (columns, items and their cells,
// bars and links, chart settings) and answers what they ask (captions, parents and children,
// the bar under a point). It draws plainly: the item list on the left, each item's bars on a
// time scale on the right; as an EXPRINTLib.IPrintExt the print-preview stand-in prints it page by
// page. A host that creates ActiveX items by ProgID finds the class by its ProgId attribute; its
// objects are MarshalByRefObjects so that an add-on in another process uses them in place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

namespace EXGANTTLib
{
    /// <summary>Base of the control's objects: used in place from another process, for as long as the control lives.</summary>
    public abstract class GanttObject : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        /// <summary>Bar and item keys compare by their text; a missing key is the empty key.</summary>
        internal static string KeyOf(object key)
        {
            return key == null || key == Type.Missing || key is DBNull ? "" : Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [ProgId("Exontrol.Gantt")]
    public class Gantt : GanttObject, EXPRINTLib.IPrintExt
    {
        private int myUpdateLevel;

        public Gantt()
        {
            Columns = new Columns(this);
            Items = new Items(this);
            Chart = new Chart(this);
            Font = new FontDisp { Name = "Arial", Size = 8 };
            DefaultItemHeight = 18;
            HeaderHeight = 18;
            ToolTipDelay = 500;
        }

        public Columns Columns { get; private set; }
        public Items Items { get; private set; }
        public Chart Chart { get; private set; }
        public FontDisp Font { get; private set; }
        public bool AutoSearch { get; set; }
        public bool ColumnAutoResize { get; set; }
        public int DefaultItemHeight { get; set; }
        public int HeaderHeight { get; set; }
        public GridLinesEnum DrawGridLines { get; set; }
        public AppearanceEnum HeaderAppearance { get; set; }
        public SortOnClickEnum SortOnClick { get; set; }
        public int ToolTipDelay { get; set; }
        public int TreeColumnIndex { get; set; }
        public bool ScrollBySingleLine { get; set; }

        /// <summary>Updates nest; drawing waits until the last EndUpdate.</summary>
        public void BeginUpdate() { myUpdateLevel++; }
        public void EndUpdate() { if (myUpdateLevel > 0) myUpdateLevel--; }
        public bool IsUpdating { get { return myUpdateLevel > 0; } }

        /// <summary>Rows as shown: items under a collapsed parent are hidden.</summary>
        internal List<Items.Item> VisibleRows()
        {
            return Items.InOrder().Where(i => Items.IsShown(i)).ToList();
        }

        /// <summary>
        /// Draws the header and the rows from firstRow on into the area; returns how many rows fitted.
        /// The list pane is the chart's pane width wide, the chart spans the rest.
        /// </summary>
        public int Draw(Graphics g, Rectangle area, int firstRow)
        {
            List<Items.Item> rows = VisibleRows();
            using (var font = new System.Drawing.Font(string.IsNullOrEmpty(Font.Name) ? "Arial" : Font.Name, (float)(Font.Size > 0 ? Font.Size : 8)))
            {
                int paneWidth = Math.Min(Chart.PaneWidth > 0 ? Chart.PaneWidth : area.Width / 3, area.Width - 20);
                var chartArea = new Rectangle(area.X + paneWidth, area.Y, area.Width - paneWidth, area.Height);
                DateTime from, to;
                Chart.VisibleRange(rows, out from, out to);
                double ticks = Math.Max(1, (to - from).Ticks);
                Func<DateTime, float> x = d => chartArea.X + (float)((d - from).Ticks / ticks * chartArea.Width);

                // header: column captions, then the dates at both ends of the chart
                int colWidth = Columns.Count == 0 ? paneWidth : paneWidth / Columns.Count;
                for (int c = 0; c < Columns.Count; c++)
                    g.DrawString(Columns[c].DisplayCaption, font, Brushes.Black, new RectangleF(area.X + c * colWidth, area.Y, colWidth, HeaderHeight));
                g.DrawString(from.ToString("d"), font, Brushes.Black, chartArea.X, area.Y);
                string toText = to.ToString("d");
                g.DrawString(toText, font, Brushes.Black, chartArea.Right - g.MeasureString(toText, font).Width, area.Y);
                g.DrawLine(Pens.Gray, area.X, area.Y + HeaderHeight, area.Right, area.Y + HeaderHeight);

                int top = area.Y + HeaderHeight, drawn = 0;
                for (int r = firstRow; r < rows.Count && top + DefaultItemHeight <= area.Bottom; r++, drawn++, top += DefaultItemHeight)
                {
                    Items.Item item = rows[r];
                    int indent = 8 * Items.Depth(item);
                    for (int c = 0; c < Math.Max(1, Columns.Count); c++)
                    {
                        string text = Convert.ToString(item.Caption(c));
                        var cell = new RectangleF(area.X + c * colWidth + (c == TreeColumnIndex ? indent : 0), top, colWidth, DefaultItemHeight);
                        g.DrawString(text.Replace("\r\n", " "), font, Brushes.Black, cell);
                    }
                    foreach (Items.BarOfItem bar in item.Bars)
                    {
                        float left = Math.Max(chartArea.X, x(bar.Start)), right = Math.Min(chartArea.Right, Math.Max(x(bar.End), left + 2));
                        Bar kind = Chart.Bars.Find(bar.Name);
                        Color color = kind == null ? Color.SteelBlue : ColorTranslator.FromWin32((int)kind.Color);
                        using (var brush = new SolidBrush(color))
                            g.FillRectangle(brush, left, top + 3, right - left, DefaultItemHeight - 6);
                        g.DrawRectangle(Pens.Black, left, top + 3, right - left, DefaultItemHeight - 6);
                    }
                    if (DrawGridLines != GridLinesEnum.exNoLines)
                        g.DrawLine(Pens.LightGray, area.X, top + DefaultItemHeight, area.Right, top + DefaultItemHeight);
                }
                return drawn;
            }
        }

        /// <summary>
        /// EXPRINTLib.IPrintExt: draws one page. Options is the page's Graphics; the page's number and
        /// printable rectangle come from the page object when it has them (Number, Bounds).
        /// </summary>
        public void DrawPage(object Options, int hDC, EXPRINTLib.Page Page, ref bool pbContinue)
        {
            var g = (Graphics)Options;
            int number = 1;
            Rectangle bounds = Rectangle.Round(g.VisibleClipBounds);
            if (Page != null)
            {
                object n = Member(Page, "Number"), b = Member(Page, "Bounds");
                if (n is int) number = (int)n;
                if (b is Rectangle) bounds = (Rectangle)b;
            }
            int perPage = Math.Max(1, (bounds.Height - HeaderHeight) / Math.Max(1, DefaultItemHeight));
            int first = (number - 1) * perPage;
            Draw(g, bounds, first);
            pbContinue = first + perPage < VisibleRows().Count;
        }

        private static object Member(object o, string name)
        {
            var f = o.GetType().GetField(name);
            if (f != null) return f.GetValue(o);
            var p = o.GetType().GetProperty(name);
            return p == null ? null : p.GetValue(o, null);
        }
    }

    /// <summary>The control's font (the OLE font object of the real control): name and size.</summary>
    public class FontDisp : GanttObject
    {
        public string Name { get; set; }
        public decimal Size { get; set; }
        public bool Bold { get; set; }
    }

    public class Column : GanttObject
    {
        internal string Key;
        internal Gantt Owner;
        public string Caption { get; set; }
        public string HTMLCaption { get; set; }
        public int Width { get; set; }
        public bool WidthAutoResize { get; set; }
        /// <summary>The width that fits the caption and every cell of the column.</summary>
        public int AutoWidth
        {
            get { return Math.Max((DisplayCaption ?? "").Length * 7 + 8, Owner.Items.TextWidth(Owner.Columns.IndexOf(Key))); }
        }
        /// <summary>The caption as shown: the HTML caption with its tags dropped, else the caption.</summary>
        public string DisplayCaption
        {
            get { return string.IsNullOrEmpty(HTMLCaption) ? Caption : System.Text.RegularExpressions.Regex.Replace(HTMLCaption.Replace("<br>", " "), "<[^>]*>", ""); }
        }
    }

    /// <summary>The columns; a column is found by its position or by the caption it was added with.</summary>
    public class Columns : GanttObject, IEnumerable
    {
        private readonly List<Column> myColumns = new List<Column>();
        private readonly Gantt myOwner;

        internal Columns(Gantt owner) { myOwner = owner; }

        public object Add(string ColumnCaption)
        {
            var col = new Column { Key = ColumnCaption, Owner = myOwner, Caption = ColumnCaption, Width = 64 };
            myColumns.Add(col);
            return col;
        }

        public void Clear() { myColumns.Clear(); }
        public int Count { get { return myColumns.Count; } }

        public Column this[object Index]
        {
            get
            {
                int i = IndexOf(Index);
                return i < 0 ? null : myColumns[i];
            }
        }

        /// <summary>Position of a column given by position or caption; -1 if there is none.</summary>
        internal int IndexOf(object index)
        {
            if (index is int || index is short || index is long)
            {
                int i = Convert.ToInt32(index);
                return i >= 0 && i < myColumns.Count ? i : -1;
            }
            string key = KeyOf(index);
            return myColumns.FindIndex(c => c.Key == key || c.Caption == key);
        }

        public IEnumerator GetEnumerator() { return new ArrayList(myColumns).GetEnumerator(); }
    }

    /// <summary>A bar kind of the chart: its look.</summary>
    public class Bar : GanttObject
    {
        public Bar(string name) { Name = name; Color = 0x00FF0000; Pattern = PatternEnum.exPatternSolid; Shape = ShapeBarEnum.exShapeBarRectangle; }
        public string Name { get; private set; }
        public uint Color { get; set; }
        public uint StartColor { get; set; }
        public PatternEnum Pattern { get; set; }
        public ShapeBarEnum Shape { get; set; }
        public ShapeCornerEnum StartShape { get; set; }
        /// <summary>The short name of the bar kind.</summary>
        public string Shortcut { get; set; }

        internal Bar CopyAs(string name)
        {
            return new Bar(name) { Color = Color, StartColor = StartColor, Pattern = Pattern, Shape = Shape, StartShape = StartShape, Shortcut = Shortcut };
        }
    }

    public class Bars : GanttObject
    {
        private readonly Dictionary<string, Bar> myBars = new Dictionary<string, Bar>();

        /// <summary>Adds a bar kind, or returns the one of that name.</summary>
        public Bar Add(string Name)
        {
            Bar bar;
            if (!myBars.TryGetValue(Name, out bar))
                myBars.Add(Name, bar = new Bar(Name));
            return bar;
        }

        /// <summary>A new bar kind with the look of an existing one (a plain new one if that does not exist).</summary>
        public Bar Copy(string Name, string NewName)
        {
            Bar source = Find(Name);
            Bar bar = source == null ? new Bar(NewName) : source.CopyAs(NewName);
            myBars[NewName] = bar;
            return bar;
        }

        public void Clear() { myBars.Clear(); }
        public Bar Find(string name) { Bar b; return name != null && myBars.TryGetValue(name, out b) ? b : null; }
    }

    /// <summary>A level (row) of the chart's time header.</summary>
    public class Level : GanttObject
    {
        public object Label { get; set; }
        public object ToolTip { get; set; }
        public UnitEnum Unit { get; set; }
    }

    /// <summary>The chart pane: time scale, non-working days, bar kinds; answers what lies under a point.</summary>
    public class Chart : GanttObject
    {
        private readonly Gantt myGantt;
        private readonly List<Level> myLevels = new List<Level> { new Level { Unit = UnitEnum.exMonth }, new Level { Unit = UnitEnum.exDay } };
        private readonly Dictionary<UnitEnum, string> myLabels = new Dictionary<UnitEnum, string>();
        private readonly HashSet<DateTime> myNonworkingDates = new HashSet<DateTime>();
        private object myLastVisibleDate;

        internal Chart(Gantt gantt)
        {
            myGantt = gantt;
            Bars = new Bars();
            UnitScale = UnitEnum.exDay;
            UnitWidth = 18;
        }

        public Bars Bars { get; private set; }
        public object FirstVisibleDate { get; set; }
        public UnitEnum UnitScale { get; set; }
        public int UnitWidth { get; set; }
        public GridLinesEnum DrawGridLines { get; set; }
        public OverviewVisibleEnum OverviewVisible { get; set; }
        public OverviewZoomEnum AllowOverviewZoom { get; set; }
        public int OverviewHeight { get; set; }
        public string MonthNames { get; set; }
        public string WeekDays { get; set; }
        public bool ScrollBar { get; set; }
        /// <summary>Bit mask of the week days that do not work (bit 0 Sunday).</summary>
        public int NonworkingDays { get; set; }
        public uint NonworkingDaysColor { get; set; }
        public bool ShowNonworkingDates { get; set; }
        internal int PaneWidth { get; private set; }

        public int LevelCount
        {
            get { return myLevels.Count; }
            set
            {
                while (myLevels.Count < value) myLevels.Add(new Level { Unit = UnitScale });
                if (value >= 1 && myLevels.Count > value) myLevels.RemoveRange(value, myLevels.Count - value);
            }
        }

        public Level get_Level(int Index) { return myLevels[Index]; }
        public string get_Label(UnitEnum Unit) { string s; return myLabels.TryGetValue(Unit, out s) ? s : null; }
        public void set_Label(UnitEnum Unit, string pVal) { myLabels[Unit] = pVal; }

        /// <summary>The width of the list pane (Right=false) in pixels.</summary>
        public void set_PaneWidth(bool Right, int pVal) { if (!Right) PaneWidth = pVal; }
        public int get_PaneWidth(bool Right) { return Right ? 0 : PaneWidth; }

        public void AddNonworkingDate(object Date) { myNonworkingDates.Add(Convert.ToDateTime(Date).Date); }
        public void ClearNonworkingDates() { myNonworkingDates.Clear(); }

        /// <summary>A date that was added as non-working, or whose week day is in NonworkingDays.</summary>
        public bool get_IsNonworkingDate(object Date)
        {
            DateTime d = Convert.ToDateTime(Date).Date;
            return myNonworkingDates.Contains(d) || (NonworkingDays & (1 << (int)d.DayOfWeek)) != 0;
        }

        /// <summary>Scrolls so that the date shows (at the left for LeftAlignment).</summary>
        public void ScrollTo(object Date, object Align)
        {
            FirstVisibleDate = Convert.ToDateTime(Date);
        }

        /// <summary>Shows the range from date to date.</summary>
        public void Zoom(object DateFrom, object DateTo, object Animate)
        {
            FirstVisibleDate = Convert.ToDateTime(DateFrom);
            myLastVisibleDate = Convert.ToDateTime(DateTo);
        }

        /// <summary>The range drawn: from the first visible date (else the earliest bar) to the zoom's end (else the latest bar).</summary>
        internal void VisibleRange(List<Items.Item> rows, out DateTime from, out DateTime to)
        {
            List<Items.BarOfItem> bars = rows.SelectMany(r => r.Bars).ToList();
            from = FirstVisibleDate != null ? Convert.ToDateTime(FirstVisibleDate) : bars.Count > 0 ? bars.Min(b => b.Start) : DateTime.Today;
            to = myLastVisibleDate != null ? Convert.ToDateTime(myLastVisibleDate) : bars.Count > 0 ? bars.Max(b => b.End) : from.AddDays(7);
            if (to <= from) to = from.AddDays(1);
        }

        /// <summary>
        /// The key of the bar at the point (client pixels of the control, the list pane at the left,
        /// one unit UnitWidth pixels wide from the first visible date), or null where there is none.
        /// </summary>
        public object get_BarFromPoint(int X, int Y)
        {
            List<Items.Item> rows = myGantt.VisibleRows();
            int row = (Y - myGantt.HeaderHeight) / Math.Max(1, myGantt.DefaultItemHeight);
            if (Y < myGantt.HeaderHeight || row >= rows.Count || X < PaneWidth) return null;
            DateTime from, to;
            VisibleRange(rows, out from, out to);
            DateTime at = from + TimeSpan.FromTicks((long)((X - PaneWidth) / (double)Math.Max(1, UnitWidth) * UnitLength().Ticks));
            Items.BarOfItem bar = rows[row].Bars.LastOrDefault(b => b.Start <= at && at <= b.End);
            return bar == null ? null : bar.Key;
        }

        private TimeSpan UnitLength()
        {
            switch (UnitScale)
            {
                case UnitEnum.exSecond: return TimeSpan.FromSeconds(1);
                case UnitEnum.exMinute: return TimeSpan.FromMinutes(1);
                case UnitEnum.exHour: return TimeSpan.FromHours(1);
                case UnitEnum.exWeek: return TimeSpan.FromDays(7);
                case UnitEnum.exMonth: return TimeSpan.FromDays(30);
                case UnitEnum.exThirdMonth: return TimeSpan.FromDays(10);
                case UnitEnum.exQuarterYear: return TimeSpan.FromDays(91);
                case UnitEnum.exHalfYear: return TimeSpan.FromDays(182);
                case UnitEnum.exYear: return TimeSpan.FromDays(365);
                default: return TimeSpan.FromDays(1);
            }
        }
    }
}
