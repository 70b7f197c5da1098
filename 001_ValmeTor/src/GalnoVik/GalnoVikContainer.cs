/*
 * Builds and drives the job scheduling panel. Initialize loads the options, creates GalnoVikData,
 * builds the tool bar and strips, loads the data, and then calls RebuildRecords. RebuildRecords
 * turns the data set's work centers, tools, employees, capacity segments and allocations into
 * resource, shift and operation records, then lays out the strips. All strips share one time axis:
 * MinutePerPixel maps minutes to pixels, and the horizontal scroll bar's value is the pixel offset
 * of the left edge from the first shown day. Move commands write relocations into the current undo
 * state and commit it; ApplyRelocations pins the moved operations, reallocates their orders and
 * reloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BxLib;
using BxLib.CustomControls;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using ValmeTor.BusinessServiceFramework.MRP;
using static BxPPSDataSets.BxPPSDataSet;

namespace GalnoVik
{
    /// <summary>
    /// The job scheduling control panel: a tool bar, the time line and one strip per resource
    /// kind (work centers, tools, employees), all on one horizontal time axis scrolled by
    /// TimeLineScrollBar. The shifts (capacity segments) and operations (allocations) come from
    /// GalnoVikData; moves made on the strips (drag and drop, the work center menu: align, push,
    /// swap, move) are kept as relocations in the undo states until Apply, which reallocates the
    /// moved production orders with the moved operations pinned at their new begin on their new
    /// work center, and reloads.
    /// </summary>
    public class GalnoVikContainer : TxUserControl
    {
        private readonly ToolStrip myToolBar = new ToolStrip();
        private ToolStripButton myUndoButton;
        private ToolStripButton myRedoButton;
        private ToolStripButton myApplyButton;
        private ToolStripComboBox myTimeScaleCombo;
        private ToolStripComboBox myMTOCombo;
        /// <summary>
        /// List order is stacking order: the time line first, then work centers, tools and
        /// employees. ResizeComponents places the strips from top to bottom in this order.
        /// </summary>
        private readonly List<GalnoVikStrip> myStrips = new List<GalnoVikStrip>();
        private GalnoVikTimeLineStrip myTimeLineStrip;
        /// <summary>
        /// Hour is the starting scale: 3 minutes per pixel, so one hour spans 20 pixels.
        /// </summary>
        private GalnoVikTimeScale myTimeScale = GalnoVikTimeScale.Hour;
        /// <summary>
        /// Created on the first read of Formatter and kept for later reads.
        /// </summary>
        private BxSBOValueFormaterService myFormatter;

        public GalnoVikContainer()
        {
        }

        public GalnoVikContainer(BxApplication app, BxFormUI parentForm)
            : base(app, parentForm)
        {
        }

        /// <summary>
        /// Hides the base App with the add-on's application type. The cast throws if the panel was
        /// built with an application of another type.
        /// </summary>
        public new ValmeTor.ValmeTor App
        {
            get { return (ValmeTor.ValmeTor)base.App; }
        }

        public GalnoVikData Data { get; private set; }
        public GalnoVikOptions Options { get; private set; }
        public GalnoVikLayoutState LayoutState { get; private set; }
        public TxHScrollBar TimeLineScrollBar { get; private set; }
        /// <summary>The MTO scenario whose operations are highlighted and linked by arrows ("" or null: none).</summary>
        public string SelectedMTOScenario { get; set; }
        /// <summary>False while a strip sets its own height (zoom to fit): the container then leaves the layout alone.</summary>
        public bool IsHandleResizeEvent { get; set; }

        public BxSBOValueFormaterService Formatter
        {
            get
            {
                if (myFormatter == null)
                    myFormatter = App.ServiceManager.OpenBxSBOValueFormater();
                return myFormatter;
            }
        }

        public GalnoVikTimeScale TimeScale
        {
            get { return myTimeScale; }
            set
            {
                // The time at the left edge stays where it is.
                DateTime left = myTimeLineStrip == null ? BxCoreUtility.NULL_Date : LayoutState.DateFrom;
                myTimeScale = value;
                RecalculateTimeLineScrollBar();
                // Example with every day shown: switching from Hour to Day with the third shown
                // day at the left moves the scroll value from 2*1440/3 = 960 to 2*1440/12 = 240,
                // which keeps that day at the left.
                if (!BxCoreUtility.IsEmpty(left))
                    ScrollTo(left);
                InvalidateStrips();
            }
        }

        /// <summary>Minutes of one pixel of the time axis at the current time scale.</summary>
        public double MinutePerPixel
        {
            get
            {
                // Pixels per day follow from 1440 / minutes per pixel: Day gives 120, Hour 480,
                // Minutes20 1440 and Minutes5 5760. Any scale not listed gets 0.05, which is 28800
                // pixels a day.
                switch (myTimeScale)
                {
                    case GalnoVikTimeScale.Day: return 12.0;
                    case GalnoVikTimeScale.Hour: return 3.0;
                    case GalnoVikTimeScale.HalfAnHour: return 1.5;
                    case GalnoVikTimeScale.Minutes20: return 1.0;
                    case GalnoVikTimeScale.Minutes15: return 0.75;
                    case GalnoVikTimeScale.Minutes10: return 0.5;
                    case GalnoVikTimeScale.Minutes5: return 0.25;
                    default: return 0.05;
                }
            }
        }

        /// <summary>What the time line shows per day: the date, the shifts, or the hours.</summary>
        public GalnoVikTimePeriod TimePeriod
        {
            get
            {
                switch (myTimeScale)
                {
                    case GalnoVikTimeScale.Day: return GalnoVikTimePeriod.Daily;
                    case GalnoVikTimeScale.Hour: return GalnoVikTimePeriod.PerShift;
                    default: return GalnoVikTimePeriod.Hourly;
                }
            }
        }

        public string TimePeriodString
        {
            get
            {
                switch (TimePeriod)
                {
                    case GalnoVikTimePeriod.Daily: return L.Day;
                    case GalnoVikTimePeriod.Hourly: return L.Hours;
                    default: return ObneTecLocalization.L.PerShift;
                }
            }
        }

        public Color GetColorByType(TxColorType colorType)
        {
            return TxColors.GetColor(TxColorSkin.Royale, colorType);
        }

        /// <summary>The strip kind that shows a resource type of the data set.</summary>
        public static GalnoVikResourceType GetGanttResourceType(VVOperationResourceTypeEnum resourceType)
        {
            // A group and its single kind share one strip, and devices go on the tool strip. Every
            // other resource type maps to Constraint, for which EnsureRecord makes no record, so
            // such segments are dropped.
            switch (resourceType)
            {
                case VVOperationResourceTypeEnum.WorkCenter:
                case VVOperationResourceTypeEnum.WorkCenterGroup:
                    return GalnoVikResourceType.WorkCenter;
                case VVOperationResourceTypeEnum.Employee:
                case VVOperationResourceTypeEnum.EmployeeGroup:
                    return GalnoVikResourceType.Employee;
                case VVOperationResourceTypeEnum.Tool:
                case VVOperationResourceTypeEnum.ToolGroup:
                case VVOperationResourceTypeEnum.Device:
                    return GalnoVikResourceType.Tools;
                default:
                    return GalnoVikResourceType.Constraint;
            }
        }

        #region Building

        /// <summary>Loads the panel for a GalnoVikParameters (null: released orders of the next 30 days).</summary>
        public override void Initialize(object param)
        {
            // ResizeComponents does nothing while this flag is false, so it is set before any
            // strip or data exists.
            IsHandleResizeEvent = true;
            Options = GalnoVikOptions.LoadFromString(App.ServiceManager.ConfigService.JobSchedulingControlPanelOptions);
            LayoutState = new GalnoVikLayoutState();
            Data = new GalnoVikData();
            // Data must exist before BuildControls, since the undo, redo and apply handlers read
            // its UndoHandler. The controls must exist before RebuildRecords, which fills the MTO
            // combo and sizes the scroll bar. A param that is not a GalnoVikParameters reaches
            // LoadData as null through the as cast.
            Data.Initialize(App);
            BuildControls();
            Data.LoadData(param as GalnoVikParameters);
            RebuildRecords();
        }

        private void BuildControls()
        {
            SuspendLayout();
            myToolBar.Dock = DockStyle.Top;
            myToolBar.GripStyle = ToolStripGripStyle.Hidden;
            myToolBar.Items.Add(new ToolStripButton(L.Parameters, null, (s, e) => OnParameters()));
            myToolBar.Items.Add(new ToolStripButton(L.Filters, null, (s, e) => OnFilters()));
            myToolBar.Items.Add(new ToolStripButton(L.Refresh, null, (s, e) => Reload()));
            myToolBar.Items.Add(new ToolStripSeparator());
            myUndoButton = new ToolStripButton(L.Undo, null, (s, e) => { Data.UndoHandler.Undo(); SetButtonStates(); });
            myRedoButton = new ToolStripButton("\u21B7", null, (s, e) => { Data.UndoHandler.Redo(); SetButtonStates(); });
            myApplyButton = new ToolStripButton(L.Apply, null, (s, e) => ApplyRelocations());
            myToolBar.Items.Add(myUndoButton);
            myToolBar.Items.Add(myRedoButton);
            myToolBar.Items.Add(myApplyButton);
            myToolBar.Items.Add(new ToolStripSeparator());
            myTimeScaleCombo = new ToolStripComboBox();
            myTimeScaleCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (GalnoVikTimeScale scale in Enum.GetValues(typeof(GalnoVikTimeScale)))
                myTimeScaleCombo.Items.Add(scale);
            // The selection is set before the change handler below is attached. Building the combo
            // therefore does not run the TimeScale setter, which needs loaded data.
            myTimeScaleCombo.SelectedItem = myTimeScale;
            myTimeScaleCombo.SelectedIndexChanged += (s, e) => TimeScale = (GalnoVikTimeScale)myTimeScaleCombo.SelectedItem;
            myToolBar.Items.Add(myTimeScaleCombo);
            myToolBar.Items.Add(new ToolStripLabel(L.MTOScenario));
            myMTOCombo = new ToolStripComboBox();
            myMTOCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            // Index 0 is the blank entry that RebuildRecords puts first, meaning no scenario. Any
            // other entry is a scenario code.
            myMTOCombo.SelectedIndexChanged += (s, e) => { SelectedMTOScenario = myMTOCombo.SelectedIndex <= 0 ? null : (string)myMTOCombo.SelectedItem; InvalidateStrips(); };
            myToolBar.Items.Add(myMTOCombo);

            TimeLineScrollBar = new TxHScrollBar();
            // Every scroll step repaints all strips, which read the new offset while drawing.
            TimeLineScrollBar.ValueChanged += (s, e) => InvalidateStrips();

            myTimeLineStrip = new GalnoVikTimeLineStrip();
            myStrips.Add(myTimeLineStrip);
            myStrips.Add(new GalnoVikWorkCenterStrip());
            myStrips.Add(new GalnoVikToolStrip());
            myStrips.Add(new GalnoVikEmployeeStrip());
            // Every strip knows the panel before any is added: adding one shows it, and a shown
            // resource strip resizes all of them.
            foreach (GalnoVikStrip strip in myStrips)
                strip.ParentGantt = this;
            foreach (GalnoVikStrip strip in myStrips)
                Controls.Add(strip);
            // The tool bar docks to the top. The strips and the scroll bar are not docked;
            // ResizeComponents places them by hand below the tool bar's height.
            Controls.Add(TimeLineScrollBar);
            Controls.Add(myToolBar);
            ResumeLayout(false);
        }

        /// <summary>Turns the loaded data set into the resource, shift and operation records and redraws.</summary>
        private void RebuildRecords()
        {
            Data.InitializeData();
            // When the load gave no data set, no records are filled, but the coordinate pass, the
            // sort and the layout still run.
            if (Data.DataSet != null)
                FillRecords(Data.DataSet);
            Data.CalculateTimeCoords(false);
            Data.SortResourcesByFirstAllocatedDate();

            // The scenario list is rebuilt from the new data. A selected scenario that no longer
            // exists is dropped, so the combo falls back to the blank entry instead of an item it
            // does not hold.
            myMTOCombo.Items.Clear();
            myMTOCombo.Items.Add("");
            foreach (string scenario in Data.MTOScenarios.Keys)
                myMTOCombo.Items.Add(scenario);
            if (!BxCoreUtility.IsEmpty(SelectedMTOScenario) && !Data.MTOScenarios.ContainsKey(SelectedMTOScenario))
                SelectedMTOScenario = null;
            myMTOCombo.SelectedItem = SelectedMTOScenario ?? "";

            RecalculateTimeLineScrollBar();
            // RestoreState is set by Reload. The view then scrolls back to the stored left day,
            // and the flag is cleared at the end, so a rebuild after the parameters form keeps the
            // scroll bar's current value instead.
            if (LayoutState.RestoreState)
                ScrollTo(LayoutState.DateFrom);
            ResizeComponents();
            SetButtonStates();
            LayoutState.RestoreState = false;
        }

        private void FillRecords(BxPPSDataSet ds)
        {
            // A duplicate code keeps its first row. The expanded flag comes from the layout state,
            // so rows opened before a reload stay open.
            foreach (WorkCenterRow row in ds.WorkCenter)
            {
                string code = Text(row, ds.WorkCenter.CodeColumn);
                if (Data.WorkCenterRecords.ContainsKey(code))
                    continue;
                // A null IsUnlimited counts as a limited work center.
                GalnoVikWorkCenterRecord record = new GalnoVikWorkCenterRecord(code, Text(row, ds.WorkCenter.NameColumn), !row.IsNull(ds.WorkCenter.IsUnlimitedColumn) && row.IsUnlimited);
                record.IsExpanded = LayoutState.WorkCenterLayoutState.ExpandedResources.Contains(code);
                Data.AddWorkCenterRecord(record);
            }
            foreach (ToolRow row in ds.Tool)
                if (!Data.ToolRecords.ContainsKey(row.Code))
                    Data.AddToolCenterRecord(new GalnoVikToolRecord(row.Code, Text(row, ds.Tool.NameColumn)));
            foreach (EmpResourceRow row in ds.EmpResource)
                if (!Data.EmployeeRecords.ContainsKey(row.Code))
                    Data.AddEmployeeRecord(new GalnoVikEmployeeRecord(row.Code, Text(row, ds.EmpResource.NameColumn)));

            // A per-call cache, so each production order is read once however many allocations
            // point at it.
            Dictionary<int, ProductionOrdersRow> orders = new Dictionary<int, ProductionOrdersRow>();
            Dictionary<string, ResourceAllocationRow> allocations = new Dictionary<string, ResourceAllocationRow>();
            // If two allocations share a code, the later one replaces the earlier in this lookup.
            foreach (ResourceAllocationRow allocation in ds.ResourceAllocation)
                allocations[allocation.Code] = allocation;

            // Segments of an unlimited work center that cover the same time are parallel
            // allocations: they become one shift with a sub-shift per operation.
            Dictionary<string, List<ResourceCapacitySegmentRow>> unlimited = new Dictionary<string, List<ResourceCapacitySegmentRow>>();
            foreach (ResourceCapacitySegmentRow segment in ds.ResourceCapacitySegment)
            {
                GalnoVikResourceType type = GetGanttResourceType(segment.ResourceType);
                string resource = ResourceCode(segment, ds.ResourceCapacitySegment, type);
                // Segments of constraints, or with a blank resource code, are skipped together
                // with their allocations.
                if (!EnsureRecord(type, resource, segment))
                    continue;
                ResourceAllocationRow allocation = null;
                string allocationCode = Text(segment, ds.ResourceCapacitySegment.ResourceAllocationCodeColumn);
                if (allocationCode != "")
                    allocations.TryGetValue(allocationCode, out allocation);
                // The operation is registered before the unlimited check, so operations on
                // unlimited work centers also get records.
                string operationID = allocation == null ? null : AddOperation(ds, allocation, resource, type, orders);
                if (type == GalnoVikResourceType.WorkCenter && Data.WorkCenterRecords[resource].IsUnlimited)
                {
                    // Example: work center WC1 with begin ticks T1 and end ticks T2 gives the key
                    // WC1|T1|T2. Only segments on the same work center with exactly equal begin
                    // and end fall into one group.
                    string key = resource + "|" + SegmentBegin(segment).Ticks + "|" + SegmentEnd(segment).Ticks;
                    List<ResourceCapacitySegmentRow> group;
                    if (!unlimited.TryGetValue(key, out group))
                        unlimited.Add(key, group = new List<ResourceCapacitySegmentRow>());
                    group.Add(segment);
                    continue;
                }
                // On a limited resource each segment becomes its own shift, carrying its operation
                // ID, or null when it has no operation.
                Data.AddShiftRecord(resource, type, new GalnoVikShiftRecord(segment.Code, GetShiftState(segment, allocation),
                    SegmentBegin(segment), SegmentEnd(segment), operationID));
            }

            foreach (List<ResourceCapacitySegmentRow> group in unlimited.Values)
            {
                // The first segment of a group supplies the code, begin, end and overtime flag of
                // the combined shift.
                ResourceCapacitySegmentRow first = group[0];
                List<int> docNums = new List<int>();
                List<string> operationIDs = new List<string>();
                List<GalnoVikShiftState> states = new List<GalnoVikShiftState>();
                List<DateTime> froms = new List<DateTime>(), tos = new List<DateTime>();
                foreach (ResourceCapacitySegmentRow segment in group)
                {
                    ResourceAllocationRow allocation;
                    string allocationCode = Text(segment, ds.ResourceCapacitySegment.ResourceAllocationCodeColumn);
                    // A segment without an allocation, or whose allocation has no operation, adds
                    // nothing. The five arrays therefore stay aligned index by index, one entry
                    // per operation.
                    if (allocationCode == "" || !allocations.TryGetValue(allocationCode, out allocation)
                        || Text(allocation, ds.ResourceAllocation.ProductionOrderOperationIDColumn) == "")
                        continue;
                    docNums.Add(allocation.ProductionOrderDocNum);
                    operationIDs.Add(allocation.ProductionOrderOperationID);
                    states.Add(GetShiftState(segment, allocation));
                    // Each sub-shift is clipped to the overlap of its segment and its allocation.
                    // Example: segment 08:00-16:00 with allocation 10:00-18:00 gives 10:00-16:00.
                    froms.Add(Max(SegmentBegin(segment), AllocationBegin(allocation)));
                    tos.Add(Min(SegmentEnd(segment), AllocationEnd(allocation)));
                }
                // Two or more operations give a multi-allocated state, the extra one when the
                // first segment is overtime. One operation keeps that operation's own state. None
                // gives the first segment's closed or empty state.
                GalnoVikShiftState state = operationIDs.Count > 1 ? (first.IsOvertime ? GalnoVikShiftState.ExtraMultiAllocated : GalnoVikShiftState.NormalMultiAllocated)
                    : operationIDs.Count == 1 ? states[0] : GetShiftState(first, null);
                Data.AddShiftRecord(first.WorkCenterCode, GalnoVikResourceType.WorkCenter, new GalnoVikShiftRecord(first.Code, state,
                    SegmentBegin(first), SegmentEnd(first), docNums.ToArray(), operationIDs.ToArray(), states.ToArray(), froms.ToArray(), tos.ToArray()));
            }
        }

        /// <summary>
        /// Makes the record of a segment's resource when the data set has no row for it (a
        /// simulation data set holds only segments); false for constraints and blank codes.
        /// </summary>
        private bool EnsureRecord(GalnoVikResourceType type, string code, ResourceCapacitySegmentRow segment)
        {
            if (code == "")
                return false;
            switch (type)
            {
                case GalnoVikResourceType.WorkCenter:
                    if (!Data.WorkCenterRecords.ContainsKey(code))
                    {
                        // The name comes from the translated work center name and falls back to
                        // the code when that is null or blank.
                        GalnoVikWorkCenterRecord record = new GalnoVikWorkCenterRecord(code, Text(segment, segment.Table.Columns["WorkCenterNameTrans"], segment.Table.Columns["WorkCenterCode"]),
                            !segment.IsNull("IsUnlimited") && segment.IsUnlimited);
                        record.IsExpanded = LayoutState.WorkCenterLayoutState.ExpandedResources.Contains(code);
                        Data.AddWorkCenterRecord(record);
                    }
                    return true;
                case GalnoVikResourceType.Tools:
                    if (!Data.ToolRecords.ContainsKey(code))
                        Data.AddToolCenterRecord(new GalnoVikToolRecord(code, code));
                    return true;
                case GalnoVikResourceType.Employee:
                    if (!Data.EmployeeRecords.ContainsKey(code))
                        Data.AddEmployeeRecord(new GalnoVikEmployeeRecord(code, code));
                    return true;
                default:
                    return false;
            }
        }

        private static string ResourceCode(ResourceCapacitySegmentRow segment, ResourceCapacitySegmentDataTable table, GalnoVikResourceType type)
        {
            switch (type)
            {
                case GalnoVikResourceType.WorkCenter: return Text(segment, table.WorkCenterCodeColumn);
                case GalnoVikResourceType.Tools: return Text(segment, table.ToolCodeColumn);
                case GalnoVikResourceType.Employee: return Text(segment, table.EmployeeResCodeColumn);
                default: return "";
            }
        }

        /// <summary>Registers the operation of an allocation of a production order operation; returns its ID (null: no operation).</summary>
        private string AddOperation(BxPPSDataSet ds, ResourceAllocationRow allocation, string resource, GalnoVikResourceType type, Dictionary<int, ProductionOrdersRow> orders)
        {
            ResourceAllocationDataTable t = ds.ResourceAllocation;
            string id = Text(allocation, t.ProductionOrderOperationIDColumn);
            // An allocation without a production order operation ID gets no operation record, and
            // its shift carries no operation.
            if (id == "")
                return null;
            GalnoVikIResourceRecord record = type == GalnoVikResourceType.WorkCenter ? (GalnoVikIResourceRecord)Data.WorkCenterRecords[resource]
                : type == GalnoVikResourceType.Tools ? Data.ToolRecords[resource] : (GalnoVikIResourceRecord)Data.EmployeeRecords[resource];
            // Each operation is registered once per resource. Later segments of the same operation
            // on that resource only return its ID.
            if (record.Operations.Contains(id))
                return id;
            int docEntry = allocation.IsNull(t.ProductionOrderDocEntryColumn) ? 0 : allocation.ProductionOrderDocEntry;
            ProductionOrdersRow order = null;
            // Orders are read only for positive DocEntries. For zero or negative ones, the due
            // date stays MIN_Date and the MTO scenario and custom code stay null.
            if (docEntry > 0 && !orders.TryGetValue(docEntry, out order))
                orders.Add(docEntry, order = App.BusinessTransactions.ProductionOrder_GetByDocEntry(App.DBConnectionParams, docEntry));
            DateTime dueDate = BxCoreUtility.MIN_Date;
            string mto = null, customCode = null;
            if (order != null)
            {
                ProductionOrdersDataTable ot = (ProductionOrdersDataTable)order.Table;
                if (!order.IsNull(ot.DueDateSBOColumn))
                    dueDate = BxCoreUtility.JoinDateTimeComposite(order.DueDateSBO, order.IsNull(ot.DueTimeColumn) ? null : order.DueTime);
                mto = Text(order, ot.MTOScenarioColumn);
                customCode = Text(order, ot.CustomCodeColumn);
            }
            // an operation split over several allocations (of its resource type) is one record: their quantities, from the first one's begin to the last one's end
            List<ResourceAllocationRow> parts = ds.ResourceAllocation.Cast<ResourceAllocationRow>().Where(a => Text(a, t.ProductionOrderOperationIDColumn) == id && a.ResourceType == allocation.ResourceType).ToList();
            // Example: two parts planned at 40 and 60 give a planned quantity of 100, spanning
            // from the earlier part's begin to the later part's end. The completed quantity is
            // read from the allocation passed in only.
            decimal planned = parts.Sum(a => a.IsNull(t.PlannedQuantityColumn) ? 0m : a.PlannedQuantity);
            decimal completed = allocation.IsNull(t.BookedCompletedQuantityColumn) ? 0m : allocation.BookedCompletedQuantity;
            DateTime from = parts.Min(a => AllocationBegin(a)), to = parts.Max(a => AllocationEnd(a));
            GalnoVikOperationRecord operation;
            // An operation already known from another resource is reused as is, so its texts,
            // quantities and times come from the first resource it was met on.
            if (!Data.Operations.TryGetValue(id, out operation))
                operation = new GalnoVikOperationRecord(id, Text(allocation, t.OperationCodeTransColumn), Text(allocation, t.OperationNameTransColumn, t.NameColumn),
                    Text(allocation, t.MainProductNameTransColumn), Text(allocation, t.MainProductCodeTransColumn),
                    allocation.IsNull(t.ProductionOrderDocNumColumn) ? 0 : allocation.ProductionOrderDocNum, docEntry,
                    !allocation.IsNull(t.IsManualColumn) && allocation.IsManual, false, planned, completed, planned,
                    null, mto, customCode, dueDate, from, to, from, to);
            Data.AddOperationRecord(resource, type, operation);
            // Only operations with an MTO scenario are checked against that scenario, using the
            // record's own allocation span.
            if (!BxCoreUtility.IsEmpty(operation.MTOScenarioCode))
                Data.MTOScenarios[operation.MTOScenarioCode].CheckOperation(resource, operation, operation.AllocationFrom, operation.AllocationTo);
            return id;
        }

        /// <summary>
        /// The states are checked in order: closed, then no allocation, unavailability, virtual
        /// order (negative DocEntry), recommended segment, planned allocation, and released
        /// otherwise. Each state has a normal and an extra variant; extra means the segment is
        /// overtime.
        /// </summary>
        private static GalnoVikShiftState GetShiftState(ResourceCapacitySegmentRow segment, ResourceAllocationRow allocation)
        {
            bool extra = !segment.IsNull("IsOvertime") && segment.IsOvertime;
            if (!segment.IsNull("IsClosed") && segment.IsClosed)
                return extra ? GalnoVikShiftState.ExtraClosed : GalnoVikShiftState.NormalClosed;
            if (allocation == null)
                return extra ? GalnoVikShiftState.ExtraEmpty : GalnoVikShiftState.NormalEmpty;
            switch (allocation.AllocationType)
            {
                case VVAllocationTypeEnum.IsUnavailability:
                case VVAllocationTypeEnum.Unavailable:
                case VVAllocationTypeEnum.UnavailabilityGeneral:
                    return GalnoVikShiftState.Unavailable;
            }
            int docEntry = allocation.IsNull("ProductionOrderDocEntry") ? 0 : allocation.ProductionOrderDocEntry;
            if (docEntry < 0)
                return extra ? GalnoVikShiftState.ExtraRecommendedVirtual : GalnoVikShiftState.NormalRecommendedVirtual;
            if (!segment.IsNull("IsRecommendedTrans") && segment.IsRecommendedTrans)
                return extra ? GalnoVikShiftState.ExtraRecommended : GalnoVikShiftState.NormalRecommended;
            if (allocation.AllocationType == VVAllocationTypeEnum.Planned)
                return extra ? GalnoVikShiftState.ExtraPlanned : GalnoVikShiftState.NormalPlanned;
            return extra ? GalnoVikShiftState.ExtraReleased : GalnoVikShiftState.NormalReleased;
        }

        private static string Text(DataRow row, DataColumn column, DataColumn fallback = null)
        {
            // A null or empty main value falls back to the second column. With no fallback, or a
            // null fallback, the result is an empty string, so callers compare against "".
            if (!row.IsNull(column) && Convert.ToString(row[column]) != "")
                return Convert.ToString(row[column]);
            return fallback == null || row.IsNull(fallback) ? "" : Convert.ToString(row[fallback]);
        }

        private static DateTime SegmentBegin(ResourceCapacitySegmentRow s) { return BxCoreUtility.JoinDateTimeComposite(s.DateFrom, s.IsNull("TimeFrom") ? null : s.TimeFrom); }
        private static DateTime SegmentEnd(ResourceCapacitySegmentRow s) { return BxCoreUtility.JoinDateTimeComposite(s.DateTo, s.IsNull("TimeTo") ? null : s.TimeTo); }
        private static DateTime AllocationBegin(ResourceAllocationRow a) { return BxCoreUtility.JoinDateTimeComposite(a.DateFrom, a.IsNull("TimeFrom") ? null : a.TimeFrom); }
        private static DateTime AllocationEnd(ResourceAllocationRow a) { return BxCoreUtility.JoinDateTimeComposite(a.DateTo, a.IsNull("TimeTo") ? null : a.TimeTo); }
        private static DateTime Max(DateTime a, DateTime b) { return a > b ? a : b; }
        private static DateTime Min(DateTime a, DateTime b) { return a < b ? a : b; }

        #endregion

        #region Layout and drawing

        private void RecalculateTimeLineScrollBar()
        {
            if (Data == null || TimeLineScrollBar == null)
                return;
            // One day of room is added to the day count. Example at Hour scale with 7 days: the
            // range is (7+1)*1440/3 = 3840 pixels, and a small step is 60/3 = 20 pixels, one hour.
            int days = Data.GetDateNumsToDisplay(Options.ShowDaysWithoutCapacityResources) + 1;
            // The visible width leaves out the resource header and a 20-pixel margin, and is at
            // least 1 pixel.
            int visible = Math.Max(1, TimeLineScrollBar.Width - myTimeLineStrip.HeaderWidth - 20);
            TimeLineScrollBar.Minimum = 0;
            TimeLineScrollBar.Maximum = Math.Max(0, Convert.ToInt32(days * 1440.0 / MinutePerPixel));
            TimeLineScrollBar.LargeChange = visible;
            TimeLineScrollBar.SmallChange = Math.Max(1, Convert.ToInt32(60.0 / MinutePerPixel));
            // The value is clamped to the last full page, so a range that shrank (a coarser scale,
            // fewer days) does not leave the view past its end.
            if (TimeLineScrollBar.Value > Math.Max(0, TimeLineScrollBar.Maximum - visible))
                TimeLineScrollBar.Value = Math.Max(0, TimeLineScrollBar.Maximum - visible);
        }

        /// <summary>Scrolls the time line so that a day is at its left edge.</summary>
        private void ScrollTo(DateTime day)
        {
            // When days without capacity are hidden, the day's index comes from the data's
            // coordinate mapping instead of counting calendar days. Example at Hour scale: a day
            // three days after the begin gives 3*1440/3 = 1440 pixels.
            int days = Options.ShowDaysWithoutCapacityResources ? (int)(day.Date - Data.BeginDateTime.Date).TotalDays : Data.GetCoordinateForDate(day);
            int value = Convert.ToInt32(Math.Max(0, days) * 1440.0 / MinutePerPixel);
            TimeLineScrollBar.Value = Math.Min(value, Math.Max(0, TimeLineScrollBar.Maximum - TimeLineScrollBar.LargeChange));
        }

        /// <summary>
        /// Places the strips under the tool bar: the time line (its own height), then the resource
        /// strips that have resources share the rest, above the time-line scroll bar.
        /// </summary>
        public void ResizeComponents()
        {
            // Nothing is laid out before BuildControls has run, or while a strip is setting its
            // own height.
            if (myTimeLineStrip == null || !IsHandleResizeEvent)
                return;
            int top = myToolBar.Height;
            int bottom = ClientSize.Height - TimeLineScrollBar.Height;
            myTimeLineStrip.SetBounds(0, top, ClientSize.Width, myTimeLineStrip.Height);
            top += myTimeLineStrip.Height;
            // Only resource strips with at least one record are shown. The time line is always
            // placed.
            List<GalnoVikStrip> shown = myStrips.Where(s => s != myTimeLineStrip && s.ResourceRecordCount > 0).ToList();
            foreach (GalnoVikStrip strip in myStrips)
                if (strip != myTimeLineStrip && !shown.Contains(strip))
                    strip.Visible = false;
            // Example: 600 pixels left for 3 strips gives 200 each. With 5 strips in 150 pixels,
            // each gets the 40-pixel minimum, and together they take more than the space left.
            int each = shown.Count == 0 ? 0 : Math.Max(40, (bottom - top) / shown.Count);
            foreach (GalnoVikStrip strip in shown)
            {
                strip.Visible = true;
                strip.SetBounds(0, top, ClientSize.Width, each);
                strip.RecalculateVerticalScrollBar();
                top += each;
            }
            // The scroll bar lines up with the strips' time area: it starts after the header plus
            // the 20-pixel margin and stops short of the vertical scroll bar.
            TimeLineScrollBar.SetBounds(myTimeLineStrip.HeaderWidth + 20, bottom, Math.Max(0, ClientSize.Width - myTimeLineStrip.HeaderWidth - 20 - myTimeLineStrip.VerticalScrollBar.Width), TimeLineScrollBar.Height);
            // Recalculated after the move, because the page size depends on the scroll bar's new
            // width.
            RecalculateTimeLineScrollBar();
            InvalidateStrips();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ResizeComponents();
        }

        private void InvalidateStrips()
        {
            foreach (GalnoVikStrip strip in myStrips)
                strip.Invalidate(true);
        }

        /// <summary>Undo, redo and apply follow the undo states; the strips are redrawn.</summary>
        public void SetButtonStates()
        {
            myUndoButton.Enabled = Data.UndoHandler.CanUndo;
            myRedoButton.Enabled = Data.UndoHandler.CanRedo;
            // Apply is enabled only while the current undo state holds at least one relocation.
            myApplyButton.Enabled = Data.UndoHandler.CurrentUndoStateItem.Items.Count > 0;
            InvalidateStrips();
        }

        #endregion

        #region Tool bar

        private void OnParameters()
        {
            using (GalnoVikParametersForm form = new GalnoVikParametersForm())
            {
                form.InitilizeForm(App, this);
                // On OK the records are rebuilt from Data; no LoadData call is made here.
                if (form.ShowDialog(this) == DialogResult.OK)
                    RebuildRecords();
            }
        }

        private void OnFilters()
        {
            using (GalnoVikFilterForm form = new GalnoVikFilterForm())
            {
                form.InitilizeForm(App, this);
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // When the filter needs a refresh, the data are loaded again; otherwise only
                    // the strips are laid out anew.
                    if (Data.Parameters.NeedRefresh)
                        Reload();
                    else
                        ResizeComponents();
                }
            }
        }

        /// <summary>Loads the data again with the same parameters, keeping the view (expanded rows, scroll positions).</summary>
        private void Reload()
        {
            // Makes RebuildRecords scroll back to the stored left day.
            LayoutState.RestoreState = true;
            Data.LoadData(null);
            RebuildRecords();
        }

        #endregion

        #region Moving allocations

        private void Relocate(GalnoVikUndoStateItem state, GalnoVikOperationRecord operation, string resourceCode, DateTime begin)
        {
            // Relocations are keyed by operation ID, so a second move of the same operation in one
            // state replaces the first.
            state.Items[operation.BxID] = new GalnoVikRelocatedElement(begin, resourceCode, operation);
            // A negative integer ID marks an operation of a virtual order. Its new span goes to
            // the pinning cache at once and keeps the original length. Example: original
            // 08:00-11:30 moved to 10:00 is pinned 10:00-13:30.
            if (BxCoreUtility.IntParseable(operation.BxID) && BxCoreUtility.IntParse(operation.BxID) < 0)
                Data.VirtualProdOrderPinningCache.SetPinnedOperation(operation.BxID, begin, begin.Add(operation.AllocationTo - operation.AllocationFrom), null, resourceCode);
        }

        /// <summary>Begin and work center of an operation in the current undo state.</summary>
        private DateTime CurrentBegin(GalnoVikUndoStateItem state, GalnoVikOperationRecord operation, out string resourceCode)
        {
            GalnoVikRelocatedElement moved;
            // A null resourceCode means the operation has not been moved and is still on its
            // original resource.
            if (state.Items.TryGetValue(operation.BxID, out moved))
            {
                resourceCode = moved.ResourceCode;
                return moved.DateTimeFrom;
            }
            resourceCode = null;
            return operation.AllocationFrom;
        }

        /// <summary>The operations on a work center in the current undo state, by begin.</summary>
        private List<GalnoVikOperationRecord> OperationsOn(GalnoVikUndoStateItem state, string workCenterCode)
        {
            List<GalnoVikOperationRecord> result = new List<GalnoVikOperationRecord>();
            // Operations originally on this work center stay unless they were moved elsewhere.
            // Operations moved here from other work centers are then added.
            foreach (string id in Data.WorkCenterRecords[workCenterCode].Operations)
            {
                string movedTo;
                CurrentBegin(state, Data.Operations[id], out movedTo);
                if (movedTo == null || movedTo == workCenterCode)
                    result.Add(Data.Operations[id]);
            }
            foreach (GalnoVikRelocatedElement moved in state.Items.Values)
                if (moved.ResourceCode == workCenterCode && !result.Contains(moved.OperationRecord))
                    result.Add(moved.OperationRecord);
            string ignored;
            // Sorted by current begin, so align, push and swap see the order shown on the strip.
            return result.OrderBy(o => CurrentBegin(state, o, out ignored)).ToList();
        }

        private void Commit(GalnoVikUndoStateItem state)
        {
            // The state is the current undo state itself, already changed in place by Relocate,
            // and is then handed to the undo handler.
            Data.UndoHandler.Add(state);
            SetButtonStates();
        }

        /// <summary>
        /// Closes the gaps between the operations of a work center: each one begins at the end of
        /// the one before (plus the configured gap minutes) when it began later. Pinned operations
        /// keep their place. limitToMaxDays: only operations beginning within the configured days
        /// from the first shown day move.
        /// </summary>
        public void ProcessWorkCenterAlign(string workCenterCode, bool limitToMaxDays)
        {
            GalnoVikUndoStateItem state = Data.UndoHandler.CurrentUndoStateItem;
            // Example: with JSCPAlignMaxDays 7, only operations beginning before the first shown
            // day plus 7 days may move. Without the limit, any operation may move.
            DateTime limit = limitToMaxDays ? LayoutState.DateFrom.AddDays(App.ServiceManager.ConfigService.JSCPAlignMaxDays) : DateTime.MaxValue;
            int gap = App.ServiceManager.ConfigService.JSCPAlignGapMinutes;
            DateTime previousEnd = BxCoreUtility.NULL_Date;
            string ignored;
            foreach (GalnoVikOperationRecord operation in OperationsOn(state, workCenterCode))
            {
                DateTime begin = CurrentBegin(state, operation, out ignored);
                TimeSpan duration = operation.AllocationTo - operation.AllocationFrom;
                // The first operation never moves; it only sets previousEnd. Pinned operations,
                // and operations beginning within the gap after previousEnd, stay where they are
                // but still set previousEnd. Example with a 10-minute gap: A at 08:00-09:00 and B
                // at 10:00 lasting 30 minutes; B moves to 09:10, and the next operation is
                // measured from 09:40.
                if (!BxCoreUtility.IsEmpty(previousEnd) && !operation.Pinned && begin < limit && begin > previousEnd.AddMinutes(gap))
                {
                    begin = previousEnd.AddMinutes(gap);
                    Relocate(state, operation, workCenterCode, begin);
                }
                previousEnd = begin.Add(duration);
            }
            Commit(state);
        }

        /// <summary>Moves every operation of a work center that begins at or after a time one day later.</summary>
        public void ProcessWorkCenterPush(string workCenterCode, DateTime from)
        {
            GalnoVikUndoStateItem state = Data.UndoHandler.CurrentUndoStateItem;
            string ignored;
            foreach (GalnoVikOperationRecord operation in OperationsOn(state, workCenterCode))
            {
                DateTime begin = CurrentBegin(state, operation, out ignored);
                // Example: a push from 12:00 moves operations at 12:00 and at 15:00 one day later
                // and leaves one at 11:59. Pushing again adds another day to operations already
                // moved.
                if (begin >= from)
                    Relocate(state, operation, workCenterCode, begin.AddDays(1));
            }
            Commit(state);
        }

        /// <summary>Swaps two neighbouring operations of a work center: the later one begins where the earlier began, the earlier follows it.</summary>
        public void ProcessAllocationSwap(string workCenterCode, string firstOperationID, string secondOperationID)
        {
            GalnoVikUndoStateItem state = Data.UndoHandler.CurrentUndoStateItem;
            GalnoVikOperationRecord first = Data.Operations[firstOperationID], second = Data.Operations[secondOperationID];
            string ignored;
            DateTime begin = CurrentBegin(state, first, out ignored);
            DateTime secondBegin = CurrentBegin(state, second, out ignored);
            // The operation that begins earlier is treated as first, whatever order the IDs came
            // in.
            if (secondBegin < begin)
            {
                GalnoVikOperationRecord t = first; first = second; second = t;
                begin = secondBegin;
            }
            Relocate(state, second, workCenterCode, begin);
            // Example: first at 08:00 lasting 2 hours, second at 10:00 lasting 1 hour: second goes
            // to 08:00 and first to 09:00. The duration comes from the original allocation.
            Relocate(state, first, workCenterCode, begin.Add(second.AllocationTo - second.AllocationFrom));
            Commit(state);
        }

        /// <summary>Moves an operation to a work center at a time.</summary>
        public void ProcessAllocationMove(string operationID, string workCenterCode, DateTime begin)
        {
            GalnoVikUndoStateItem state = Data.UndoHandler.CurrentUndoStateItem;
            // The move is only recorded in the undo state; nothing is written until Apply.
            Relocate(state, Data.Operations[operationID], workCenterCode, begin);
            Commit(state);
        }

        /// <summary>Reallocates the production orders that have operations on a work center (from the first shown day) and reloads.</summary>
        public void ProcessWorkCenterReallocation(string workCenterCode)
        {
            // Orders with DocEntry 0 or less are left out, and each order is listed once.
            List<int> docEntries = Data.WorkCenterRecords[workCenterCode].Operations
                .Select(id => Data.Operations[id].ProductionOrderDocEntry).Where(d => d > 0).Distinct().ToList();
            if (docEntries.Count == 0)
                return;
            // Runs at once, outside the undo states, with the first shown day as its start; the
            // panel then reloads.
            App.ServiceManager.OpenBxPPSBSMRP().AlignProductionOrders(docEntries, Data.BeginDateTime,
                new BxPPSMRPStatistics(App.DIApplication, false), App, null);
            Reload();
        }

        /// <summary>
        /// Writes the relocations of the current undo state: the production orders of the moved
        /// operations are reallocated, each moved operation pinned at its new begin on its new
        /// work center; then the panel reloads. Operations of recommended (virtual) orders are
        /// kept in the pinning cache instead.
        /// </summary>
        private void ApplyRelocations()
        {
            // Only relocations of real orders, with a positive DocEntry, are written. Operations
            // of virtual orders went into the pinning cache when they were moved.
            Dictionary<string, GalnoVikRelocatedElement> moved = Data.UndoHandler.CurrentUndoStateItem.Items
                .Where(p => p.Value.OperationRecord.ProductionOrderDocEntry > 0).ToDictionary(p => p.Key, p => p.Value);
            if (moved.Count > 0)
            {
                Dictionary<string, string> workCenters = new Dictionary<string, string>();
                // Only targets that are known work centers go into the map, keyed by operation ID,
                // which is passed to the loader.
                foreach (KeyValuePair<string, GalnoVikRelocatedElement> p in moved)
                    if (Data.WorkCenterRecords.ContainsKey(p.Value.ResourceCode))
                        workCenters.Add(p.Key, p.Value.ResourceCode);
                List<int> docEntries = moved.Values.Select(m => m.OperationRecord.ProductionOrderDocEntry).Distinct().ToList();
                var mrp = App.ServiceManager.OpenBxPPSBSMRP();
                List<BxPPSDataObjectSet.ProductionOrdersObjectRow> orders;
                Dictionary<string, BxPPSDataObjectSet.ProductionOrders_LinesObjectRow> pinned;
                mrp.LoadProductionOrdersForReallocation(docEntries, workCenters, out orders, out pinned);
                foreach (BxPPSDataObjectSet.ProductionOrdersObjectRow order in orders)
                    foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in order.ProductionOrders_Lines)
                    {
                        GalnoVikRelocatedElement element;
                        // Only operation lines whose ID was moved get pinned. The pinned start
                        // takes the new begin's date plus its hour and minute, so 09:10:30 is
                        // pinned at 09:10.
                        if (line.RowType != VVBOMRowTypeEnum.Operation || !moved.TryGetValue(line.BxID, out element))
                            continue;
                        line.ProductionOrdersOperation.IsPinned = true;
                        line.ProductionOrdersOperation.PinnedStartDate = element.DateTimeFrom.Date;
                        line.ProductionOrdersOperation.PinnedStartTime = new BxTime(element.DateTimeFrom.Hour, element.DateTimeFrom.Minute);
                        // The line is also put into the pinned map that goes to the reallocation
                        // run.
                        pinned[line.BxID] = line;
                    }
                // KeepPinned is the callback run for each updated order. It reads its userData as
                // a dictionary of the same type as pinned.
                mrp.RunMRPForProductionOrderList(orders, false, new BxPPSMRPStatistics(App.DIApplication, false), false, BxCoreUtility.NULL_Date, App, false,
                    Data.BeginDateTime, false, new BxPPSBLLModules.BxPPSBLLModule.OnProductionOrderUpdate(KeepPinned), null, pinned);
            }
            // The panel reloads even when no relocation of a real order was written.
            Reload();
        }

        /// <summary>After the reallocation of an order, its pinned operations stay pinned where they were allocated.</summary>
        private static void KeepPinned(BxPPSDataObjectSet.ProductionOrdersObjectRow order, bool isDI, object userData)
        {
            var pinned = userData as Dictionary<string, BxPPSDataObjectSet.ProductionOrders_LinesObjectRow>;
            // Nothing is done on the isDI pass, or when userData is not a dictionary of pinned
            // lines.
            if (isDI || pinned == null)
                return;
            foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in order.ProductionOrders_Lines)
                if (pinned.ContainsKey(line.BxID))
                {
                    line.ProductionOrdersOperation.IsPinned = true;
                    // The pin is reset to the operation's begin date and time as they stand after
                    // the reallocation.
                    line.ProductionOrdersOperation.PinnedStartDate = line.ProductionOrdersOperation.BeginDate;
                    line.ProductionOrdersOperation.PinnedStartTime = line.ProductionOrdersOperation.BeginTime;
                }
        }

        #endregion
    }
}
