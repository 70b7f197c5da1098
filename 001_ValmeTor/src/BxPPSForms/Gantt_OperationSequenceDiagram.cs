/*
 * Builds a Gantt sequence diagram for one production order on the form's Gantt control, and also
 * prints it and expands or collapses its rows. The constructor sets up the control, defines the
 * columns and bar types, and loads the order, its operations and its resource allocations. The
 * data comes from the database by the form's document entry, or from the form's MRP statistics
 * when those are present. The chart's time range comes from the allocations, plus operation begin
 * times and line due times when any supplier has a planned quantity. Each operation gets a parent
 * row with a summary bar, with child rows for outsourced suppliers and for its resource
 * allocations, sorted by start, type and code. Columns are then sized to the measured text, and
 * the date scale is labelled with the company's date template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using EXGANTTLib;
using EXPRINTLib;
using BxPPSLocalization;
using BxDALforSBODIAPI;
using System.Drawing;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// The loaded order data lives in properties that all methods share. The constructor builds the
    /// whole chart at once, so Print and ExpandOrCollapseAll always act on a diagram that is
    /// already filled.
    /// </summary>
    public class Gantt_OperationSequenceDiagram
    {
        /// <summary>
        /// Keys of the five grid columns. SetupColumns adds them, the row builders fill cells by
        /// them, and AdjustColumnSize looks them up and throws for any key that was not added.
        /// </summary>
        public const string COLID_DOCLINE = "DOCLINE";
        public const string COLID_OPERATIONWORKCENTER = "OPWC";
        public const string COLID_DATES = "DATES";
        public const string COLID_DURATIONSQUANTITIES = "DURQTY";
        public const string COLID_ALLOCID = "ALLOCID";
        /// <summary>
        /// Bar names. The first argument of each Bars.Add in AddData is the bar type, and the value
        /// given to its Shortcut is the name that rows later pass to AddBar. AddGanttRow and
        /// AddGanttRowBlack therefore select bars by the OpSumm, Outs and Alloc names.
        /// </summary>
        public const string BAR_OPERATIONSUMMARY = "OpSumm";
        public const string BAR_OUTSOURCED = "Outs";
        public const string BAR_ALLOCATION_WORKCENTER = "AllocWC";
        public const string BAR_ALLOCATION_EMPLOYEE = "AllocEM";
        public const string BAR_ALLOCATION_TOOL = "AllocTL";
        public const string BAR_ALLOCATION_CONSTRAINT = "AllocCS";
        public const string BAR_ALLOCATION_WORKCENTER_CLOSED = "AllocWCC";
        public const string BAR_ALLOCATION_EMPLOYEE_CLOSED = "AllocEMC";
        public const string BAR_ALLOCATION_TOOL_CLOSED = "AllocTLC";
        public const string BAR_ALLOCATION_CONSTRAINT_CLOSED = "AllocCSC";
        public const string BAR_TASK_WC = "Task";
        public const string BAR_TASK_EMP = "Task2";
        public const string BAR_TASK_TOOL = "Task3";
        public const string BAR_TASK_CSTR = "Task4";
        public const string BAR_TASK_WC_CLOSED = "TaskC";
        public const string BAR_TASK_EMP_CLOSED = "Task2C";
        public const string BAR_TASK_TOOL_CLOSED = "Task3C";
        public const string BAR_TASK_CSTR_CLOSED = "Task4C";
        public const string BAR_TASKPROGRESS = "Task%Progress";
        public const string BAR_TASKPROGRESS2 = "Task2%Progress";

        /// <summary>
        /// Set in InitializeGantt to the SBO font made four points smaller. AdjustColumnSize
        /// measures text with it and Print copies it to the print job, so it must be set before
        /// either of them runs.
        /// </summary>
        public System.Drawing.Font Font { get; set; }
        /// <summary>
        /// Filled by LoadProductionOrderData. GetProdOrderLineForOperation searches its lines to
        /// match each operation to its order line.
        /// </summary>
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow ProductionOrder { get; set; }
        /// <summary>
        /// All allocations of the order. CalculateStartAndEndDate scans all of them for the time
        /// range, and GetResourceAllocationsByOperation filters them per operation.
        /// </summary>
        BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable Allocations { get; set; }
        /// <summary>
        /// In the MRP case these are rebuilt from the order lines instead of being queried.
        /// </summary>
        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectList ProductionOrderOperations { get; set; }

        /// <summary>
        /// Supplies the Gantt and print controls, the App services, DocEntry and MRPStats that
        /// every method reads.
        /// </summary>
        IFrm_SequenceDiagram Form { get; set; }
        /// <summary>
        /// IDs of the rows added by AddGanttRow and AddGanttRowBlack, in insertion order.
        /// InitializeGantt expands each of them, and AdjustColumnSize reads their cell captions to
        /// size the columns.
        /// </summary>
        List<int> ItemIDs { get; set; }

        /// <summary>
        /// The whole diagram is built inside this constructor. The form must therefore already
        /// expose a Gantt control, the App services and either a DocEntry or MRPStats when this
        /// object is created.
        /// </summary>
        public Gantt_OperationSequenceDiagram(IFrm_SequenceDiagram form)
        {
            Form = form;
            // Starts empty here; AddData replaces it again before it loads any rows.
            ItemIDs = new List<int>();

            InitializeGantt();
        }

        /// <summary>
        /// Sets up the control, then builds the content. SetupColumns must run before AddData,
        /// because AddData fills and measures those columns. Font is set before AddData, because
        /// AdjustColumnSize measures with it. Expanding comes last, because ItemIDs is only filled
        /// by AddData.
        /// </summary>
        public void InitializeGantt()
        {
            // Column widths are set afterwards by AdjustColumnSize, once the rows are in, so
            // automatic resizing stays off.
            Form.Gantt.ColumnAutoResize = false;
            SetupColumns();
            Form.Gantt.Chart.ScrollBar = true;
            Form.Gantt.ToolTipDelay = 1;
            Form.Gantt.SortOnClick = EXGANTTLib.SortOnClickEnum.exNoSort;
            Form.Gantt.HeaderAppearance = EXGANTTLib.AppearanceEnum.Etched;

            Font = BxUtility.GetSBOFont();
            // Derives a smaller font from the SBO font; for example, a 12 point font becomes 8
            // points.
            Font = new System.Drawing.Font(Font.Name, Font.Size - 4);

            if (Form.Gantt != null)
            {
                Form.Gantt.Font.Name = Font.Name;
                Form.Gantt.Font.Size = Convert.ToDecimal(Font.Size);
            }
            Form.Gantt.DrawGridLines = EXGANTTLib.GridLinesEnum.exHLines;
            Form.Gantt.Chart.DrawGridLines = EXGANTTLib.GridLinesEnum.exHLines;
            Form.Gantt.Chart.NonworkingDays = 0;
            Form.Gantt.Chart.OverviewVisible = EXGANTTLib.OverviewVisibleEnum.exShow;
            Form.Gantt.Chart.AllowOverviewZoom = EXGANTTLib.OverviewZoomEnum.exAlwaysZoom;
            // The chart's base unit is one day. The level 0 label and tooltip set at the end of
            // AddData format this unit with the company date pattern.
            Form.Gantt.Chart.UnitScale = EXGANTTLib.UnitEnum.exDay;
            Form.Gantt.ScrollBySingleLine = true;

            AddData();
            // Every recorded row, parent and child alike, is expanded so that the supplier and
            // allocation rows under each operation are visible from the start.
            foreach (int ItemID in ItemIDs) Form.Gantt.Items.set_ExpandItem(ItemID, true);
        }

        /// <summary>
        /// Adds the five columns and gives them two-line HTML captions built from localized data
        /// column captions. The &lt;br&gt; separators are what AdjustColumnSize splits on when it
        /// measures each header line. The header height is doubled so both caption lines fit.
        /// </summary>
        private void SetupColumns()
        {
            Form.Gantt.Columns.Add(COLID_DOCLINE);
            Form.Gantt.Columns.Add(COLID_OPERATIONWORKCENTER);
            Form.Gantt.Columns.Add(COLID_DATES);
            Form.Gantt.Columns.Add(COLID_DURATIONSQUANTITIES);
            Form.Gantt.Columns.Add(COLID_ALLOCID);

            Form.Gantt.Columns[COLID_DOCLINE].HTMLCaption = "#";
            Form.Gantt.Columns[COLID_OPERATIONWORKCENTER].HTMLCaption =
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.OperationCodeTransColumn, true) + "<br>" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.ResourceCodeTransColumn, true);
            Form.Gantt.Columns[COLID_DATES].HTMLCaption =
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.BeginDateTransColumn, true) + "<br>" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.EndDateTransColumn, true);
            // The first line lists setup/job/teardown and the second lists quantity/state,
            // matching the two-line cell text that AddGanttRow writes for allocation rows.
            Form.Gantt.Columns[COLID_DURATIONSQUANTITIES].HTMLCaption =
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.SetupDurationTransColumn, true) + "/" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.JobDurationTransColumn, true) + "/" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.TeardownDurationTransColumn, true) + "<br>" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.QuantityTransColumn, true) + "/" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.StateTransColumn, true);
            Form.Gantt.Columns[COLID_ALLOCID].HTMLCaption =
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.AllocIDTransColumn, true);

            Form.Gantt.Columns[COLID_OPERATIONWORKCENTER].HTMLCaption =
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.OperationCodeTransColumn, true) + "<br>" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.ResourceCodeTransColumn, true);
            Form.Gantt.Columns[COLID_DATES].HTMLCaption =
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.BeginDateTransColumn, true) + "<br>" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.EndDateTransColumn, true);
            Form.Gantt.Columns[COLID_DURATIONSQUANTITIES].HTMLCaption =
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.SetupDurationTransColumn, true) + "/" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.JobDurationTransColumn, true) + "/" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.TeardownDurationTransColumn, true) + "<br>" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.QuantityTransColumn, true) + "/" +
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.StateTransColumn, true);
            Form.Gantt.Columns[COLID_ALLOCID].HTMLCaption =
                BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrderReportLine.AllocIDTransColumn, true);

            Form.Gantt.HeaderHeight *= 2;
        }

        /// <summary>
        /// Defines the bar types, loads the order, computes the time range, inserts the rows, sizes
        /// the columns, zooms and localizes the date scale, in that order. The bar definitions must
        /// exist before any row adds a bar by shortcut. Column sizing must follow row insertion,
        /// because it measures the inserted cell text.
        /// </summary>
        private void AddData()
        {
            Bar b;

            // The operation summary bar, drawn on each operation's parent row together with its
            // completion percentage.
            b = Form.Gantt.Chart.Bars.Add(BAR_TASKPROGRESS);
            b.Shortcut = BAR_OPERATIONSUMMARY;
            Form.Gantt.Chart.Bars.Copy(BAR_TASK_WC, BAR_TASK_EMP);
            Form.Gantt.Chart.Bars.Copy(BAR_TASK_WC, BAR_TASK_TOOL);
            Form.Gantt.Chart.Bars.Copy(BAR_TASKPROGRESS, BAR_TASKPROGRESS2);
            // Outsourced supplier rows use this bar, drawn with a black box pattern. AddGanttRow
            // shortens it to the supplier's share and shows the received percentage on it.
            b = Form.Gantt.Chart.Bars.Add(BAR_TASKPROGRESS2);
            b.Shortcut = BAR_OUTSOURCED;
            b.Pattern = EXGANTTLib.PatternEnum.exPatternBox;
            b.Color = Convert.ToUInt32(BxCoreUtility.ColorToInt32(Color.Black));

            // Each resource type has an open and a closed allocation bar. Open bars share a
            // diagonal pattern and closed ones a dotted pattern, while the color tells the type
            // apart: brown (open) or black (closed) for work centers, green for employees, dark
            // blue for tools and dark red for constraints.
            b = Form.Gantt.Chart.Bars.Add(BAR_TASK_WC);
            b.Shortcut = BAR_ALLOCATION_WORKCENTER;
            b.Pattern = EXGANTTLib.PatternEnum.exPatternBDiagonal;
            b.Color = Convert.ToUInt32(BxCoreUtility.ColorToInt32(Color.Brown));

            b = Form.Gantt.Chart.Bars.Add(BAR_TASK_EMP);
            b.Shortcut = BAR_ALLOCATION_EMPLOYEE;
            b.Pattern = EXGANTTLib.PatternEnum.exPatternBDiagonal;
            b.Color = Convert.ToUInt32(BxCoreUtility.ColorToInt32(Color.Green));

            b = Form.Gantt.Chart.Bars.Add(BAR_TASK_TOOL);
            b.Shortcut = BAR_ALLOCATION_TOOL;
            b.Pattern = EXGANTTLib.PatternEnum.exPatternBDiagonal;
            b.Color = Convert.ToUInt32(BxCoreUtility.ColorToInt32(Color.DarkBlue));

            b = Form.Gantt.Chart.Bars.Add(BAR_TASK_CSTR);
            b.Shortcut = BAR_ALLOCATION_CONSTRAINT;
            b.Pattern = EXGANTTLib.PatternEnum.exPatternBDiagonal;
            b.Color = Convert.ToUInt32(BxCoreUtility.ColorToInt32(Color.DarkRed));

            b = Form.Gantt.Chart.Bars.Add(BAR_TASK_WC_CLOSED);
            b.Shortcut = BAR_ALLOCATION_WORKCENTER_CLOSED;
            b.Pattern = EXGANTTLib.PatternEnum.exPatternNDot;
            b.Color = Convert.ToUInt32(BxCoreUtility.ColorToInt32(Color.Black));

            b = Form.Gantt.Chart.Bars.Add(BAR_TASK_EMP_CLOSED);
            b.Shortcut = BAR_ALLOCATION_EMPLOYEE_CLOSED;
            b.Pattern = EXGANTTLib.PatternEnum.exPatternNDot;
            b.Color = Convert.ToUInt32(BxCoreUtility.ColorToInt32(Color.Green));

            b = Form.Gantt.Chart.Bars.Add(BAR_TASK_TOOL_CLOSED);
            b.Shortcut = BAR_ALLOCATION_TOOL_CLOSED;
            b.Pattern = EXGANTTLib.PatternEnum.exPatternNDot;
            b.Color = Convert.ToUInt32(BxCoreUtility.ColorToInt32(Color.DarkBlue));

            b = Form.Gantt.Chart.Bars.Add(BAR_TASK_CSTR_CLOSED);
            b.Shortcut = BAR_ALLOCATION_CONSTRAINT_CLOSED;
            b.Pattern = EXGANTTLib.PatternEnum.exPatternNDot;
            b.Color = Convert.ToUInt32(BxCoreUtility.ColorToInt32(Color.DarkRed));

            // Reset so that only the rows added in this build are expanded and measured.
            ItemIDs = new List<int>();
            LoadProductionOrderData();
            var prodOrder = this.ProductionOrder;
            var resAllocs = this.Allocations;
            var operations = this.ProductionOrderOperations;

            // Initialize Headers
            Form.InitializeHeaders(prodOrder);

            // Calculate the timerange for the gantt diagram by all the planned operations and the planned resourceallocs.
            DateTime timeGraphStart, timeGraphEnd;
            // Must follow LoadProductionOrderData, whose fields it reads. The resulting range
            // feeds the report header, the first visible date and the zoom below.
            CalculateStartAndEndDate(resAllocs, prodOrder.AbsoluteEntrySBO, operations, out timeGraphStart, out timeGraphEnd);

            // create the production order report header for the gantt diagram
            BxPPSDataSets.BxPPSDataSet.ProductionOrderReportHeaderDataTable prodOrderReportHeader = InitializeProductionOrderHeader(prodOrder, timeGraphStart, timeGraphEnd);

            // Insert all rows to generate the gantt diagram content
            InsertAllRows(operations);

            // Set the timelimits for the gantt chart.
            
            Form.Gantt.Chart.FirstVisibleDate = timeGraphStart;
            // Adjust PaneWidth after inserting the data.
            int paneWidth = 0;
            // Each call sets its column to the widest measured text plus one pixel and returns
            // that width, so the sum is the width of the grid pane. For example, widths of 20,
            // 121, 90, 150 and 60 give a pane width of 441.
            paneWidth += AdjustColumnSize(COLID_DOCLINE);
            paneWidth += AdjustColumnSize(COLID_OPERATIONWORKCENTER);
            paneWidth += AdjustColumnSize(COLID_DATES);
            paneWidth += AdjustColumnSize(COLID_DURATIONSQUANTITIES);
            paneWidth += AdjustColumnSize(COLID_ALLOCID);
            Form.Gantt.Chart.set_PaneWidth(false, paneWidth);

            // The zoom starts one day before the computed start; a start on the 10th at 08:00
            // zooms from the 9th at 08:00.
            DateTime zoomStart = timeGraphStart.AddDays(-1);
            DateTime zoomEnd = timeGraphEnd;
            Form.Gantt.Chart.Zoom(zoomStart, zoomEnd, true);

            string MonthNames = "";

            // Builds twelve localized month names, January first, separated by single spaces with
            // no trailing space, and hands them to the chart as one string.
            for (int i = 1; i <= 12; i++) MonthNames += BxCoreUtility.MonthNameLocalized(i) + (i < 12 ? " " : "");
            Form.Gantt.Chart.MonthNames = MonthNames;
            // Day names start with Sunday and use the same space-separated form.
            Form.Gantt.Chart.WeekDays = BxCoreUtility.DayNameLocalized(DayOfWeek.Sunday, false) + " " +
                                        BxCoreUtility.DayNameLocalized(DayOfWeek.Monday, false) + " " +
                                        BxCoreUtility.DayNameLocalized(DayOfWeek.Tuesday, false) + " " +
                                        BxCoreUtility.DayNameLocalized(DayOfWeek.Wednesday, false) + " " +
                                        BxCoreUtility.DayNameLocalized(DayOfWeek.Thursday, false) + " " +
                                        BxCoreUtility.DayNameLocalized(DayOfWeek.Friday, false) + " " +
                                        BxCoreUtility.DayNameLocalized(DayOfWeek.Saturday, false);

            // Both the separator and the template are read from the value formatter.
            string dateSeparator = Form.App.ServiceManager.OpenBxSBOValueFormater().GetDateSeparator();
            string datePattern;

            // Maps the company date template to a chart label pattern made of <%..%> date tokens
            // joined by the separator. For example, dt_CCYYMMDD with the separator "." gives
            // <%yyyy%>.<%mm%>.<%dd%>. dt_DDMMYY, and any template not listed, use day, month and
            // two-digit year.
            switch (Form.App.ServiceManager.OpenBxSBOValueFormater().GetDateTemplate())
            {
                case SAPbobsCOM.BoDateTemplate.dt_DDMonthYYYY:
                    datePattern = "<%dd%>" + dateSeparator + "<%mmm%>" + dateSeparator + "<%yyyy%>";
                    break;

                case SAPbobsCOM.BoDateTemplate.dt_MMDDCCYY:
                    datePattern = "<%mm%>" + dateSeparator + "<%dd%>" + dateSeparator + "<%yyyy%>";
                    break;

                case SAPbobsCOM.BoDateTemplate.dt_MMDDYY:
                    datePattern = "<%mm%>" + dateSeparator + "<%dd%>" + dateSeparator + "<%yy%>";
                    break;

                case SAPbobsCOM.BoDateTemplate.dt_CCYYMMDD:
                    datePattern = "<%yyyy%>" + dateSeparator + "<%mm%>" + dateSeparator + "<%dd%>";
                    break;

                case SAPbobsCOM.BoDateTemplate.dt_DDMMCCYY:
                    datePattern = "<%dd%>" + dateSeparator + "<%mm%>" + dateSeparator + "<%yyyy%>";
                    break;

                case SAPbobsCOM.BoDateTemplate.dt_DDMMYY:
                default:
                    datePattern = "<%dd%>" + dateSeparator + "<%mm%>" + dateSeparator + "<%yy%>";
                    break;
            }

            Form.Gantt.Chart.get_Level(0).Label   = datePattern;
            // The tooltip puts the full weekday name in front of the same pattern.
            Form.Gantt.Chart.get_Level(0).ToolTip = "<%dddd%>, " + datePattern;
        }
                        
        /// <summary>
        /// Fills ProductionOrder, Allocations and ProductionOrderOperations. Without MRP
        /// statistics, the order, its allocations and its operations are read through the
        /// production order module by the form's DocEntry. With MRP statistics, everything is taken
        /// from memory and no query is made here.
        /// </summary>
        private void LoadProductionOrderData()
        {
            if (Form.MRPStats == null)
            {
                int docEntry = Form.DocEntry;

                BxPPSDataSets.BxPPSDataSet.ProductionOrdersRow tmpProdOrder = Form.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(Form.App.DBConnectionParams, docEntry);

                ProductionOrder = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow();
                // The data row is copied into an object row, so both branches give the rest of the
                // class the same object type.
                ProductionOrder.LoadFromDataRowWithAllProperties(tmpProdOrder);

                Allocations = Form.App.BLLModulesManager.GetProdOrderBLLModule().WorkCenterAllocationsQueryByProdOrderDocEntry(Form.App.DBConnectionParams, docEntry);
                ProductionOrderOperations = Form.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationsQueryForDocEntryAndCheckIfExistInProdOrderLines(Form.App.DBConnectionParams, docEntry);

                // Runs for each operation before CalculateStartAndEndDate and InsertAllRows read
                // each operation's Suppliers.
                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation in ProductionOrderOperations)
                    Form.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationLoadResReqAndSuppliersIfMissing(Form.App.DBConnectionParams, operation);
            }
            else
            {
                // Only the first order in the MRP list is shown; the list must hold at least one
                // order, or the index throws.
                this.ProductionOrder     = Form.MRPStats.ProductionOrderListForMRP[0];
                // The allocation table from the MRP statistics is used as it is.
                this.Allocations         = Form.MRPStats.ResourceAllocationTable;
                this.ProductionOrderOperations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();

                BxPPSDataSets.BxPPSDataSet.ProductionOrderOperationDataTable prodOrderOperationTemp = BxPPSDataSets.BxPPSDataSet.Me.NewProductionOrderOperationDataTable();

                // Operations are rebuilt from the order lines. Lines without an operation are
                // skipped, and each operation is copied through a temporary data row into a new
                // object row. Suppliers and resource requirements are assigned from the line's
                // operation after the copy.
                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow lineRow in ProductionOrder.ProductionOrders_Lines)
                {
                    if (lineRow.ProductionOrdersOperation == null)
                        continue;

                    var prodOrderOperationRow = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow();
                    BxPPSDataSet.ProductionOrderOperationRow opRow = prodOrderOperationTemp.NewProductionOrderOperationRow();
                    lineRow.ProductionOrdersOperation.SaveToDataRowWithAllProperties(opRow);

                    prodOrderOperationRow.LoadFromDataRowWithAllProperties(opRow);
                    prodOrderOperationRow.Suppliers = lineRow.ProductionOrdersOperation.Suppliers;
                    prodOrderOperationRow.ResourceRequirements = lineRow.ProductionOrdersOperation.ResourceRequirements;
                    this.ProductionOrderOperations.Add(prodOrderOperationRow);
                }
            }
        }

        /// <summary>
        /// Finds the earliest start and the latest end over all allocations. When at least one
        /// supplier of any operation has a positive planned quantity, operation begin times and
        /// their lines' due times are also taken in. With no allocations and no such supplier, the
        /// start stays DateTime.MaxValue and the end stays DateTime.MinValue. Example: allocations
        /// from the 10th at 08:00 to the 12th at 16:00, plus an operation whose line is due on the
        /// 14th, give a range from the 10th at 08:00 to the 14th at that due time, provided some
        /// supplier plans a quantity.
        /// </summary>
        private void CalculateStartAndEndDate(BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable resAllocs, int docEntry, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectList operations, out DateTime timeGraphStart, out DateTime timeGraphEnd)
        {
            // Calculate START- and END-dates for the gantt diagram
            timeGraphStart = DateTime.MaxValue;
            timeGraphEnd = DateTime.MinValue;

            // First, consider the resource allocations
            foreach (BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow ra in resAllocs)
            {
                if (timeGraphStart > BxCoreUtility.JoinDateTimeComposite(ra.DateFrom, ra.TimeFrom))
                    timeGraphStart = BxCoreUtility.JoinDateTimeComposite(ra.DateFrom, ra.TimeFrom);
                if (timeGraphEnd < BxCoreUtility.JoinDateTimeComposite(ra.DateTo, ra.TimeTo))
                    timeGraphEnd = BxCoreUtility.JoinDateTimeComposite(ra.DateTo, ra.TimeTo);
            }

            // Second, if there are deadlines, consider them for the gantt diagram start/end times.

            //optimization to store in bool if there are any deadlines, to avoid searching the query results forever to draw the diagram
            bool deadlinesExist = false;

            // The flag only decides whether the next loop runs; it does not limit which operations
            // that loop reads.
            foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow operRow in operations)
            {
                var supList = operRow.Suppliers;

                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supRow in supList)
                {
                    if (supRow.PlannedQuantity > 0.0m) deadlinesExist = true;
                }
            }
            
            if (deadlinesExist)
            {
                // if deadlines are existing, iterate over all operations and consider them.
                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow op in operations)
                {
                    // Throws when the operation has no matching order line, so every operation
                    // must have a line whose BxID equals its Code.
                    var prodOrderLine = GetProdOrderLineForOperation(op);

                    if (timeGraphStart > BxCoreUtility.JoinDateTimeComposite(op.BeginDate, op.BeginTime))
                        timeGraphStart = BxCoreUtility.JoinDateTimeComposite(op.BeginDate, op.BeginTime);
                    // The end uses the line's due time, the same end that the parent rows in
                    // InsertAllRows draw.
                    if (timeGraphEnd < BxCoreUtility.JoinDateTimeComposite(prodOrderLine.DueDate, prodOrderLine.DueTime))
                        timeGraphEnd = BxCoreUtility.JoinDateTimeComposite(prodOrderLine.DueDate, prodOrderLine.DueTime);
                }
            }
        }

        /// <summary>
        /// Builds a one-row report header table from the order, its product's name and the graph
        /// range. It throws with a localized message when the order is null or its item cannot be
        /// found, which stops the build in AddData.
        /// </summary>
        private BxPPSDataSets.BxPPSDataSet.ProductionOrderReportHeaderDataTable InitializeProductionOrderHeader(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, DateTime timeGraphStart, DateTime timeGraphEnd)
        {
            BxPPSDataSets.BxPPSDataSet.ProductionOrderReportHeaderDataTable prodOrderReportHeader = BxPPSDataSets.BxPPSDataSet.Me.NewProductionOrderReportHeaderDataTable();

            if (prodOrder == null)
            {
                throw new Exception(L.CannotLoadOrNoSuchProductionOrderDocNumFormat(Form.DocEntry.ToString()));
            }

            BxPPSDataSets.BxPPSDataSet.ProductionOrderReportHeaderRow report = prodOrderReportHeader.NewProductionOrderReportHeaderRow();
            report.DocNumberTrans = prodOrder.DocumentNumberSBO;
            report.BeginDateTrans = prodOrder.BeginDate;
            report.BeginTimeTrans = prodOrder.BeginTime;
            report.EndDateTrans   = prodOrder.DueDateSBO;
            report.EndTimeTrans   = prodOrder.DueTime;
            report.ProductCodeTrans = prodOrder.ItemNoSBO;

            var item = Form.App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(Form.App.DBConnectionParams, prodOrder.ItemNoSBO);
            if (item == null) throw new Exception(L.CannotFindProductItemInDatabaseFormat(prodOrder.ItemNoSBO));
            report.ProductNameTrans = item.ItemNameSBO;
            report.FirstDateOnGraphTrans = timeGraphStart;
            report.LastDateOnGraphTrans = timeGraphEnd;
            report.Code = report.Name = "1";

            prodOrderReportHeader.AddProductionOrderReportHeaderRow(report);
            return prodOrderReportHeader;
        }

        /// <summary>
        /// Adds one parent row per operation, in the lines' visual order. Under each parent it adds
        /// a child row for every outsourced supplier with a positive planned quantity and a child
        /// row for every resource allocation. Each line is a fresh report line row that only
        /// carries values into AddGanttRow or AddGanttRowBlack; the table it comes from is not
        /// kept.
        /// </summary>
        private void InsertAllRows(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectList operations)
        {
            BxPPSDataSets.BxPPSDataSet.ProductionOrderReportLineRow line;

            // For each operation (sorted by the visual order of the operation in the prod order) insert one diagram operation line,
            // including outsourced rows from the suppliers. Each of these operation rows will have subrows for each resource allocation and an empty black one.
            foreach (var oper in GetOperationsSortedByVisOrder(operations))
            {
                var prodOrderLine = GetProdOrderLineForOperation(oper);

                line = BxPPSDataSets.BxPPSDataSet.Me.NewProductionOrderReportLineDataTable().NewProductionOrderReportLineRow();

                // Visual order is zero-based, so the first line shows as 1.
                line.DocLineTrans = prodOrderLine.VisualOrderSBO + 1;
                line.OperationCodeTrans = oper.OperationCode;
                line.BeginDateTrans = BxCoreUtility.JoinDateTimeComposite(oper.BeginDate, oper.BeginTime);
                line.EndDateTrans = BxCoreUtility.JoinDateTimeComposite(prodOrderLine.DueDate, prodOrderLine.DueTime);
                line.QuantityTrans = prodOrderLine.PlannedQuantitySBO;

                // Calculate percentage finished for this operation by relating the operations ccompleted qty to its planned qty.
                var percentage_finished = oper.PlannedQuantity > 0 ? (oper.CompletedQuantity / oper.PlannedQuantity) : 0.0m;
                
                // Add the black operations bar in the gantt diagram...
                int parentItem = AddGanttRowBlack(line, percentage_finished, oper);
                
                // Add a row if the operation is an outsourced operation...
                if (oper.IsOutsourced)
                {
                    foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier in oper.Suppliers)
                    {
                        // Suppliers without a positive planned quantity get no row. This also
                        // keeps the line quantity above zero for the received-share division in
                        // AddGanttRow.
                        if (supplier.PlannedQuantity <= 0.0m) continue;

                        line = BxPPSDataSets.BxPPSDataSet.Me.NewProductionOrderReportLineDataTable().NewProductionOrderReportLineRow();

                        line.DocLineTrans = prodOrderLine.LineNumberSBO + 1;
                        line.OperationCodeTrans = oper.OperationCode;
                        line.ResourceCodeTrans = supplier.SupplierCode;
                        // otNone never reaches AddGanttRow's resource type switch, because
                        // outsourced rows choose their bar before that switch.
                        line.ResourceTypeTrans = BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.otNone;
                        line.BeginDateTrans = BxCoreUtility.JoinDateTimeComposite(oper.BeginDate, oper.BeginTime);
                        line.EndDateTrans = BxCoreUtility.JoinDateTimeComposite(prodOrderLine.DueDate, prodOrderLine.DueTime);
                        line.SafetyDurationTrans = 0.0m;
                        line.SetupDurationTrans = 0.0m;
                        line.JobDurationTrans = 0.0m;
                        line.TeardownDurationTrans = 0.0m;
                        line.UoMTrans = "";
                        line.QuantityTrans = supplier.PlannedQuantity;
                        line.StateTrans = "";
                        line.AllocIDTrans = "";
                        line.AllocAmountTrans = 0.0m;
                        line.AllocationTypeTrans = BxPPSDataSets.BxPPSDataSet.VVAllocationTypeEnum.atNone;

                        // The received quantity is the sum over all purchase order line extensions
                        // for this operation and supplier; for example, receipts of 5 and 10 give
                        // 15.
                        var purchaseOrderLineExtensions = Form.App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionsQueryByOperationBxIdAndSupplierCode(Form.App.DBConnectionParams, oper.Code, supplier.SupplierCode);

                        var receivedQuantity = 0.0m;

                        foreach (BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineExtensionRow extension in purchaseOrderLineExtensions)
                        {
                            receivedQuantity += extension.QuantityReceived;
                        }

                        // The operation's planned quantity is passed along so AddGanttRow can
                        // scale the bar to this supplier's share.
                        AddGanttRow(line, oper.PlannedQuantity, receivedQuantity, true, parentItem);
                    }
                }

                // Now add the resource allocs for this operation
                var resAllocs = GetResourceAllocationsByOperation(oper);

                // Read once per operation and applied to every allocation below.
                var timeUoM = Form.App.ServiceManager.ConfigService.DisplayTimeUoMDefault;

                foreach (BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow resAlloc in resAllocs)
                {
                    line = BxPPSDataSets.BxPPSDataSet.Me.NewProductionOrderReportLineDataTable().NewProductionOrderReportLineRow();

                    // First, convert the planned allocation times to the user's UoM.
                    resAlloc.ConvertedPlannedJobTrans      = Form.App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(resAlloc.PlannedJob     , timeUoM);
                    resAlloc.ConvertedPlannedSetupTrans    = Form.App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(resAlloc.PlannedSetup   , timeUoM);
                    resAlloc.ConvertedPlannedSafetyTrans   = Form.App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(resAlloc.PlannedSafety  , timeUoM);
                    resAlloc.ConvertedPlannedTeardownTrans = Form.App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(resAlloc.PlannedTeardown, timeUoM);
                    resAlloc.TimeUoMTrans                  = timeUoM;  // With this line, the UoM is set properly

                    // A zero-based line ID plus one, so the display starts at 1.
                    line.DocLineTrans = resAlloc.ProductionOrderDocLineID + 1;
                    line.OperationCodeTrans = oper.OperationCode;
                    line.ResourceCodeTrans = resAlloc.ResourceCodeTrans;
                    line.ResourceTypeTrans = resAlloc.ResourceType;
                    line.BeginDateTrans = BxCoreUtility.JoinDateTimeComposite(resAlloc.DateFrom, resAlloc.TimeFrom);
                    line.EndDateTrans = BxCoreUtility.JoinDateTimeComposite(resAlloc.DateTo, resAlloc.TimeTo);
                    line.SafetyDurationTrans = resAlloc.ConvertedPlannedSafetyTrans;
                    line.SetupDurationTrans = resAlloc.ConvertedPlannedSetupTrans;
                    line.JobDurationTrans = resAlloc.ConvertedPlannedJobTrans;
                    line.TeardownDurationTrans = resAlloc.ConvertedPlannedTeardownTrans;
                    line.UoMTrans = resAlloc.TimeUoMTrans;
                    line.QuantityTrans = resAlloc.PlannedQuantity;
                    // The state is shown as its localized description.
                    line.StateTrans = BxPPSDataSets.BxPPSDataSet.VVOperationResourceState.Me.DescriptionOf(
                            BxPPSDataSets.BxPPSDataSet.VVOperationResourceState.ToInt(resAlloc.OperationState));
                    line.AllocIDTrans = resAlloc.Code;
                    line.AllocationTypeTrans = resAlloc.AllocationType;
                    line.AllocAmountTrans = resAlloc.Amount;
                        
                    // With zero received and isOutsourced false, the bar keeps its full allocation
                    // span and no percentage is set.
                    AddGanttRow(line, oper.PlannedQuantity, 0, false, parentItem);
                }

            }
        }

        /// <summary>
        /// Adds one row with cell captions, a bar and a tooltip, and returns its item ID. A nonzero
        /// parentItem makes the row a child of that item; zero adds a top-level row. Outsourced
        /// rows show a quantity caption and the Outs bar cut to the supplier's share. Other rows
        /// show durations and pick an open or closed bar by resource type, throwing for any other
        /// type.
        /// </summary>
        private int AddGanttRow(BxPPSDataSets.BxPPSDataSet.ProductionOrderReportLineRow line, decimal operationPlannedQuantity, decimal totalOutsourcedReceivedQuantity, bool isOutsourced, int parentItem)
        {
            string str1 = Form.App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(line.BeginDateTrans);
            string str2 = Form.App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(line.EndDateTrans);
            int ItemID;

            if (parentItem != 0)
                ItemID = Form.Gantt.Items.InsertItem(parentItem, null, line.DocLineTrans);
            else
                ItemID = Form.Gantt.Items.AddItem(line.DocLineTrans);

            // Recorded for the initial expansion and for column sizing.
            ItemIDs.Add(ItemID);
            
            // Cells hold two lines split by \r\n, and single-line mode is turned off below so both
            // lines show. AdjustColumnSize splits on the same separator.
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_OPERATIONWORKCENTER, line.OperationCodeTrans + "\r\n" + line.ResourceCodeTrans);
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DATES, str1 + "\r\n" + str2);

            if (isOutsourced)
            {
                Form.Gantt.Items.set_CellCaption(ItemID, COLID_DURATIONSQUANTITIES,
                    L.Outsourced + "\r\n" +
                    Form.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(line.QuantityTrans, BxLib.BxNumberType.Quantity) + "  " +
                    line.StateTrans);
            }
            else
            {
                // The first line shows setup, then " + safety" only when safety is nonzero, then
                // job and teardown separated by "/", then the unit in brackets. With setup 0.5, no
                // safety, job 2, teardown 0.25 and the unit h, it reads 0.5/2/0.25 [h] in the
                // formatter's number style. The indented second line holds quantity and state.
                Form.Gantt.Items.set_CellCaption(ItemID, COLID_DURATIONSQUANTITIES,
                Form.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(line.SetupDurationTrans, BxLib.BxNumberType.Quantity) +
                (line.SafetyDurationTrans == 0.0m ? "" : " + " + Form.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(line.SafetyDurationTrans, BxLib.BxNumberType.Quantity)) + "/" +
                Form.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(line.JobDurationTrans, BxLib.BxNumberType.Quantity) + "/" +
                Form.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(line.TeardownDurationTrans, BxLib.BxNumberType.Quantity) + " [" + line.UoMTrans + "]" +
                "\r\n          " +
                Form.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(line.QuantityTrans, BxLib.BxNumberType.Quantity) + "  " +
                line.StateTrans);
            }

            Form.Gantt.Items.set_CellCaption(ItemID, COLID_ALLOCID, line.AllocIDTrans);

            Form.Gantt.Items.set_CellSingleLine(ItemID, COLID_OPERATIONWORKCENTER, false);
            Form.Gantt.Items.set_CellSingleLine(ItemID, COLID_DATES, false);
            Form.Gantt.Items.set_CellSingleLine(ItemID, COLID_DURATIONSQUANTITIES, false);

            string barShortcut;
            
            // Outsourced rows always use the Outs bar. Otherwise the resource type and the closed
            // flag choose one of eight allocation bars.
            if (isOutsourced)
                barShortcut = BAR_OUTSOURCED;
            else
            switch (line.ResourceTypeTrans)
            {
                case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.otWorkCenter:
                    barShortcut = line.IsAllocationClosed ? BAR_ALLOCATION_WORKCENTER_CLOSED : BAR_ALLOCATION_WORKCENTER;
                    break;
                case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.otEmployee:
                    barShortcut = line.IsAllocationClosed ? BAR_ALLOCATION_EMPLOYEE_CLOSED : BAR_ALLOCATION_EMPLOYEE;
                    break;
                case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.otTool:
                    barShortcut = line.IsAllocationClosed ? BAR_ALLOCATION_TOOL_CLOSED : BAR_ALLOCATION_TOOL;
                    break;
                case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.otConstraint:
                    barShortcut = line.IsAllocationClosed ? BAR_ALLOCATION_CONSTRAINT_CLOSED : BAR_ALLOCATION_CONSTRAINT;
                    break;
                default:
                    // Any other resource type, otNone included, stops the build with an exception.
                    throw new Exception(C.ExceptionUnhandledResourceType(line.ResourceTypeTrans.ToString()));
            }

            DateTime realEnd;

            // An outsourced bar covers the supplier's share of the operation's planned quantity,
            // applied to the row's span in whole seconds. Example: a span of 10 hours (36000 s)
            // with a supplier quantity of 30 out of 100 planned gives 10800 s, so the bar ends 3
            // hours after its begin.
            if (isOutsourced)
            {
                TimeSpan span = line.EndDateTrans - line.BeginDateTrans;
                TimeSpan realSpan = new TimeSpan(0, 0, 0, (int)(BxCoreUtility.DoubleToDecimal(span.TotalSeconds) * ((line.QuantityTrans / operationPlannedQuantity))));
                realEnd = line.BeginDateTrans.Add(realSpan);
            }
            else
                realEnd = line.EndDateTrans;

            Form.Gantt.Items.AddBar(ItemID, barShortcut, line.BeginDateTrans, realEnd, "", null);


            string toolTipText = "";

            if (isOutsourced)
            {
                toolTipText += L.SupplierCodeFromToFormat(line.ResourceCodeTrans, str1, str2);

                // The percent on the bar is received over the supplier's planned quantity; for
                // example, 15 received of 30 gives 0.5. That quantity is positive, because
                // InsertAllRows skips suppliers without one.
                Form.Gantt.Items.set_ItemBar(ItemID, "", EXGANTTLib.ItemBarPropertyEnum.exBarPercent, totalOutsourcedReceivedQuantity / line.QuantityTrans);
                Form.Gantt.Items.set_ItemBar(ItemID, "", EXGANTTLib.ItemBarPropertyEnum.exBarShowPercentCaption, true);
                Form.Gantt.Items.set_ItemBar(ItemID, "", EXGANTTLib.ItemBarPropertyEnum.exBarAlignPercentCaption, EXGANTTLib.AlignmentEnum.RightAlignment);
            }
            else
            {
                toolTipText += L.SequenceDiagramToolTipAllocationFormat(line.AllocIDTrans, line.StateTrans, line.ResourceCodeTrans, BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToInt(line.ResourceTypeTrans)), Form.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(line.AllocAmountTrans, BxLib.BxNumberType.AnyQuantity));
            }

            // The empty key matches the key given to AddBar above, so the tooltip goes to that
            // bar.
            Form.Gantt.Items.set_ItemBar(ItemID, "", EXGANTTLib.ItemBarPropertyEnum.exBarToolTip, toolTipText);

            return ItemID;
        }

        /// <summary>
        /// Adds the top-level operation row: the date cells, the operation code, and a summary bar
        /// from begin to due time showing the completion percentage. For a pinned operation with a
        /// pinned start date, it also adds a zero-length Deadline bar under the key pin at that
        /// start. Returns the item ID used as the parent of the operation's child rows.
        /// </summary>
        private int AddGanttRowBlack(BxPPSDataSets.BxPPSDataSet.ProductionOrderReportLineRow line, decimal percentageFinished, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow oper)
        {
            int ItemID = Form.Gantt.Items.AddItem(line.DocLineTrans);
            ItemIDs.Add(ItemID);

            string str1 = Form.App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(line.BeginDateTrans);
            string str2 = Form.App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(line.EndDateTrans);
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DATES, str1 + "\r\n" + str2);
            Form.Gantt.Items.set_CellSingleLine(ItemID, COLID_DATES, false);

            if (oper.IsPinned && !BxCoreUtility.IsNullDate(oper.PinnedStartDate))
            {
                // A missing pinned time counts as midnight of the pinned date.
                if (oper.PinnedStartTime.IsNull()) oper.PinnedStartTime = new BxTime(0, 0);
                var pinnedStartTime = BxCoreUtility.JoinDateTimeComposite(oper.PinnedStartDate, oper.PinnedStartTime);
                Form.Gantt.Items.AddBar(ItemID, "Deadline", pinnedStartTime, pinnedStartTime, "pin", null);
            }

            Form.Gantt.Items.set_CellCaption(ItemID, COLID_OPERATIONWORKCENTER, line.OperationCodeTrans);
            // Added under the empty key, which the bar properties below address; the pin bar has
            // its own key and is not affected.
            Form.Gantt.Items.AddBar(ItemID, BAR_OPERATIONSUMMARY, line.BeginDateTrans, line.EndDateTrans, "", null);

            string toolTipText = line.OperationCodeTrans;

            Form.Gantt.Items.set_ItemBar(ItemID, "", EXGANTTLib.ItemBarPropertyEnum.exBarToolTip, toolTipText);

            Form.Gantt.Items.set_ItemBar(ItemID, "", EXGANTTLib.ItemBarPropertyEnum.exBarPercent, percentageFinished);
            Form.Gantt.Items.set_ItemBar(ItemID, "", EXGANTTLib.ItemBarPropertyEnum.exBarShowPercentCaption, true);
            Form.Gantt.Items.set_ItemBar(ItemID, "", EXGANTTLib.ItemBarPropertyEnum.exBarAlignPercentCaption, EXGANTTLib.AlignmentEnum.RightAlignment);

            return ItemID;
        }

        /// <summary>
        /// Adds four top-level label/value rows with the order's document number, item, begin date
        /// and due date, placed in the dates and durations columns. These rows are not recorded in
        /// ItemIDs.
        /// </summary>
        private void AddHeaderRows(BxPPSDataSets.BxPPSDataSet.ProductionOrdersRow prodOrder)
        {
            int ItemID;

            ItemID = Form.Gantt.Items.AddItem("");
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DATES, BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn, false));
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DURATIONSQUANTITIES, prodOrder.DocumentNumberSBO);

            ItemID = Form.Gantt.Items.AddItem("");
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DATES, BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn, false));
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DURATIONSQUANTITIES, prodOrder.ItemNoSBO);

            ItemID = Form.Gantt.Items.AddItem("");
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DATES, BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.BeginDateColumn, false));
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DURATIONSQUANTITIES, Form.App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.BeginDate, prodOrder.BeginTime));

            ItemID = Form.Gantt.Items.AddItem("");
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DATES, BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn, false));
            Form.Gantt.Items.set_CellCaption(ItemID, COLID_DURATIONSQUANTITIES, Form.App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.DueDateSBO, prodOrder.DueTime));
        }

        /// <summary>
        /// Adjust columns to their biggest text
        /// </summary>
        private int AdjustColumnSize(string colID)
        {
            // The width is the widest text measured with Font, plus one pixel. It covers the
            // header lines, split at <br>, and the cell lines of every recorded row, split at
            // \r\n. Example: header lines of 70 and 95 pixels and cell lines up to 120 give 121.
            // Rows with no caption in this column are skipped.
            EXGANTTLib.Column col = Form.Gantt.Columns[colID];
            // An unknown column key throws with a localized message.
            if (col == null) throw new Exception(L.UnknownColIDFormat(colID));

            int maxLength = int.MinValue;
            
            string[] strs = col.HTMLCaption.Split(new string[] {"<br>"}, StringSplitOptions.RemoveEmptyEntries);

            foreach (string str in strs)
            {
                Size textSize = TextRenderer.MeasureText(str, Font);
                if (textSize.Width > maxLength) maxLength = textSize.Width;
            }

            foreach (var itemID in ItemIDs)
            {
                var cellObject = Form.Gantt.Items.get_CellCaption(itemID, colID);

                if (cellObject == null)
                    continue;

                string cell = cellObject.ToString();
                string[] cellStrs = cell.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var str in cellStrs)
                {
                    Size cellSize = TextRenderer.MeasureText(str, Font);
                    if (cellSize.Width > maxLength) maxLength = cellSize.Width;
                }
            }

            maxLength++;
            col.Width = maxLength;

            return maxLength;
        }

        #region Helper Methods

        /// <summary>
        /// Searches the order lines in turn for the one whose BxID equals the operation's Code. It
        /// throws when none matches, so it never returns null.
        /// </summary>
        private BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow GetProdOrderLineForOperation(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow operRow)
        {
            foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow prodOrderLine in ProductionOrder.ProductionOrders_Lines)
                if (prodOrderLine.BxID == operRow.Code) return prodOrderLine;

            throw new Exception("Cannot find line for Operation BXID=" + operRow.Code);
        }

        /// <summary>
        /// Sort key for an operation: its line's zero-based visual order.
        /// </summary>
        private int GetVisualOrderForProdOrderOper(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow x)
        {
            var line = GetProdOrderLineForOperation(x);
            if (line != null) return line.VisualOrderSBO;
            return -1;
        }

        private int OperationLineSorterByVisOrder(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow x, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow y)
        {
            return GetVisualOrderForProdOrderOper(x).CompareTo(GetVisualOrderForProdOrderOper(y));
        }

        /// <summary>
        /// Copies the operations into a new list and sorts that list, leaving the passed collection
        /// in its own order. List.Sort is not stable, so operations with equal visual order can
        /// come out in any order.
        /// </summary>
        private List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow> GetOperationsSortedByVisOrder(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectList operations)
        {
            List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow> ret = new List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow>();
            foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow o in operations) ret.Add(o);

            ret.Sort(OperationLineSorterByVisOrder);

            return ret;
        }

        /// <summary>
        /// Orders allocations by begin date and time, then by the resource type's integer value,
        /// then by resource code. For example, two allocations that start together and have the
        /// same type are ordered by their codes.
        /// </summary>
        private int ResourceAllocComparerSortByBeginDateTimeAndResourceTypeAndResourceCode(BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow x, BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow y)
        {
            DateTime xBeg = BxCoreUtility.JoinDateTimeComposite(x.DateFrom, x.TimeFrom);
            DateTime yBeg = BxCoreUtility.JoinDateTimeComposite(y.DateFrom, y.TimeFrom);

            if (xBeg == yBeg)
            {
                int xType = BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToInt(x.ResourceType);
                int yType = BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToInt(y.ResourceType);

                if (xType == yType)
                {
                    return x.ResourceCodeTrans.CompareTo(y.ResourceCodeTrans);
                }
                else
                {
                    // Sort By Type
                    return xType.CompareTo(yType);
                }
            }

            // Sort By Date
            return xBeg.CompareTo(yBeg);
        }

        /// <summary>
        /// Collects this operation's allocations by matching ProductionOrderOperationID to the
        /// operation's Code and sorts them. It then imports them in that order into a new table, so
        /// later writes to these rows leave the rows in Allocations unchanged.
        /// </summary>
        private BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable GetResourceAllocationsByOperation(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow op)
        {
            List<BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow> _list = new List<BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow>();

            BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable ret = BxPPSDataSets.BxPPSDataSet.Me.NewResourceAllocationDataTable();
            foreach (BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow ra in Allocations)
            {
                if (ra.ProductionOrderOperationID == op.Code)
                    _list.Add(ra);
            }

            // Sort the list
            _list.Sort(ResourceAllocComparerSortByBeginDateTimeAndResourceTypeAndResourceCode);
            
            // Create a new table with the sorted list
            foreach (BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow ra in _list)
            {
                ret.ImportRow(ra);
            }

            return ret;
        }
        #endregion

        /// <summary>
        /// Builds an HTML-style caption: the company name, bold and underlined at twice the chart
        /// font size, followed by the order number, product, begin date and due date. It then
        /// previews the Gantt control in landscape, centered, with that caption on top. It relies
        /// on ProductionOrder and Font, both set during construction.
        /// </summary>
        public void Print()
        {
            string str =
                    "<br><br><b><u><font " + Font.Name + ";" + (Font.Size * 2).ToString() + ">" +
                        Form.App.DICompany.CompanyName + "</font></u></b><br>" +
                        L.ProductionOrder + ":\t" + ProductionOrder.DocumentNumberSBO.ToString() + "<br>"+
                        L.Product + ":\t\t" + ProductionOrder.ItemNoSBO + "<br>" +
                        L.BeginDate + ":\t\t" + Form.App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(ProductionOrder.BeginDate, ProductionOrder.BeginTime) + "<br>" +
                        L.DueDate + ":\t\t" + Form.App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(ProductionOrder.DueDateSBO, ProductionOrder.DueTime)
                    ;

            Form.Print.Caption = str;
            Form.Print.Font.Name = Font.Name;
            Form.Print.Font.Size = Convert.ToDecimal(Font.Size);
            Form.Print.CaptionPosition = EXPRINTLib.PositionEnum.exTop;
            Form.Print.CaptionAlignment = EXPRINTLib.AlignmentEnum.LeftAlignment;
            Form.Print.PageOrientation = EXPRINTLib.PageOrientationEnum.exLandscape;
            Form.Print.set_Settings(EXPRINTLib.FieldsEnum.exCenter, 1);

            int maxWidth = (int)Form.Print.get_Settings(EXPRINTLib.FieldsEnum.exMaxProportionalWidth);
            int minHeight = TextRenderer.MeasureText("Hello world!", Font).Height*4*20;
            
            // The Gantt control is the object handed to the print component for the preview.
            Form.Print.PrintExt = Form.Gantt;

            Form.Print.Preview();
        }

        /// <summary>
        /// Works as a toggle over rows that have children. If any such row is collapsed, all of
        /// them are expanded; only when all are already expanded are they all collapsed. Example:
        /// three parent rows, one of them collapsed, end with all three expanded.
        /// </summary>
        public void ExpandOrCollapseAll()
        {
            bool expandOrCollapse = true;

            foreach (int ItemID in Form.Gantt.Items)
            {
                var child = Form.Gantt.Items.get_ItemChild(ItemID);
                // The first collapsed parent decides the outcome, so the scan stops there.
                if (child != 0 && !Form.Gantt.Items.get_ExpandItem(ItemID))
                {
                    expandOrCollapse = false;
                    break;
                }
            }

            foreach (int ItemID in Form.Gantt.Items)
            {
                var child = Form.Gantt.Items.get_ItemChild(ItemID);
                // Rows without children are left as they are.
                if (child != 0) Form.Gantt.Items.set_ExpandItem(ItemID, !expandOrCollapse);
            }
        }
    }
}
