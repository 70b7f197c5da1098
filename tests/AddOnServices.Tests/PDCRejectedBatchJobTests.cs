using System;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "managing rejected batch PDC transactions" (menu BXPPSMRB): a rejected batch listed on the form, and undoing part of its issue from there.</summary>
    [Collection(ClientConsole.Collection)]
    public class PDCRejectedBatchJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCRejectedBatchJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
        }

        /// <summary>Books a rejected batch of screws; a used material the company lacks makes the booking's posting fail. The booking's code.</summary>
        private string Book(PDCOrder order, decimal quantity, string material)
        {
            BxPPSDataSet.PDCBookingRow booking = order.NewBooking(BxPPSDataSet.VVPDCPostingCodeEnum.Job_Partial, 1m);
            BxPPSDataSet.PDCSerialBatchDataTable batches = BxPPSDataSet.Me.NewPDCSerialBatchDataTable();
            BxPPSDataSet.PDCSerialBatchRow batch = batches.NewPDCSerialBatchRow();
            batch.Code = order.Module.TempCode;
            batch.ItemCode = "SCREW";
            batch.SerialBatchNo = "B" + myKey;
            batch.Quantity = quantity;
            batch.IsRejected = true;
            batch.IsForMaterial = true;
            batches.AddPDCSerialBatchRow(batch);
            BxPPSDataSet.PDCMaterialQuantitiesDataTable materials = BxPPSDataSet.Me.NewPDCMaterialQuantitiesDataTable();
            if (material != null)
            {
                BxPPSDataSet.PDCMaterialQuantitiesRow used = materials.NewPDCMaterialQuantitiesRow();
                used.Code = order.Module.TempCode;
                used.MaterialCode = material;
                used.UsedQuantity = 1m;
                materials.AddPDCMaterialQuantitiesRow(used);
            }
            string processInfo = null, code = null;
            Assert.Equal(material == null, order.Module.PDCBookingCreateAndProcess(myParams, booking, batches, materials, BxPPSDataSet.Me.NewPDCProductQuantitiesDataTable(), ref processInfo, ref code, null));
            return code;
        }

        /// <summary>A posted booking's batch is listed beside a failed one of the same batch that day; Undo gives back part of what the posted one issued.</summary>
        [Fact]
        public void RejectedBatchIsListedAndItsIssueUndone()
        {
            PDCOrder order = new PDCOrder(myParams, myKey);
            string code = Book(order, 5m, null);
            Book(order, 1m, "X" + myKey);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_PDCManagingRejectedBatchPDCTransactions());
            Assert.DoesNotContain("-2147483648", myClient.Send("items " + form));
            string rows = myClient.Send("rows " + form + " GRDPDCMRB");
            Match row = Regex.Match(rows, @"(?m)^(\d+) \|.*\| B" + myKey + @" \| \d+ \| Y \|");
            Assert.True(row.Success, rows);
            myClient.Send("select " + form + " GRDPDCMRB " + row.Groups[1].Value);
            Assert.Contains("BXPCHITM  it_EDIT = 'SCREW'", myClient.Send("items " + form));
            myClient.Send("click " + form + " BXPPSUNDO");
            string undo = Regex.Match(myClient.Send("forms"), @"(BXPPSUBI_\d+)").Groups[1].Value;
            myClient.Send("setcell " + undo + " GRDUBI U_BXPUDQ 0 3");
            myClient.Send("set " + undo + " BXPPSCMT F" + myKey);
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + undo + " 1"));
            myClient.Send("close " + form);

            Assert.Equal(2m, order.Module.PDCSerialBatchQueryForPDCBookingCodesAndItemCodeAndBatchNumber(myParams, new[] { code }, "SCREW", "B" + myKey).Single().Quantity);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(3m, Convert.ToDecimal(tx.ExecuteScalar("SELECT SUM(l.[Quantity]) FROM [OIGN] d JOIN [IGN1] l ON l.[DocEntry] = d.[DocEntry]"
                    + " WHERE d.[Comments] LIKE @comment AND l.[ItemCode] = 'SCREW'", "@comment", "%F" + myKey + "%")));
        }

        /// <summary>PDC Redo of a failed booking whose posting fails again shows the failure, not only the reloaded grid.</summary>
        [Fact]
        public void RedoOfAStillFailingBookingShowsItsError()
        {
            Book(new PDCOrder(myParams, myKey), 1m, "X" + myKey);

            string form = OpenWithTheFailedBookingSelected();
            Assert.Contains("smt_Error", myClient.Send("click " + form + " BXPPSPDCR"));
            myClient.Send("close " + form);
        }

        /// <summary>The batch number change re-runs the bookings it changed; one whose posting fails again shows the failure.</summary>
        [Fact]
        public void BatchNumberChangeOfAStillFailingBookingShowsItsError()
        {
            Book(new PDCOrder(myParams, myKey), 1m, "X" + myKey);

            string form = OpenWithTheFailedBookingSelected();
            string change = Regex.Match(myClient.Send("click " + form + " BXPPSBNC"), @"form opened: (BXPPSBNC_\d+)").Groups[1].Value;
            string answer = myClient.Send("click " + change + " 1");
            myClient.Send("close " + form);
            Assert.Contains("smt_Error", answer);
        }

        /// <summary>A batch number change whose re-run posts the booking reloads the list after the re-run: the booking is no longer listed as failed.</summary>
        [Fact]
        public void BatchNumberChangeReloadsTheListAfterTheRerun()
        {
            Book(new PDCOrder(myParams, myKey), 1m, "X" + myKey);
            SAPbobsCOM.Items item = (SAPbobsCOM.Items)BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams).GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            item.ItemCode = item.ItemName = "X" + myKey; // the material the posting lacked: the re-run posts it
            Assert.Equal(0, item.Add());

            string form = OpenWithTheFailedBookingSelected();
            string change = Regex.Match(myClient.Send("click " + form + " BXPPSBNC"), @"form opened: (BXPPSBNC_\d+)").Groups[1].Value;
            string answer = myClient.Send("click " + change + " 1");
            string rows = myClient.Send("rows " + form + " GRDPDCMRB");
            myClient.Send("close " + form);

            Assert.DoesNotContain("smt_Error", answer);
            Assert.DoesNotMatch(@"(?m)^\d+ \|.*\| B" + myKey + @" \| \d+ \| N \|", rows); // posted: no longer listed as failed
        }

        /// <summary>The rejected batch bookings form with the failed booking of this test's batch selected.</summary>
        private string OpenWithTheFailedBookingSelected()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_PDCManagingRejectedBatchPDCTransactions());
            string rows = myClient.Send("rows " + form + " GRDPDCMRB");
            Match row = Regex.Match(rows, @"(?m)^(\d+) \|.*\| B" + myKey + @" \| \d+ \| N \|");
            Assert.True(row.Success, rows);
            myClient.Send("select " + form + " GRDPDCMRB " + row.Groups[1].Value);
            return form;
        }
    }
}
