/*
 * Builds the per-item, per-period data behind an MRP results grid and supports the trace window
 * that opens from its cells. Draw drives the flow: InitializeItems groups the resource plan rows
 * of the MRP statistics into a sorted list of periods per item, summing positive delta quantities
 * as receipts and the rest as requirements. CalculateStock then chains initial and final stock
 * through each item's periods before DrawGrid renders them. InitializeRowCellValue turns a period
 * into one cell's text and records which cells carry CellUserData for ShowOrUpdateTraceWindow.
 * CollectErrorIDs fills the error set read while grouping, and Release frees the statistics data
 * and the periods.
 */
using System;
using System.Collections.Generic;

using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;

using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BxPPSForms {
    public partial class MRPResultsGridUIBase {
        protected const string EMPTYSTRING = "";

        protected ValmeTor myApp;

        /// <summary>
        /// Source of plan rows, item data, parameters and the error log. It is set by the
        /// constructor and nulled by ReleasePPSResources, after which Today and ToDate can no
        /// longer be read.
        /// </summary>
        protected BxPPSMRPStatistics myMRPStatistics;

        /// <summary>
        /// Start of the grid's dated range. The time part of the run's current date is dropped, so
        /// plan rows due earlier today are not treated as past.
        /// </summary>
        protected System.DateTime Today { get { return myMRPStatistics.Parameters.DateNow.Date; } }
        protected System.DateTime ToDate { get { return myMRPStatistics.Parameters.ToDate; } }

        protected Frm_MRPResultsTrace myTraceWindow;

        /// <summary>
        /// Sentinel period keys that sort ahead of every real period start in an item's SortedList,
        /// so these buckets come first. InitializeItems uses PASTDATAKEY for past non-recommended
        /// rows and for SUFO or SalesOrder rows, and PASTDUEKEY for past recommended rows.
        /// </summary>
        protected System.DateTime PASTDATAKEY = new DateTime(1, 1, 2);
        protected System.DateTime PASTDUEKEY = new DateTime(1, 1, 3);

        /// <summary>
        /// Row labels built in Draw with a leading sign, so the rows read as the stock equation:
        /// initial, plus receipts, minus gross requirements, equals final.
        /// </summary>
        protected string myInitialStockLocalizedString;
        protected string myReceiptsLocalizedString;
        protected string myGrossRequirementsLocalizedString;
        protected string myFinalStockLocalizedString;

        protected int myDateColumnCounter;
        /// <summary>
        /// Number of periods StepDate advances per call; with the default of 1, a Week step adds 7
        /// days.
        /// </summary>
        protected int myDateStep = 1;

        /// <summary>
        /// Document entries that appear in the MRP error log. CollectErrorIDs fills this set, and
        /// InitializeItems reads it to flag periods holding PO, PraPO or Production rows with
        /// errors.
        /// </summary>
        protected Set<int> myProdOrderErrorDocEntries;
        public Set<int> ProdOrderErrorDocEntries { get { return myProdOrderErrorDocEntries; } }

        protected List<ColumnIDEntry> myColumnIDMap;

        /// <summary>
        /// Maps each item code to that item's periods, keyed and ordered by period start; Draw
        /// builds it and Release disposes it.
        /// </summary>
        protected BxDictionary<string, SortedList<DateTime, ItemPeriod>> myItems;

        public MRPResultsGridUIBase(ValmeTor app, BxPPSMRPStatistics mrpStats) {
            myApp = app;
            myMRPStatistics = mrpStats;
        }

        /// <summary>
        /// Clears each statistics table and set that is present, then drops the parameters and the
        /// statistics reference itself. After this, any member that reads myMRPStatistics,
        /// including Today, ToDate and Draw, throws NullReferenceException.
        /// </summary>
        public virtual void ReleasePPSResources() {
            if (myMRPStatistics.ResPlanDataTable != null) {
                myMRPStatistics.ResPlanDataTable.Clear();
                myMRPStatistics.ResPlanDataTable = null;
            }

            if (myMRPStatistics.SimulationResultsDataSet != null) {
                myMRPStatistics.SimulationResultsDataSet.Clear();
                myMRPStatistics.SimulationResultsDataSet.Tables.Clear();
                myMRPStatistics.NullifySimulationDataSet();
            }

            if (myMRPStatistics.Dataset != null) {
                myMRPStatistics.Dataset.Clear();
                myMRPStatistics.Dataset.Tables.Clear();
                myMRPStatistics.Dataset = null;
            }

            if (myMRPStatistics.RecommendationRelations != null) {
                myMRPStatistics.RecommendationRelations.Clear();
                myMRPStatistics.RecommendationRelations = null;
            }
            if (myMRPStatistics.RecommendationsTable != null) {
                myMRPStatistics.RecommendationsTable.Clear();
                myMRPStatistics.RecommendationsTable = null;
            }

            myMRPStatistics.Parameters = null;
            myMRPStatistics = null;
        }

        /// <summary>
        /// Opens the trace window on the first call, passing this instance to the factory, and
        /// reuses it through Show on later calls; OnTraceFormClosed clears the field so a closed
        /// window is created again. The grid then focuses the first plan row behind the clicked
        /// receipts or gross requirements cell, if that cell has any rows.
        /// </summary>
        public void ShowOrUpdateTraceWindow(CellUserData cdata) {
            if (myTraceWindow == null) {
                myTraceWindow = myApp.ServiceManager.UIFactory.NewFrm_MRPResultsTrace(this, cdata, myMRPStatistics);
            } else {
                myTraceWindow.Show(cdata);
            }
            if (cdata.RowType == RowTypeEnum.Receipts && cdata.Period.ReceiptDataRows.Count > 0)
                FocusOnItem(cdata.Period.ReceiptDataRows[0]);
            if (cdata.RowType == RowTypeEnum.GrossRequirements && cdata.Period.RequirementDataRows.Count > 0)
                FocusOnItem(cdata.Period.RequirementDataRows[0]);
        }

        /// <summary>
        /// Payload stored for a clickable cell: the period it shows and the row it belongs to.
        /// InitializeRowCellValue creates it and ShowOrUpdateTraceWindow consumes it.
        /// </summary>
        public class CellUserData {
            public ItemPeriod Period;
            public RowTypeEnum RowType;
            public CellUserData(ItemPeriod period, RowTypeEnum rowType) {
                RowType = rowType;
                Period = period;
            }
        }

        /// <summary>
        /// Totals and source rows for one item in one period. Receipts and Requirements are both
        /// kept positive, and after CalculateStock, FinalStock equals InitialStock plus Receipts
        /// minus Requirements. TotalRecommendedReceipts is a running sum over earlier periods, set
        /// while cells are filled.
        /// </summary>
        public class ItemPeriod : IDisposable {
            public string ResourceCode;
            public decimal InitialStock;
            public decimal RecommendedReceipts;
            public decimal Receipts;
            public List<BxPPSDataSet.MRPResourcePlanRow> ReceiptDataRows;
            public decimal Requirements;
            public List<BxPPSDataSet.MRPResourcePlanRow> RequirementDataRows;
            public decimal FinalStock;
            public DateTime PeriodStartDay;
            public DateTime PeriodEndDay;
            public bool HasErrorReceipt;
            public bool HasErrorRequirement;
            public BxPPSDataSet.VVOrderOriginEnum OrderOrigin;
            public decimal TotalRecommendedReceipts;

            public ItemPeriod(DateTime periodStartDay, DateTime periodEndDay, string resCode) {
                PeriodEndDay = periodEndDay;
                PeriodStartDay = periodStartDay;
                ResourceCode = resCode;
                RequirementDataRows = new List<BxPPSDataSet.MRPResourcePlanRow>();
                ReceiptDataRows = new List<BxPPSDataSet.MRPResourcePlanRow>();
                Requirements = 0.0M;
                Receipts = 0.0M;
                TotalRecommendedReceipts = 0.0M;

                HasErrorReceipt = false;
                HasErrorRequirement = false;
            }

            #region IDisposable Members
            /// <summary>
            /// Drops both row lists; the period must not be read afterwards, since its lists are
            /// then null.
            /// </summary>
            public void Dispose() {
                ReceiptDataRows.Clear();
                ReceiptDataRows = null;

                RequirementDataRows.Clear();
                RequirementDataRows = null;
            }
            #endregion
        }

        /// <summary>
        /// Works in three steps over the plan table. The first pass collects the codes of shown
        /// items that the simulation Items table lacks, one query then fetches those codes and
        /// merges them into the lookup, and the last pass places each shown row into its item's
        /// period. When DisplayItemsWithoutRequirements is off, rows whose item has no
        /// recommendation are skipped in both passes.
        /// </summary>
        protected BxDictionary<string, SortedList<System.DateTime, ItemPeriod>> InitializeItems(TimePeriodEnum timePeriod) {
            BxDictionary<string, SortedList<DateTime, ItemPeriod>> items = new BxDictionary<string, SortedList<DateTime, ItemPeriod>>(BxCoreUtility.DictionaryEqualityComparer);

            BxPPSDataObjectSet.ItemsObjectList items_DataObjectList = new BxPPSDataObjectSet.ItemsObjectList();
            items_DataObjectList.LoadFromDataTable(myMRPStatistics.SimulationResultsDataSet.Items);
            BxDictionary<string, BxPPSDataObjectSet.ItemsObjectRow> itemDataDict = new BxDictionary<string, BxPPSDataObjectSet.ItemsObjectRow>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (BxPPSDataObjectSet.ItemsObjectRow item_DataObjectRow in items_DataObjectList) {
                itemDataDict.Add(item_DataObjectRow.ItemCodeSBO, item_DataObjectRow);
            }

            List<string> itemCodes = new List<string>();
            foreach (BxPPSDataSet.MRPResourcePlanRow planRow in myMRPStatistics.ResPlanDataTable) {
                string itemCode = planRow.ResourceCode;
                if (!myMRPStatistics.Parameters.DisplayItemsWithoutRequirements && !myMRPStatistics.ItemsHavingRecommendations.Contains(itemCode)) {
                    continue;
                }

                BxPPSDataObjectSet.ItemsObjectRow itemDataRow;
                if (!itemDataDict.TryGetValue(planRow.ResourceCode, out itemDataRow)) {
                    itemCodes.Add(itemCode);
                }
            }

            // One batch query fills the gaps, so the per-row fallback in
            // CalculateDeltaQuantityAndCheckRow is reached only for codes this query does not
            // return.
            BxPPSDataSet.ItemsDataTable newItems = myApp.BLLModulesManager.GetBLLModule().ItemsQueryByItemCodes(myApp.DBConnectionParams, itemCodes);
            items_DataObjectList = new BxPPSDataObjectSet.ItemsObjectList();
            items_DataObjectList.LoadFromDataTable(newItems);
            foreach (BxPPSDataObjectSet.ItemsObjectRow item_DataObjectRow in items_DataObjectList) {
                itemDataDict.Add(item_DataObjectRow.ItemCodeSBO, item_DataObjectRow);
            }

            foreach (BxPPSDataSet.MRPResourcePlanRow planRow in myMRPStatistics.ResPlanDataTable) {
                string itemCode = planRow.ResourceCode;
                if (!myMRPStatistics.Parameters.DisplayItemsWithoutRequirements && !myMRPStatistics.ItemsHavingRecommendations.Contains(itemCode)) {
                    continue;
                }
                BxPPSDataObjectSet.ItemsObjectRow itemData;
                // itemData stays null when the code is still unknown, and
                // CalculateDeltaQuantityAndCheckRow then tries a single lookup by code.
                itemDataDict.TryGetValue(itemCode, out itemData);
                if (!CalculateDeltaQuantityAndCheckRow(planRow, itemData)) {
                    continue;
                }

                DateTime periodStartDate_Key;
                DateTime periodEndDate;
                // A row due before Today goes to a past key whatever its type, and a SUFO or
                // SalesOrder row due later also goes to PASTDATAKEY. Only other future rows get a
                // calendar period; for example, with Week selected, a future PO row lands in the
                // week that contains its due date.
                if (planRow.DueDate.Date < Today) {
                    periodStartDate_Key = (planRow.OrderOrigin != BxPPSDataSet.VVOrderOriginEnum.Recommended) ? PASTDATAKEY : PASTDUEKEY;
                    periodEndDate = periodStartDate_Key;
                }
                else {
                    if (planRow.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.SUFO || planRow.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.SalesOrder) {
                        periodStartDate_Key = PASTDATAKEY;
                        periodEndDate = periodStartDate_Key;
                    }
                    else {
                        CalculatePeriodStartEndDates(planRow.DueDate.Date, timePeriod, out periodStartDate_Key, out periodEndDate);
                    }
                }

                // Creates the item's period list and the period itself on first use, so repeated
                // rows for the same item and period accumulate into one ItemPeriod.
                SortedList<DateTime, ItemPeriod> itemTimePeriodDict;
                if (!items.TryGetValue(itemCode, out itemTimePeriodDict)) {
                    items.Add(itemCode, new SortedList<DateTime, ItemPeriod>());
                    itemTimePeriodDict = items[itemCode];
                }
                if (!itemTimePeriodDict.ContainsKey(periodStartDate_Key)) itemTimePeriodDict.Add(periodStartDate_Key, new ItemPeriod(periodStartDate_Key, periodEndDate, itemCode));
                ItemPeriod itemPeriod = itemTimePeriodDict[periodStartDate_Key];
                // OrderOrigin keeps the origin of the last row added to the period.
                itemPeriod.OrderOrigin = planRow.OrderOrigin;
                bool hasError = false;
                // The error set is consulted only for PO, PraPO and Production rows, so
                // CollectErrorIDs must have filled it before such a row is grouped.
                if ((planRow.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.PO ||
                     planRow.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.PraPO ||
                     planRow.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.Production) &&
                    myProdOrderErrorDocEntries.Contains(planRow.DocEntry))
                    hasError = true;
                // The sign of DeltaQuantity decides the side. A positive delta adds to receipts,
                // and anything else is subtracted from requirements: a delta of -4 raises
                // Requirements by 4, and a delta of zero adds the row to RequirementDataRows
                // without changing the total.
                if (planRow.DeltaQuantity > 0) {
                    itemPeriod.Receipts += planRow.DeltaQuantity;
                    if (planRow.OrderOrigin == BxPPSDataSet.VVOrderOriginEnum.Recommended) {
                        itemPeriod.RecommendedReceipts += planRow.DeltaQuantity;
                    }
                    itemPeriod.ReceiptDataRows.Add(planRow);
                    // The flag is set when any receipt row added to the period has an error.
                    itemPeriod.HasErrorReceipt |= hasError;
                }
                else {
                    itemPeriod.Requirements -= planRow.DeltaQuantity;
                    itemPeriod.RequirementDataRows.Add(planRow);
                    itemPeriod.HasErrorRequirement |= hasError;
                }
            }

            return items;
        }

        protected string QtyToString(decimal quantity) {
            // Zero yields null, so the cell stays blank; any other value is converted to double
            // and formatted by DoubleToStringStripZeros.
            return ((quantity != 0.0M) ? BxCoreUtility.DoubleToStringStripZeros(BxCoreUtility.DecimalToDouble(quantity)) : null);
        }

        protected void AddRowQtyCell(out string cellValue, decimal quantity) {
            cellValue = QtyToString(quantity);
        }

        /// <summary>
        /// Fills one cell for one row type and returns that row's quantity for the period. It also
        /// advances TotalRecommendedReceipts from the previous period, so periods must be passed in
        /// order; a previous total of 5 and 3 recommended here give 8. Only recommended receipts,
        /// receipts and gross requirements cells with a positive quantity get a CellUserData entry
        /// at colIdx, and that entry replaces any earlier one for the column.
        /// </summary>
        protected decimal InitializeRowCellValue(out String cellValue, ItemPeriod itemPeriod, ItemPeriod lastItemPeriod, RowTypeEnum rowType, BxDictionary<int, CellUserData> itemDataDict,
            int colIdx) {
            decimal periodStockBalance = 0.0M;
            itemPeriod.TotalRecommendedReceipts = (lastItemPeriod != null ? lastItemPeriod.TotalRecommendedReceipts : 0.0M) + itemPeriod.RecommendedReceipts;
            switch (rowType) {
                case RowTypeEnum.RecommendedReceipts:
                    AddRowQtyCell(out cellValue, itemPeriod.RecommendedReceipts);
                    periodStockBalance = itemPeriod.RecommendedReceipts;
                    if (itemPeriod.RecommendedReceipts > 0) itemDataDict[colIdx] = new CellUserData(itemPeriod, rowType);
                    break;
                case RowTypeEnum.InitialStock:
                    AddRowQtyCell(out cellValue, itemPeriod.InitialStock);
                    periodStockBalance = itemPeriod.InitialStock;
                    break;
                case RowTypeEnum.Receipts:
                    AddRowQtyCell(out cellValue, itemPeriod.Receipts);
                    periodStockBalance = itemPeriod.Receipts;
                    if (itemPeriod.Receipts > 0) itemDataDict[colIdx] = new CellUserData(itemPeriod, rowType);
                    break;
                case RowTypeEnum.GrossRequirements:
                    AddRowQtyCell(out cellValue, itemPeriod.Requirements);
                    periodStockBalance = itemPeriod.Requirements;
                    if (itemPeriod.Requirements > 0) itemDataDict[colIdx] = new CellUserData(itemPeriod, rowType);
                    break;
                case RowTypeEnum.FinalStock:
                    AddRowQtyCell(out cellValue, itemPeriod.FinalStock);
                    periodStockBalance = itemPeriod.FinalStock;
                    break;
                default:
                    // Any value outside the five row types ends here and throws.
                    throw new Exception(L.UnsupportedResourceTypeFormat(rowType));
            }
            return periodStockBalance;
        }

        public enum RowTypeEnum { RecommendedReceipts, InitialStock, Receipts, GrossRequirements, FinalStock };

        /// <summary>
        /// Only four row types have labels; RecommendedReceipts and any other value get the
        /// placeholder text.
        /// </summary>
        protected string RowTypeTranslated(RowTypeEnum rtype) {
            switch (rtype) {
                case RowTypeEnum.InitialStock: return myInitialStockLocalizedString;
                case RowTypeEnum.Receipts: return myReceiptsLocalizedString;
                case RowTypeEnum.GrossRequirements: return myGrossRequirementsLocalizedString;
                case RowTypeEnum.FinalStock: return myFinalStockLocalizedString;
                default: return "??NOTRANS??";
            }
        }

        /// <summary>
        /// Pairs a column's period start with an identifier object; Draw starts a new, empty list
        /// on each redraw.
        /// </summary>
        protected class ColumnIDEntry {
            public DateTime StartDay;
            public object ID;

            public ColumnIDEntry(DateTime startDay, object id) {
                StartDay = startDay;
                ID = id;
            }
        }

        /// <summary>
        /// For each item, runs a balance through the periods in key order, starting from zero, so
        /// the past buckets come before the dated ones. For example, receipts of 10 and
        /// requirements of 4 in the first period give a final stock of 6, which becomes the next
        /// period's initial stock.
        /// </summary>
        protected void CalculateStock(BxDictionary<string, SortedList<DateTime, ItemPeriod>> items) {
            //calculacte stock
            foreach (SortedList<DateTime, ItemPeriod> timePeriodDict in items.Values) {
                decimal previousFinalStock = 0.0M;
                foreach (ItemPeriod itemPeriod in timePeriodDict.Values) {
                    itemPeriod.InitialStock = previousFinalStock;
                    itemPeriod.FinalStock = itemPeriod.InitialStock + itemPeriod.Receipts - itemPeriod.Requirements;
                    previousFinalStock = itemPeriod.FinalStock;
                }
            }
        }

        /// <summary>
        /// Day trims the time. Month runs from day 1 to the last day of the month: a date on day 17
        /// moves back 16 days, and adding one month and then subtracting a day gives the month's
        /// end. Any other value leaves both outputs at the untrimmed input.
        /// </summary>
        protected void CalculatePeriodStartEndDates(DateTime date, TimePeriodEnum period, out DateTime periodStartDay, out DateTime periodEndDay) {
            DateTime calcDate;
            //Assume day selected
            periodEndDay = calcDate = date;
            periodStartDay = calcDate;
            switch (period) {
                case TimePeriodEnum.Day:
                    periodEndDay = calcDate = date.Date;
                    periodStartDay = calcDate;
                    break;
                case TimePeriodEnum.Month:
                    calcDate = date.Date;
                    periodStartDay = calcDate.AddDays(-date.Date.Day + 1);
                    calcDate = periodStartDay.AddMonths(1);
                    periodEndDay = calcDate.AddDays(-1);
                    break;
                case TimePeriodEnum.Week:
                    int weekOfYear = myApp.GetWeekOfYear(date);
                    periodEndDay = calcDate = date.Date;
                    periodStartDay = calcDate;
                    // The week start is the date minus its weekday number plus one, and the end is
                    // six days after the start. This depends on the numbering
                    // returned by GetDayOfWeekInt.
                    periodStartDay = periodStartDay.AddDays(-(myApp.GetDayOfWeekInt(periodStartDay.DayOfWeek)));
                    periodStartDay = periodStartDay.AddDays(1);
                    periodEndDay = periodStartDay.AddDays(7);
                    periodEndDay = periodEndDay.AddDays(-1);
                    break;
            }
        }

        /// <summary>
        /// Advances a column date by myDateStep units of the period chosen in the last Draw call;
        /// an unknown period returns the date unchanged. Month steps use AddMonths, so day 31
        /// becomes the last day of a shorter month.
        /// </summary>
        protected DateTime StepDate(DateTime date) {
            switch (myTimePeriodComboBoxSelectedValue) {
                case TimePeriodEnum.Day: return date.AddDays(myDateStep);
                case TimePeriodEnum.Week: return date.AddDays(myDateStep * 7);
                case TimePeriodEnum.Month: return date.AddMonths(myDateStep);
                default: return date;
            }
        }

        /// <summary>
        /// Called when the trace window closes, so the next ShowOrUpdateTraceWindow creates a new
        /// window instead of showing the closed one.
        /// </summary>
        public void OnTraceFormClosed() {
            myTraceWindow = null;
        }

        /// <summary>
        /// Converts the row's Quantity into DeltaQuantity through the master data module, using the
        /// item record from the caller or, when that is null, one fetched by item code. If neither
        /// exists, the row's DeltaQuantity is left as it was. The result is true on every path.
        /// </summary>
        protected bool CalculateDeltaQuantityAndCheckRow(BxPPSDataSet.MRPResourcePlanRow planRow, BxPPSDataObjectSet.ItemsObjectRow itemObject) {
            bool rowIsValid = true;
            if (itemObject == null) {
                BxPPSDataSet.ItemsRow itemRow = myApp.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(myApp.DBConnectionParams, planRow.ResourceCode);
                if (itemRow != null) {
                    itemObject = new BxPPSDataObjectSet.ItemsObjectRow();
                    itemObject.LoadFromDataRow(itemRow);
                }
            }
            if (itemObject != null) {
                decimal deltaQuantity = 0.0M;
                myApp.BLLModulesManager.GetMasterDataBLLModule().CalculateDeltaQuantity(ref deltaQuantity, planRow.Quantity, planRow.IsBaseUoM, planRow.MRPResourceType, itemObject);
                planRow.DeltaQuantity = deltaQuantity;
            }
            return rowIsValid;
        }

        public void FocusOnItem(BxPPSDataSet.MRPResourcePlanRow resourcePlanRow) {
            FocusOnItem(resourcePlanRow, false);
        }

        protected TimePeriodEnum myTimePeriodComboBoxSelectedValue;

        public enum TimePeriodEnum { Day, Week, Month };

        /// <summary>
        /// Rebuilds everything for the chosen period in a fixed order: labels and column map,
        /// grouped items, stock balances, then the grid from Today to the day after ToDate, with
        /// progress ticks between the stages. CollectErrorIDs should run first, and the statistics
        /// must not have been released.
        /// </summary>
        public void Draw(TimePeriodEnum timePeriod) {
            myTimePeriodComboBoxSelectedValue = timePeriod;

            myInitialStockLocalizedString = "  " + L.MRPResultsRow_InitialStock;
            myReceiptsLocalizedString = "+ " + L.MRPResultsRow_Receipts;
            myGrossRequirementsLocalizedString = "- " + L.MRPResultsRow_GrossRequirements;
            myFinalStockLocalizedString = "= " + L.MRPResultsRow_FinalStock;

            myColumnIDMap = new List<ColumnIDEntry>();
            myItems = InitializeItems(timePeriod);

            myApp.IncrementProgressBar();

            CalculateStock(myItems);

            myApp.IncrementProgressBar();

            DrawGrid(Today, ToDate.AddDays(1), timePeriod);

        }

        /// <summary>
        /// Rebuilds the set from scratch on each call, adding each production order entry from the
        /// error log once.
        /// </summary>
        public void CollectErrorIDs() {
            myProdOrderErrorDocEntries = new Set<int>();
            foreach (BxPPSDataSet.MRPErrorLogRow row in myMRPStatistics.ErrorLog)
                if (!myProdOrderErrorDocEntries.Contains(row.ProdOrderDocEntryTrans))
                    myProdOrderErrorDocEntries.Add(row.ProdOrderDocEntryTrans);
        }

        /// <summary>
        /// Frees the statistics first, then disposes every period and drops the map. Draw must have
        /// run first, since myItems is iterated without a null check.
        /// </summary>
        public virtual void Release() {
            ReleasePPSResources();
            foreach (KeyValuePair<string, SortedList<DateTime, ItemPeriod>> itemPair in myItems) {
                foreach (KeyValuePair<DateTime, ItemPeriod> itemDatePair in itemPair.Value) {
                    itemDatePair.Value.Dispose();
                }
            }
            myItems.Clear();
            myItems = null;
        }
    }
}
