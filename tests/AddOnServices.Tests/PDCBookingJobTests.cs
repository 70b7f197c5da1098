/*
 * Drives the office-terminal PDC booking form through the client console and checks what the typed
 * bookings do to operations and production orders. Each test first builds its own data: a work
 * center with shifts, released orders whose single operation the allocator has allocated
 * (AllocatedOperation, which the sheet tests reuse), and a fresh employee row. Row then types one
 * booking per grid row as setcell commands, button 1 books the grid, and the results are read back
 * through the PDC BLL module or plain SQL. Operations are found by IDs built as "O" + the planning
 * helper's Key + a suffix, so each lookup matches only the orders this test made.
 */
using System;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.BusinessServiceFramework.MRP;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "PDC bookings – office terminal" (menu BXPPSPDCOT): bookings typed into Frm_PDCBookingsOfficeTerminal's grid as the client sends them.</summary>
    [Collection(ClientConsole.Collection)]
    public class PDCBookingJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        /// <summary>
        /// Planning helper from the allocation job tests, on the same company database; it builds
        /// work centers and released orders and supplies the Key that their operation IDs are built
        /// from.
        /// </summary>
        private readonly AllocationJobTests myPlanning;

        public PDCBookingJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
            // Constructed directly rather than through xUnit, so its order and work-center
            // builders can be called from these tests.
            myPlanning = new AllocationJobTests(db);
        }

        /// <summary>A released order of an operation on a work center, allocated by the allocator; the allocation's code.</summary>
        internal static string AllocatedOperation(ClientConsole client, AllocationJobTests planning, string workCenter, string suffix)
        {
            // The suffix separates several orders made in one test: with suffix "a" the order's
            // operation is later found as "O" + Key + "a".
            int docEntry = planning.AddReleasedOrderWithOperation(workCenter, suffix);
            var statistics = new BxPPSMRPStatistics(client.AddOn.DIApplication, false);
            // Allocation runs through client.Run on the add-on's production order service for this
            // one DocEntry; statistics is passed by ref as the call requires.
            client.Run(() => { client.AddOn.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, client.AddOn, false, ref statistics); return 0; });
            // Reads the allocations of just this order and returns the first one's code; First
            // throws if the allocator made none, which fails the test here.
            return BxPPS_BLLModulesManager.Get(client.AddOn.DBConnectionParams).GetBLLModule().ResourceAllocationsGetByProdOrderDocEntries(client.AddOn.DBConnectionParams, new[] { docEntry })
                .Cast<BxPPSDataSet.ResourceAllocationRow>().First().Code;
        }

        /// <summary>An employee (OHEM) of a random ID; the ID.</summary>
        private string AddEmployee()
        {
            // Next(900000000) yields 0 to 899,999,999, so the ID lies between 1,000,000 and
            // 900,999,999. For example, a draw of 5 gives "1000005".
            string employee = (1000000 + new Random().Next(900000000)).ToString();
            using (var tx = new BxADONETTransaction(myParams, false))
            {
                // Only empID and the two names are set; the bookings later refer to the employee
                // by this ID alone.
                tx.ExecuteSQL("INSERT INTO [OHEM] ([empID], [firstName], [lastName]) VALUES (@id, 'Otto', 'Terminal')", "@id", employee);
                tx.Commit();
            }
            return employee;
        }

        /// <summary>
        /// Types one booking into grid row `row`. A null employee or allocation leaves that cell
        /// empty, so the form's missing-value refusals can be provoked. The posting date is always
        /// today, and the person duration is always 0.5.
        /// </summary>
        private void Row(string form, int row, string employee, string allocation, string time, BxPPSDataSet.VVPDCPostingCodeEnum code, decimal completed)
        {
            // The spaces around the grid name separate it from the form and the column. For a form
            // f, row 0 and employee 1000005, the first command reads "setcell f GRDPDCMDC
            // EmployeeID 0 1000005{TAB}".
            string grid = " GRDPDCMDC ";
            if (employee != null)
                myClient.Send("setcell " + form + grid + "EmployeeID " + row + " " + employee + "{TAB}");
            if (allocation != null)
                myClient.Send("setcell " + form + grid + "AllocationCode " + row + " " + allocation + "{TAB}");
            myClient.Send("setcell " + form + grid + "PostingDate " + row + " " + DateTime.Today.ToString("yyyyMMdd") + "{TAB}");
            myClient.Send("setcell " + form + grid + "PostingTime " + row + " " + time + "{TAB}");
            // The posting code cell takes the enum's numeric value, and unlike the other cells it
            // is sent without {TAB}.
            myClient.Send("setcell " + form + grid + "PostingCode " + row + " " + (int)code);
            myClient.Send("setcell " + form + grid + "CompletedQuantity " + row + " " + completed + "{TAB}");
            myClient.Send("setcell " + form + grid + "ConvertedPersonDurationTrans " + row + " 0.5{TAB}");
        }

        /// <summary>
        /// In add mode (Data > Add) button 1 refuses a row without employee and one without allocation (operation) with the
        /// form's messages, then books setup, job start and completion with a quantity on the two operations' allocations.
        /// </summary>
        [Fact]
        public void OfficeTerminalBooksSetupJobAndQuantityOfTwoOperations()
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts();
            // The two orders share one work center; suffixes "a" and "b" are the ones the
            // booked-quantity check loops over at the end.
            string first = AllocatedOperation(myClient, myPlanning, workCenter, "a"), second = AllocatedOperation(myClient, myPlanning, workCenter, "b");
            string employee = AddEmployee();

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_PDCBookingsOfficeTerminal());
            myClient.Send("menu 1282");
            // Row 0 has no employee. The error message counts rows from 1, so grid row 0 is
            // reported as "1".
            Row(form, 0, null, first, "08:00", BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Start, 0m);
            Assert.Contains("[smt_Error]: " + L.RowEmployeeIDIsMissingFormat("1"), myClient.Send("click " + form + " 1"));
            // The missing employee is filled into the refused row 0 itself, rather than retyping
            // the row.
            myClient.Send("setcell " + form + " GRDPDCMDC EmployeeID 0 " + employee + "{TAB}");
            myClient.Send("click " + form + " GRDPDCMDC");   // the entry row the refusal took away
            // Row 1 lacks the allocation and is reported as row "2" by the same counting.
            Row(form, 1, employee, null, "08:30", BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Complete, 0m);
            Assert.Contains("[smt_Error]: " + L.RowAllocationCodeIsMissingFormat("2"), myClient.Send("click " + form + " 1"));
            // Row 1 gets the first operation's allocation, so the earlier setup start and setup
            // complete both book on operation "a".
            myClient.Send("setcell " + form + " GRDPDCMDC AllocationCode 1 " + first + "{TAB}");
            myClient.Send("click " + form + " GRDPDCMDC");
            // Rows 2 to 5 hold a job start and a completion of 2 for each operation, and their
            // times keep each pair in order.
            Row(form, 2, employee, first, "08:31", BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start, 0m);
            Row(form, 3, employee, first, "09:30", BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete, 2m);
            Row(form, 4, employee, second, "09:40", BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start, 0m);
            Row(form, 5, employee, second, "10:40", BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete, 2m);
            // All six rows are booked by this single click.
            Assert.Contains(L.PDCBookingsSuccessfullyCreated, myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);

            var module = BxPPS_BLLModulesManager.Get(myParams).GetPDCBLLModule();
            // Each operation's booked completed quantity must be the 2 typed in its Job_Complete
            // row.
            foreach (string suffix in new[] { "a", "b" })
                Assert.Equal(2m, module.ProdOrderOperationGetByCode(myParams, "O" + myPlanning.Key + suffix).BookedCompletedQuantity);
            // Six stored bookings for this employee match the six grid rows, so the two refused
            // clicks left no extra rows.
            using (var tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(6, Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(*) FROM [@BXPPDCBOOKING] WHERE [U_BXPEmployeeID] = @id", "@id", employee)));
        }

        /// <summary>
        /// Two released orders whose operation of 2 pieces is a milestone, one booked complete on the office terminal (job start, job complete 2),
        /// the other short (job complete 1): closed by their status on the order form (65211, its boxes answered Yes), the complete one is not
        /// asked about incomplete operations, the short one is.
        /// </summary>
        [Fact]
        public void OrderWhoseOperationIsBookedCompleteClosesWithoutTheOperationsQuestion()
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts(), employee = AddEmployee();
            string complete = AllocatedOperation(myClient, myPlanning, workCenter, "c"), incomplete = AllocatedOperation(myClient, myPlanning, workCenter, "s");
            using (var tx = new BxADONETTransaction(myParams, false))
            {
                // One update marks every operation whose ID starts with "O" + Key as a milestone,
                // which covers both the "c" and "s" operations.
                tx.ExecuteSQL("UPDATE [WOR1] SET [U_BXPMSTyp] = @m WHERE [U_BXPBxID] LIKE @o", "@m", (int)BxPPSDataSet.VVMilestoneTypeEnum.Milestone, "@o", "O" + myPlanning.Key + "%");
                tx.Commit();
            }
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_PDCBookingsOfficeTerminal());
            myClient.Send("menu 1282");
            // The "c" operation gets a job start and a completion of all 2 pieces.
            Row(form, 0, employee, complete, "08:00", BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start, 0m);
            Row(form, 1, employee, complete, "09:00", BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete, 2m);
            Row(form, 2, employee, incomplete, "10:00", BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start, 0m);
            // The "s" operation is completed with only 1 of its 2 pieces, which leaves it short.
            Row(form, 3, employee, incomplete, "11:00", BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete, 1m);
            Assert.Contains(L.PDCBookingsSuccessfullyCreated, myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);

            // Finds the order's DocEntry from its operation ID in WOR1, then closes it through the
            // production order form tests' helper. It returns what the client showed during the
            // close.
            Func<string, string> close = suffix =>
            {
                string docEntry;
                using (var tx = new BxADONETTransaction(myParams, true))
                    docEntry = Convert.ToString(tx.ExecuteScalar("SELECT [DocEntry] FROM [WOR1] WHERE [U_BXPBxID] = @o", "@o", "O" + myPlanning.Key + suffix));
                return ProductionOrderFormJobTests.CloseByItsStatus(myClient, docEntry);
            };
            // Only the short order may ask about incomplete operations.
            Assert.DoesNotContain(L.SomeOperationsAreNotCompletedAreYouSureYouWantToCloseThisProductionOrder, close("c"));
            Assert.Contains(L.SomeOperationsAreNotCompletedAreYouSureYouWantToCloseThisProductionOrder, close("s"));
        }
    }
}
