/*
 * Stores two setup bookings for one work center and a fresh operation id. It then asks the shop
 * floor module for the last booking and for the posting codes allowed after it.
 */
using System;
using System.Collections.Generic;
using BxDALInterfaces;
using BxLibCore;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>Shop floor bookings of the business logic module: the last booking of an operation and the posting codes allowed after it.</summary>
    public class BLLModuleB1Tests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;

        public BLLModuleB1Tests(CompanyDatabase db)
        {
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetPDCBLLModule();
        }

        [Fact]
        public void LastBookingSkipsUndoneOnesAndAStartedSetupMayOnlyGoOnOrEnd()
        {
            string operation = "B1OP" + Guid.NewGuid().ToString("N").Substring(0, 8);
            BxPPSDataSet.PDCBookingDataTable t = new BxPPSDataSet.PDCBookingDataTable();
            // Each tuple is hour, posting code and undone: a setup start at 8:00 that stands, and
            // a setup complete at 9:00 marked undone.
            foreach (var b in new[] { Tuple.Create(8, BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Start, false), Tuple.Create(9, BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Complete, true) })
            {
                BxPPSDataSet.PDCBookingRow r = t.NewPDCBookingRow();
                r.Code = r.Name = myModule.TempCode;
                r.WorkCenter = "WC-B1";
                r.ProductionOrderOperationID = operation;
                r.PostingDate = new DateTime(2026, 3, 2);
                r.PostingTime = new BxTime(b.Item1, 0);
                r.PostingCode = b.Item2;
                r.IsSetupBooking = true;
                r.IsUndone = b.Item3;
                t.AddPDCBookingRow(r);
            }
            myModule.PDCBookingsUpdate(myParams, t);

            BxPPSDataSet.PDCBookingRow last = myModule.PDCBookingGetLast(myParams, "WC-B1", operation, false);
            // The later complete booking is undone, so the earlier start counts as the last one.
            Assert.Equal(BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Start, last.PostingCode);
            // An operation with no bookings gives null.
            Assert.Null(myModule.PDCBookingGetLast(myParams, "WC-B1", "no such operation", true));
            // After a started setup, the allowed codes are partial, break and complete, in that
            // order. With no last booking, only Job_Start is allowed.
            Assert.Equal(new List<BxPPSDataSet.VVPDCPostingCodeEnum> { BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Partial, BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Break, BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Complete },
                myModule.PostingCodesGetAllowed(myParams, 600m, 0m, last));
            Assert.Equal(new List<BxPPSDataSet.VVPDCPostingCodeEnum> { BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start },
                myModule.PostingCodesGetAllowed(myParams, 0m, 0m, null));
        }
    }
}
