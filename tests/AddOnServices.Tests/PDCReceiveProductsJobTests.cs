using System;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "receive products from production, in house" (menu ID BXPPSRCVP): the receipt services Frm_ReceiveProductsFromProduction calls on OK, with a requested line the test makes (the form itself hands them empty request tables).</summary>
    public class PDCReceiveProductsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCReceiveProductsJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
        }

        [Fact]
        public void RequestedProductIsReceivedWithTheTextsOfTheForm()
        {
            BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            BxPPSDataSet.ReceiptFromProductionLineRequestDataTable products = BxPPSDataSet.Me.NewReceiptFromProductionLineRequestDataTable();
            BxPPSDataSet.ReceiptFromProductionLineRequestRow line = products.NewReceiptFromProductionLineRequestRow();
            line.ProductCodeTrans = "BIKE";
            line.QuantityTrans = 2m;
            line.WarehouseCodeTrans = "01";
            products.AddReceiptFromProductionLineRequestRow(line);
            string error = null;

            module.ReceiptFromProductionMainProductInHouse(myParams, products, null, null, DateTime.Today, "R" + myKey, "comments", null, true, ref error);
            // the form's second call, for by-products, with none requested posts nothing
            module.ReceiptFromProductionByOrUfProductInHouse(myParams, BxPPSDataSet.Me.NewReceiptFromProductionLineRequestDataTable(), null, null, DateTime.Today, "R" + myKey, "comments", null, true, ref error);

            Assert.Null(error);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
            {
                Assert.Equal(1L, Convert.ToInt64(tx.ExecuteScalar("SELECT COUNT(*) FROM [OIGN] WHERE [Comments] = @comment", "@comment", "comments R" + myKey)));
                Assert.Equal(2m, Convert.ToDecimal(tx.ExecuteScalar("SELECT SUM(l.[Quantity]) FROM [OIGN] d JOIN [IGN1] l ON l.[DocEntry] = d.[DocEntry]"
                    + " WHERE d.[Comments] = @comment AND l.[ItemCode] = 'BIKE' AND l.[WhsCode] = '01'", "@comment", "comments R" + myKey)));
            }
        }
    }
}
