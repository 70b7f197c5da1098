using System;
using BxDALforADONET;
using BxDALInterfaces;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "receipt from production: stock compensation" (SAP form 65214): what SBOFrm_ReceiptFromProduction calls once the receipt is added.</summary>
    public class PDCStockCompensationJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCStockCompensationJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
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

            // one bike received backflushes 8 screws, which the booking already issued
            string error;
            order.Module.CompensateStocksForPDCAndOutsourcedLines(myParams, order.DocEntry, 1m, out error);

            Assert.Null(error);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(8m, Convert.ToDecimal(tx.ExecuteScalar("SELECT SUM(l.[Quantity]) FROM [OIGN] d JOIN [IGN1] l ON l.[DocEntry] = d.[DocEntry]"
                    + " WHERE d.[Comments] = @comment AND l.[ItemCode] = 'SCREW'", "@comment", "BX compensation " + order.DocEntry)));
        }
    }
}
