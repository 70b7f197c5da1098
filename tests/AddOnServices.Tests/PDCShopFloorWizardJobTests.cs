using System;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "simple PDC shop-floor wizard" (menu BXPPSPDCZ): what Wiz_PDCSimpleShopFloorFoldersTerminal calls for a job finished after it was started.</summary>
    public class PDCShopFloorWizardJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCShopFloorWizardJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
        }

        private BxPPSDataSet.PDCBookingRow Book(PDCOrder order, BxPPSDataSet.VVPDCPostingCodeEnum postingCode, int hour, int minute, decimal seconds)
        {
            BxPPSDataSet.PDCBookingRow booking = order.NewBooking(postingCode, 0m);
            booking.PostingDate = DateTime.Today.AddDays(-1);
            booking.PostingTime = new BxTime(hour, minute);
            booking.MachineDuration = booking.PersonDuration = seconds;
            string processInfo = null, code = null;
            Assert.True(order.Module.PDCBookingCreateAndProcess(myParams, booking, BxPPSDataSet.Me.NewPDCSerialBatchDataTable(),
                BxPPSDataSet.Me.NewPDCMaterialQuantitiesDataTable(), BxPPSDataSet.Me.NewPDCProductQuantitiesDataTable(), ref processInfo, ref code, null));
            return booking;
        }

        [Fact]
        public void FinishingTheJobBooksTheTimeSinceItsStartOnTheWorkCentersAllocation()
        {
            PDCOrder order = new PDCOrder(myParams, myKey);
            string allocation = order.Allocate();
            Book(order, BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependentStartingJob, 8, 0, 0m);

            // the wizard's operation step for a finishing booking at 10:30
            TimeSpan remaining = order.Module.PDCBookingGetDurationRemaining(myParams, "WC-ASSY", order.Operation.Code,
                BxCoreUtility.JoinDateTimeComposite(DateTime.Today.AddDays(-1), new BxTime(10, 30)), BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependentFinishingJob);
            Assert.Equal(TimeSpan.FromMinutes(150), remaining);
            Book(order, BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependentFinishingJob, 10, 30, (decimal)remaining.TotalSeconds);

            Assert.Equal(9000m, Convert.ToDecimal(order.Module.ResourceAllocationGetByCode(myParams, allocation)["BookedJob"]));
        }
    }
}
