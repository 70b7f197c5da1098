// Flexible production (food module): the daily plan's requirements, the scheduled production
// orders of a day on the assembly lines, their groups and the display configuration.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BxPPSDataSets
{
    /// <summary>One line of the daily plan to schedule: a main product on an assembly line (quantity in production units).</summary>
    public class ProductionRequirementEntry
    {
        public string ItemCode;
        public DateTime Day;
        public string SignificantWorkCenter;
        public int OrderingSequence;
        public decimal Quantity;
        public string TeamIdentifier;
        /// <summary>"?" until the parameters are split by shift, then "1" (morning) or "2" (afternoon).</summary>
        public string Shift;
        public decimal SetupTimeMinutes;

        public ProductionRequirementEntry Clone()
        {
            return (ProductionRequirementEntry)MemberwiseClone();
        }
    }

    public class MaterialPlanningParameters
    {
        private readonly List<ProductionRequirementEntry> myMainProducts = new List<ProductionRequirementEntry>();

        public List<ProductionRequirementEntry> MainProducts { get { return myMainProducts; } }
    }

    /// <summary>A time slot of a production order on a work center.</summary>
    public class FPAllocation
    {
        public string WorkCenterCode;
        public DateTime Start;
        public DateTime Finish;
    }

    /// <summary>One production unit of a main product, as the daily schedule places it (quantity in inventory units).</summary>
    public class FPProductionOrder
    {
        public string ProductCode;
        public string AssemblyLineCode;
        public int OrderingSequence;
        public string TeamIdentifier;
        public DateTime PlanDay;
        public decimal Quantity;
        public readonly List<FPAllocation> Allocations = new List<FPAllocation>();
    }

    /// <summary>The scheduled production orders of one day.</summary>
    public class ProductionScheduleResults
    {
        private readonly List<FPProductionOrder> myProductionOrders = new List<FPProductionOrder>();

        public List<FPProductionOrder> ProductionOrders { get { return myProductionOrders; } }
    }

    /// <summary>
    /// The production orders of one product, assembly line and ordering sequence on one day, shown
    /// and reported as one bar.
    /// </summary>
    public class FPProductionOrderGroup
    {
        /// <summary>Number of bar colours; the overview's colour table has this many entries.</summary>
        public const int COLOR_COUNT = 16;

        private readonly List<FPProductionOrder> myOrders = new List<FPProductionOrder>();

        public string ProductCode { get; private set; }
        public string AssemblyLineCode { get; private set; }
        public int OrderingSequence { get; private set; }
        public string TeamIdentifier { get; private set; }
        public DateTime PlanDay { get; private set; }
        /// <summary>Start of the afternoon shift, set by the grouping; the split by shift counts with it.</summary>
        public DateTime AfternoonShiftStartTime { get; set; }

        public List<FPProductionOrder> ProductionOrders { get { return myOrders; } }

        public int Count { get { return myOrders.Count; } }

        public decimal TotalQuantity { get { return myOrders.Sum(o => o.Quantity); } }

        /// <summary>The same product always gets the same colour.</summary>
        public int ColorIndex
        {
            get { return ProductCode == null ? 0 : ProductCode.Sum(c => (int)c) % COLOR_COUNT; }
        }

        public void AddProductionOrder(FPProductionOrder order)
        {
            if (myOrders.Count == 0)
            {
                ProductCode = order.ProductCode;
                AssemblyLineCode = order.AssemblyLineCode;
                OrderingSequence = order.OrderingSequence;
                TeamIdentifier = order.TeamIdentifier;
                PlanDay = order.PlanDay;
            }
            myOrders.Add(order);
        }

        private IEnumerable<FPAllocation> AllocationsOn(string workCenterCode)
        {
            return myOrders.SelectMany(o => o.Allocations).Where(a => a.WorkCenterCode == workCenterCode);
        }

        public bool HasAllocationsOn(string workCenterCode)
        {
            return AllocationsOn(workCenterCode).Any();
        }

        public DateTime AbsoluteStartTime
        {
            get { return myOrders.SelectMany(o => o.Allocations).Select(a => a.Start).DefaultIfEmpty(PlanDay).Min(); }
        }

        public DateTime AbsoluteEndTime
        {
            get { return myOrders.SelectMany(o => o.Allocations).Select(a => a.Finish).DefaultIfEmpty(PlanDay).Max(); }
        }

        /// <summary>The earliest start on the work center (the group's start when it has none there).</summary>
        public DateTime GetStartTimeForWorkCenter(string workCenterCode)
        {
            return AllocationsOn(workCenterCode).Select(a => a.Start).DefaultIfEmpty(AbsoluteStartTime).Min();
        }

        public DateTime GetFinishTimeForWorkCenter(string workCenterCode)
        {
            return AllocationsOn(workCenterCode).Select(a => a.Finish).DefaultIfEmpty(AbsoluteEndTime).Max();
        }

        /// <summary>
        /// The allocations on the work center that start before (<paramref name="before"/> true) or at
        /// and after the time of day of <paramref name="time"/>.
        /// </summary>
        public int GetNumberOfAllocationsForWorkCenterAndTime(string workCenterCode, DateTime time, bool before)
        {
            return AllocationsOn(workCenterCode).Count(a => (a.Start.TimeOfDay < time.TimeOfDay) == before);
        }
    }

    /// <summary>One row of the production overview: the groups on a work center, in lanes that do not overlap.</summary>
    public class FPWorkCenterOverview
    {
        private readonly string myWorkCenterCode;
        private readonly List<List<FPProductionOrderGroup>> myLanes = new List<List<FPProductionOrderGroup>>();

        public FPWorkCenterOverview(string workCenterCode)
        {
            myWorkCenterCode = workCenterCode;
        }

        public string WorkCenterCode { get { return myWorkCenterCode; } }

        public List<List<FPProductionOrderGroup>> ProductionOrderGroups { get { return myLanes; } }

        /// <summary>
        /// Puts the group into the first lane where it overlaps no other group on this work center
        /// (a new lane when there is none); a group with no allocation here is left out.
        /// </summary>
        public void AddProductionOrderGroup(FPProductionOrderGroup group)
        {
            if (!group.HasAllocationsOn(myWorkCenterCode))
                return;
            DateTime start = group.GetStartTimeForWorkCenter(myWorkCenterCode);
            DateTime finish = group.GetFinishTimeForWorkCenter(myWorkCenterCode);
            foreach (List<FPProductionOrderGroup> lane in myLanes)
            {
                if (lane.All(g => g.GetFinishTimeForWorkCenter(myWorkCenterCode) <= start || g.GetStartTimeForWorkCenter(myWorkCenterCode) >= finish))
                {
                    lane.Add(group);
                    return;
                }
            }
            myLanes.Add(new List<FPProductionOrderGroup> { group });
        }
    }

    /// <summary>What the daily plan screens show and offer: times of the day, assembly lines, teams.</summary>
    public class ProductionDisplayConfiguration
    {
        public DateTime PlanningStartTime;
        public DateTime AfternoonShiftStartTime;
        public List<string> AssemblyLines = new List<string>();
        public List<string> TeamItems = new List<string>();
        public List<string> ProductionOverviewWorkcenters = new List<string>();
    }

    /// <summary>A main product as the daily plan screens show it.</summary>
    public class FPItem
    {
        public string ItemCode;
        public string ItemName;
        public string InventoryUoM;
        public decimal ItemsPerProductionUnit;
    }

    /// <summary>
    /// The item groups (code and name) of base materials, components and main products; set once at
    /// start from the configuration.
    /// </summary>
    public class FPItemGroups
    {
        private static KeyValuePair<int, string> theBaseMaterial;
        private static KeyValuePair<int, string> theComponent;
        private static KeyValuePair<int, string> theMainProduct;

        public FPItemGroups(KeyValuePair<int, string> baseMaterialGroup, KeyValuePair<int, string> componentGroup, KeyValuePair<int, string> mainProductGroup)
        {
            theBaseMaterial = baseMaterialGroup;
            theComponent = componentGroup;
            theMainProduct = mainProductGroup;
        }

        public static int TheBaseMaterialItemGroup { get { return theBaseMaterial.Key; } }
        public static int TheComponentItemGroup { get { return theComponent.Key; } }
        public static int TheMainProductItemGroup { get { return theMainProduct.Key; } }
    }
}
