/*
 * Fills the receipt-from-production form for a released order through the client console. A
 * posting date two days ahead is refused, a date one day back is accepted, and the form then shows
 * OK mode. SQL afterwards checks that no goods receipt carries this test's comment marker.
 */
using System;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxDALInterfaces;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "receive products from production, in house" (menu ID BXPPSRCVP): the form's OK on a released order, refused for a later posting date.</summary>
    [Collection(ClientConsole.Collection)]
    public class PDCReceiveProductsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        private readonly AllocationJobTests myPlanning;

        public PDCReceiveProductsJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
            myPlanning = new AllocationJobTests(db);
        }

        [Fact]
        public void ReceiptWithALaterPostingDateIsRefusedAndWithAnEarlierOneConfirmed()
        {
            int docEntry = myPlanning.AddReleasedOrderWithOperation("WC-ASSY");
            object docNum;
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                docNum = tx.ExecuteScalar("SELECT [DocNum] FROM [OWOR] WHERE [DocEntry] = @entry", "@entry", docEntry);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ReceiptProductsFromProduction());
            myClient.Send("set " + form + " DocumentNumberSBO " + docNum);
            // The comment "R" + Key marks this test's receipts for the count at the end.
            myClient.Send("set " + form + " BXPPSCOMM R" + myPlanning.Key);
            // Two days after today, written as yyyyMMdd like the form's other dates.
            myClient.Send("set " + form + " BXPPSDOCDA " + DateTime.Today.AddDays(2).ToString("yyyyMMdd"));
            Assert.Contains("Posting date later than system date", myClient.Send("click " + form + " 1"));
            myClient.Send("set " + form + " BXPPSDOCDA " + DateTime.Today.AddDays(-1).ToString("yyyyMMdd"));
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            // The forms list must show this form in fm_OK_MODE; the pattern accepts any type and
            // any quoted title.
            Assert.Matches(form + @"  type \w+  '[^']*'  mode fm_OK_MODE", myClient.Send("forms"));
            myClient.Send("close " + form);

            // the form hands the receipt services no requested line: nothing is received
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(0L, Convert.ToInt64(tx.ExecuteScalar("SELECT COUNT(*) FROM [OIGN] WHERE [Comments] LIKE @comment", "@comment", "%R" + myPlanning.Key + "%")));
        }
    }
}
