/*
 * Checks, without any database, that SplitMaterialPlanningParametersByShift turns one main product
 * line into a morning line and an afternoon line. It uses a group of four production orders whose
 * allocations lie on either side of the group's afternoon shift start.
 */
using System;
using System.Collections.Generic;
using BxPPSBLLModules;
using BxPPSDataSets;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>The split of the daily plan by shift (flexible production).</summary>
    public class FlexProdTests
    {
        [Fact]
        public void PlanLineIsSplitByTheUnitsScheduledBeforeAndAfterTheAfternoonStart()
        {
            DateTime day = new DateTime(2026, 3, 2);
            FPProductionOrderGroup group = new FPProductionOrderGroup();
            group.AfternoonShiftStartTime = day.AddHours(14);
            // Four orders of product P1 on line L1 are allocated one hour each, starting at 11:00,
            // 12:00, 13:00 and 14:00. With the afternoon starting at 14:00, three of them start
            // before it and one starts exactly at it.
            for (int hour = 11; hour < 15; hour++)
            {
                FPProductionOrder order = new FPProductionOrder { ProductCode = "P1", AssemblyLineCode = "L1", OrderingSequence = 1, PlanDay = day, Quantity = 10 };
                order.Allocations.Add(new FPAllocation { WorkCenterCode = "L1", Start = day.AddHours(hour), Finish = day.AddHours(hour + 1) });
                group.AddProductionOrder(order);
            }
            MaterialPlanningParameters parameters = new MaterialPlanningParameters();
            // The single line has quantity 4 and a setup time of 15 minutes, and its Shift value ?
            // is expected to be replaced by the split.
            parameters.MainProducts.Add(new ProductionRequirementEntry { ItemCode = "P1", Day = day, SignificantWorkCenter = "L1", OrderingSequence = 1, Quantity = 4, Shift = "?", SetupTimeMinutes = 15 });

            MaterialPlanningParameters split = new FlexProd(null).SplitMaterialPlanningParametersByShift(parameters, new List<FPProductionOrderGroup> { group });

            Assert.Equal(2, split.MainProducts.Count);
            Assert.Equal(FlexProd.SHIFT_MORNING, split.MainProducts[0].Shift);
            // The morning part gets three of the four units and keeps the whole setup time.
            Assert.Equal(3m, split.MainProducts[0].Quantity);
            Assert.Equal(15m, split.MainProducts[0].SetupTimeMinutes);
            Assert.Equal(FlexProd.SHIFT_AFTERNOON, split.MainProducts[1].Shift);
            Assert.Equal(1m, split.MainProducts[1].Quantity);
            // The afternoon part gets the remaining unit and no setup time.
            Assert.Equal(0m, split.MainProducts[1].SetupTimeMinutes);
        }
    }
}
