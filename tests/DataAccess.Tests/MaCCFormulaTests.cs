// Costing (MaCC): the formulas of the cost and price schema lines, and a bill of materials
// calculated into a price that is written into the price list.
using System;
using System.Collections.Generic;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSBLLModules.MaCC;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// All tests in the class share one CompanyDatabase fixture and take their connection
    /// parameters from it.
    /// </summary>
    public class MaCCFormulaTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;

        public MaCCFormulaTests(CompanyDatabase db)
        {
            myParams = db.Params;
        }

        [Fact]
        public void FormulaUsesLinesAndNamesAndReportsDivisionByZero()
        {
            var names = new Dictionary<string, decimal> { { "L10", 40m }, { "MaterialCost", 60m }, { "ZERO", 0m } };
            string error;
            // (40 + 60) * 1.25 = 125, rounded to 2 decimals. The arguments of ROUND are separated
            // by ';', and the resolver returns null for any name it does not know.
            Assert.Equal(125m, MaCCFormula.Evaluate("ROUND((L10 + MaterialCost) * 1.25; 2)", n => names.ContainsKey(n) ? names[n] : (decimal?)null, out error));
            Assert.Null(error);
            // Division by zero does not throw: the result is 0 and the message is returned in
            // error.
            Assert.Equal(0m, MaCCFormula.Evaluate("L10 / ZERO", n => names.ContainsKey(n) ? names[n] : (decimal?)null, out error));
            Assert.Contains("division by zero", error);
            // An unresolved name is reported in error with the name quoted.
            MaCCFormula.Evaluate("L10 + L20", n => names.ContainsKey(n) ? names[n] : (decimal?)null, out error);
            Assert.Contains("unknown name 'L20'", error);
        }

        [Fact]
        public void BillOfMaterialsIsCostedThroughTheSchemasAndItsPriceWrittenToThePriceList()
        {
            // Eight hex characters make the item and schema codes unique for each run against the
            // shared database.
            string key = Guid.NewGuid().ToString("N").Substring(0, 8);
            string product = "P" + key, material = "M" + key;
            BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                // Price list 1 is inserted only when it is missing, so the statement also works
                // when an earlier run has created it.
                tx.ExecuteSQL("INSERT INTO OPLN (ListNum, ListName) SELECT 1, 'Base' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM OPLN WHERE ListNum = 1)");
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, TreeType, PrcrmntMtd) VALUES (@p0, 'Product', 'P', 'M'), (@p1, 'Material', 'N', 'B')", "@p0", product, "@p1", material);
                tx.ExecuteSQL("INSERT INTO OITT (Code, Qauntity) VALUES (@p0, 1)", "@p0", product);
                // The single bill of materials line takes 2 units of the material for each unit of
                // the product.
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity) VALUES (@p0, 0, 0, @p1, 2)", "@p0", product, "@p1", material);
                // The material costs 5 in price list 1, so the product's material cost is 2 * 5 =
                // 10.
                tx.ExecuteSQL("INSERT INTO ITM1 (ItemCode, PriceList, Price, Currency) VALUES (@p0, 1, 5, 'EUR')", "@p0", material);
                tx.Commit();
            }
            // cost schema: the material cost kept as intermediate cost MAT; price schema: MAT plus 20 %
            var costSchemas = new BxPPSDataObjectSet.MaCCCostSchemaObjectList();
            var costSchema = new BxPPSDataObjectSet.MaCCCostSchemaObjectRow { Code = "C" + key, Name = "C" + key };
            var costLines = new BxPPSDataSet.MaCCCostSchemaLineDataTable();
            BxPPSDataSet.MaCCCostSchemaLineRow costLine = costLines.NewMaCCCostSchemaLineRow();
            // The line reads MaterialCost and keeps it as the intermediate cost MAT, which the
            // price schema formula refers to by name.
            costLine.LineNo = 1; costLine.LineID = 10; costLine.SourceField1 = "MaterialCost"; costLine.IntermediateCost = "MAT"; costLine.Value = 0m;
            costLines.AddMaCCCostSchemaLineRow(costLine);
            // The new row is first added to its data table and then to the schema's line list.
            costSchema.Lines.Add(costLine);
            costSchemas.Add(costSchema);
            module.MaCCCostSchemaUpdate(myParams, costSchemas);
            var priceSchemas = new BxPPSDataObjectSet.MaCCPriceSchemaObjectList();
            var priceSchema = new BxPPSDataObjectSet.MaCCPriceSchemaObjectRow { Code = "S" + key, Name = "S" + key };
            var priceLines = new BxPPSDataSet.MaCCPriceSchemaLineDataTable();
            BxPPSDataSet.MaCCPriceSchemaLineRow priceLine = priceLines.NewMaCCPriceSchemaLineRow();
            // The price line turns MAT into a price for list 1: 10 * 1.2 = 12.
            priceLine.LineNo = 1; priceLine.LineID = 1; priceLine.Formula = "MAT * 1.2"; priceLine.PriceList = 1;
            priceLines.AddMaCCPriceSchemaLineRow(priceLine);
            priceSchema.Lines.Add(priceLine);
            priceSchemas.Add(priceSchema);
            module.MaCCPriceSchemaUpdate(myParams, priceSchemas);

            MaCCCalculator calculator = module.MaCCNewCalculator(myParams, module.Manager.GetUnitConversionModule(), false, true);
            string error;
            // The error text from AddProductTree becomes the assertion message, so a failure shows
            // why the tree was refused.
            Assert.True(calculator.AddProductTree(module.ProductTreeGetByProductCode(myParams, product), "S" + key, "C" + key, out error), error);
            // With one tree queued, the first CalculateOne call does the work and the second finds
            // nothing left and returns false.
            Assert.True(calculator.CalculateOne());
            Assert.False(calculator.CalculateOne());
            // The collected error messages are joined into the assertion message.
            Assert.True(calculator.ErrorCount == 0, string.Join("; ", calculator.ErrorList.ConvertAll(e => e.ErrorMessage)));
            BxPPSDataObjectSet.MaCCCalculatedPriceObjectList prices = calculator.GetCalculatedPrices();
            Assert.Single(prices);
            // 2 units * 5 * 1.2 = 12, and the price is marked to be written.
            Assert.Equal(12m, prices[0].NewPriceTrans);
            Assert.True(prices[0].UpdateItTrans);

            var table = new BxPPSDataSet.MaCCCalculatedPriceDataTable();
            // The calculated prices are copied into a data table because MaCCPriceListUpdate takes
            // a table.
            prices.SaveToDataTable(table);
            Assert.True(module.MaCCPriceListUpdate(myParams, table, false));
            // A new transaction reads the price back from ITM1 to confirm that the update reached
            // the price list.
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(12m, Convert.ToDecimal(tx.ExecuteScalar("SELECT Price FROM ITM1 WHERE ItemCode = @p0 AND PriceList = 1", "@p0", product)));
        }
    }
}
