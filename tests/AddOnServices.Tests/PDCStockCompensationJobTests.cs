using System;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "receipt from production: stock compensation" (SAP form 65214): a receipt entered in the client's form, after which SBOFrm_ReceiptFromProduction compensates stock; the issue for production (65213) extended alike.</summary>
    [Collection(ClientConsole.Collection)]
    public class PDCStockCompensationJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCStockCompensationJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
        }

        [Fact]
        public void ReceiptGivesBackWhatABookingAlreadyIssuedOfABackflushMaterial()
        {
            PDCOrder order = new PDCOrder(myParams, myKey);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("UPDATE [WOR1] SET [IssueType] = 'B', [U_BXPBxID] = @id WHERE [DocEntry] = @entry AND [ItemCode] = 'SCREW'", "@id", "L" + myKey, "@entry", order.DocEntry);
                tx.Commit();
            }
            order.Post(2m, 16m, "L" + myKey);
            Assert.Equal(8m, ReceiveOneBike(order));
        }

        /// <summary>The order's SCREW line set to backflush on the order form (65211, column 9) and stored: the receipt gives back what a booking already issued of it.</summary>
        [Fact]
        public void ReceiptGivesBackABookedBackflushLineSetOnTheOrderForm()
        {
            PDCOrder order = new PDCOrder(myParams, myKey);
            string opened;
            try { opened = myClient.Send("record 65211 " + order.DocEntry, 30); }
            catch (TimeoutException e) { opened = e.Message; } // the add-on's repair of the order is told after the client's prompt
            string form = Regex.Match(opened, @"opened (F_\d+)").Groups[1].Value;
            myClient.Send("setcell " + form + " 37 9 3 B");
            try { myClient.Send("click " + form + " 1", 30); }
            catch (TimeoutException) { } // the allocation's reload of the order is told after the client's prompt
            myClient.CloseAfterWork(form);
            string screwLine;
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                screwLine = Convert.ToString(tx.ExecuteScalar("SELECT [U_BXPBxID] FROM [WOR1] WHERE [DocEntry] = @entry AND [ItemCode] = 'SCREW' AND [IssueType] = 'B'", "@entry", order.DocEntry));
            order.Post(2m, 16m, screwLine);
            Assert.Equal(8m, ReceiveOneBike(order));
        }

        /// <summary>One bike received on 65214 (it backflushes 8 screws); the screws of the add-on's compensation receipt.</summary>
        private decimal ReceiveOneBike(PDCOrder order)
        {
            string form = Regex.Match(myClient.Send("open 65214"), @"opened (F_\d+)").Groups[1].Value;
            myClient.Send("setcell " + form + " 13 61 1 " + order.DocNum);
            myClient.Send("setcell " + form + " 13 9 1 1");
            Assert.Contains("[smt_Success]", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                return Convert.ToDecimal(tx.ExecuteScalar("SELECT SUM(l.[Quantity]) FROM [OIGN] d JOIN [IGN1] l ON l.[DocEntry] = d.[DocEntry]"
                    + " WHERE d.[Comments] = @comment AND l.[ItemCode] = 'SCREW'", "@comment", "BX compensation " + order.DocEntry));
        }

        /// <summary>The issue for production (65213, menu 4373) opens extended by SBOFrm_IssueForProduction; an issue typed on an order's component line is stored on that line.</summary>
        [Fact]
        public void IssueForProductionIsExtendedAndStoredOnItsOrderLine()
        {
            PDCOrder order = new PDCOrder(myParams, myKey);
            string form = Regex.Match(myClient.Send("menu 4373"), @"form opened: (F_\d+)").Groups[1].Value;
            Assert.Contains(form + "  type 65213  'Issue for Production" + L.ExtendedByMelnomexBX + "'", myClient.Send("forms"));
            myClient.Send("setcell " + form + " 13 61 1 " + order.DocNum);
            myClient.Send("setcell " + form + " 13 60 1 2");
            myClient.Send("setcell " + form + " 13 9 1 5");
            Assert.Contains("[smt_Success]", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);

            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal("SCREW 5", Convert.ToString(tx.ExecuteScalar("SELECT CONCAT([ItemCode], ' ', ROUND([Quantity])) FROM [IGE1] WHERE [BaseType] = 202 AND [BaseEntry] = @entry AND [BaseLine] = 2",
                    "@entry", order.DocEntry)));
        }
    }
}
