/*
 * Builds an SVG bar chart of capacity hours against allocated hours per day and shows it as HTML
 * in a browser pane once the form has loaded. The parameters object given to the constructor comes
 * back in PreInitialize, which keeps it for CalculateUsage and ToSvg. CalculateUsage picks the
 * capacity segments and sums their hours per calendar day into a map sorted by date. It takes the
 * simulation's segments when any match the shown resources, else it queries the database. ToSvg
 * then scales that map into bars, grid lines, a legend and date labels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// The capacity usage of a resource, of the resources of a feature, or of all resources of a
    /// type, per day between two dates: a column per day of the capacity hours (the open capacity
    /// segments), the allocated part filled. The segments come from a simulation data set
    /// (planned orders, an MRP scenario) when one is given, else from the company database.
    /// </summary>
    public class Frm_WorkCenterUsageChart : BxPPSForm
    {
        public const string FORM_TYPE_CODE = "BXPPSWCUC";
        public const string UID_CHART = "BxCHWCU";

        public class WCUCParameters
        {
            public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType { get; set; }
            /// <summary>Resource to show; empty: the resources of DefaultFeature (empty: all of the type).</summary>
            public string DefaultResource { get; set; }
            public string DefaultFeature { get; set; }
            public DateTime FromDate { get; set; }
            public DateTime ToDate { get; set; }
            public bool SimulatePlannedProductionOrders { get; set; }
            public string MRPScenarioName { get; set; }
            /// <summary>Capacity segments and allocations of a simulation (null: the database's).</summary>
            public BxPPSDataSet SimulationDataSet { get; set; }
        }

        protected WCUCParameters myParameters;
        protected BxWebBrowserPane myChart;

        public Frm_WorkCenterUsageChart(BxApplication app, WCUCParameters parameters)
            : base(app, FORM_TYPE_CODE, L.WorkCenterUsageChart, 800, 550, 2, null, parameters)
        {
        }

        public new ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        protected override void PreInitialize(object instanceParam)
        {
            myParameters = (WCUCParameters)instanceParam;
            base.PreInitialize(instanceParam);
        }

        public override void InitializeComponent()
        {
            myChart = new BxWebBrowserPane(App, this, new BxLayoutConditions(2, true, 1, true), UID_CHART, 480);
            AddCancelButton();
            base.InitializeComponent();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            // The SVG is drawn at 780 by 470 and the body margin is zeroed so the chart fits the
            // pane made in InitializeComponent.
            myChart.ShowHtml("<html><head><meta charset=\"utf-8\"><title></title></head><body style=\"margin:0\">" + ToSvg(CalculateUsage(), 780, 470) + "</body></html>");
        }

        /// <summary>Capacity and allocated hours per day of the shown resources.</summary>
        protected SortedDictionary<DateTime, decimal[]> CalculateUsage()
        {
            // Times are dropped from both dates so the day loop and the map keys are midnight
            // values; a ToDate before FromDate leaves the map empty and the chart shows no bars.
            DateTime from = myParameters.FromDate.Date, to = myParameters.ToDate.Date;
            // A null list means no filter, so every resource of the chosen type counts; a resource
            // code wins over a feature, whose resources come from the resource management query.
            List<string> resources = null;
            if (!BxCoreUtility.IsEmpty(myParameters.DefaultResource))
                resources = new List<string> { myParameters.DefaultResource };
            else if (!BxCoreUtility.IsEmpty(myParameters.DefaultFeature))
                resources = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceCodesQueryForResourceFeatures(App.DBConnectionParams, myParameters.ResourceType, myParameters.DefaultFeature, false);
            // Reads the code column that matches the segment's resource type; any type other than
            // employee or work center is read from ToolCode.
            Func<BxPPSDataSet.ResourceCapacitySegmentRow, string> resourceOf = segment => Convert.ToString(segment[segment.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Employee ? "EmployeeResCode"
                : segment.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter ? "WorkCenterCode" : "ToolCode"]);
            // a simulation that changed none of the shown resources' capacity segments leaves the database's (as the time diagram reads them)
            BxPPSDataSet.ResourceCapacitySegmentDataTable segments = myParameters.SimulationDataSet != null
                && myParameters.SimulationDataSet.ResourceCapacitySegment.Any(s => s.ResourceType == myParameters.ResourceType && (resources == null || resources.Contains(resourceOf(s))))
                ? myParameters.SimulationDataSet.ResourceCapacitySegment
                : App.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentQueryByDate(App.DBConnectionParams, from, to.AddDays(1));

            // Each value holds capacity hours at index 0 and allocated hours at index 1; every day
            // from the first to the last date inclusive is pre-filled, so days without segments
            // show as zero.
            SortedDictionary<DateTime, decimal[]> usage = new SortedDictionary<DateTime, decimal[]>();
            for (DateTime day = from; day <= to; day = day.AddDays(1))
                usage.Add(day, new decimal[2]);
            foreach (BxPPSDataSet.ResourceCapacitySegmentRow segment in segments)
            {
                // Skips segments of another type, closed ones (a null IsClosed counts as open) and
                // those starting outside the range; a segment counts wholly on its start day even
                // if it runs past midnight.
                if (segment.ResourceType != myParameters.ResourceType || (!segment.IsNull("IsClosed") && segment.IsClosed) || !usage.ContainsKey(segment.DateFrom.Date))
                    continue;
                string resource = resourceOf(segment);
                if (resources != null && !resources.Contains(resource))
                    continue;
                DateTime begin = BxCoreUtility.JoinDateTimeComposite(segment.DateFrom, segment.IsNull("TimeFrom") ? null : segment.TimeFrom);
                DateTime end = BxCoreUtility.JoinDateTimeComposite(segment.DateTo, segment.IsNull("TimeTo") ? null : segment.TimeTo);
                // A negative span is clamped to zero; for example 08:00 to 12:30 on one day gives
                // 4.5 hours.
                decimal hours = (decimal)Math.Max(0, (end - begin).TotalHours);
                decimal[] day = usage[segment.DateFrom.Date];
                day[0] += hours;
                // A segment with a non-empty allocation code adds its full hours to the allocated
                // total as well, so the allocated hours of a day never exceed its capacity.
                if (!segment.IsNull("ResourceAllocationCode") && !BxCoreUtility.IsEmpty(segment.ResourceAllocationCode))
                    day[1] += hours;
            }
            return usage;
        }

        private string ToSvg(SortedDictionary<DateTime, decimal[]> usage, int width, int height)
        {
            // Margins: 50 on the left for axis labels, 40 on top for the title, 60 at the bottom
            // for rotated dates and the legend, 20 on the right; at 780 by 470 the plot is 710 by
            // 370.
            const int left = 50, top = 40, bottom = 60;
            double plotW = width - left - 20, plotH = height - top - bottom;
            double max = (double)usage.Values.Select(v => v[0]).DefaultIfEmpty(0m).Max();
            // A zero or empty maximum becomes 1 so the scaling below never divides by zero.
            max = max <= 0 ? 1 : max;
            // Each day gets an equal slot; with 31 days in 710 units a slot is about 22.9 wide,
            // and the bar takes the middle 70% of it.
            double step = plotW / Math.Max(1, usage.Count);
            Func<double, string> n = v => v.ToString("0.##", CultureInfo.InvariantCulture);
            string title = myParameters.DefaultResource ?? myParameters.DefaultFeature ?? "";
            if (!BxCoreUtility.IsEmpty(myParameters.MRPScenarioName))
                title += " (" + myParameters.MRPScenarioName + ")";
            StringBuilder svg = new StringBuilder("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"" + width + "\" height=\"" + height + "\" font-family=\"Tahoma\" font-size=\"10\">");
            svg.Append("<text x=\"" + width / 2 + "\" y=\"20\" text-anchor=\"middle\" font-size=\"13\" font-weight=\"bold\">" + BxWebBrowserPane.HtmlEncode(title) + "</text>");
            svg.Append("<text x=\"4\" y=\"" + (top - 6) + "\">" + BxWebBrowserPane.HtmlEncode(L.Hours) + "</text>");
            svg.Append("<text x=\"" + left + "\" y=\"" + (height - 8) + "\" fill=\"#4060c0\">&#9632; " + BxWebBrowserPane.HtmlEncode(L.Allocations) + "</text>");
            svg.Append("<text x=\"" + (left + 150) + "\" y=\"" + (height - 8) + "\" fill=\"#90d090\">&#9632; " + BxWebBrowserPane.HtmlEncode(L.FreeAmount) + "</text>");
            // Five grid lines at 0, 25, 50, 75 and 100% of the maximum; a maximum of 16 hours
            // gives the labels 0, 4, 8, 12 and 16.
            for (int i = 0; i <= 4; i++)
            {
                double y = top + plotH - plotH * i / 4;
                svg.Append("<line x1=\"" + left + "\" x2=\"" + n(left + plotW) + "\" y1=\"" + n(y) + "\" y2=\"" + n(y) + "\" stroke=\"#d0d0d0\"/>");
                svg.Append("<text x=\"" + (left - 4) + "\" y=\"" + n(y + 3) + "\" text-anchor=\"end\">" + n(max * i / 4) + "</text>");
            }
            int index = 0;
            foreach (KeyValuePair<DateTime, decimal[]> day in usage)
            {
                double x = left + step * index++ + step * 0.15, w = step * 0.7;
                // Both bars rise from the same baseline and the allocated one is drawn second, on
                // top, so the visible green part is the free capacity.
                double capacity = plotH * (double)day.Value[0] / max, allocated = plotH * (double)day.Value[1] / max;
                string tip = BxWebBrowserPane.HtmlEncode(BxCoreUtility.DateToString(day.Key) + ": " + n((double)day.Value[1]) + " / " + n((double)day.Value[0]) + " " + L.Hours);
                svg.Append("<rect x=\"" + n(x) + "\" y=\"" + n(top + plotH - capacity) + "\" width=\"" + n(w) + "\" height=\"" + n(capacity) + "\" fill=\"#90d090\"><title>" + tip + "</title></rect>");
                svg.Append("<rect x=\"" + n(x) + "\" y=\"" + n(top + plotH - allocated) + "\" width=\"" + n(w) + "\" height=\"" + n(allocated) + "\" fill=\"#4060c0\"><title>" + tip + "</title></rect>");
                // The month-day label is anchored under the bar's centre and rotated 45 degrees
                // around that point so it fits the bottom margin.
                svg.Append("<text x=\"" + n(x + w / 2) + "\" y=\"" + n(top + plotH + 12) + "\" text-anchor=\"end\" transform=\"rotate(-45 " + n(x + w / 2) + " " + n(top + plotH + 12) + ")\">" + day.Key.ToString("MM-dd") + "</text>");
            }
            return svg.Append("</svg>").ToString();
        }
    }
}
