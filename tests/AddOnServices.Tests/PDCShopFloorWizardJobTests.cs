/*
 * Runs the simple PDC shop-floor wizard from start to finish against a real company database and
 * checks the booking it stores. The planning helpers first create a work center with shifts and a
 * released order. The order is allocated on the client's side. An employee row is then written
 * straight into OHEM, so the wizard has someone to book for. The wizard is stepped through with
 * console commands: employee, Next, allocation, Next, jobs, Next, Next. The stored PDC booking is
 * read back by the employee ID and compared with the allocation, the Job_Start posting code and
 * the work center.
 */
using System;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSDataSets;
using ValmeTor.BusinessServiceFramework.MRP;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "simple PDC shop-floor wizard" (menu BXPPSPDCZ): an employee books the start of the job on an allocation of a released order, step by step on the wizard.</summary>
    [Collection(ClientConsole.Collection)]
    public class PDCShopFloorWizardJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        /// <summary>
        /// Helper built on the same CompanyDatabase, so the work centers and orders it creates are
        /// in the company the client is connected to.
        /// </summary>
        private readonly AllocationJobTests myPlanning;

        public PDCShopFloorWizardJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
            myPlanning = new AllocationJobTests(db);
        }

        [Fact]
        public void JobStartIsBookedForTheEmployeeOnTheAllocation()
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts();
            int docEntry = myPlanning.AddReleasedOrderWithOperation(workCenter);
            myClient.Run(() =>
            {
                var statistics = new BxPPSMRPStatistics(myClient.AddOn.DIApplication, false);
                // The allocation runs inside myClient.Run, on the add-on's side; without it the
                // order has no allocation for the wizard to offer.
                myClient.AddOn.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, myClient.AddOn, false, ref statistics);
                return statistics;
            });
            // Picks the allocation of this test's own work center; First throws if the allocation
            // made none there.
            string allocation = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry })
                .Cast<BxPPSDataSet.ResourceAllocationRow>().First(a => a.WorkCenterCode == workCenter).Code;
            // The remainder lies between -899999999 and 899999999, so Abs cannot overflow and the
            // ID falls between 100000 and 900099999; the random ID lets the later query find only
            // this test's booking.
            int employee = 100000 + Math.Abs(Guid.NewGuid().GetHashCode() % 900000000);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [OHEM] ([empID], [firstName], [lastName]) VALUES (@id, 'Pia', 'Floor')", "@id", employee);
                tx.Commit();
            }

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_PDCSimpleShopFloorWizard());
            myClient.Send("set " + form + " PDCWZEID " + employee);
            myClient.Send("click " + form + " BXNEXT");
            myClient.Send("set " + form + " BXALLCHC " + allocation);
            myClient.Send("click " + form + " BXNEXT");
            myClient.Send("click " + form + " BXJOBS");
            myClient.Send("click " + form + " BXNEXT");
            // The last Next is the one that posts; its reply must report the added booking.
            Assert.Contains("PDC booking added", myClient.Send("click " + form + " BXNEXT"));
            myClient.Send("close " + form);

            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
            {
                // Single throws if the wizard stored no booking for the employee or more than one.
                System.Data.DataRow booking = tx.Query("SELECT [U_BXPAllocationCode], [U_BXPPstCd], [U_BXPWorkCenter] FROM [@BXPPDCBOOKING] WHERE [U_BXPEmployeeID] = @id", "@id", employee).Rows.Cast<System.Data.DataRow>().Single();
                Assert.Equal(allocation, booking[0]);
                Assert.Equal((int)BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start, Convert.ToInt32(booking[1]));
                Assert.Equal(workCenter, booking[2]);
            }
        }
    }
}
