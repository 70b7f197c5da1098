// Flexible production (food module): the parts (main products, components, base materials) that
// the daily plan needs, and their views for the component and material reports.
using System;
using System.Collections.Generic;
using System.Linq;
using BxLibCore;

namespace BxPPSDataSets
{
    /// <summary>
    /// A quantity of an item (inventory units) needed for a main product of the daily plan: produced
    /// or consumed on AllocatedDay for the main product planned on PlanDay.
    /// </summary>
    public class FPProducedPart
    {
        private static int theSerial;

        /// <summary>Tells parts apart that are equal in every shown value, so that sorted views keep all of them.</summary>
        private int mySerial = System.Threading.Interlocked.Increment(ref theSerial);

        public string ItemCode;
        public int ItemGroup;
        public decimal Quantity;
        public DateTime PlanDay;
        public DateTime AllocatedDay;
        public string Shift;
        public string AssemblyWorkCenter;
        public decimal ConsignationSize;
        /// <summary>Planned and completed quantity of the production orders already made for this part.</summary>
        public decimal ProductionOrderPlannedQuantity;
        public decimal ProductionOrderCompletedQuantity;
        /// <summary>The main product part this part is needed for (null for a main product).</summary>
        public FPProducedPart MainProduct;

        public FPProducedPart Copy()
        {
            FPProducedPart copy = (FPProducedPart)MemberwiseClone();
            copy.mySerial = System.Threading.Interlocked.Increment(ref theSerial);
            return copy;
        }

        private static int CompareRest(FPProducedPart x, FPProducedPart y)
        {
            int c = string.CompareOrdinal(x.ItemCode, y.ItemCode);
            if (c == 0) c = string.CompareOrdinal(x.Shift, y.Shift);
            if (c == 0) c = string.CompareOrdinal(x.AssemblyWorkCenter, y.AssemblyWorkCenter);
            if (c == 0) c = x.mySerial.CompareTo(y.mySerial);
            return c;
        }

        public class FPProducedPartComparerForAllocatedDay : IComparer<FPProducedPart>
        {
            public int Compare(FPProducedPart x, FPProducedPart y)
            {
                int c = x.AllocatedDay.CompareTo(y.AllocatedDay);
                if (c == 0) c = x.PlanDay.CompareTo(y.PlanDay);
                return c != 0 ? c : CompareRest(x, y);
            }
        }

        public class FPProducedPartComparerForPlanDay : IComparer<FPProducedPart>
        {
            public int Compare(FPProducedPart x, FPProducedPart y)
            {
                int c = x.PlanDay.CompareTo(y.PlanDay);
                if (c == 0) c = x.AllocatedDay.CompareTo(y.AllocatedDay);
                return c != 0 ? c : CompareRest(x, y);
            }
        }

        /// <summary>
        /// Adds one report row per item, allocated day and shift of the list: a part with the summed
        /// quantities as key, the main product as value.
        /// </summary>
        public static void AddResultPairsFromPartList(IDictionary<FPProducedPart, FPProducedPart> result, FPProducedPart mainProd, FPProducedItemPartsList parts)
        {
            foreach (var same in parts.GroupBy(p => new { p.ItemCode, p.AllocatedDay, p.Shift }))
            {
                FPProducedPart sum = same.First().Copy();
                sum.Quantity = same.Sum(p => p.Quantity);
                sum.ProductionOrderPlannedQuantity = same.Sum(p => p.ProductionOrderPlannedQuantity);
                sum.ProductionOrderCompletedQuantity = same.Sum(p => p.ProductionOrderCompletedQuantity);
                result.Add(sum, mainProd);
            }
        }
    }

    /// <summary>Parts of one group of a report view.</summary>
    public class FPProducedItemPartsList : List<FPProducedPart>
    {
    }

    /// <summary>The parts the daily plan needs, with the report views on them.</summary>
    public class ProductionMaterialPlanningResults
    {
        private readonly List<FPProducedPart> myParts = new List<FPProducedPart>();

        /// <summary>Every part: main products (MainProduct null), components and base materials.</summary>
        public List<FPProducedPart> Parts { get { return myParts; } }

        private IEnumerable<FPProducedPart> InGroup(int itemGroup)
        {
            return myParts.Where(p => p.ItemGroup == itemGroup && p.MainProduct != null);
        }

        private static DateTime DayOf(FPProducedPart part, string dayType)
        {
            return dayType == "PD" ? part.PlanDay : part.AllocatedDay;
        }

        private static TValue Get<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = new TValue();
                dictionary.Add(key, value);
            }
            return value;
        }

        /// <summary>Parts of the item group by allocated day and item code.</summary>
        public BxDictionary<DateTime, BxDictionary<string, FPProducedItemPartsList>> GetProdPartsByAllocDateAndItemCodeForItemGroup(int itemGroup)
        {
            var result = new BxDictionary<DateTime, BxDictionary<string, FPProducedItemPartsList>>();
            foreach (FPProducedPart part in InGroup(itemGroup))
                Get(Get(result, part.AllocatedDay), part.ItemCode).Add(part);
            return result;
        }

        /// <summary>Parts of the item group by main product, day ("PD": plan day, else allocated day), assembly line and shift.</summary>
        public BxDictionary<FPProducedPart, BxDictionary<DateTime, BxDictionary<string, BxDictionary<string, FPProducedItemPartsList>>>> GetProdPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftForItemGroupAndDayType(string dayType, int itemGroup)
        {
            var result = new BxDictionary<FPProducedPart, BxDictionary<DateTime, BxDictionary<string, BxDictionary<string, FPProducedItemPartsList>>>>();
            foreach (FPProducedPart part in InGroup(itemGroup))
                Get(Get(Get(Get(result, part.MainProduct), DayOf(part, dayType)), part.AssemblyWorkCenter ?? ""), part.Shift ?? "").Add(part);
            return result;
        }

        /// <summary>Parts of the item group by main product and day ("PD": plan day, else allocated day).</summary>
        public BxDictionary<FPProducedPart, BxDictionary<DateTime, FPProducedItemPartsList>> GetProdPartsByMainProdItemAndPlanDayForItemGroupAndDayType(string dayType, int itemGroup)
        {
            var result = new BxDictionary<FPProducedPart, BxDictionary<DateTime, FPProducedItemPartsList>>();
            foreach (FPProducedPart part in InGroup(itemGroup))
                Get(Get(result, part.MainProduct), DayOf(part, dayType)).Add(part);
            return result;
        }
    }
}
