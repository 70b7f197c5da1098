// Flexible production (food module): the weekly daily plan, its schedule on the assembly lines,
// the material plan (components cooked ahead, base materials) and the production orders made
// from it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class FlexProd
    {
        public const string SHIFT_MORNING = "1";
        public const string SHIFT_AFTERNOON = "2";

        private BxDBConnectionParams DBConnectionParams { get { return myModule.DBConnectionParams; } }

        /// <summary>The callbacks of the form that releases a day's production orders.</summary>
        public class FPDailyPlanContainerForDelegates
        {
            public readonly Action<string> ProgressBarSetText;
            public readonly Action IncrementProgressBar;
            public readonly Action<int> DoAllocationForDocEntry;
            public readonly Action<string> ShowBlueText;
            public readonly Action<string> ShowErrorText;
            public readonly Action<string> ShowGreenText;
            public readonly Func<int, bool> CloseOrCancelProductionOrderByDocEntry;

            public FPDailyPlanContainerForDelegates(Action<string> progressBarSetText, Action incrementProgressBar, Action<int> doAllocationForDocEntry,
                Action<string> showBlueText, Action<string> showErrorText, Action<string> showGreenText, Func<int, bool> closeOrCancelProductionOrderByDocEntry)
            {
                ProgressBarSetText = progressBarSetText;
                IncrementProgressBar = incrementProgressBar;
                DoAllocationForDocEntry = doAllocationForDocEntry;
                ShowBlueText = showBlueText;
                ShowErrorText = showErrorText;
                ShowGreenText = showGreenText;
                CloseOrCancelProductionOrderByDocEntry = closeOrCancelProductionOrderByDocEntry;
            }
        }

        /// <summary>A quantity as the daily plan shows it: two decimals.</summary>
        public static decimal Round(decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>The custom code of the production orders made for the plan day.</summary>
        private static string CustomCodeFor(DateTime planDay)
        {
            return "FP" + planDay.ToString("yyyyMMdd");
        }

        private static decimal Dec(object value)
        {
            return value == null || value is DBNull || (value is string && ((string)value).Length == 0) ? 0m : Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static decimal PerUnit(BxPPSDataSet.ItemsRow item)
        {
            return item == null || item.IsItemsPerProductionUnitNull() || item.ItemsPerProductionUnit <= 0 ? 1m : item.ItemsPerProductionUnit;
        }

        #region configuration and items

        /// <summary>
        /// The display configuration: the day starts at 6:00 and the afternoon shift at 14:00; the
        /// active work centers are the assembly lines (and the rows of the overview), the active
        /// employee resources the teams.
        /// </summary>
        public ProductionDisplayConfiguration GetDisplayConfigurationTest()
        {
            ProductionDisplayConfiguration configuration = new ProductionDisplayConfiguration();
            configuration.PlanningStartTime = DateTime.Today.AddHours(6);
            configuration.AfternoonShiftStartTime = DateTime.Today.AddHours(14);
            configuration.AssemblyLines = myModule.FlexProdActiveCodes(new BxPPSDataSet.WorkCenterDataTable());
            configuration.TeamItems = myModule.FlexProdActiveCodes(new BxPPSDataSet.EmpResourceDataTable());
            configuration.ProductionOverviewWorkcenters = new List<string>(configuration.AssemblyLines);
            return configuration;
        }

        public BxPPSDataSet.FPDailyPlanChangeReasonsDataTable DailyPlanChangeReasons_QueryAll()
        {
            return myModule.DailyPlanChangeReasons_QueryAll();
        }

        /// <summary>The main products (the items of the main product group; all items when it is not set), by item code.</summary>
        public Dictionary<string, FPItem> GetItemsByItemCode(ProductionDisplayConfiguration configuration)
        {
            Dictionary<string, FPItem> items = new Dictionary<string, FPItem>();
            foreach (BxPPSDataSet.ItemsRow row in myModule.FlexProdItemsQueryByGroup(FPItemGroups.TheMainProductItemGroup))
            {
                FPItem item = new FPItem();
                item.ItemCode = row.ItemCodeSBO;
                item.ItemName = row.IsItemNameSBONull() ? "" : row.ItemNameSBO;
                item.InventoryUoM = row.IsInventoryUOMSBONull() ? "" : row.InventoryUOMSBO;
                item.ItemsPerProductionUnit = row.IsItemsPerProductionUnitNull() ? 0 : row.ItemsPerProductionUnit;
                items[item.ItemCode] = item;
            }
            return items;
        }

        #endregion

        #region working days

        /// <summary>
        /// A day is a working day when the shift plan gives it at least <paramref name="workingHours"/>
        /// productive hours; a day the shift plan does not list is a working day from Monday to
        /// Friday. The answers are kept in <paramref name="knownDays"/>.
        /// </summary>
        public bool PlanDays_IsWorkingDay(DateTime day, string shiftPlan, decimal workingHours, BxDictionary<DateTime, bool> knownDays)
        {
            bool working;
            if (knownDays != null && knownDays.TryGetValue(day.Date, out working))
                return working;
            int? seconds = myModule.FlexProdShiftPlanDayProductiveSeconds(shiftPlan, day);
            if (seconds == null)
                working = day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday;
            else
                working = seconds.Value > 0 && seconds.Value >= workingHours * 3600;
            if (knownDays != null)
                knownDays[day.Date] = working;
            return working;
        }

        /// <summary>The working day <paramref name="count"/> working days before the day (the day itself for 0).</summary>
        private DateTime WorkingDaysBefore(DateTime day, int count, string shiftPlan, decimal workingHours, BxDictionary<DateTime, bool> knownDays)
        {
            DateTime result = day.Date;
            for (int tries = 0; count > 0 && tries < 366; tries++)
            {
                result = result.AddDays(-1);
                if (PlanDays_IsWorkingDay(result, shiftPlan, workingHours, knownDays))
                    count--;
            }
            return result;
        }

        #endregion

        #region schedule

        /// <summary>
        /// Places the main products of every day on their assembly lines, in ordering sequence, one
        /// production order per production unit. A line works two shifts from the planning start
        /// (until as long after the afternoon start as the morning shift lasts); after the set-up
        /// times the units share that time evenly.
        /// </summary>
        public SortedDictionary<DateTime, ProductionScheduleResults> ScheduleDaysForMainProducts(MaterialPlanningParameters parameters)
        {
            ProductionDisplayConfiguration configuration = GetDisplayConfigurationTest();
            TimeSpan start = configuration.PlanningStartTime.TimeOfDay;
            double lineMinutes = 2 * (configuration.AfternoonShiftStartTime.TimeOfDay - start).TotalMinutes;
            Dictionary<string, BxPPSDataSet.ItemsRow> items = ItemsOf(parameters.MainProducts.Select(p => p.ItemCode));

            SortedDictionary<DateTime, ProductionScheduleResults> results = new SortedDictionary<DateTime, ProductionScheduleResults>();
            foreach (var day in parameters.MainProducts.GroupBy(p => p.Day.Date).OrderBy(g => g.Key))
            {
                ProductionScheduleResults dayResults = new ProductionScheduleResults();
                results.Add(day.Key, dayResults);
                foreach (var line in day.GroupBy(p => p.SignificantWorkCenter ?? ""))
                {
                    List<ProductionRequirementEntry> entries = line.OrderBy(p => p.OrderingSequence).ToList();
                    int units = entries.Sum(p => Units(p.Quantity));
                    double setup = entries.Sum(p => (double)p.SetupTimeMinutes);
                    double unitMinutes = Math.Max(1, (lineMinutes - setup) / Math.Max(1, units));
                    DateTime clock = day.Key + start;
                    foreach (ProductionRequirementEntry entry in entries)
                    {
                        clock = clock.AddMinutes((double)entry.SetupTimeMinutes);
                        BxPPSDataSet.ItemsRow item;
                        items.TryGetValue(entry.ItemCode, out item);
                        decimal remaining = entry.Quantity;
                        for (int i = Units(entry.Quantity); i > 0; i--)
                        {
                            FPProductionOrder order = new FPProductionOrder();
                            order.ProductCode = entry.ItemCode;
                            order.AssemblyLineCode = entry.SignificantWorkCenter;
                            order.OrderingSequence = entry.OrderingSequence;
                            order.TeamIdentifier = entry.TeamIdentifier;
                            order.PlanDay = day.Key;
                            order.Quantity = Math.Min(1m, remaining) * PerUnit(item);
                            remaining -= 1m;
                            FPAllocation allocation = new FPAllocation();
                            allocation.WorkCenterCode = entry.SignificantWorkCenter;
                            allocation.Start = clock;
                            allocation.Finish = clock = clock.AddMinutes(unitMinutes);
                            order.Allocations.Add(allocation);
                            dayResults.ProductionOrders.Add(order);
                        }
                    }
                }
            }
            return results;
        }

        private static int Units(decimal quantity)
        {
            return quantity <= 0 ? 0 : (int)Math.Ceiling(quantity);
        }

        private Dictionary<string, BxPPSDataSet.ItemsRow> ItemsOf(IEnumerable<string> itemCodes)
        {
            List<string> codes = itemCodes.Where(c => !string.IsNullOrEmpty(c)).Distinct().ToList();
            Dictionary<string, BxPPSDataSet.ItemsRow> items = new Dictionary<string, BxPPSDataSet.ItemsRow>();
            if (codes.Count > 0)
                foreach (BxPPSDataSet.ItemsRow row in myModule.ItemsQueryByItemCodes(DBConnectionParams, codes))
                    items[row.ItemCodeSBO] = row;
            return items;
        }

        /// <summary>
        /// The production orders of all days by plan day, product, assembly line and ordering
        /// sequence; groups in day, line and sequence order.
        /// </summary>
        public List<FPProductionOrderGroup> GroupDailyProductionOrderPlans(SortedDictionary<DateTime, ProductionScheduleResults> dayResults, DateTime afternoonShiftStartTime)
        {
            Dictionary<string, FPProductionOrderGroup> groups = new Dictionary<string, FPProductionOrderGroup>();
            List<FPProductionOrderGroup> result = new List<FPProductionOrderGroup>();
            foreach (KeyValuePair<DateTime, ProductionScheduleResults> day in dayResults)
            {
                foreach (FPProductionOrder order in day.Value.ProductionOrders)
                {
                    string key = order.PlanDay.ToString("yyyyMMdd") + "\t" + order.ProductCode + "\t" + order.AssemblyLineCode + "\t" + order.OrderingSequence;
                    FPProductionOrderGroup group;
                    if (!groups.TryGetValue(key, out group))
                    {
                        groups.Add(key, group = new FPProductionOrderGroup());
                        group.AfternoonShiftStartTime = afternoonShiftStartTime;
                        result.Add(group);
                    }
                    group.AddProductionOrder(order);
                }
            }
            return result.OrderBy(g => g.PlanDay).ThenBy(g => g.AssemblyLineCode).ThenBy(g => g.OrderingSequence).ToList();
        }

        /// <summary>
        /// Splits each plan line into a morning and an afternoon part, by how many of its production
        /// units the schedule places on the assembly line before and after the afternoon start. The
        /// set-up stays with the first part; a line without scheduled units stays in the morning.
        /// </summary>
        public MaterialPlanningParameters SplitMaterialPlanningParametersByShift(MaterialPlanningParameters parameters, List<FPProductionOrderGroup> prodOrderGroups)
        {
            MaterialPlanningParameters result = new MaterialPlanningParameters();
            foreach (ProductionRequirementEntry entry in parameters.MainProducts)
            {
                FPProductionOrderGroup group = prodOrderGroups.FirstOrDefault(g => g.PlanDay == entry.Day.Date && g.ProductCode == entry.ItemCode
                    && g.AssemblyLineCode == entry.SignificantWorkCenter && g.OrderingSequence == entry.OrderingSequence);
                int morning = group == null ? 1 : group.GetNumberOfAllocationsForWorkCenterAndTime(group.AssemblyLineCode, group.AfternoonShiftStartTime, true);
                int afternoon = group == null ? 0 : group.GetNumberOfAllocationsForWorkCenterAndTime(group.AssemblyLineCode, group.AfternoonShiftStartTime, false);
                decimal morningQuantity = morning + afternoon == 0 ? entry.Quantity : entry.Quantity * morning / (morning + afternoon);
                if (morningQuantity > 0 || entry.Quantity <= 0)
                    result.MainProducts.Add(Split(entry, SHIFT_MORNING, morningQuantity, entry.SetupTimeMinutes));
                if (entry.Quantity - morningQuantity > 0)
                    result.MainProducts.Add(Split(entry, SHIFT_AFTERNOON, entry.Quantity - morningQuantity, morningQuantity > 0 ? 0 : entry.SetupTimeMinutes));
            }
            return result;
        }

        private static ProductionRequirementEntry Split(ProductionRequirementEntry entry, string shift, decimal quantity, decimal setupTimeMinutes)
        {
            ProductionRequirementEntry split = entry.Clone();
            split.Shift = shift;
            split.Quantity = quantity;
            split.SetupTimeMinutes = setupTimeMinutes;
            return split;
        }

        #endregion

        #region material plan

        /// <summary>
        /// The parts the plan needs: each main product (inventory units) on its plan day, and down its
        /// bills of materials the components, cooked <paramref name="workingHoursForCooking"/> hours
        /// (in whole days, counted in working days) before the day that uses them, and the base
        /// materials, needed on the day of the part that uses them. With <paramref name="justCookings"/>
        /// only the components and their base materials. Each part carries the quantities of the
        /// production orders already made for it.
        /// </summary>
        public ProductionMaterialPlanningResults PlanDays(MaterialPlanningParameters parameters, string shiftPlan, decimal workingHoursForDailyProductionPlan, decimal workingHoursForCooking, bool justCookings)
        {
            ProductionMaterialPlanningResults results = new ProductionMaterialPlanningResults();
            BxDictionary<DateTime, bool> knownDays = new BxDictionary<DateTime, bool>();
            int cookingDays = (int)Math.Ceiling(workingHoursForCooking / 24m);
            Dictionary<string, BxPPSDataSet.ItemsRow> items = new Dictionary<string, BxPPSDataSet.ItemsRow>();
            Dictionary<string, List<KeyValuePair<string, decimal>>> boms = new Dictionary<string, List<KeyValuePair<string, decimal>>>();

            foreach (ProductionRequirementEntry entry in parameters.MainProducts)
            {
                BxPPSDataSet.ItemsRow item = Item(items, entry.ItemCode);
                FPProducedPart main = NewPart(item, entry.ItemCode, entry.Quantity * PerUnit(item), entry, entry.Day.Date);
                if (!justCookings)
                    results.Parts.Add(main);
                AddMaterials(results, main, main, items, boms, 0, cookingDays, shiftPlan, workingHoursForDailyProductionPlan, knownDays, justCookings);
            }

            foreach (var tag in results.Parts.GroupBy(p => p.PlanDay))
            {
                Dictionary<Tuple<string, DateTime>, decimal[]> made = myModule.FlexProdProductionOrderQuantities(CustomCodeFor(tag.Key));
                foreach (FPProducedPart part in tag)
                {
                    decimal[] quantities;
                    if (made.TryGetValue(Tuple.Create(part.ItemCode, part.AllocatedDay), out quantities))
                    {
                        // the orders of an item and day are counted once, with the first part of it
                        part.ProductionOrderPlannedQuantity = quantities[0];
                        part.ProductionOrderCompletedQuantity = quantities[1];
                        made.Remove(Tuple.Create(part.ItemCode, part.AllocatedDay));
                    }
                }
            }
            return results;
        }

        private BxPPSDataSet.ItemsRow Item(Dictionary<string, BxPPSDataSet.ItemsRow> items, string itemCode)
        {
            BxPPSDataSet.ItemsRow item;
            if (!items.TryGetValue(itemCode, out item))
                items[itemCode] = item = myModule.ItemsGetByItemCode(DBConnectionParams, itemCode);
            return item;
        }

        /// <summary>The item lines of the item's bill of materials (per piece), read once.</summary>
        private List<KeyValuePair<string, decimal>> BoM(Dictionary<string, List<KeyValuePair<string, decimal>>> boms, string itemCode)
        {
            List<KeyValuePair<string, decimal>> lines;
            if (!boms.TryGetValue(itemCode, out lines))
                boms[itemCode] = lines = myModule.FlexProdBoMLinesPerPiece(itemCode);
            return lines;
        }

        private static FPProducedPart NewPart(BxPPSDataSet.ItemsRow item, string itemCode, decimal quantity, ProductionRequirementEntry entry, DateTime allocatedDay)
        {
            FPProducedPart part = new FPProducedPart();
            part.ItemCode = itemCode;
            part.ItemGroup = item == null || item.IsItemsGroupCodeSBONull() ? 0 : item.ItemsGroupCodeSBO;
            part.Quantity = quantity;
            part.PlanDay = entry.Day.Date;
            part.AllocatedDay = allocatedDay;
            part.Shift = entry.Shift;
            part.AssemblyWorkCenter = entry.SignificantWorkCenter;
            part.ConsignationSize = item == null || item.IsProductionMultipleNull() ? 0 : item.ProductionMultiple;
            return part;
        }

        private void AddMaterials(ProductionMaterialPlanningResults results, FPProducedPart main, FPProducedPart parent, Dictionary<string, BxPPSDataSet.ItemsRow> items,
            Dictionary<string, List<KeyValuePair<string, decimal>>> boms, int depth, int cookingDays, string shiftPlan, decimal workingHours, BxDictionary<DateTime, bool> knownDays, bool justCookings)
        {
            if (depth > 20)
                throw new Exception("Bill of materials of " + main.ItemCode + " is recursive");
            List<KeyValuePair<string, decimal>> lines = BoM(boms, parent.ItemCode);
            ProductionRequirementEntry entry = new ProductionRequirementEntry();
            entry.Day = main.PlanDay;
            entry.Shift = main.Shift;
            entry.SignificantWorkCenter = main.AssemblyWorkCenter;
            foreach (KeyValuePair<string, decimal> line in lines)
            {
                BxPPSDataSet.ItemsRow item = Item(items, line.Key);
                int group = item == null || item.IsItemsGroupCodeSBONull() ? 0 : item.ItemsGroupCodeSBO;
                bool isBaseMaterial = group == FPItemGroups.TheBaseMaterialItemGroup || BoM(boms, line.Key).Count == 0;
                DateTime allocatedDay = isBaseMaterial ? parent.AllocatedDay : WorkingDaysBefore(parent.AllocatedDay, cookingDays, shiftPlan, workingHours, knownDays);
                FPProducedPart part = NewPart(item, line.Key, parent.Quantity * line.Value, entry, allocatedDay);
                part.MainProduct = main;
                if (!justCookings || !isBaseMaterial || parent != main)
                    results.Parts.Add(part);
                if (!isBaseMaterial)
                    AddMaterials(results, main, part, items, boms, depth + 1, cookingDays, shiftPlan, workingHours, knownDays, justCookings);
            }
        }

        #endregion

        #region production orders

        /// <summary>
        /// Makes the production orders of the plan day: for each main product one order of its day's parts
        /// (all shifts), due on the day, and under it ("chain") an order for each of its components, due on the day it is cooked;
        /// for cooking-only results the component orders alone. Orders made for the day before are
        /// kept where item, due day and quantity still match the plan, else closed or cancelled and
        /// made again. Each new order is allocated. Errors go to <paramref name="errorsList"/>.
        /// </summary>
        public void GenerateProductionOrdersAndChains(ref int count, BxDictionary<string, BxPPSDataSet.ItemsRow> itemsByItemCode, DateTime day, ProductionMaterialPlanningResults planningResults,
            FPDailyPlanContainerForDelegates containerForDelegates, List<Exception> errorsList)
        {
            string customCode = CustomCodeFor(day.Date);
            containerForDelegates.ProgressBarSetText(day.ToShortDateString());
            Dictionary<string, List<KeyValuePair<string, decimal>>> boms = new Dictionary<string, List<KeyValuePair<string, decimal>>>();
            List<FPProducedPart> parts = planningResults.Parts.Where(p => p.PlanDay == day.Date && p.ItemGroup != FPItemGroups.TheBaseMaterialItemGroup
                && (p.MainProduct == null || BoM(boms, p.ItemCode).Count > 0)).ToList();

            HashSet<Tuple<string, DateTime>> kept = new HashSet<Tuple<string, DateTime>>();
            var existing = myModule.FlexProdOpenProductionOrders(customCode);
            foreach (var key in parts.GroupBy(p => Tuple.Create(p.ItemCode, p.AllocatedDay)))
            {
                var orders = existing.Where(o => o.Item2 == key.Key.Item1 && o.Item3 == key.Key.Item2).ToList();
                if (orders.Count > 0 && orders.Sum(o => o.Item4) == key.Sum(p => p.Quantity))
                    kept.Add(key.Key);
                else
                    foreach (var order in orders)
                        Try(errorsList, () =>
                        {
                            myModule.FlexProdProductionOrderCloseOrCancel(order.Item1); // the delegate only releases the allocations of a closed or cancelled order
                            containerForDelegates.CloseOrCancelProductionOrderByDocEntry(order.Item1);
                        });
            }
            containerForDelegates.IncrementProgressBar();

            int made = 0;
            HashSet<FPProducedPart> done = new HashSet<FPProducedPart>();
            foreach (FPProducedPart main in parts.Where(p => p.MainProduct == null))
            {
                int parent = Make(main, parts, 0, customCode, kept, containerForDelegates, errorsList, ref made);
                foreach (FPProducedPart component in parts.Where(p => p.MainProduct == main))
                {
                    Make(component, parts, parent, customCode, kept, containerForDelegates, errorsList, ref made);
                    done.Add(component);
                }
            }
            foreach (FPProducedPart component in parts.Where(p => p.MainProduct != null && !done.Contains(p)))
                Make(component, parts, 0, customCode, kept, containerForDelegates, errorsList, ref made);

            count += made;
            containerForDelegates.IncrementProgressBar();
        }

        private int Make(FPProducedPart part, List<FPProducedPart> parts, int parentDocEntry, string customCode, HashSet<Tuple<string, DateTime>> kept, FPDailyPlanContainerForDelegates delegates, List<Exception> errorsList, ref int made)
        {
            decimal quantity = parts.Where(p => p.ItemCode == part.ItemCode && p.AllocatedDay == part.AllocatedDay).Sum(p => p.Quantity);   // its shifts' parts together
            if (!kept.Add(Tuple.Create(part.ItemCode, part.AllocatedDay)) || quantity <= 0)
                return 0;
            int docEntry = 0;
            Try(errorsList, () =>
            {
                docEntry = myModule.FlexProdProductionOrderAdd(part.ItemCode, quantity, part.AllocatedDay, customCode, parentDocEntry);
                delegates.DoAllocationForDocEntry(docEntry);
            });
            if (docEntry > 0)
                made++;
            return docEntry;
        }

        private static void Try(List<Exception> errorsList, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                errorsList.Add(ex);
            }
        }

        /// <summary>
        /// Checks that the open production orders of the plan day cover each main product of the day's
        /// plans; one line per item that differs (empty when all match).
        /// </summary>
        public string ValidateDayAfterProdOrderGen(DateTime day)
        {
            BxPPSDataSet.FPDailyPlansDataTable plans = myModule.FPDailyPlans_QueryByDateInterval(DBConnectionParams, day.Date, day.Date.AddDays(1), false);
            Dictionary<string, BxPPSDataSet.ItemsRow> items = ItemsOf(plans.Cast<BxPPSDataSet.FPDailyPlansRow>().Select(p => Convert.ToString(p["ItemCode"])));
            Dictionary<string, decimal> planned = new Dictionary<string, decimal>();
            foreach (BxPPSDataSet.FPDailyPlansRow plan in plans)
            {
                if (plan.IsItemCodeNull() || plan.ItemCode.Length == 0)
                    continue;
                BxPPSDataSet.ItemsRow item;
                items.TryGetValue(plan.ItemCode, out item);
                decimal quantity;
                planned.TryGetValue(plan.ItemCode, out quantity);
                planned[plan.ItemCode] = quantity + Dec(plan["QuantityInProdUoM"]) * PerUnit(item);
            }
            var orders = myModule.FlexProdOpenProductionOrders(CustomCodeFor(day.Date)).Where(o => o.Item3 == day.Date).ToList();
            StringBuilder messages = new StringBuilder();
            foreach (KeyValuePair<string, decimal> plan in planned)
            {
                decimal ordered = orders.Where(o => o.Item2 == plan.Key).Sum(o => o.Item4);
                if (ordered != plan.Value)
                    messages.AppendLine(day.ToShortDateString() + " " + plan.Key + ": " + Round(ordered) + " <> " + Round(plan.Value));
            }
            return messages.ToString();
        }

        #endregion

        #region daily plans

        /// <summary>Marks the plans of the day released (and no longer modified).</summary>
        public void FPDailyPlans_UpdateDayReleased(DateTime day)
        {
            BxPPSDataSet.FPDailyPlansDataTable plans = myModule.FPDailyPlans_QueryByDateInterval(DBConnectionParams, day.Date, day.Date.AddDays(1), false);
            foreach (BxPPSDataSet.FPDailyPlansRow plan in plans)
            {
                plan.Released = true;
                plan.Modified = false;
            }
            myModule.FlexProdInTransaction(tx => BxPPSBLLModule.FlexProdSave(tx, plans));
        }

        private static readonly string[] COMPARED = { "ItemCode", "AssemblyWorkCenter", "QuantityInProdUoM", "OrderingSequence", "TeamIdentifier", "SetupTime" };

        private static bool Differs(System.Data.DataRow a, System.Data.DataRow b)
        {
            foreach (string column in COMPARED)
            {
                object x = a[column], y = b[column];
                if (column == "QuantityInProdUoM" || column == "SetupTime" ? Dec(x) != Dec(y) : !Equals(x is DBNull ? "" : Convert.ToString(x), y is DBNull ? "" : Convert.ToString(y)))
                    return true;
            }
            return false;
        }

        private static string Describe(BxPPSDataSet.FPDailyPlansRow row)
        {
            return (row.IsDayNull() ? "" : row.Day.ToShortDateString()) + " " + row["AssemblyWorkCenter"] + " " + row["ItemCode"] + " " + Round(Dec(row["QuantityInProdUoM"]));
        }

        /// <summary>
        /// Compares the week's plan rows with the stored ones: one line per added (+), changed (*) and
        /// emptied (-) row. <paramref name="inProduction"/> tells whether a changed or emptied row was
        /// released already. For planning, each row's NewQuantityProdUoMTrans is set to the quantity
        /// the plan asks for.
        /// </summary>
        public string FPDailyPlans_WeekGetChanges(BxPPSDataSet.FPDailyPlansDataTable dailyPlans, DateTime weekStartDay, out bool inProduction, bool forPlanning)
        {
            inProduction = false;
            BxPPSDataSet.FPDailyPlansDataTable stored = myModule.FPDailyPlans_QueryByDateInterval(DBConnectionParams, weekStartDay, weekStartDay.AddDays(7), true);
            Dictionary<string, BxPPSDataSet.FPDailyPlansRow> byCode = stored.Cast<BxPPSDataSet.FPDailyPlansRow>().Where(r => !r.IsCodeNull()).ToDictionary(r => r.Code);
            StringBuilder summary = new StringBuilder();
            foreach (BxPPSDataSet.FPDailyPlansRow row in dailyPlans)
            {
                if (forPlanning)
                    row["NewQuantityProdUoMTrans"] = row["QuantityInProdUoM"];
                BxPPSDataSet.FPDailyPlansRow old;
                byCode.TryGetValue(row.IsCodeNull() ? "" : row.Code, out old);
                bool empty = row.IsItemCodeNull() || row.ItemCode.Length == 0;
                if (old == null)
                {
                    if (!empty) summary.AppendLine("+ " + Describe(row));
                }
                else if (empty)
                {
                    summary.AppendLine("- " + Describe(old));
                    inProduction |= !old.IsReleasedNull() && old.Released;
                }
                else if (Differs(row, old))
                {
                    summary.AppendLine("* " + Describe(old) + " -> " + Describe(row));
                    inProduction |= !old.IsReleasedNull() && old.Released;
                }
            }
            return summary.ToString();
        }

        /// <summary>
        /// Stores the week's plan rows: new rows are added, changed ones updated with the next version
        /// (marked modified when already released), emptied ones deleted, then the rows' user-defined
        /// fields written. The change is logged with its reason, comment and user.
        /// </summary>
        public void FPDailyPlans_SaveWeek(BxPPSDataSet.FPDailyPlansDataTable dailyPlans, BxUserTableCustomRowCollection customFieldsForCodes, DateTime weekStartDay, string changeReasonCode, string comment, int userKey)
        {
            bool inProduction;
            string summary = FPDailyPlans_WeekGetChanges(dailyPlans, weekStartDay, out inProduction, false);
            BxPPSDataSet.FPDailyPlansDataTable stored = myModule.FPDailyPlans_QueryByDateInterval(DBConnectionParams, weekStartDay, weekStartDay.AddDays(7), false);
            Dictionary<string, BxPPSDataSet.FPDailyPlansRow> byCode = stored.Cast<BxPPSDataSet.FPDailyPlansRow>().Where(r => !r.IsCodeNull()).ToDictionary(r => r.Code);
            foreach (BxPPSDataSet.FPDailyPlansRow row in dailyPlans)
            {
                BxPPSDataSet.FPDailyPlansRow old;
                byCode.TryGetValue(row.IsCodeNull() ? "" : row.Code, out old);
                bool empty = row.IsItemCodeNull() || row.ItemCode.Length == 0;
                if (old == null)
                {
                    if (empty) continue;
                    BxPPSDataSet.FPDailyPlansRow added = stored.NewFPDailyPlansRow();
                    foreach (string column in COMPARED.Concat(new[] { "Code", "Name", "Day" }))
                        added[column] = row[column];
                    added.Version = 1;
                    added.Released = false;
                    added.Modified = false;
                    stored.AddFPDailyPlansRow(added);
                }
                else if (empty)
                    old.Delete();
                else if (Differs(row, old))
                {
                    foreach (string column in COMPARED)
                        old[column] = row[column];
                    old.Version = (old.IsVersionNull() ? 0 : old.Version) + 1;
                    old.Modified = !old.IsReleasedNull() && old.Released;
                }
            }
            myModule.FlexProdInTransaction(tx =>
            {
                BxPPSBLLModule.FlexProdSave(tx, stored);
                myModule.FlexProdSaveCustomFields(tx, stored, customFieldsForCodes);
            });
            if (summary.Length > 0)
                DBConnectionParams.Logger.Log(EventLogEntryType.Information, summary, "FlexProd", weekStartDay.ToShortDateString(), changeReasonCode, comment, userKey);
        }

        #endregion

        /// <summary>The schedule of the stored plans of the week that starts on the day of <paramref name="now"/>.</summary>
        public SortedDictionary<DateTime, ProductionScheduleResults> ScheduleForTime(DateTime now)
        {
            MaterialPlanningParameters parameters = new MaterialPlanningParameters();
            foreach (BxPPSDataSet.FPDailyPlansRow row in myModule.FPDailyPlans_QueryByDateInterval(DBConnectionParams, now.Date, now.Date.AddDays(7), true))
            {
                if (row.IsItemCodeNull() || row.ItemCode.Length == 0)
                    continue;
                ProductionRequirementEntry entry = new ProductionRequirementEntry();
                entry.ItemCode = row.ItemCode;
                entry.Day = row.Day;
                entry.SignificantWorkCenter = row.IsAssemblyWorkCenterNull() ? "" : row.AssemblyWorkCenter;
                entry.OrderingSequence = row.IsOrderingSequenceNull() ? 0 : row.OrderingSequence;
                entry.Quantity = Dec(row["QuantityInProdUoM"]);
                entry.TeamIdentifier = row.IsTeamIdentifierNull() ? "" : row.TeamIdentifier;
                entry.Shift = "?";
                entry.SetupTimeMinutes = Dec(row["SetupTime"]);
                parameters.MainProducts.Add(entry);
            }
            return ScheduleDaysForMainProducts(parameters);
        }
    }
}
