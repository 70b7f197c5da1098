/*
 * Runs the scheduled reallocator once, calling JustDoIt directly, against a released production
 * order with an operation. A user query that selects only that order is stored in OUQR, and its
 * name is written into ScheduledReallocatorQuery. The test then checks that the order received
 * resource allocations and that the last execution was stamped with today's date.
 */
using System;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using ValmeTor.BusinessServiceFramework;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "scheduled reallocator" (timer SchedulerTimer on the configured machine): at its time it reallocates the
    /// production orders the configured user query names.
    /// </summary>
    public class ScheduledReallocatorJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly AllocationJobTests myPlanning;

        public ScheduledReallocatorJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            myPlanning = new AllocationJobTests(db);
        }

        [Fact]
        public void OrdersOfTheConfiguredQueryAreReallocated()
        {
            // A separate application instance on the same database runs the reallocator.
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            int docEntry = myPlanning.AddReleasedOrderWithOperation(myPlanning.AddWorkCenterWithShifts());
            string query = "Q" + myPlanning.Key;
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // The new query's IntrnalKey is the table's highest key plus one, or 1 on an empty
                // table through COALESCE. Its text selects only this order's DocEntry, so no other
                // order is reallocated.
                tx.ExecuteSQL("INSERT INTO OUQR (IntrnalKey, QCategory, QName, QString) SELECT COALESCE(MAX(IntrnalKey), 0) + 1, -1, @n, @q FROM OUQR",
                    "@n", query, "@q", "SELECT DocEntry FROM OWOR WHERE DocEntry = " + docEntry);
                tx.Commit();
            }
            app.ServiceManager.ConfigService.ScheduledReallocatorQuery = query;

            new BXPPSScheduledReallocator(app).JustDoIt();

            Assert.NotEmpty(myModule.ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry }));
            // Only the yyyy-MM-dd prefix of the stamp is compared.
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), app.ServiceManager.ConfigService.ScheduledReallocatorLastExecution);
        }
    }
}
