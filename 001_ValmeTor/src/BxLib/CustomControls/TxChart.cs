/*
 * Builds a bubble chart as one SVG picture and shows it in the web browser pane. TxChart_Bubble
 * collects categories, data sets of points, trend lines and the y limits; ToSvg scales all of them
 * into the plot area; TxChart.Render wraps the SVG in a page and passes it to ShowHtml. A data set
 * must be added before values go into it, and a hidden set still counts toward the x range and
 * bubble sizes but is neither drawn nor listed in the legend.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BxLib
{
    /// <summary>The colour sequences of chart data sets: each data set takes the next colour.</summary>
    public enum TxChartPalette
    {
        /// <summary>
        /// Maps in thePalettes to green, gold, red and black, so a fifth visible data set takes
        /// green again.
        /// </summary>
        Default_green_yellow_red_black
    }

    /// <summary>A chart on a framework form, drawn as a picture (SVG) in a web browser. Render shows a chart's data.</summary>
    public class TxChart : BxWebBrowserPane
    {
        /// <summary>
        /// The SVG's width; the height given to the constructor serves both as the pane's height
        /// and as ChartHeight.
        /// </summary>
        private readonly int myWidth;

        public TxChart(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int width, int height)
            : base(app, parent, layoutConditions, uid, height)
        {
            myWidth = width;
            ChartHeight = height;
        }

        protected int ChartHeight { get; private set; }

        /// <summary>
        /// The chart's ID, HTML-encoded, becomes the page title; the SVG is drawn at myWidth by
        /// ChartHeight pixels.
        /// </summary>
        public void Render(TxChart_Bubble chart)
        {
            ShowHtml("<html><head><meta charset=\"utf-8\"><title>" + HtmlEncode(chart.ChartID) + "</title></head><body style=\"margin:0\">"
                + chart.ToSvg(myWidth, ChartHeight) + "</body></html>");
        }
    }

    /// <summary>
    /// A bubble chart: points (x, y) of named data sets, each drawn as a circle whose area follows
    /// its z value, over categories (labelled x positions), with horizontal division lines between
    /// the y limits and trend lines (a y value with a label).
    /// </summary>
    public class TxChart_Bubble
    {
        /// <summary>
        /// Every TxChartPalette value needs an entry here, because ToSvg indexes this dictionary
        /// directly.
        /// </summary>
        private static readonly Dictionary<TxChartPalette, Color[]> thePalettes = new Dictionary<TxChartPalette, Color[]>
        {
            { TxChartPalette.Default_green_yellow_red_black, new[] { Color.Green, Color.Gold, Color.Red, Color.Black } }
        };

        private class Point { public decimal X, Y, Z; public string ToolTip; }
        /// <summary>
        /// Alpha is a percentage (50 gives stroke-opacity 0.5); a zone's band uses a fixed fill
        /// opacity of 0.2.
        /// </summary>
        private class TrendLine { public decimal Value; public string Text; public Color Color; public bool IsZone; public int Thickness; public int Alpha; }

        private readonly string myCaption, mySubCaption, myXAxisName, myYAxisName;
        private readonly TxChartPalette myPalette;
        /// <summary>
        /// Labelled x positions in the order added; a label may occur more than once.
        /// </summary>
        private readonly List<KeyValuePair<string, decimal>> myCategories = new List<KeyValuePair<string, decimal>>();
        /// <summary>
        /// Only the visible sets, in the order added; a set's index here picks its palette colour
        /// and its legend row.
        /// </summary>
        private readonly List<string> myDataSetNames = new List<string>();
        /// <summary>
        /// All data sets, hidden ones included; a null name is stored as "".
        /// </summary>
        private readonly Dictionary<string, List<Point>> myDataSets = new Dictionary<string, List<Point>>();
        private readonly List<TrendLine> myTrendLines = new List<TrendLine>();
        /// <summary>
        /// With these defaults and 4 divisions, lines are drawn at y = 0, 25, 50, 75 and 100.
        /// </summary>
        private decimal myYMin, myYMax = 100m;
        private int myDivisions = 4;

        public TxChart_Bubble(BxApplication app, string caption, string subCaption, string xAxisName, string yAxisName, TxChartPalette palette, string chartID)
        {
            myCaption = caption;
            mySubCaption = subCaption;
            myXAxisName = xAxisName;
            myYAxisName = yAxisName;
            myPalette = palette;
            ChartID = chartID;
            ShowXAxisValues = true;
        }

        public string ChartID { get; private set; }
        /// <summary>Numbers under the x axis besides the category labels.</summary>
        public bool ShowXAxisValues { get; set; }

        public void SetDivLines(decimal yMin, decimal yMax, int divisions)
        {
            myYMin = yMin;
            myYMax = yMax;
            // At least 1, so ToSvg never divides by zero when spacing the division lines.
            myDivisions = Math.Max(1, divisions);
        }

        /// <param name="isZone">A band from the axis minimum up to the value instead of a line.</param>
        public void AddTrendLine(decimal value, string text, Color color, bool isZone, int thickness, int alpha)
        {
            myTrendLines.Add(new TrendLine { Value = value, Text = text, Color = color, IsZone = isZone, Thickness = thickness, Alpha = alpha });
        }

        public void AddCategory(string label, decimal x)
        {
            myCategories.Add(new KeyValuePair<string, decimal>(label, x));
        }

        public bool ContainsDataSet(string name)
        {
            return myDataSets.ContainsKey(name ?? "");
        }

        /// <param name="hidden">The data set is kept but not drawn.</param>
        public void AddDataSet(string name, bool hidden)
        {
            // Dictionary.Add throws on a name already present, before the visible list changes;
            // ContainsDataSet checks this beforehand.
            myDataSets.Add(name ?? "", new List<Point>());
            if (!hidden)
                myDataSetNames.Add(name ?? "");
        }

        public void AddValue(string dataSetName, decimal x, decimal y, decimal z, string toolTip)
        {
            // The data set must already exist; otherwise the dictionary lookup throws
            // KeyNotFoundException.
            myDataSets[dataSetName ?? ""].Add(new Point { X = x, Y = y, Z = z, ToolTip = toolTip });
        }

        /// <summary>
        /// At most two decimals, always with a point, so 12.5 gives "12.5" and 3.0 gives "3".
        /// </summary>
        private static string N(double v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }
        private static string Rgb(Color c) { return "rgb(" + c.R + "," + c.G + "," + c.B + ")"; }
        private static string E(string s) { return BxWebBrowserPane.HtmlEncode(s); }

        internal string ToSvg(int width, int height)
        {
            // The right margin of 150 pixels holds the trend line labels and the legend.
            const int left = 60, right = 150, top = 50, bottom = 50;
            // With width 600 and height 400, the plot is 390 by 300 pixels; the minimum of 1 keeps
            // the scale positive.
            double plotW = Math.Max(1, width - left - right), plotH = Math.Max(1, height - top - bottom);
            // The x range covers categories and every point, hidden sets included.
            List<decimal> xs = myCategories.Select(c => c.Value).Concat(myDataSets.Values.SelectMany(p => p).Select(p => p.X)).ToList();
            // One unit of padding on each side: x values from 1 to 5 give a range of 0 to 6; no
            // values give 0 to 1.
            double xMin = xs.Count == 0 ? 0 : (double)xs.Min() - 1, xMax = xs.Count == 0 ? 1 : (double)xs.Max() + 1;
            // A maximum not above the minimum is replaced by minimum + 1, keeping the divisor in
            // py non-zero.
            double yMin = (double)myYMin, yMax = (double)myYMax > yMin ? (double)myYMax : yMin + 1;
            // Linear scale: with range 0 to 6 and plotW 390, x = 3 maps to 60 + 195 = 255.
            Func<double, double> px = x => left + (x - xMin) / (xMax - xMin) * plotW;
            // Clamps y into the limits and flips it, since SVG y grows downward: yMax maps to 50,
            // and yMin maps to 350 when plotH is 300.
            Func<double, double> py = y => top + plotH - (Math.Max(yMin, Math.Min(yMax, y)) - yMin) / (yMax - yMin) * plotH;
            // The largest absolute z of all points, hidden ones included; 1 when there are no
            // points.
            decimal zMax = myDataSets.Values.SelectMany(p => p).Select(p => Math.Abs(p.Z)).DefaultIfEmpty(1m).Max();

            StringBuilder svg = new StringBuilder();
            svg.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"" + width + "\" height=\"" + height + "\" font-family=\"Tahoma\" font-size=\"11\">");
            svg.Append("<text x=\"" + width / 2 + "\" y=\"18\" text-anchor=\"middle\" font-size=\"14\" font-weight=\"bold\">" + E(myCaption) + "</text>");
            svg.Append("<text x=\"" + width / 2 + "\" y=\"34\" text-anchor=\"middle\">" + E(mySubCaption) + "</text>");
            // Runs myDivisions + 1 times, so both limits get a line and a label.
            for (int i = 0; i <= myDivisions; i++)
            {
                double y = yMin + (yMax - yMin) * i / myDivisions;
                svg.Append("<line x1=\"" + left + "\" x2=\"" + N(left + plotW) + "\" y1=\"" + N(py(y)) + "\" y2=\"" + N(py(y)) + "\" stroke=\"#d0d0d0\"/>");
                svg.Append("<text x=\"" + (left - 4) + "\" y=\"" + N(py(y) + 4) + "\" text-anchor=\"end\">" + N(y) + "</text>");
            }
            foreach (TrendLine t in myTrendLines)
            {
                string style = "stroke=\"" + Rgb(t.Color) + "\" stroke-opacity=\"" + N(t.Alpha / 100.0) + "\"";
                // The band reaches from the value down to yMin; a value below yMin is clamped,
                // giving a height of 0.
                if (t.IsZone)
                    svg.Append("<rect x=\"" + left + "\" y=\"" + N(py((double)t.Value)) + "\" width=\"" + N(plotW) + "\" height=\"" + N(py(yMin) - py((double)t.Value)) + "\" fill=\"" + Rgb(t.Color) + "\" fill-opacity=\"0.2\"/>");
                else
                    svg.Append("<line x1=\"" + left + "\" x2=\"" + N(left + plotW) + "\" y1=\"" + N(py((double)t.Value)) + "\" y2=\"" + N(py((double)t.Value)) + "\" stroke-width=\"" + Math.Max(1, t.Thickness) + "\" " + style + "/>");
                // The label sits just right of the plot, level with the line.
                svg.Append("<text x=\"" + N(left + plotW + 4) + "\" y=\"" + N(py((double)t.Value) + 4) + "\" fill=\"" + Rgb(t.Color) + "\">" + E(t.Text) + "</text>");
            }
            foreach (KeyValuePair<string, decimal> c in myCategories)
            {
                double x = px((double)c.Value);
                svg.Append("<text x=\"" + N(x) + "\" y=\"" + N(top + plotH + 14) + "\" text-anchor=\"middle\">" + E(c.Key) + "</text>");
                if (ShowXAxisValues)
                    svg.Append("<text x=\"" + N(x) + "\" y=\"" + N(top + plotH + 26) + "\" text-anchor=\"middle\" fill=\"#808080\">" + N((double)c.Value) + "</text>");
            }
            svg.Append("<rect x=\"" + left + "\" y=\"" + top + "\" width=\"" + N(plotW) + "\" height=\"" + N(plotH) + "\" fill=\"none\" stroke=\"#808080\"/>");
            svg.Append("<text x=\"" + N(left + plotW / 2) + "\" y=\"" + (height - 6) + "\" text-anchor=\"middle\" font-weight=\"bold\">" + E(myXAxisName) + "</text>");
            svg.Append("<text x=\"14\" y=\"" + N(top + plotH / 2) + "\" text-anchor=\"middle\" font-weight=\"bold\" transform=\"rotate(-90 14 " + N(top + plotH / 2) + ")\">" + E(myYAxisName) + "</text>");

            Color[] colors = thePalettes[myPalette];
            for (int i = 0; i < myDataSetNames.Count; i++)
            {
                // Colours cycle through the palette by the set's index among the visible sets.
                string color = Rgb(colors[i % colors.Length]);
                foreach (Point p in myDataSets[myDataSetNames[i]])
                {
                    // The radius runs from 4 to 20 pixels, and the square root makes the area
                    // follow z: with zMax 100, z = 25 gives 4 + 16 × 0.5 = 12.
                    double r = 4 + 16 * Math.Sqrt((double)(Math.Abs(p.Z) / (zMax == 0m ? 1m : zMax)));
                    svg.Append("<circle cx=\"" + N(px((double)p.X)) + "\" cy=\"" + N(py((double)p.Y)) + "\" r=\"" + N(r) + "\" fill=\"" + color + "\" fill-opacity=\"0.6\" stroke=\"" + color + "\"><title>" + E(p.ToolTip) + "</title></circle>");
                }
                // One legend row per visible set, 16 pixels apart, in the right margin.
                svg.Append("<circle cx=\"" + N(left + plotW + 10) + "\" cy=\"" + (top + 20 + 16 * i) + "\" r=\"5\" fill=\"" + color + "\"/>");
                svg.Append("<text x=\"" + N(left + plotW + 20) + "\" y=\"" + (top + 24 + 16 * i) + "\">" + E(myDataSetNames[i]) + "</text>");
            }
            return svg.Append("</svg>").ToString();
        }
    }
}
