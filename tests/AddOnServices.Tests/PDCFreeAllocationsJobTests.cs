/*
 * Runs the add-on's job that frees allocations by PDC bookings directly, without the client UI. A
 * booking is stored as if a terminal had left it waiting, the private job method is invoked by
 * reflection, and the test then checks the booking's state, the operation's allocations and the
 * stored date. The add-on instance connects to the broker with the test database's parameters in
 * the constructor, before any test runs.
 */
using System;
using System.Reflection;
using BxDALInterfaces;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "free allocations by PDC bookings" (menu BxFAPDC): what the menu's thread runs.</summary>
    public class PDCFreeAllocationsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly BxDBConnectionParams myParams;
        /// <summary>
        /// Ten hex characters of a new GUID, which PDCOrder uses for the data this class creates.
        /// </summary>
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCFreeAllocationsJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
            myApp.BrokerConnect(db.Params);
        }

        [Fact]
        public void WaitingEndOfOperationBookingIsProcessedAndFreesTheOperationsAllocation()
        {
            PDCOrder order = new PDCOrder(myParams, myKey);
            order.Allocate();
            // a booking stored by a terminal and left waiting for its processing
            BxPPSDataSet.PDCBookingRow booking = order.NewBooking(BxPPSDataSet.VVPDCPostingCodeEnum.EndOfOperation, 3m);
            // Code and Name both take the module's TempCode before the update stores the row; the
            // same Code reads the booking back after the run.
            booking.Code = booking.Name = order.Module.TempCode;
            booking.InventoryProcessState = BxPPSDataSet.VVPDCProcessStateEnum.DeclarationInWork;
            order.Module.PDCBookingUpdate(myParams, booking);
            // Exactly one allocation exists before the run.
            Assert.Single(order.Module.ResourceAllocationsQueryByOperationID(myParams, order.Operation.Code));

            // The method is a non-public instance method, so reflection with these binding flags
            // reaches it; passing null to Invoke supplies no arguments.
            typeof(ValmeTor.ValmeTor).GetMethod("FreeAllocationsByPDCBookingsBasedOnUserQuery", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(myApp, null);

            Assert.Equal(BxPPSDataSet.VVPDCProcessStateEnum.NoInventoryTransacted, order.Module.PDCBookingGetByCode(myParams, booking.Code).InventoryProcessState);
            Assert.Empty(order.Module.ResourceAllocationsQueryByOperationID(myParams, order.Operation.Code));
            // The run records today as the config service's PDC delete-allocation date.
            Assert.Equal(DateTime.Today, myApp.ServiceManager.ConfigService.PDCDeleteAllocationDate);
        }
    }
}
