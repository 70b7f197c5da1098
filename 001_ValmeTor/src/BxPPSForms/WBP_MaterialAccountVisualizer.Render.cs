using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using BxLib;
using BxLibCore;
using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BxPPSForms
{
    public partial class WBP_MaterialAccountVisualizer
    {
        /// <summary>
        /// Draws the material account: the stock after each plan as a step line over time, the
        /// total and (unless OnlyTotal) one line per warehouse. GraphScale 2 stretches the time
        /// axis ten times. A click on a plan's point sets the page title to "[]MatAccSel" and the
        /// plan's code, which OnTitleChanged turns into opening the plan's document.
        /// </summary>
        public void Render(string itemCode, MRPResourcePlanArray plans, DateTime fromDate, DateTime toDate)
        {
            myResPlansDisplayed = plans;
            List<SResPlan> ordered = plans.Values.OrderBy(p => p.BeginDateTime).ToList();
            Dictionary<string, List<KeyValuePair<SResPlan, decimal>>> lines = new Dictionary<string, List<KeyValuePair<SResPlan, decimal>>>();
            lines.Add("", ordered.Select(p => new KeyValuePair<SResPlan, decimal>(p, p.TotalQuantity)).ToList());
            if (!OnlyTotal)
                foreach (SResPlan p in ordered.Where(p => !BxCoreUtility.IsEmpty(p.Warehouse)))
                {
                    if (!lines.ContainsKey(p.Warehouse))
                        lines.Add(p.Warehouse, new List<KeyValuePair<SResPlan, decimal>>());
                    lines[p.Warehouse].Add(new KeyValuePair<SResPlan, decimal>(p, p.WarehouseQuantity));
                }

            const int left = 70, top = 30, bottom = 40, height = 420;
            int width = 760 * (GraphScale == 2 ? 10 : 1);
            double plotW = width - left - 120, plotH = height - top - bottom;
            List<decimal> values = lines.Values.SelectMany(l => l).Select(v => v.Value).DefaultIfEmpty(0m).ToList();
            double yMin = (double)Math.Min(0m, values.Min()), yMax = (double)Math.Max(values.Max(), 0m);
            if (yMax <= yMin) yMax = yMin + 1;
            long t0 = ToUnixTimeStamp(fromDate), t1 = Math.Max(t0 + 1, ToUnixTimeStamp(toDate.AddDays(1)));
            Func<DateTime, double> px = d => left + Math.Max(0, Math.Min(1, (double)(ToUnixTimeStamp(d) - t0) / (t1 - t0))) * plotW;
            Func<decimal, double> py = v => top + plotH - ((double)v - yMin) / (yMax - yMin) * plotH;
            Func<double, string> n = v => v.ToString("0.##", CultureInfo.InvariantCulture);
            string[] colors = { "#000000", "#2060c0", "#20a040", "#c04020", "#a020a0", "#c0a000" };

            StringBuilder svg = new StringBuilder("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"" + width + "\" height=\"" + height + "\" font-family=\"Tahoma\" font-size=\"10\">");
            svg.Append("<text x=\"" + left + "\" y=\"18\" font-size=\"13\" font-weight=\"bold\">" + HtmlEncode(itemCode) + "</text>");
            svg.Append("<line x1=\"" + left + "\" x2=\"" + n(left + plotW) + "\" y1=\"" + n(py(0m)) + "\" y2=\"" + n(py(0m)) + "\" stroke=\"#a0a0a0\"/>");
            for (int i = 0; i <= 4; i++)
            {
                double v = yMin + (yMax - yMin) * i / 4;
                svg.Append("<text x=\"" + (left - 4) + "\" y=\"" + n(py((decimal)v) + 3) + "\" text-anchor=\"end\">" + n(v) + "</text>");
            }
            for (DateTime day = fromDate.Date; day <= toDate.Date; day = day.AddDays(7))
                svg.Append("<text x=\"" + n(px(day)) + "\" y=\"" + (height - 20) + "\" text-anchor=\"middle\">" + day.ToString("MM-dd") + "</text>");
            int index = 0;
            foreach (KeyValuePair<string, List<KeyValuePair<SResPlan, decimal>>> line in lines)
            {
                string color = colors[index % colors.Length];
                StringBuilder path = new StringBuilder();
                double lastY = py(0m);
                path.Append("M" + left + " " + n(lastY));
                foreach (KeyValuePair<SResPlan, decimal> point in line.Value)
                {
                    double x = px(point.Key.BeginDateTime), y = py(point.Value);
                    path.Append(" L" + n(x) + " " + n(lastY) + " L" + n(x) + " " + n(y));
                    lastY = y;
                    svg.Append("<circle cx=\"" + n(x) + "\" cy=\"" + n(y) + "\" r=\"3\" fill=\"" + color + "\" style=\"cursor:pointer\" onclick=\"document.title='[]MatAccSel" + point.Key.Code + "'\"><title>"
                        + HtmlEncode(point.Key.MRPResourceType + " " + point.Key.DocNumber + ": " + n((double)point.Key.DeltaQuantity) + " (" + n((double)point.Value) + ")") + "</title></circle>");
                }
                path.Append(" L" + n(left + plotW) + " " + n(lastY));
                svg.Append("<path d=\"" + path + "\" fill=\"none\" stroke=\"" + color + "\" stroke-width=\"" + (line.Key == "" ? 2 : 1) + "\"/>");
                svg.Append("<text x=\"" + n(left + plotW + 8) + "\" y=\"" + (top + 12 * index) + "\" fill=\"" + color + "\">" + HtmlEncode(line.Key == "" ? BxPPSLocalization.L.OnlyTotal : line.Key) + "</text>");
                index++;
            }
            ShowHtml("<html><head><meta charset=\"utf-8\"><title></title></head><body style=\"margin:0\">" + svg.Append("</svg>") + "</body></html>");
        }
    }
}
