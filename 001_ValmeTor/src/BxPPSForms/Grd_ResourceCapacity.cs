/*
 * Shows resource capacity segments in a read-only grid, summed per work center over periods of a
 * day, week, month or year and optionally split further by shift. FillGrid is the entry point. It
 * stores the segment table and date range in fields and groups consecutive rows of one work center
 * into period buckets. It looks up each segment's allocation to decide whether its duration counts
 * as capacity or as general unavailability, then writes one grid row per bucket with times
 * converted to the requested unit. RefreshGrid repeats this on the stored table, and
 * GetSumAllocatedRate reads totals that only a fill accumulates.
 */
using System;
using System.Collections.Generic;

namespace ValmeTor.BxPPSForms
{
    public class Grd_ResourceCapacity : global::ValmeTor.UISupport.BxPPSGridDA
    {
        /// <summary>
        /// Item uid of this grid on its form; FillGrid compares it with the form's active item
        /// before hiding the shift columns.
        /// </summary>
        public const string UID = "GPYGrd";
        /// <summary>
        /// Uid of the hidden resource-type combo column; FillGrid writes the work-center resource
        /// type into it by this uid for every row.
        /// </summary>
        public const string UID_ResourceType = "BXResTy";

        /// <summary>
        /// Column handles kept after InitializeComponent so FillGrid can show or hide the shift
        /// columns afterwards.
        /// </summary>
        private BxLib.BxGridColumn myResourceType;
        private BxLib.BxGridColumn myAllocatedCapacityPercent;
        private BxLib.BxGridColumn myProductiveRatio;
        private BxLib.BxGridColumn myTotalCapacity;
        private BxLib.BxGridColumn myAllocatedRate;
        private BxLib.BxGridColumn myShift;
        private BxLib.BxGridColumn myShiftName;
        private BxLib.BxGridColumn myUnavailability;

        /// <summary>
        /// Range of the last FillGrid call, kept so RefreshGrid can regroup with the same bounds;
        /// both hold default DateTime values until the first fill.
        /// </summary>
        private System.DateTime myDateFrom;
        private System.DateTime myDateTo;

        #region Mine

        /// <summary>
        /// Segment table last passed to FillGrid; a null table argument reuses it, and an empty
        /// table is created if none was ever given.
        /// </summary>
        private BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentDataTable myCapacities = null;
        /// <summary>
        /// Running sums fed by CalculateAllocatedRate for each grid row with nonzero total capacity
        /// and reset at the start of every FillGrid, in base time units before unit conversion.
        /// </summary>
        private decimal mySumAllocatedCapacity = 0;
        public decimal mySumTotalCapacity = 0;

        #endregion

        public Grd_ResourceCapacity(BxLib.BxApplication app, BxLib.BxUIComponent parent, BxLib.BxLayoutConditions layoutConditions, string uid, int rows)
            : base(app, parent, layoutConditions, uid, rows, false, null)
        {
        }

        #region Properties

        public global::ValmeTor.BusinessServiceFramework.BxPPSServiceManager ServiceManager
        {
            // Passes through the application's service manager; the grid keeps no copy of its own.
            get { return App.ServiceManager; }
        }

        #endregion

        /// <summary>
        /// Adds the columns, with the resource-type combo hidden and tied to the work-center code
        /// column. It relabels the duration column as unavailability and sets single-row selection.
        /// It sizes the columns before calling the base initialization, and only then makes the
        /// whole grid read-only.
        /// </summary>
        public override void InitializeComponent()
        {
            myResourceType = AddColumn(global::BxPPSLocalization.D.BXPRESFEAT_BXPResTy, UID_ResourceType, SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_Text, 11);
            myResourceType.ValidValues = global::BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.Me;
            myResourceType.Visible = false;
            AddColumnForDataColumnResourceCode(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.WorkCenterCodeColumn, myResourceType);

            AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.WorkCenterNameTransColumn);

            myShift = AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.ShiftColumn);
            myShift.Editable = false;
            myShiftName = AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.ShiftDescriptionTransColumn);
            myShiftName.Editable = false;

            AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.DateFromColumn);
            AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.DateToColumn);
            myTotalCapacity = AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.TotalCapacityTransColumn);
            myAllocatedCapacityPercent = AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.AllocatedCapacityTransColumn);
            myProductiveRatio = AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.ProductiveRatioColumn);
            myAllocatedRate = AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.AllocationRateTransColumn);
            myUnavailability = AddColumnForDataColumn(global::BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.DurationColumn);
            myUnavailability.Caption = global::BxPPSLocalization.L.Unavailable;

            AsGrid.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Single;

            AutoResizeColumnsAndSetRowHeadersWidth();
            base.InitializeComponent();
            SetEditable(false);
        }

        /// <summary>
        /// Overall allocation percentage across all rows written by the last fill, e.g. allocated
        /// sum 600 over total sum 1200 gives 50; returns 0 instead of dividing when no total was
        /// summed.
        /// </summary>
        public decimal GetSumAllocatedRate()
        {
            if (mySumTotalCapacity == 0)
                return 0;
            return mySumAllocatedCapacity / mySumTotalCapacity * 100;
        }

        #region Intertal Support
        /// <summary>
        /// Returns one row's allocation percentage and, as a side effect, adds both inputs to the
        /// running sums, so each call inflates GetSumAllocatedRate; e.g. total 480 and allocated
        /// 120 give 25. Either input being zero yields 0, but both are still summed.
        /// </summary>
        private decimal CalculateAllocatedRate(decimal totalCap, decimal allocatedCap)
        {
            mySumAllocatedCapacity += allocatedCap;
            mySumTotalCapacity += totalCap;

            if (!(totalCap == 0) && !(allocatedCap == 0))
                return allocatedCap / totalCap * 100;
            else
                return 0;
        }
        #endregion

        /// <summary>
        /// Regroups the stored segment table with a new unit, period or shift setting; passing null
        /// keeps myCapacities, and the stored dates are reused, so the result depends on an earlier
        /// FillGrid.
        /// </summary>
        public void RefreshGrid(string uom, string period, bool showShifts)
        {
            FillGrid(null, uom, period, myDateFrom, myDateTo, showShifts);
        }

        /// <summary>
        /// Duration-weighted average of two ratios, e.g. 0.8 over 10 combined with 0.5 over 30
        /// gives (8 + 15) / 40 = 0.575; decimal division throws DivideByZeroException when both
        /// durations are zero.
        /// </summary>
        protected decimal AddToProductiveRatio(decimal sumProductiveRatio, decimal totalDuration, decimal newRatio, decimal newDuration)
        {
            return (sumProductiveRatio * totalDuration + (newRatio * newDuration)) / (totalDuration + newDuration);
        }

        /// <summary>
        /// Rebuilds the grid in four stages: period buckets per work center, optional split by
        /// shift, recount of allocations for unlimited rows, then writing cells. The bucketing
        /// assumes the segment rows arrive with each work center's rows adjacent and in date order.
        /// </summary>
        public void FillGrid(BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentDataTable table,  string uom, string period, System.DateTime dateFrom, System.DateTime dateTo, bool showShifts)
        {
            try 
            {
                // Stored before anything else so a later RefreshGrid uses this call's range.
                myDateFrom = dateFrom;
                myDateTo = dateTo;

                #region Zipping
                if (table != null)
                    myCapacities = table;

                if (myCapacities == null)
                    myCapacities = new BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentDataTable();

                // The form stays frozen while the grid is rebuilt; the finally block unfreezes it
                // even when a step throws.
                ContainerForm.Freeze();
                
                //Here we are grouping by WorkCenter and then by unit of time (day, week, etc.), we can use LINQ to this... but can't lie... I didn't think to do it another way
                global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentDataTable zippedTable = global::BxPPSDataSets.BxPPSDataSet.Me.NewResourceCapacitySegmentDataTable();

                // Distinct, non-blank work center codes; they limit the allocation query to the
                // resources present in the segments.
                System.Collections.Generic.List<string> WorkCenterCodes = new System.Collections.Generic.List<string>();
                foreach (global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow row in this.myCapacities)
                    if (!BxLibCore.BxCoreUtility.IsEmpty(row.WorkCenterCode) && !WorkCenterCodes.Contains(row.WorkCenterCode))
                        WorkCenterCodes.Add(row.WorkCenterCode);

                global::BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable allocations;
                // Allocations from dateFrom onward with no upper bound; they are used to classify
                // each segment and to recount allocated time on unlimited rows.
                allocations = App.BLLModulesManager.GetBLLModule().ResourceAllocationQueryByDateAndResourceIdentifiers(App.DBConnectionParams, WorkCenterCodes, dateFrom, DateTime.MaxValue);

                // Cleared here because CalculateAllocatedRate only ever adds to these sums.
                mySumAllocatedCapacity = 0;
                mySumTotalCapacity = 0;

                // No increment clause: i advances only inside the innermost loop, once per
                // consumed segment. If a work center's rows are not adjacent, each run becomes its
                // own group.
                for (int i = 0; i < this.myCapacities.Count; )
                {
                    string code = this.myCapacities[i].WorkCenterCode;
                    DateTime curr = dateFrom;
                    // When dateFrom is the MIN_Date sentinel, buckets start at the group's first
                    // segment instead.
                    if (curr == BxLibCore.BxCoreUtility.MIN_Date) curr = this.myCapacities[i].DateFrom;

                    // Emits one bucket per period until this work center's rows run out, so
                    // periods with no segments still produce a row with zero totals.
                    while (i < this.myCapacities.Count && this.myCapacities[i].WorkCenterCode == code)
                    {
                        // A bucket ends the day before the next period starts, e.g. with weekly
                        // periods starting on Monday, a Wednesday start gives a bucket Wednesday
                        // to Sunday; an explicit dateTo caps the last bucket.
                        DateTime next = CountNextDate(curr, period).AddDays(-1);
                        if (dateTo != BxLibCore.BxCoreUtility.MAX_Date)
                            if (next > dateTo)
                                next = dateTo;
                        BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow aux = zippedTable.NewResourceCapacitySegmentRow();

                        // The bucket copies the first segment's other fields, then has its two
                        // totals zeroed and its dates replaced.
                        BxLibCore.BxCoreUtility.CloneRowTyped(myCapacities[i], aux);
                        aux.TotalCapacityTrans = 0;
                        aux.AllocatedCapacityTrans = 0;
                        aux.DateFrom = curr;
                        aux.DateTo = next;
                        // Code and Name become the bucket's position in zippedTable (0, 1, 2 ...),
                        // keeping each generated row distinct.
                        aux.Code = zippedTable.Count.ToString();
                        aux.Name = zippedTable.Count.ToString();

                        // Consumes every segment of this work center that starts on or before the
                        // bucket's end day.
                        while (i < this.myCapacities.Count && this.myCapacities[i].WorkCenterCode == code && myCapacities[i].DateFrom <= next)
                        {
                            BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow allocation;
                            // A segment without an allocation code gets a blank allocation row,
                            // whose empty type makes its duration count as capacity.
                            if (BxLibCore.BxCoreUtility.IsEmpty(myCapacities[i].ResourceAllocationCode))
                                allocation = (new BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable()).NewResourceAllocationRow();
                            else    
                                allocation = allocations.FindByCode(myCapacities[i].ResourceAllocationCode);

                            // Durations under any allocation type other than general
                            // unavailability count toward total capacity, and toward allocated
                            // capacity when the segment is not free. General unavailability never
                            // adds to total capacity and is only recorded when not free.
                            if (allocation.IsAllocationTypeEmpty() || allocation.AllocationType != global::BxPPSDataSets.BxPPSDataSet.VVAllocationTypeEnum.UnavailabilityGeneral)
                            {
                                aux.TotalCapacityTrans += myCapacities[i].Duration;
                                
                                if (!myCapacities[i].IsFree)
                                {
                                    aux.AllocatedCapacityTrans += myCapacities[i].Duration;
                                }
                            }
                            else
                            {
                                if (!myCapacities[i].IsFree)
                                {
                                    aux.UnavailableCapacity += myCapacities[i].Duration;
                                }
                            }

                            i++;
                        }

                        zippedTable.AddResourceCapacitySegmentRow(aux);

                        // The next bucket starts at the true period boundary, not after the capped
                        // end day.
                        curr = CountNextDate(curr, period);
                    }
                }

                // Shift mode regroups the original segments by work center, shift and bucket
                // range, replacing zippedTable.
                if (showShifts)
                {
                    global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentDataTable zipWithShifts = global::BxPPSDataSets.BxPPSDataSet.Me.NewResourceCapacitySegmentDataTable();
                    foreach (global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow unzippedRow in zippedTable)
                    {
                        // Compares every segment against every bucket; a segment counts only when
                        // its whole date range lies inside the bucket.
                        foreach (global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow myCapacitiesRow in myCapacities)
                        {
                            if (myCapacitiesRow.WorkCenterCode == unzippedRow.WorkCenterCode &&
                                myCapacitiesRow.DateFrom >= unzippedRow.DateFrom &&
                                myCapacitiesRow.DateTo <= unzippedRow.DateTo)
                            {
                                // The match key takes the bucket's dates and times but the
                                // segment's shift code, so one row forms per shift within each
                                // bucket.
                                global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow zipRow = zipWithShifts.FindRow(
                                    myCapacitiesRow.WorkCenterCode, 
                                    myCapacitiesRow.ShiftCode, 
                                    unzippedRow.DateFrom, 
                                    unzippedRow.DateTo, 
                                    unzippedRow.TimeFrom, 
                                    unzippedRow.TimeTo);

                                // First hit for this key: the row is cloned from the segment, so
                                // total capacity is assigned here and added to on later hits.
                                if (zipRow == null)
                                {
                                    zipRow = zipWithShifts.NewResourceCapacitySegmentRow();
                                    BxLibCore.BxCoreUtility.CloneRowTyped(myCapacitiesRow, zipRow);

                                    BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow allocation;
                                    if (BxLibCore.BxCoreUtility.IsEmpty(myCapacitiesRow.ResourceAllocationCode))
                                        allocation = (new BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable()).NewResourceAllocationRow();
                                    else
                                        allocation = allocations.FindByCode(myCapacitiesRow.ResourceAllocationCode);

                                    if (allocation.IsAllocationTypeEmpty() || allocation.AllocationType != global::BxPPSDataSets.BxPPSDataSet.VVAllocationTypeEnum.UnavailabilityGeneral)
                                    {
                                        zipRow.TotalCapacityTrans = myCapacitiesRow.Duration;

                                        if (!myCapacitiesRow.IsFree)
                                        {
                                            zipRow.AllocatedCapacityTrans += myCapacitiesRow.Duration;
                                        }
                                    }
                                    else
                                    {
                                        if (!myCapacitiesRow.IsFree)
                                        {
                                            zipRow.UnavailableCapacity += myCapacitiesRow.Duration;
                                        }
                                    }   

                                    // Dates are overwritten after the cloning so the row spans the
                                    // bucket, not the single segment.
                                    zipRow.DateFrom = unzippedRow.DateFrom;
                                    zipRow.DateTo = unzippedRow.DateTo;

                                    zipWithShifts.AddResourceCapacitySegmentRow(zipRow);
                                }
                                else
                                {
                                    BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow allocation;
                                    if (BxLibCore.BxCoreUtility.IsEmpty(myCapacitiesRow.ResourceAllocationCode))
                                        allocation = (new BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable()).NewResourceAllocationRow();
                                    else
                                        allocation = allocations.FindByCode(myCapacitiesRow.ResourceAllocationCode);

                                    if (allocation.IsAllocationTypeEmpty() || allocation.AllocationType != global::BxPPSDataSets.BxPPSDataSet.VVAllocationTypeEnum.UnavailabilityGeneral)
                                    {
                                        zipRow.TotalCapacityTrans += myCapacitiesRow.Duration;

                                        if (!myCapacitiesRow.IsFree)
                                        {
                                            zipRow.AllocatedCapacityTrans += myCapacitiesRow.Duration;
                                        }
                                    }
                                    else
                                    {
                                        if (!myCapacitiesRow.IsFree)
                                        {
                                            zipRow.UnavailableCapacity += myCapacitiesRow.Duration;
                                        }
                                    }   
                                }
                            }
                        }
                    }

                    // From here on shift rows replace the plain buckets for every later step.
                    zippedTable = zipWithShifts;
                }
                
                foreach(global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow row in zippedTable)
                {
                    // For unlimited rows the allocated time is not taken from the segments; it is
                    // recomputed from the allocation query.
                    if (row.IsUnlimited)
                    {    
                        row.AllocatedCapacityTrans = 0.0m;

                        foreach (global::BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow allocation in allocations)
                        {
                            // With shifts, allocations must fall inside the row's combined
                            // date-and-time span; without shifts, only the date parts are
                            // compared.
                            if (showShifts)
                            {
                                if (allocation.WorkCenterCode == row.WorkCenterCode &&
                                    !(BxLibCore.BxCoreUtility.JoinDateTimeComposite(allocation.DateFrom, allocation.TimeFrom).CompareTo
                                    (BxLibCore.BxCoreUtility.JoinDateTimeComposite(row.DateFrom, row.TimeFrom))<0) &&
                                   !(BxLibCore.BxCoreUtility.JoinDateTimeComposite(allocation.DateTo, allocation.TimeTo).CompareTo
                                    (BxLibCore.BxCoreUtility.JoinDateTimeComposite(row.DateTo, row.TimeTo))>0)
                                    )
                                {
                                    //Only count allocations for capacity section
                                    row.AllocatedCapacityTrans += allocation.Duration;
                                }
                            }
                            else
                            {
                                if (allocation.WorkCenterCode == row.WorkCenterCode &&
                                    allocation.DateFrom >= row.DateFrom && allocation.DateTo <= row.DateTo)
                                {
                                    //Only count allocations for capacity section
                                    row.AllocatedCapacityTrans += allocation.Duration;
                                }
                            }
                        }
                    }
                }
                #endregion

                BxPPSBLLModules.BxUnitConversionModule converter = App.BLLModulesManager.GetUnitConversionModule();
                BxLib.SBODataTable grid;

                #region Populate Grid
                if (showShifts)
                {
                    // Grid data is sized to the row count before any cell is written; cells are
                    // addressed by row index, position and the normalized dataset column name.
                    grid = GetDataTableData();
                    grid.InitRows(zippedTable.Rows.Count);

                    #region Get Shifts From Database --Nedded for vaidvalues
                    // Codes of the shifts in use, queried once so each row can show the shift and
                    // its description from master data.
                    List<string> shiftCodes = new List<string>();
                    foreach (global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow row in zippedTable.Rows)
                    {
                        if (!shiftCodes.Contains(row.ShiftCode))
                            shiftCodes.Add(row.ShiftCode);
                    }

                    BxPPSDataSets.BxPPSDataSet.ShiftDataTable shifts = App.BLLModulesManager.GetMasterDataBLLModule().ShiftsQueryByCodes(App.DBConnectionParams, shiftCodes);
                    
                    int i = 0;

                    BxLibCore.BxDictionary<string, BxPPSDataSets.BxPPSDataSet.ShiftRow> shiftDictionary =
                        new BxLibCore.BxDictionary<string, global::BxPPSDataSets.BxPPSDataSet.ShiftRow>(BxLibCore.BxCoreUtility.DictionaryEqualityComparer);
                    // If the query returns a code twice, the first row is kept.
                    foreach (BxPPSDataSets.BxPPSDataSet.ShiftRow shift in shifts)
                    {
                        if (!shiftDictionary.ContainsKey(shift.Code))
                            shiftDictionary.Add(shift.Code, shift);
                    }
                    #endregion


                    foreach (global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow row in zippedTable.Rows)
                    {
                        grid.AddCell(i, 0, UID_ResourceType, global::BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToInt(global::BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter).ToString());
                        grid.AddCell(i, 1, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.WorkCenterCodeColumn), row.WorkCenterCode);
                        grid.AddCell(i, 2, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.WorkCenterNameTransColumn), row.WorkCenterNameTrans);
                        // When this lookup yields null, both shift cells fall back to the row's
                        // own Shift value.
                        global::BxPPSDataSets.BxPPSDataSet.ShiftRow shift = shiftDictionary[row.ShiftCode];

                        if (shift != null)
                        {
                            grid.AddCell(i, 3, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.ShiftColumn), shift.Shift);
                            grid.AddCell(i, 4, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.ShiftDescriptionTransColumn), shift.Description);
                        }
                        else
                        {
                            grid.AddCell(i, 3, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.ShiftColumn), row.Shift);
                            grid.AddCell(i, 4, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.ShiftDescriptionTransColumn), row.Shift);
                        }
                        grid.AddCell(i, 5, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.DateFromColumn), BxLibCore.BxCoreUtility.ToString(row.DateFrom));
                        grid.AddCell(i, 6, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.DateToColumn), BxLibCore.BxCoreUtility.ToString(row.DateTo));
                        grid.AddCell(i, 7, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.DurationColumn), BxLibCore.BxCoreUtility.ToString(converter.ConvertFromBaseTime(row.UnavailableCapacity, uom)));
                        grid.AddCell(i, 8, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.TotalCapacityTransColumn), BxLibCore.BxCoreUtility.ToString(converter.ConvertFromBaseTime(row.TotalCapacityTrans, uom)));
                        grid.AddCell(i, 9, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.AllocatedCapacityTransColumn), BxLibCore.BxCoreUtility.ToString(converter.ConvertFromBaseTime(row.AllocatedCapacityTrans, uom)));
                        grid.AddCell(i, 10, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.ProductiveRatioColumn), BxLibCore.BxCoreUtility.DecimalToString(row.ProductiveRatio));

                        // The rate cell is written only for rows with nonzero total capacity, and
                        // only those rows reach CalculateAllocatedRate and the running sums. The
                        // rate uses base-unit values, so the chosen unit does not change it.
                        if (row.TotalCapacityTrans != 0)
                        {
                            grid.AddCell(i, 11, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.AllocationRateTransColumn), BxLibCore.BxCoreUtility.ToString(CalculateAllocatedRate(row.TotalCapacityTrans, row.AllocatedCapacityTrans)));
                        }

                        i++;
                    }
                }
                else
                {
                    // Shift columns are hidden before the grid data is replaced, since this branch
                    // writes no cells for them and the positions shift down by two.
                    myShift.Visible = false;
                    myShiftName.Visible = false;

                    grid = GetDataTableData();
                    grid.InitRows(zippedTable.Rows.Count);

                    int i = 0;

                    foreach (global::BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow row in zippedTable.Rows)
                    {
                        grid.AddCell(i, 0, UID_ResourceType, global::BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToInt(global::BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter).ToString());
                        grid.AddCell(i, 1, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.WorkCenterCodeColumn), row.WorkCenterCode);
                        grid.AddCell(i, 2, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.WorkCenterNameTransColumn), row.WorkCenterNameTrans);
                        grid.AddCell(i, 3, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.DateFromColumn), BxLibCore.BxCoreUtility.ToString(row.DateFrom));
                        grid.AddCell(i, 4, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.DateToColumn), BxLibCore.BxCoreUtility.ToString(row.DateTo));
                        grid.AddCell(i, 5, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.DurationColumn), BxLibCore.BxCoreUtility.ToString(converter.ConvertFromBaseTime(row.UnavailableCapacity, uom)));
                        grid.AddCell(i, 6, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.TotalCapacityTransColumn), BxLibCore.BxCoreUtility.ToString(converter.ConvertFromBaseTime(row.TotalCapacityTrans, uom)));
                        grid.AddCell(i, 7, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.AllocatedCapacityTransColumn), BxLibCore.BxCoreUtility.ToString(converter.ConvertFromBaseTime(row.AllocatedCapacityTrans, uom)));
                        grid.AddCell(i, 8, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.ProductiveRatioColumn), BxLibCore.BxCoreUtility.DecimalToString(row.ProductiveRatio));

                        if (row.TotalCapacityTrans != 0)
                        {
                            grid.AddCell(i, 9, BxLibCore.BxCoreUtility.GetNormalizedColumnName(myCapacities.AllocationRateTransColumn), BxLibCore.BxCoreUtility.ToString(CalculateAllocatedRate(row.TotalCapacityTrans, row.AllocatedCapacityTrans)));
                        }

                        i++;
                    }
                }

                // Replaces the grid's data in one call after all cells are built.
                SetDataTableData(grid);

                if (showShifts)
                {
                    myShift.Visible = true;
                    myShift.Editable = false;
                    myShiftName.Visible = true;
                    myShiftName.Editable = false;
                }
                else
                {
                    // If this grid has focus, focus moves to another item on the form before its
                    // shift columns are hidden.
                    if (ContainerForm.SBOForm.ActiveItem == UID)
                        ContainerForm.SBOForm.ActiveItem = "CpFetCod";
                    myShift.Visible = false;
                    myShift.Editable = false;
                    myShiftName.Visible = false;
                    myShiftName.Editable = false;
                }

                // The no-data message appears only when a caller passed an empty table, never on a
                // RefreshGrid call.
                if (((System.Data.DataTable)this.myCapacities).Rows.Count == 0 && table != null)
                    App.ShowBlueText(global::BxPPSLocalization.L.NoData);
                #endregion
                AutoResizeColumnsAndSetRowHeadersWidth();
            } finally {
                ContainerForm.UnFreeze();
            }
        }

         /// <summary>
        /// Gets the next date according to the period that has been set
        /// </summary>
        /// <param name="dateTime">The current date</param>
        /// <param name="period">The string identifier of the period, use the values from the Localization file</param>
        /// <returns>A DateTime object with the next date</returns>
        private DateTime CountNextDate(DateTime dateTime, string period)
        {
            if (period == global::BxPPSLocalization.L.Week)
            {
                // Days until the next first day of the week under the current culture, e.g. with
                // Monday first, a Wednesday gives 1 - 3 + 7 = 5 and a Monday gives 7.
                int daysToAdd = Convert.ToInt32(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek) - Convert.ToInt32(dateTime.DayOfWeek) + 7;
                // Covers the Monday-first case for a Sunday: 1 - 0 + 7 = 8, which becomes 1 so the
                // result is the next day, a Monday.
                if (daysToAdd == 8) { daysToAdd = 1; }
                return dateTime.AddDays(daysToAdd);
            }
            else if (period == global::BxPPSLocalization.L.Month)
                return new DateTime(dateTime.AddMonths(1).Year, dateTime.AddMonths(1).Month, 1);
            else if (period == global::BxPPSLocalization.L.Year)
                return new DateTime(dateTime.Year + 1, 1, 1);
            else
                return dateTime.AddDays(1);
        }
    }
}
