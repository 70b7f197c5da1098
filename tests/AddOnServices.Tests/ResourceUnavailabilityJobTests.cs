using System;
using System.Collections.Generic;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using ValmeTor.BusinessServiceFramework.MRP;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "resource unavailability management" (menu BXPPSWCUA): what Frm_WorkCenterUnavailable does on OK in add
    /// mode, Frm_WCUnavailabilityManagement's list as the client shows it, and its delete.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class ResourceUnavailabilityJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly AllocationJobTests myPlanning;

        private readonly ClientConsole myClient;

        public ResourceUnavailabilityJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            myPlanning = new AllocationJobTests(db);
        }

        /// <summary>A work center with shifts and the allocation on it of a released order with an operation.</summary>
        private BxPPSDataSet.ResourceAllocationRow AllocatedOrder(global::ValmeTor.ValmeTor app, out string workCenter, out int docEntry)
        {
            string center = workCenter = myPlanning.AddWorkCenterWithShifts();
            docEntry = myPlanning.AddReleasedOrderWithOperation(workCenter);
            var statistics = new BxPPSMRPStatistics(app.DIApplication, false);
            app.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, app, false, ref statistics);
            return myModule.ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry })
                .Cast<BxPPSDataSet.ResourceAllocationRow>().First(a => a.WorkCenterCode == center);
        }

        /// <summary>Adds the reason prefix + key, named by the word and its code; returns its code.</summary>
        private string AddReason(string prefix, string word)
        {
            string reason = prefix + myPlanning.Key;
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [@BXPREASONCODES] (Code, Name) VALUES (@c, @n)", "@c", reason, "@n", word + " " + reason);
                tx.Commit();
            }
            return reason;
        }

        private List<BxPPSDataSet.ResourceCapacitySegmentRow> Segments(string workCenter, DateTime day)
        {
            var byType = new BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>();
            byType.Add(BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, new List<string> { workCenter });
            return myModule.ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiers(myParams, byType, day, day, false).Cast<BxPPSDataSet.ResourceCapacitySegmentRow>().ToList();
        }

        /// <summary>An unavailability of the work center as the form fills the row on OK in add mode.</summary>
        private static BxPPSDataSet.ResourceAllocationRow Unavailability(string workCenter, DateTime dateFrom, BxTime timeFrom, DateTime dateTo, BxTime timeTo)
        {
            BxPPSDataSet.ResourceAllocationRow row = BxPPSDataSet.Me.NewResourceAllocationDataTable().NewResourceAllocationRow();
            row.Amount = 0m;
            row.DateFrom = dateFrom;
            row.DateTo = dateTo;
            row.TimeFrom = timeFrom;
            row.TimeTo = timeTo;
            row.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            row.ResourceCodeTrans = workCenter;
            BxCoreUtility.SetCodeAndName(row, 1, true);
            row.IsHeader = false;
            row.IsManual = true;
            row.OperationState = BxPPSDataSet.VVOperationResourceStateEnum.Occupied;
            row.AllocationType = BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability;
            return row;
        }

        [Fact]
        public void UnavailabilityTakesTheWorkCentersCapacityUntilDeleted()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string workCenter = myPlanning.AddWorkCenterWithShifts();
            DateTime day = DateTime.Today.AddDays(2);
            // the work center's capacity of the next days, as an MRP run generates it
            myModule.ResourceCapacitySegmentsCreate(myParams, new List<KeyValuePair<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>> {
                new KeyValuePair<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>(BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, new List<string> { workCenter }) },
                DateTime.Today, DateTime.Today.AddDays(5));
            Assert.Contains(Segments(workCenter, day), s => s.IsFree);

            // as the form fills the row on OK in add mode
            BxPPSDataSet.ResourceAllocationRow row = Unavailability(workCenter, day, new BxTime(8, 0), day, new BxTime(10, 0));
            row.Duration = 7200m;
            Assert.Empty(app.BLLModulesManager.GetMasterDataBLLModule().ResourceAllocationQueryExistingUnavabilityInTimeRangeandResource(myParams,
                workCenter, row.ResourceType, day, row.TimeFrom, day, row.TimeTo, null));
            ResourceCapacitySegmentManagerBase.DoAddUnavailability(app, row);

            Assert.NotEmpty(app.BLLModulesManager.GetMasterDataBLLModule().ResourceAllocationQueryExistingUnavabilityInTimeRangeandResource(myParams,
                workCenter, row.ResourceType, day, new BxTime(9, 0), day, new BxTime(11, 0), null));
            Assert.Contains(Segments(workCenter, day), s => !s.IsFree && s.ResourceAllocationCode == row.Code
                && s.TimeFrom.TotalMinutes == 8 * 60 && s.TimeTo.TotalMinutes == 10 * 60);

            // the management form (menu BXPPSWCUA) lists it for the typed days, no resource chosen
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WCUnavailabilityManagement());
            myClient.Send("set " + form + " UnavDatF " + DateTime.Today.ToString("yyyyMMdd"));
            myClient.Send("set " + form + " UnavDatT " + DateTime.Today.AddDays(5).ToString("yyyyMMdd"));
            myClient.Send("click " + form + " UnavRfrs");
            Assert.Contains(" | " + workCenter + " | ", myClient.Send("rows " + form + " UnavGrd"));
            myClient.Send("close " + form);
            ResourceCapacitySegmentManagerBase.DoDeleteUnavailability(app, row.Code, row.ResourceType);

            Assert.DoesNotContain(Segments(workCenter, day), s => !s.IsFree);
        }

        /// <summary>Report conflicts lists the released order's allocation under a new unavailability; Reallocate moves it out and frees its old segments.</summary>
        [Fact]
        public void ReportedConflictIsReallocated()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string workCenter;
            int docEntry;
            BxPPSDataSet.ResourceAllocationRow allocation = AllocatedOrder(app, out workCenter, out docEntry);
            DateTime half = BxCoreUtility.JoinDateTimeComposite(allocation.DateFrom, allocation.TimeFrom).AddMinutes(30); // the first half of the allocation
            BxPPSDataSet.ResourceAllocationRow row = Unavailability(workCenter, allocation.DateFrom, allocation.TimeFrom, half.Date, new BxTime(half.Hour, half.Minute));
            // the unavailability form's OK asks for confirmation of the conflicts its row (naming the resource in ResourceCodeTrans only) has
            Assert.Contains(myModule.ResourceAllocationQueryAllocationConflictForProposedAllocation(myParams, row, false).Cast<BxPPSDataSet.ResourceAllocationRow>(), a => a.Code == allocation.Code);
            ResourceCapacitySegmentManagerBase.DoAddUnavailability(app, row);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WCUnavailabilityManagement());
            string conflicts = System.Text.RegularExpressions.Regex.Match(myClient.Send("click " + form + " UnavReCo"), @"form opened: (BXPPSRAC_\d+)").Groups[1].Value;
            Assert.Contains(" | " + workCenter + " | ", myClient.Send("rows " + conflicts + " RACgrid"));
            myClient.Send("click " + conflicts + " RACReall"); // its question is answered Yes
            Assert.DoesNotContain(" | " + workCenter + " | ", myClient.Send("rows " + conflicts + " RACgrid"));
            myClient.Send("close " + conflicts);
            myClient.Send("close " + form);

            // the new allocation starts after the unavailability, whose segment keeps its code; the old slot's rest is free again, no segment is taken by no one
            BxPPSDataSet.ResourceAllocationRow moved = myModule.ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry })
                .Cast<BxPPSDataSet.ResourceAllocationRow>().First(a => a.WorkCenterCode == workCenter);
            Assert.True(BxCoreUtility.JoinDateTimeComposite(moved.DateFrom, moved.TimeFrom) >= half);
            List<BxPPSDataSet.ResourceCapacitySegmentRow> segments = Segments(workCenter, allocation.DateFrom);
            Assert.Contains(segments, s => !s.IsFree && !s.IsResourceAllocationCodeNull() && s.ResourceAllocationCode == row.Code);
            Assert.DoesNotContain(segments, s => !s.IsFree && (s.IsResourceAllocationCodeNull() || (s.ResourceAllocationCode != row.Code && s.ResourceAllocationCode != moved.Code)));
        }

        /// <summary>The management form (BXPPSWUM) lists an unavailability with its reason's name.</summary>
        [Fact]
        public void ListNamesTheUnavailabilitysReason()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string workCenter = myPlanning.AddWorkCenterWithShifts(), reason = AddReason("R", "Maintenance");
            DateTime day = DateTime.Today.AddDays(2);
            BxPPSDataSet.ResourceAllocationRow row = Unavailability(workCenter, day, new BxTime(8, 0), day, new BxTime(10, 0));
            row.ReasonCode = reason;
            ResourceCapacitySegmentManagerBase.DoAddUnavailability(app, row);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WCUnavailabilityManagement());
            myClient.Send("set " + form + " UnavWCCd " + workCenter);
            myClient.Send("click " + form + " UnavRfrs");
            Assert.Contains("| " + reason + " | Maintenance " + reason + " |", myClient.Send("rows " + form + " UnavGrd"));
            myClient.Send("close " + form);
        }

        /// <summary>Deleting an unavailability through the management form gives back only its own time: the allocation of an order that ends where it begins (or begins where it ends) keeps its segment.</summary>
        [Fact]
        public void DeletedUnavailabilityLeavesTheAdjacentOrdersSegmentTaken()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string workCenter;
            BxPPSDataSet.ResourceAllocationRow allocation = AllocatedOrder(app, out workCenter, out _);
            DateTime end = BxCoreUtility.JoinDateTimeComposite(allocation.DateTo, allocation.TimeTo), start = BxCoreUtility.JoinDateTimeComposite(allocation.DateFrom, allocation.TimeFrom);
            DateTime from = end.Hour < 21 ? end : start.AddMinutes(-30), to = from.AddMinutes(30); // half an hour right after the allocation, or before it at the shift's end
            ResourceCapacitySegmentManagerBase.DoAddUnavailability(app, Unavailability(workCenter, from.Date, new BxTime(from.Hour, from.Minute), to.Date, new BxTime(to.Hour, to.Minute)));

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WCUnavailabilityManagement());
            myClient.Send("set " + form + " UnavWCCd " + workCenter);
            myClient.Send("click " + form + " UnavRfrs");
            myClient.Send("select " + form + " UnavGrd 0");
            myClient.Send("click " + form + " UnavDele");
            Assert.DoesNotContain(" | " + workCenter + " | ", myClient.Send("rows " + form + " UnavGrd"));
            myClient.Send("close " + form);
            Assert.Contains(Segments(workCenter, allocation.DateFrom), s => !s.IsFree && !s.IsResourceAllocationCodeNull() && s.ResourceAllocationCode == allocation.Code);
        }

        /// <summary>Report conflicts (BXPPSWUM) names the reason of the unavailability an order's allocation conflicts with.</summary>
        [Fact]
        public void ReportedConflictNamesTheUnavailabilitysReason()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string workCenter, reason = AddReason("Q", "Repair");
            BxPPSDataSet.ResourceAllocationRow allocation = AllocatedOrder(app, out workCenter, out _);
            DateTime half = BxCoreUtility.JoinDateTimeComposite(allocation.DateFrom, allocation.TimeFrom).AddMinutes(30);
            BxPPSDataSet.ResourceAllocationRow row = Unavailability(workCenter, allocation.DateFrom, allocation.TimeFrom, half.Date, new BxTime(half.Hour, half.Minute));
            row.ReasonCode = reason;
            ResourceCapacitySegmentManagerBase.DoAddUnavailability(app, row);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WCUnavailabilityManagement());
            string conflicts = System.Text.RegularExpressions.Regex.Match(myClient.Send("click " + form + " UnavReCo"), @"form opened: (BXPPSRAC_\d+)").Groups[1].Value;
            string rows = myClient.Send("rows " + conflicts + " RACgrid");
            myClient.Send("close " + conflicts);
            myClient.Send("close " + form);
            Assert.Contains("| " + reason + " | Repair " + reason, rows);
        }
    }
}
