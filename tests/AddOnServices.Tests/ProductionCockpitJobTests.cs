using System;
using System.Linq;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "production management cockpit" (menu BXPPSPPOAM): the form as the client sends it loads the released order and recalculates it.</summary>
    [Collection(ClientConsole.Collection)]
    public class ProductionCockpitJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        private readonly AllocationJobTests myPlanning;

        public ProductionCockpitJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
            myPlanning = new AllocationJobTests(db);
        }

        [Fact]
        public void CockpitLoadsTheReleasedOrderAndRecalculationAllocatesIt()
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts();
            int docEntry = myPlanning.AddReleasedOrderWithOperation(workCenter);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ProductionOrderAllocationManagement());
            myClient.Send("click " + form + " BXRLSD");
            int docNum = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().ProdOrderGetByDocEntry(myParams, docEntry).DocumentNumberSBO; // the fields take order numbers
            myClient.Send("set " + form + " BXPOF " + docNum);
            myClient.Send("set " + form + " BXPOT " + docNum);
            myClient.Send("click " + form + " BTLOAD");
            Assert.Contains("0 | N | N | ", myClient.Send("rows " + form + " GRDPLAPRO"));

            myClient.Send("setcell " + form + " GRDPLAPRO COLSEL 0 Y");
            try { myClient.Send("click " + form + " BTRECALC", 15); }
            catch (TimeoutException) { } // the recalculation's thread asks and reports after the client's prompt
            HostWithAddOn.Wait(() => BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry })
                .Cast<BxPPSDataSet.ResourceAllocationRow>().Any(a => a.WorkCenterCode == workCenter), 60, "the recalculation allocated nothing");
            myClient.Send("close " + form);
        }

        /// <summary>A planned order changed to Released in the cockpit's grid is stored released by the recalculation.</summary>
        [Fact]
        public void StatusChangedToReleasedInTheGridIsStored()
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts();
            int docEntry = myPlanning.AddReleasedOrderWithOperation(workCenter, status: SAPbobsCOM.BoProductionOrderStatusEnum.boposPlanned);
            BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ProductionOrderAllocationManagement());
            myClient.Send("click " + form + " BXPLND");
            int docNum = module.ProdOrderGetByDocEntry(myParams, docEntry).DocumentNumberSBO;
            myClient.Send("set " + form + " BXPOF " + docNum);
            myClient.Send("set " + form + " BXPOT " + docNum);
            myClient.Send("click " + form + " BTLOAD");
            myClient.Send("setcell " + form + " GRDPLAPRO ProductionOrderStatusSBO 0 R");
            myClient.Send("setcell " + form + " GRDPLAPRO COLSEL 0 Y");
            try { myClient.Send("click " + form + " BTRECALC", 15); }
            catch (TimeoutException) { } // the recalculation's thread reports after the client's prompt
            HostWithAddOn.Wait(() => module.ProdOrderGetByDocEntry(myParams, docEntry).ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Released,
                60, "the order stayed planned");
            myClient.Send("close " + form);
        }

        /// <summary>The cockpit's grid row of a recalculated order keeps its product's name.</summary>
        [Fact]
        public void RecalculatedRowKeepsTheProductsName()
        {
            int docEntry = myPlanning.AddReleasedOrderWithOperation(myPlanning.AddWorkCenterWithShifts(), status: SAPbobsCOM.BoProductionOrderStatusEnum.boposPlanned);
            int docNum = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().ProdOrderGetByDocEntry(myParams, docEntry).DocumentNumberSBO;
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ProductionOrderAllocationManagement());
            myClient.Send("click " + form + " BXPLND");
            myClient.Send("set " + form + " BXPOF " + docNum);
            myClient.Send("set " + form + " BXPOT " + docNum);
            myClient.Send("click " + form + " BTLOAD");
            myClient.Send("setcell " + form + " GRDPLAPRO COLSEL 0 Y");
            try { myClient.Send("click " + form + " BTRECALC", 15); }
            catch (TimeoutException) { } // the recalculation's thread reports after the client's prompt
            string rows = null;
            HostWithAddOn.Wait(() => (rows = myClient.Send("rows " + form + " GRDPLAPRO")).Contains("0 | N | "), 60, "the row was not recalculated"); // a recalculated row is unticked
            myClient.Send("close " + form);
            Assert.Contains("| BIKE | City bike |", rows);
        }

        /// <summary>The cockpit's grid rows of a released order of BIKE allocated on a new work center, loaded by its number; the order.</summary>
        private string LoadAllocatedOrder(out BxPPSDataObjectSet.ProductionOrdersObjectRow order)
        {
            int docEntry = myPlanning.AddReleasedOrderWithOperation(myPlanning.AddWorkCenterWithShifts());
            var statistics = new ValmeTor.BusinessServiceFramework.MRP.BxPPSMRPStatistics(myClient.AddOn.DIApplication, false);
            myClient.AddOn.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, myClient.AddOn, false, ref statistics);
            order = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().ProdOrderGetByDocEntry(myParams, docEntry);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ProductionOrderAllocationManagement());
            myClient.Send("click " + form + " BXRLSD");
            myClient.Send("set " + form + " BXPOF " + order.DocumentNumberSBO);
            myClient.Send("set " + form + " BXPOT " + order.DocumentNumberSBO);
            myClient.Send("click " + form + " BTLOAD");
            string rows = myClient.Send("rows " + form + " GRDPLAPRO");
            myClient.Send("close " + form);
            return rows;
        }

        /// <summary>The cockpit's grid names each order's product.</summary>
        [Fact]
        public void GridNamesTheOrdersProduct()
        {
            BxPPSDataObjectSet.ProductionOrdersObjectRow order;
            Assert.Contains("| BIKE | City bike |", LoadAllocatedOrder(out order));
        }

        /// <summary>The cockpit's grid shows the order's begin date and time whole (the time was cut to one digit of its minutes, so a recalculation that changed nothing ticked Changed).</summary>
        [Fact]
        public void GridShowsTheWholeBeginTime()
        {
            BxPPSDataObjectSet.ProductionOrdersObjectRow order;
            string rows = LoadAllocatedOrder(out order);
            Assert.Contains("| " + myClient.AddOn.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(order.BeginDate, order.BeginTime) + " |", rows);
        }
    }
}
