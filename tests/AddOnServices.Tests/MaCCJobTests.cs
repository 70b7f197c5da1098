/*
 * Builds MaCC master data under a random key and checks the costs, prices and stored rows that the
 * calculator and the MaCC forms produce from it. The data covers cost types, an intermediate cost,
 * cost and price schemas, cost amounts, items and a bill of materials. Business-module calls run
 * directly on the company database. Form steps go as text commands through the shared client
 * console, and private form handlers are reached by reflection where the licence check would stop
 * the client. MakeProduct sets up the data most tests share, Stored counts rows with plain SQL,
 * and TypeCostAmount fills a form's cost amount grid as the client would.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSBLLModules.MaCC;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Cost calculation (MaCC): a product with a bill of materials made here (two bought materials,
    /// one operation on a profit center), cost types, a cost schema and a price schema; then what
    /// the MaCC forms run after the licence check.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class MaCCJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ClientConsole myClient;
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly SAPbobsCOM.Company myCompany;
        /// <summary>
        /// Another test class on the same fixture and client, used here only for its helpers that
        /// make a product with a routing and open production order forms.
        /// </summary>
        private readonly ProductionOrderFormJobTests myOrders;
        /// <summary>
        /// Eight upper-case hex characters from a new GUID. xUnit builds the class anew for each
        /// test, so every test gets its own key, and all codes made here end with it.
        /// </summary>
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        private string Product { get { return "P" + myKey; } }

        public MaCCJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            // DI API company for the same connection, used to add items, bills of materials and
            // production orders and to read prices back.
            myCompany = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            myOrders = new ProductionOrderFormJobTests(db, client);
        }

        #region Data made by the test

        /// <summary>
        /// Adds an item as Make or Buy by the flag and sets the schema user fields only when they
        /// are given. It then reloads the item and writes basePrice in EUR into its first price
        /// list line. Example: M1 gets 10, the material price the calculation uses.
        /// </summary>
        private void AddItem(string code, bool make, string costSchema, string priceSchema, decimal basePrice)
        {
            SAPbobsCOM.Items item = (SAPbobsCOM.Items)myCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            item.ItemCode = code;
            item.ItemName = "Item " + code;
            item.ProcurementMethod = make ? SAPbobsCOM.BoProcurementMethod.bom_Make : SAPbobsCOM.BoProcurementMethod.bom_Buy;
            if (costSchema != null)
                item.UserFields.Fields.Item("U_BXPCostSchema").Value = costSchema;
            if (priceSchema != null)
                item.UserFields.Fields.Item("U_BXPPriceSchema").Value = priceSchema;
            Assert.Equal(0, item.Add());
            Assert.True(item.GetByKey(code));
            item.PriceList.SetCurrentLine(0);
            item.PriceList.Price = (double)basePrice;
            item.PriceList.Currency = "EUR";
            Assert.Equal(0, item.Update());
        }

        /// <summary>
        /// Price is the amount per unit of the cost type; CTM at 60 turns one job hour into 60. The
        /// check runs before the write, and its message becomes the assertion text when it refuses.
        /// </summary>
        private void AddCostType(string code, decimal price)
        {
            BxPPSDataSet.MaCCCostTypeDataTable types = BxPPSDataSet.Me.NewMaCCCostTypeDataTable();
            BxPPSDataSet.MaCCCostTypeRow type = types.NewMaCCCostTypeRow();
            type.Code = code;
            type.Name = "Cost type " + code;
            type.Price = price;
            types.AddMaCCCostTypeRow(type);
            string message;
            Assert.True(myModule.MaCCCostTypeCheckUpdate(myParams, types, null, out message), message);
            myModule.MaCCCostTypeUpdate(myParams, types, null);
        }

        /// <summary>Frm_MaCCCostAmountsOf*: the cost amounts of a master data record, checked and stored.</summary>
        private void SetCostAmount(BxPPSDataSet.MaCCCostAmountRow.ParentEnum parent, string key, string costType, decimal setup, decimal job, decimal quantity, decimal fix)
        {
            // Starts from the amounts already stored for that parent and key. The new amount is
            // added beside them, and the whole list is checked and written back.
            BxPPSDataObjectSet.MaCCCostAmountObjectList amounts = myModule.MaCCCostAmountQuery(myParams, parent, key);
            amounts.Add(new BxPPSDataObjectSet.MaCCCostAmountObjectRow
            {
                Code = myModule.TempCode, Name = myModule.TempCode, CostType = costType,
                SetupAmount = setup, JobAmount = job, QuantityAmount = quantity, FixAmount = fix
            });
            string error;
            Assert.True(myModule.MaCCCostAmountCheckUpdate(myParams, amounts, out error), error);
            myModule.MaCCCostAmountUpdate(myParams, parent, key, amounts);
        }

        /// <summary>Frm_MaCCCostSchema.Save: the schema row with its lines, checked, then written.</summary>
        private void AddCostSchema(string code, params Action<BxPPSDataSet.MaCCCostSchemaLineRow>[] lines)
        {
            string message;
            Assert.True(SaveCostSchema(code, lines, out message), message);
        }

        /// <summary>
        /// When the check refuses, returns false with the check's message and writes nothing. The
        /// removal test relies on that to show that bad schemas stay unstored.
        /// </summary>
        private bool SaveCostSchema(string code, Action<BxPPSDataSet.MaCCCostSchemaLineRow>[] lines, out string message)
        {
            BxPPSDataSet.MaCCCostSchemaDataTable schemas = BxPPSDataSet.Me.NewMaCCCostSchemaDataTable();
            BxPPSDataSet.MaCCCostSchemaRow schema = schemas.NewMaCCCostSchemaRow();
            schema.Code = code;
            schema.Name = "Cost schema " + code;
            // The lines belong to the schema row. Each line takes its Code and Name from TempCode
            // before its filler sets the rest.
            schema.Lines = new BxPPSDataSet.MaCCCostSchemaLineDataTable();
            foreach (Action<BxPPSDataSet.MaCCCostSchemaLineRow> fill in lines)
            {
                BxPPSDataSet.MaCCCostSchemaLineRow line = schema.Lines.NewMaCCCostSchemaLineRow();
                line.Code = line.Name = myModule.TempCode;
                fill(line);
                schema.Lines.AddMaCCCostSchemaLineRow(line);
            }
            schemas.AddMaCCCostSchemaRow(schema);
            BxPPSDataObjectSet.MaCCCostSchemaObjectList objects = new BxPPSDataObjectSet.MaCCCostSchemaObjectList();
            // Converted to the object list the check and the update take; objects[0] is the one
            // schema built here.
            objects.LoadFromDataTableWithAllProperties(schemas);
            if (!myModule.MaCCCostSchemaCheckUpdate(myParams, objects[0], out message))
                return false;
            myModule.MaCCCostSchemaUpdate(myParams, objects);
            return true;
        }

        /// <summary>Frm_MaCCPriceSchema: as the cost schema.</summary>
        private void AddPriceSchema(string code, params Action<BxPPSDataSet.MaCCPriceSchemaLineRow>[] lines)
        {
            // The same steps as SaveCostSchema, for price schema lines, but a refused check fails
            // the test at once.
            BxPPSDataSet.MaCCPriceSchemaDataTable schemas = BxPPSDataSet.Me.NewMaCCPriceSchemaDataTable();
            BxPPSDataSet.MaCCPriceSchemaRow schema = schemas.NewMaCCPriceSchemaRow();
            schema.Code = code;
            schema.Name = "Price schema " + code;
            schema.Lines = new BxPPSDataSet.MaCCPriceSchemaLineDataTable();
            foreach (Action<BxPPSDataSet.MaCCPriceSchemaLineRow> fill in lines)
            {
                BxPPSDataSet.MaCCPriceSchemaLineRow line = schema.Lines.NewMaCCPriceSchemaLineRow();
                line.Code = line.Name = myModule.TempCode;
                fill(line);
                schema.Lines.AddMaCCPriceSchemaLineRow(line);
            }
            schemas.AddMaCCPriceSchemaRow(schema);
            BxPPSDataObjectSet.MaCCPriceSchemaObjectList objects = new BxPPSDataObjectSet.MaCCPriceSchemaObjectList();
            objects.LoadFromDataTableWithAllProperties(schemas);
            string message;
            Assert.True(myModule.MaCCPriceSchemaCheckUpdate(myParams, objects[0], out message), message);
            myModule.MaCCPriceSchemaUpdate(myParams, objects);
        }

        /// <summary>
        /// Product P, a bill of materials for 2 pieces (4 x M1 at 10, 8 x M2 at 2.50, operation OP:
        /// 600 s setup, 1800 s job a piece, on profit center PC). Machine cost type CTM at 60 an
        /// hour on the manufacturing operation (1 setup, 1 job); overhead CTO at 2 on the profit
        /// center (1 per piece, 5 fix). Cost schema CS: material, machine (by cost type),
        /// manufacturing cost = material x 1.1 + operation cost, kept as intermediate cost IC.
        /// </summary>
        private void MakeProduct(string priceSchema)
        {
            // The cost types and the intermediate cost are made before the schema whose lines name
            // them.
            AddCostType("CTM" + myKey, 60m);
            AddCostType("CTO" + myKey, 2m);
            myModule.MaCCIntermediateCostUpdate(myParams, IntermediateCost("IC" + myKey), null);
            // With the bill below (2 pieces), L1 = material 4 x 10 + 8 x 2.50 = 60. L2 = setup 600
            // s at 60/h = 10, plus job 2 x 1800 s = 1 h at 60 = 60, giving 70. L3 = 60 x 1.1 +
            // operation cost 84 = 150.
            AddCostSchema("CS" + myKey,
                l => { l.LineNo = 10; l.LineID = 1; l.Description = "Material"; l.SourceField0 = "MaterialCost"; },
                l => { l.LineNo = 20; l.LineID = 2; l.Description = "Machine"; l.SourceField0 = "SetupCost"; l.CostType0 = "CTM" + myKey; l.SourceField1 = "JobCost"; l.CostType1 = "CTM" + myKey; },
                l => { l.LineNo = 30; l.LineID = 3; l.Description = "Manufacturing cost"; l.Formula = "L1 * 1.1 + OperationCost"; l.IntermediateCost = "IC" + myKey; });
            // CTM once per setup and once per job on the operation gives setup 10 and job 60 for
            // the bill of 2.
            SetCostAmount(BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ManufacturingOperation, "OP" + myKey, "CTM" + myKey, 1m, 1m, 0m, 0m);
            // CTO on PC at price 2: 1 per piece gives 4 and 5 fixed gives 10 for 2 pieces, so the
            // operation cost is 10 + 60 + 4 + 10 = 84.
            SetCostAmount(BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProfitCenter, "PC" + myKey, "CTO" + myKey, 0m, 0m, 1m, 5m);

            AddItem("M1" + myKey, false, null, null, 10m);
            AddItem("M2" + myKey, false, null, null, 2.5m);
            AddItem("OP" + myKey, false, null, null, 0m);
            // The product carries cost schema CS, which the calculations take when they are given
            // no schema. priceSchema stays null unless a test prices the product.
            AddItem(Product, true, "CS" + myKey, priceSchema, 0m);

            // Derived from the key, so each test's operation has its own ID. The remainder keeps
            // the magnitude below 1,000,000,000, so Math.Abs can't overflow, and +1 keeps the
            // value between 1 and 1,000,000,000. The BoM details test recomputes it the same way
            // to find this operation.
            int operationID = Math.Abs(myKey.GetHashCode() % 1000000000) + 1;
            SAPbobsCOM.ProductTrees tree = (SAPbobsCOM.ProductTrees)myCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
            tree.TreeCode = Product;
            tree.Quantity = 2;
            tree.Items.ItemCode = "M1" + myKey;
            tree.Items.Quantity = 4;
            // Items.Add opens the next line; the third line is filled on the current line and
            // needs no Add.
            tree.Items.Add();
            tree.Items.ItemCode = "M2" + myKey;
            tree.Items.Quantity = 8;
            tree.Items.Add();
            tree.Items.ItemCode = "OP" + myKey;
            tree.Items.Quantity = 1;
            // The third line is marked as an operation row and carries the ID and the profit
            // center that link it to the operation record and to PC's cost amounts.
            tree.Items.UserFields.Fields.Item("U_BXPRowType").Value = (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation;
            tree.Items.UserFields.Fields.Item("U_BXPBxID").Value = operationID;
            tree.Items.UserFields.Fields.Item("U_BXPProfitCenter").Value = "PC" + myKey;
            Assert.Equal(0, tree.Add());
            // The operation record is keyed by the same ID: 600 s setup and 1800 s job per piece
            // with time base 1, the times the sums above use.
            myModule.ProductTreeOperationCreateOrUpdate(myParams, new BxPPSDataObjectSet.ProductTreeOperationObjectRow
            {
                Code = operationID.ToString(), Name = operationID.ToString(), OperationCode = "OP" + myKey, MainProductCode = Product,
                SetupTimeInSeconds = 600m, JobTimeInSeconds = 1800m, TimeBase = 1m
            }, true, false, false);
        }

        /// <summary>
        /// One-row table. MakeProduct passes it as the row to add, and the removal test passes it
        /// as the row to remove.
        /// </summary>
        private static BxPPSDataSet.MaCCIntermediateCostDataTable IntermediateCost(string code)
        {
            BxPPSDataSet.MaCCIntermediateCostDataTable costs = BxPPSDataSet.Me.NewMaCCIntermediateCostDataTable();
            BxPPSDataSet.MaCCIntermediateCostRow cost = costs.NewMaCCIntermediateCostRow();
            cost.Code = code;
            cost.Name = "Manufacturing cost";
            costs.AddMaCCIntermediateCostRow(cost);
            return costs;
        }

        /// <summary>
        /// Calculator for the product tree and production order tests; the price list test builds
        /// its own with other flags.
        /// </summary>
        private MaCCCalculator NewCalculator()
        {
            return myModule.MaCCNewCalculator(myParams, BxPPS_BLLModulesManager.Get(myParams).GetUnitConversionModule(), false, false);
        }

        #endregion

        /// <summary>
        /// J68 (menu BXPPMCCCPT, Frm_MaCCProductTreeCalculationParameters.Calculate) with the cost
        /// amounts of J72 (profit center) and J63-J65's master data; the result form stores the
        /// calculation, and the list of calculated bills of materials (J70) shows it; its links open the result and the cost schema.
        /// </summary>
        [Fact]
        public void BillOfMaterialsIsCalculatedThroughItsCostSchemaAndListedWhenStored()
        {
            MakeProduct(null);
            BxPPSDataObjectSet.ProductTreesObjectList trees = myModule.ProductTreeQueryByProductCodeFromTo(myParams, Product, Product);
            MaCCCalculator calculator = NewCalculator();
            // Recursive, but not into items with the same schema. Single below expects exactly one
            // calculated object.
            calculator.Recursively = true;
            calculator.RecurseSameSchema = false;
            string error;
            Assert.True(calculator.AddProductTree(trees.Single(), "", "", out error), error);
            // Called until it returns false; the loop body is empty because each call does the
            // work.
            while (calculator.CalculateOne())
            {
            }

            Assert.Equal(0, calculator.ErrorCount);
            BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result = calculator.CalculatedObjects.Single();
            BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow header = result.Lines.Single(l => l.IsHeaderTrans);
            BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow operation = result.Lines.Single(l => l.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation);
            // Calculation base 2 is the bill's quantity, so all costs below are for 2 pieces.
            Assert.Equal(2m, result.CalculationBaseQuantity);
            // Setup 600 s = 1/6 h x 60 = 10; job 2 x 1800 s = 1 h x 60 = 60; quantity 2 pieces x 1
            // x 2 = 4; fix 5 x 2 = 10.
            Assert.Equal(new[] { 10m, 60m, 4m, 10m }, new[] { operation.SetupCost, operation.JobCost, operation.QuantityCosts, operation.FixCost });
            Assert.Equal(60m, header.MaterialCost);
            // 144 = material 60 + operation 84.
            Assert.Equal(144m, header.TotalCost);
            Assert.Equal(new[] { 60m, 70m, 150m }, header.CostSchemaLines.Select(l => l.Result).ToArray());

            // Frm_MaCCCalculationResultWithCalculatorBoM stores what it shows; Frm_BoMCalculationList reads it back
            new BxPPSCalculationSet(myParams, calculator, calculator.CalculatedObjects, myModule.MaCCIntermediateCostQueryAsValidValues(myParams, true), calculator.PriceListVV);
            // Single holds because the product code is new to this test, so only one calculation
            // of it is stored today.
            BxPPSDataSet.CalcResultsRow listed = myModule.BoMCalculationResultsQuery(myParams, Product, DateTime.Today, DateTime.Today).Cast<BxPPSDataSet.CalcResultsRow>().Single();
            Assert.Equal("CS" + myKey, listed.CostSchema);
            // The stored calculation is read back by the code the list gives, so the totals are
            // checked on what was written.
            BxPPSCalculationSet stored = new BxPPSCalculationSet(myParams, listed.Code);
            BxPPSDataSet.CalcResStructureRow storedHeader = stored.CalculationResultStructures.Cast<BxPPSDataSet.CalcResStructureRow>().Single(r => r.IsHeader);
            Assert.Equal(144m, storedHeader.TotalCost);
            // Line ID 3 is the manufacturing cost line, still 150 after the store.
            Assert.Equal(150m, stored.GetCostSchemaFor(storedHeader.Code).Cast<BxPPSDataSet.CalcResStructCostSchemaRow>().Single(l => l.LineID == 3).Result);

            // The same list on the client: filter on the product, refresh, then follow the grid
            // links of row 0 in columns Code and CostSchema.
            string list = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_BoMCalculationList());
            myClient.Send("set " + list + " BXPBOM " + Product);
            myClient.Send("click " + list + " BXPRFRSH");
            // The link's answer names the opened result form; its ID is cut out for the next
            // commands.
            string resultForm = Regex.Match(myClient.Send("link " + list + " BXBPCLGD Code 0"), @"form opened: (\S+) \(type BXPMCCC2\)").Groups[1].Value;
            string resultRows = myClient.Send("rows " + resultForm + " BXPMainGrd");
            myClient.Send("close " + resultForm);
            string schema = Regex.Match(myClient.Send("link " + list + " BXBPCLGD CostSchema 0"), @"form opened: (\S+) \(type BXPMCCCSF\)").Groups[1].Value;
            string schemaItems = myClient.Send("items " + schema);
            myClient.Send("close " + schema);
            myClient.Send("close " + list);
            // Asserted after the forms are closed, so a failing check leaves none of them open.
            Assert.Contains("| " + Product + " |", resultRows);
            Assert.Contains("Code  it_EDIT = 'CS" + myKey + "'", schemaItems);
        }

        /// <summary>
        /// J67 (menu BXPPMCCCPL, Frm_MaCCPriceListCalculationParameters.Calculate, then
        /// Frm_MaCCCalculatedPrices): the price schema (J66) makes the prices from the cost of the
        /// cost schema and its intermediate cost, and Update writes them into the price lists.
        /// </summary>
        [Fact]
        public void PriceListCalculationWritesThePricesOfThePriceSchema()
        {
            // Price list 1 gets 1.2 times the cost, rounded to 2 places, and price list 2 takes
            // the intermediate cost IC. The schema is made before the product whose item names PS.
            AddPriceSchema("PS" + myKey,
                l => { l.LineNo = 10; l.LineID = 1; l.Description = "Sales price"; l.Formula = "ROUND(Cost * 1.2; 2)"; l.PriceList = 1; },
                l => { l.LineNo = 20; l.LineID = 2; l.Description = "Transfer price"; l.IntermediateCost = "IC" + myKey; l.PriceList = 2; });
            MakeProduct("PS" + myKey);
            BxPPSDataObjectSet.ProductTreesObjectList trees = myModule.ProductTreeQueryByProductCodeFromToAndItemGroupAndItems(myParams, Product, Product, 0, new System.Collections.Generic.List<string>());
            // The product reads back as Make, the procurement method AddItem gave it.
            Assert.Equal(BxPPSDataSet.VVProcurementMethodEnum.Make, myModule.ItemsQueryByItemCodes(myParams, new[] { Product }).Cast<BxPPSDataSet.ItemsRow>().Single().ProcurementMethodSBO);
            // A calculator of its own, with the third argument true, disposed when done.
            using (MaCCCalculator calculator = myModule.MaCCNewCalculator(myParams, BxPPS_BLLModulesManager.Get(myParams).GetUnitConversionModule(), true, false))
            {
                string error;
                Assert.True(calculator.AddProductTree(trees.Single(), null, null, out error), error);
                // The lines of each object are cleared after it is calculated; the prices are
                // still taken from the calculator afterwards.
                while (calculator.CalculateOne())
                    calculator.ClearLastCalculatedObjectLines();
                Assert.Equal(0, calculator.ErrorCount);

                BxPPSDataSet.MaCCCalculatedPriceDataTable prices = BxPPSDataSet.Me.NewMaCCCalculatedPriceDataTable();
                calculator.GetCalculatedPrices().SaveToDataTable(prices);
                // Per piece the cost is 150 / 2 = 75. Price list 1 = ROUND(75 x 1.2; 2) = 90, and
                // price list 2 = intermediate cost 75. Sorting by price list gives the order 1, 2.
                Assert.Equal(new[] { 90m, 75m }, prices.Cast<BxPPSDataSet.MaCCCalculatedPriceRow>().OrderBy(p => p.PriceListTrans).Select(p => p.NewPriceTrans).ToArray());
                Assert.True(myModule.MaCCPriceListUpdate(myParams, prices, false));
            }
            SAPbobsCOM.Items item = (SAPbobsCOM.Items)myCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            Assert.True(item.GetByKey(Product));
            item.PriceList.SetCurrentLine(0);
            Assert.Equal(90.0, item.PriceList.Price);
            item.PriceList.SetCurrentLine(1);
            Assert.Equal(75.0, item.PriceList.Price);
        }

        /// <summary>
        /// J69 (production order GoTo BXPCPRO, Frm_MaCCProductionOrderCalculationParameters.Calculate):
        /// pulled from the routing, the order's own lines, operation and cost amounts count; as
        /// standard, the bill of materials for the planned quantity. The list of calculated
        /// production orders (J71) shows the stored one.
        /// </summary>
        [Fact]
        public void ProductionOrderIsCalculatedFromItsRoutingOrAsStandard()
        {
            MakeProduct(null);
            // The prefix W gives the order's operation an ID apart from the bill operation's.
            int operationID = Math.Abs(("W" + myKey).GetHashCode() % 1000000000) + 1;
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)myCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = Product;
            // Planned 3, with lines of its own: M1 5 instead of the bill's 6 for 3 pieces. The
            // material from the routing is therefore 5 x 10 + 12 x 2.50 = 80, against 90 as
            // standard.
            document.PlannedQuantity = 3;
            document.Lines.ItemNo = "M1" + myKey;
            document.Lines.PlannedQuantity = 5;
            document.Lines.Add();
            document.Lines.ItemNo = "M2" + myKey;
            document.Lines.PlannedQuantity = 12;
            document.Lines.Add();
            document.Lines.ItemNo = "OP" + myKey;
            document.Lines.PlannedQuantity = 3;
            // Order lines carry the row type in U_BXPRowTy; the bill lines carry it in
            // U_BXPRowType.
            document.Lines.UserFields.Fields.Item("U_BXPRowTy").Value = (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation;
            document.Lines.UserFields.Fields.Item("U_BXPBxID").Value = operationID;
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(myCompany.GetNewObjectKey());
            BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            // Order operation: setup 600 s and job 1200 s for each of 3 planned pieces, so the job
            // time is 1 h.
            operations.Add(new BxPPSDataObjectSet.ProductionOrderOperationObjectRow
            {
                Code = operationID.ToString(), Name = operationID.ToString(), ProductionOrderDocEntry = docEntry, OperationCode = "OP" + myKey,
                PlannedQuantity = 3m, SetupTimeInSeconds = 600m, JobTimeInSeconds = 1200m, TimeBase = 1m
            });
            myModule.ProductionOrderOperationCreateOrUpdate(myParams, operations, true, true, false);
            // The order's own CTO amount: fix 3 at price 2 = 6.
            SetCostAmount(BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProdOrder, docEntry.ToString(), "CTO" + myKey, 0m, 0m, 0m, 3m);

            BxPPSDataObjectSet.ProductionOrdersObjectRow order = myModule.ProdOrderGetByDocEntry(myParams, docEntry);
            string reason;
            // The item's default schema, which is CS because AddItem set it on the product; reason
            // is not checked.
            string costSchema = myModule.MaCCCostSchemaGetDefaultForItem(myParams, order.ItemNoSBO, out reason);
            Assert.True(myModule.CompanyGetUsePerpetualInventory(myParams));
            // Builds, fills and runs a calculator for one calculation type; both types below go
            // through the same steps.
            Func<BxPPSDataSet.VVProductionOrderCalculationTypeEnum, MaCCCalculator> calculate = type =>
            {
                MaCCCalculator calculator = NewCalculator();
                calculator.RecurseSameSchema = false;
                calculator.CalculationType = type;
                string error = null;
                Assert.True(calculator.AddProductionOrder(order, "", costSchema, type, true, ref error), error);
                while (calculator.CalculateOne())
                {
                }
                Assert.Equal(0, calculator.ErrorCount);
                return calculator;
            };

            MaCCCalculator routing = calculate(BxPPSDataSet.VVProductionOrderCalculationTypeEnum.PullFromRouting);
            BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow header = routing.CalculatedObjects.Single().Lines.Single(l => l.IsHeaderTrans);
            // From the routing: material 80; operation 10 setup + 60 job + 6 from the order's
            // fixed amount = 76.
            Assert.Equal(new[] { 80m, 76m }, new[] { header.MaterialCost, header.OperationCost });
            // Schema: L1 = 80, L2 = 10 + 60 = 70, L3 = 80 x 1.1 + 76 = 164.
            Assert.Equal(new[] { 80m, 70m, 164m }, header.CostSchemaLines.Select(l => l.Result).ToArray());
            // As standard, from the bill for 3 pieces, material = 3 x 30 = 90. Operation = 10 + (3
            // x 1800 s = 1.5 h x 60 = 90) + PC (3 x 1 x 2 = 6) + (5 x 2 = 10) = 116, with no 6
            // from the order's own amount. Last line = 90 x 1.1 + 116 = 215.
            header = calculate(BxPPSDataSet.VVProductionOrderCalculationTypeEnum.cltStandard).CalculatedObjects.Single().Lines.Single(l => l.IsHeaderTrans);
            Assert.Equal(new[] { 90m, 116m, 215m }, new[] { header.MaterialCost, header.OperationCost, header.CostSchemaLines.Last().Result });

            // Frm_MaCCCalculationResultWithCalculatorProdOrder stores it; Frm_CalculationList finds it by the order's number
            new BxPPSCalculationSet(myParams, routing, routing.CalculatedObjects, myModule.MaCCIntermediateCostQueryAsValidValues(myParams, true), routing.PriceListVV);
            // Found by the order's document number, calculation type, today and product;
            // QuantityProduced equals the order's planned 3.
            BxPPSDataSet.CalcResultsRow listed = myModule.CalculationResultsQuery(myParams, order.DocumentNumberSBO, BxPPSDataSet.VVProductionOrderCalculationTypeEnum.PullFromRouting,
                DateTime.Today, DateTime.Today, Product, Product).Cast<BxPPSDataSet.CalcResultsRow>().Single();
            Assert.Equal(3m, listed.QuantityProduced);
        }

        /// <summary>
        /// J63-J65 (menus BXPPSMaCCT, BXPPSMaCIC, BXPPSMaCCCS), what their Update and Remove run: a
        /// cost type, intermediate cost or cost schema in use is not removed, one not in use is; a
        /// schema with a broken formula or a line ID twice is refused; no negative price.
        /// </summary>
        [Fact]
        public void MaCCMasterDataInUseStaysAndBrokenSchemasAreRefused()
        {
            // MakeProduct puts CTM, IC and CS in use.
            MakeProduct(null);
            AddCostType("CTX" + myKey, 1m);
            string message;
            // Builds a one-row cost type table with price -1, for the insert and remove checks.
            Func<string, BxPPSDataSet.MaCCCostTypeDataTable> costType = code =>
            {
                BxPPSDataSet.MaCCCostTypeDataTable types = BxPPSDataSet.Me.NewMaCCCostTypeDataTable();
                BxPPSDataSet.MaCCCostTypeRow type = types.NewMaCCCostTypeRow();
                type.Code = type.Name = code;
                type.Price = -1m;
                types.AddMaCCCostTypeRow(type);
                return types;
            };

            // Refused as a new cost type, since its price is negative.
            Assert.False(myModule.MaCCCostTypeCheckUpdate(myParams, costType("CTN" + myKey), null, out message));
            // Refused for removal: CTM is named by CS and by the operation's cost amounts.
            Assert.False(myModule.MaCCCostTypeCheckUpdate(myParams, null, costType("CTM" + myKey), out message));
            // IC is named by CS's third line.
            Assert.False(myModule.MaCCIntermediateCostCheckUpdate(myParams, null, IntermediateCost("IC" + myKey), out message));
            // CS is the product item's cost schema.
            Assert.False(myModule.MaCCCostSchemaCheckDelete(myParams, "CS" + myKey, out message));
            // The formula has an unbalanced bracket.
            Assert.False(SaveCostSchema("CB" + myKey, new Action<BxPPSDataSet.MaCCCostSchemaLineRow>[] { l => { l.LineNo = 10; l.Formula = "ROUND(L1 * (2; 2)"; } }, out message));
            // Two lines share LineID 1.
            Assert.False(SaveCostSchema("CB" + myKey, new Action<BxPPSDataSet.MaCCCostSchemaLineRow>[] { l => { l.LineNo = 10; l.LineID = 1; }, l => { l.LineNo = 20; l.LineID = 1; } }, out message));
            // Neither refused schema was written.
            Assert.Null(myModule.MaCCCostSchemaGetByCode(myParams, "CB" + myKey));

            BxPPSDataSet.MaCCCostTypeDataTable unused = costType("CTX" + myKey);
            // AcceptChanges marks the row Unchanged, as a row read from the database would be,
            // before it goes in as the row to remove.
            unused.AcceptChanges();
            Assert.True(myModule.MaCCCostTypeCheckUpdate(myParams, null, unused, out message), message);
            myModule.MaCCCostTypeUpdate(myParams, null, unused);
            // CTX is gone, while CTM, still in use, stays.
            Assert.DoesNotContain(myModule.MaCCCostTypeQueryAll(myParams), t => t.Code == "CTX" + myKey);
            Assert.Contains(myModule.MaCCCostTypeQueryAll(myParams), t => t.Code == "CTM" + myKey);
        }

        private int Stored(string sql, string key)
        {
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                return Convert.ToInt32(tx.ExecuteScalar(sql, "@k", key));
        }

        /// <summary>J72 (Frm_MaCCCostAmountsOfProfitCenter, as the client sends it): an amount without cost type is refused; the grid's empty last row is no amount.</summary>
        [Fact]
        public void CostAmountsFormStoresTheFilledRowsOnly()
        {
            // CTA exists so that the second save can name a valid cost type.
            AddCostType("CTA" + myKey, 10m);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_MaCCCostAmountsOfProfitCenter("PA" + myKey));
            myClient.Send("click " + form + " BxPMCCCA"); // the press on the grid adds its empty entry row
            // Row 0 gets an amount but no cost type.
            myClient.Send("setcell " + form + " BxPMCCCA SetupAmount 0 1.5");
            // The grid's last row stays empty throughout; the final count of 1 shows it isn't
            // stored as an amount.
            myClient.Send("menu 1292");
            Assert.Contains("[smt_Error]: A cost amount has no cost type", myClient.Send("click " + form + " 1"));
            const string amounts = "SELECT COUNT(*) FROM [@BXPMACCCOSTAMOUNT] WHERE [U_BXPProfitCenter] = @k";
            // The refused save wrote nothing.
            Assert.Equal(0, Stored(amounts, "PA" + myKey));
            myClient.Send("setcell " + form + " BxPMCCCA CostType 0 CTA" + myKey);
            myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);
            // Only row 0, now with CTA, is stored.
            Assert.Equal(1, Stored(amounts, "PA" + myKey));
        }

        /// <summary>J72 from the profit center (810, menu 1793) opened on the code left in the post office: what its go-to BXPMCCPCCA calls after its licence check opens that profit center's cost amounts.</summary>
        [Fact]
        public void ProfitCenterOpensOnItsCodeAndLeadsToItsCostAmounts()
        {
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // The profit center row is written straight into the company table under the key.
                tx.ExecuteSQL("INSERT INTO OPRC (PrcCode, PrcName) VALUES (@k, @k)", "@k", myKey);
                tx.Commit();
            }
            // Left in the post office so that the profit center form opens on this code.
            myClient.Run(() => myClient.AddOn.ServiceManager.PostOffice.PrC_ProfitCenterToDisplayWhenPrCFormOpened = myKey);
            string form = Regex.Match(myClient.Send("menu 1793"), @"form opened: (F_\d+)").Groups[1].Value;
            // Item 6 shows the code.
            Assert.Contains("6  it_EDIT = '" + myKey + "'", myClient.Send("items " + form));
            myClient.Send("rclick " + form + " 5");
            Assert.Contains("BXPMCCPCCA", myClient.Send("menus"));   // the go-to, refused by the licence check
            string answer = myClient.Run(() =>
            {
                BxLib.BxFormUI wrapper = myClient.AddOn.GetBxFormByID(form);
                // Invoked by reflection on the client's thread: the handler the go-to calls after
                // the licence check. The active form's title is returned.
                wrapper.GetType().GetMethod("OnOpenCostAmountFormButtonPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wrapper, null);
                return myClient.AddOn.SBOApplication.Forms.ActiveForm.Title;
            });
            // Every profit center and cost amount form is closed before the assert.
            foreach (Match opened in Regex.Matches(myClient.Send("forms"), @"(\S+)  type (810|BxPMCCPCCA) "))
                myClient.Send("close " + opened.Groups[1].Value);
            // The title ends with the profit center code, so the cost amounts that opened are this
            // center's.
            Assert.EndsWith(": " + myKey, answer);
        }

        /// <summary>J65 (Frm_MaCCCostSchema, as the client sends it): a schema without code is refused; added rows are numbered once and the empty last row is no line.</summary>
        [Fact]
        public void CostSchemaFormStoresItsLinesWithoutTheEmptyRow()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_MaCCCostSchema());
            myClient.Send("menu 1282");
            myClient.Send("menu 1292");
            // Row 0 gets LineID 1 and a source field; the row after the next menu 1292 gets
            // neither.
            myClient.Send("setcell " + form + " BxPMCCCSG LineID 0 1");
            myClient.Send("setcell " + form + " BxPMCCCSG SourceField0 0 MaterialCost");
            myClient.Send("menu 1292");
            myClient.Send("set " + form + " Name Schema" + myKey);
            // A save with a name but no code is refused.
            Assert.Contains("[smt_Error]: The schema needs a code", myClient.Send("click " + form + " 1"));
            myClient.Send("set " + form + " Code CF" + myKey);
            myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);
            // The saved line has LineNo 1 and is the schema's only line, so the empty row was
            // dropped.
            Assert.Equal(1, Stored("SELECT COUNT(*) FROM [@BXPMACCCOSTSCHEMALINE] WHERE [U_BXPCostSchema] = @k AND [U_BXPLineNo] = 1", "CF" + myKey));
            Assert.Equal(1, Stored("SELECT COUNT(*) FROM [@BXPMACCCOSTSCHEMALINE] WHERE [U_BXPCostSchema] = @k", "CF" + myKey));
        }

        /// <summary>J65 (Frm_MaCCCostSchema, as the client sends it): a schema found by its code is the form's record, so Remove deletes it.</summary>
        [Fact]
        public void CostSchemaFoundByItsCodeIsRemoved()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_MaCCCostSchema());
            myClient.Send("menu 1282");
            myClient.Send("menu 1292");
            myClient.Send("setcell " + form + " BxPMCCCSG LineID 0 1");
            myClient.Send("setcell " + form + " BxPMCCCSG SourceField0 0 MaterialCost");
            myClient.Send("set " + form + " Code CR" + myKey);
            myClient.Send("set " + form + " Name Schema" + myKey);
            myClient.Send("click " + form + " 1");
            // Menu 1281 with the code and a press on item 1 find the stored schema; menu 1283 then
            // removes the found record.
            myClient.Send("menu 1281");
            myClient.Send("set " + form + " Code CR" + myKey);
            myClient.Send("click " + form + " 1");
            string removed = myClient.Send("menu 1283");
            myClient.Send("close " + form);
            Assert.DoesNotContain("smt_Error", removed);
            Assert.Equal(0, Stored("SELECT COUNT(*) FROM [@BXPMACCCOSTSCHEMA] WHERE [Code] = @k", "CR" + myKey));
        }

        /// <summary>
        /// J68 (menu BXPPMCCCPT, as the client sends it): a bill with a resource line (no item) is calculated, the result
        /// form shows it and every cost schema line (the last with its intermediate cost) and, once its warnings are closed,
        /// saves the ticked price into the price list.
        /// </summary>
        [Fact]
        public void ProductTreeCalculationFormShowsTheResultAndSavesThePrice()
        {
            // Price schema PR: price list 1 = ROUND(Cost x 1.2; 2).
            AddPriceSchema("PR" + myKey, l => { l.LineNo = 10; l.LineID = 1; l.Description = "Sales price"; l.Formula = "ROUND(Cost * 1.2; 2)"; l.PriceList = 1; });
            MakeProduct("PR" + myKey);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // An extra bill line with code WC-ASSY and no warehouse, written straight into
                // ITT1 after the bill is added.
                tx.ExecuteSQL("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity], [Type]) VALUES (@p, 9, 9, 'WC-ASSY', 1, 290)", "@p", Product);
                tx.Commit();
            }
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_MaCCProductTreeCalculationParameters());
            // Product from and product to are both the product; each field name already ends with
            // the space before the value.
            foreach (string field in new[] { "BXPPrdFr ", "BXPPrdTo " })
                myClient.Send("set " + form + " " + field + Product);
            myClient.Send("set " + form + " BXPCsSch CS" + myKey);
            myClient.Send("set " + form + " BXPPrSch PR" + myKey);
            string opened;
            try { opened = myClient.Send("click " + form + " BXPMCalc", 10); }
            catch (TimeoutException e) { opened = e.Message; } // the forms the press opens are told after the client's prompt
            string result = Regex.Match(opened, @"form opened: (\S+) \(type BXPMCCRB\)").Groups[1].Value;
            // The warnings form opened by the same press.
            Match warnings = Regex.Match(opened, @"form opened: (\S+) \(type BXPMACCEL\)");
            Assert.Contains("| WC-ASSY |", myClient.Send("rows " + result + " BXPLineGrd"));
            Assert.Contains("| 30 | 3 | Manufacturing cost | 150 | IC" + myKey + " |", myClient.Send("rows " + result + " BXPLnScGrd")); // a line with an intermediate cost
            Assert.Contains("value refused", myClient.Send("setcell " + result + " BXPSchmGrd BXPSVPRC 0 Y")); // the warnings' form is open
            // A press on item 1 of the warnings form closes it, after which the same tick is
            // accepted.
            myClient.Send("click " + warnings.Groups[1].Value + " 1");
            myClient.Send("setcell " + result + " BXPSchmGrd BXPSVPRC 0 Y");
            Assert.Contains("[smt_Success]", myClient.Send("click " + result + " BXPSvPrc"));
            myClient.Send("close " + result);
            myClient.Send("close " + form);
            SAPbobsCOM.Items item = (SAPbobsCOM.Items)myCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            Assert.True(item.GetByKey(Product));
            item.PriceList.SetCurrentLine(0);
            // 75 per piece x 1.2 = 90 in the first price list line.
            Assert.Equal(90.0, item.PriceList.Price);
        }
    
        /// <summary>
        /// J69 (production order GoTo BXPCPRO, as the client sends it): pulled from the routing, the cost amounts of the
        /// operation's resource feature (CTM 1 per job hour) and of its line's profit center (PC: CTO 1 per piece, 5 fix)
        /// count, as in the bill's calculation: machine 10 + 60 + 60, manufacturing cost 80 x 1.1 + 130 + 6 + 10.
        /// </summary>
        [Fact]
        public void ProductionOrderFromTheRoutingCountsItsOperationsFeatureAndProfitCenter()
        {
            MakeProduct(null);
            // CTM job 1 on resource feature F adds another 60 for the order's 1 h job time.
            SetCostAmount(BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ResourceFeature, "F" + myKey, "CTM" + myKey, 0m, 1m, 0m, 0m);
            // Its own prefix gives an operation ID apart from the other tests' operations.
            int operationID = Math.Abs(("X" + myKey).GetHashCode() % 1000000000) + 1;
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)myCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = Product;
            document.PlannedQuantity = 3;
            document.Lines.ItemNo = "M1" + myKey;
            document.Lines.PlannedQuantity = 5;
            document.Lines.Add();
            document.Lines.ItemNo = "M2" + myKey;
            document.Lines.PlannedQuantity = 12;
            document.Lines.Add();
            document.Lines.ItemNo = "OP" + myKey;
            document.Lines.PlannedQuantity = 3;
            document.Lines.UserFields.Fields.Item("U_BXPRowTy").Value = (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation;
            document.Lines.UserFields.Fields.Item("U_BXPBxID").Value = operationID;
            // This time the operation line names PC, so PC's amounts count: 3 x 1 x 2 = 6 and 5 x
            // 2 = 10.
            document.Lines.UserFields.Fields.Item("U_BXPProfitCenter").Value = "PC" + myKey;
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(myCompany.GetNewObjectKey());
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow
            {
                Code = operationID.ToString(), Name = operationID.ToString(), ProductionOrderDocEntry = docEntry, OperationCode = "OP" + myKey,
                PlannedQuantity = 3m, SetupTimeInSeconds = 600m, JobTimeInSeconds = 1200m, TimeBase = 1m
            };
            // Work center requirement with feature F, which ties the F cost amount to this
            // operation.
            operation.ResourceRequirements.Add(new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow
            {
                Code = myModule.TempCode, Name = myModule.TempCode, Feature = "F" + myKey, OperationCode = "OP" + myKey,
                ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, ProductionOrderDocEntry = docEntry
            });
            myModule.ProductionOrderOperationCreateOrUpdate(myParams, new BxPPSDataObjectSet.ProductionOrderOperationObjectList { operation }, true, true, false);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_MaCCProductionOrderCalculationParameters(docEntry));
            string opened;
            try { opened = myClient.Send("click " + form + " BXPMCalc", 10); }
            catch (TimeoutException e) { opened = e.Message; } // the result form is told after the client's prompt
            string result = Regex.Match(opened, @"form opened: (\S+) \(type BXPMCCRP\)").Groups[1].Value;
            string lines = myClient.Send("rows " + result + " BXPLnScGrd");
            myClient.Send("close " + result);
            myClient.Send("close " + form);
            // Machine = 10 + 60 from the operation's CTM, plus 60 from the feature's CTM, = 130.
            Assert.Contains("| Machine | 130 |", lines);
            // 80 x 1.1 + 130 + 6 + 10 = 234.
            Assert.Contains("| Manufacturing cost | 234 | IC" + myKey + " |", lines);
        }

        /// <summary>J72 on the work center (BXPPSWoCe, as the client sends it): the cost amounts typed on its MaCC folder are stored as the work center's.</summary>
        [Fact]
        public void WorkCenterFormStoresItsCostAmountsAsItsOwn()
        {
            // CTW is the cost type typed into the folder.
            AddCostType("CTW" + myKey, 30m);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // The shift plan that the form's ShiftModel field names.
                tx.ExecuteSQL("INSERT INTO [@BXPSHIFTPLAN] ([Code], [Name]) VALUES (@k, @k)", "@k", "S" + myKey);
                tx.Commit();
            }
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WorkCenter());
            myClient.Send("set " + form + " Code W" + myKey);
            myClient.Send("set " + form + " Name W" + myKey);
            myClient.Send("set " + form + " ShiftModel S" + myKey);
            TypeCostAmount(form, "CTW" + myKey, 1);
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            // Exactly one amount is stored under the work center code.
            Assert.Equal(1, Stored("SELECT COUNT(*) FROM [@BXPMACCCOSTAMOUNT] WHERE [U_BXPWorkCenter] = @k", "W" + myKey));
        }

        /// <summary>Types a cost amount (cost type, job amount) into the MaCC folder's grid of a work center or operation form (or of the folder given).</summary>
        private void TypeCostAmount(string form, string costType, int jobAmount, string folder = "BXPPSWCCAP")
        {
            // Opens the folder first, then adds and fills row 0 of its grid.
            myClient.Send("click " + form + " " + folder);
            myClient.Send("click " + form + " BxPMCCCA"); // the press on the grid adds its empty entry row
            myClient.Send("setcell " + form + " BxPMCCCA CostType 0 " + costType);
            myClient.Send("setcell " + form + " BxPMCCCA JobAmount 0 " + jobAmount);
        }

        /// <summary>J72 on the manufacturing operation (BXPPSMANOP, as the client sends it): the cost amounts typed on its MaCC folder are the operation's, and Find shows them again.</summary>
        [Fact]
        public void ManufacturingOperationFormStoresItsCostAmountsAsItsOwn()
        {
            AddCostType("CTP" + myKey, 40m);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // Feature G of type work center, work center V and the row linking them, so that V
                // carries the feature the form's WorkCenterFeatureTrans takes.
                tx.ExecuteSQL("INSERT INTO [@BXPRESOURCEFEATURE] (Code, Name, U_BXPResourceType) VALUES (@f, @f, @t)", "@f", "G" + myKey, "@t", (int)BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
                tx.ExecuteSQL("INSERT INTO [@BXPWORKCENTER] ([Code], [Name], [U_BXPIsActive]) VALUES (@w, @w, 'Y')", "@w", "V" + myKey);
                tx.ExecuteSQL("INSERT INTO [@BXPWORKCENTERFEATURES] ([Code], [Name], [U_BXPWorkCenter], [U_BXPFeature], [U_BXPIsActive]) VALUES (@w, @w, @w, @f, 'Y')", "@w", "V" + myKey, "@f", "G" + myKey);
                tx.Commit();
            }
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
            myClient.Send("menu 1282");
            foreach (string value in new[] { "Name OC" + myKey, "DescriptionTrans Cut" + myKey, "JobTimeConvertedTrans 60", "WorkCenterFeatureTrans G" + myKey })
                myClient.Send("set " + form + " " + value);
            TypeCostAmount(form, "CTP" + myKey, 3);
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            // Menu 1281 and a press on item 1 look the operation up by Name; the grid then shows
            // its stored amounts.
            myClient.Send("menu 1281");
            myClient.Send("set " + form + " Name OC" + myKey);
            myClient.Send("click " + form + " 1");
            string shown = myClient.Send("rows " + form + " BxPMCCCA");
            myClient.Send("close " + form);
            Assert.Contains("CTP" + myKey, shown);
        }
    
        /// <summary>
        /// J72 in the bill of materials (its operation's details, MaCC folder, as the client sends it): the cost amount
        /// typed there is stored under the operation once the bill is saved.
        /// </summary>
        [Fact]
        public void BillOfMaterialsOperationDetailsStoreTheOperationsCostAmounts()
        {
            MakeProduct(null);
            // The same formula and key as in MakeProduct, so this is the bill's operation ID, kept
            // as a string for the dictionary and the SQL parameter.
            string operationID = (Math.Abs(myKey.GetHashCode() % 1000000000) + 1).ToString();
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO [@BXPMANUFACTURINGOPERATION] (Code, Name, U_BXPOperationCode, U_BXPOperationTimeUoM, U_BXPTimeBase, U_BXPJobTimeInSeconds, U_BXPSetupTimeInSeconds) " +
                    "VALUES (@o, @o, @o, 's', 1, 1800, 600)", "@o", "OP" + myKey); // OP is a manufacturing operation
                // OP becomes an item in the operation role with inventory unit s.
                tx.ExecuteSQL("UPDATE [OITM] SET [U_BXPItemRole] = @r, [InvntryUom] = 's' WHERE [ItemCode] = @o", "@r", (int)BxPPSDataSet.VVItemRoleEnum.Operation, "@o", "OP" + myKey);
                tx.ExecuteSQL("INSERT INTO [@BXPRESOURCEFEATURE] (Code, Name, U_BXPResourceType) VALUES (@f, @f, @t)", "@f", "F" + myKey, "@t", (int)BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
                tx.ExecuteSQL("INSERT INTO [@BXPWORKCENTER] ([Code], [Name], [U_BXPIsActive]) VALUES (@w, @w, 'Y')", "@w", "W" + myKey);
                // a requirement stored before under the code "1" (what the details form gives the work center's requirement)
                tx.ExecuteSQL("INSERT INTO [@BXPPRODUCTTREEOPERATIONRESOURCEREQUIREMENTS] ([Code], [Name], [U_BXPFeature], [U_BXPProductTreeOperationID]) " +
                    "SELECT '1', '1', @f, '0' FROM [OADM] WHERE NOT EXISTS (SELECT 1 FROM [@BXPPRODUCTTREEOPERATIONRESOURCEREQUIREMENTS] WHERE [Code] = '1')", "@f", "F" + myKey);
                // Feature F is made active on work center W.
                tx.ExecuteSQL("INSERT INTO [@BXPWORKCENTERFEATURES] ([Code], [Name], [U_BXPWorkCenter], [U_BXPFeature], [U_BXPIsActive]) VALUES (@w, @w, @w, @f, 'Y')", "@w", "W" + myKey, "@f", "F" + myKey);
                tx.Commit();
            }
            myClient.Send("record 672 " + Product); // the add-on repairs the bill made here (its materials get BxIDs) and reloads it
            // Closes every bill form the repair left open before the bill is opened again.
            foreach (Match repaired in Regex.Matches(myClient.Send("forms"), @"(F_\d+)  type 672"))
                myClient.Send("close " + repaired.Groups[1].Value);
            // The reopened bill's form ID.
            string bom = Regex.Match(myClient.Send("record 672 " + Product), @"opened (F_\d+)").Groups[1].Value;
            string details = myClient.Run(() =>
            {
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
                var form = (ValmeTor.BxPPSForms.SBOFrm_BillOfMaterials)myClient.AddOn.GetBxFormByID(bom);
                // The bill form's matrix, read from its private field.
                var matrix = (ValmeTor.BxPPSForms.SBOMtx_BillOfMaterials)typeof(ValmeTor.BxPPSForms.SBOFrm_BillOfMaterials).GetField("myBoMmtx", flags).GetValue(form);
                var operations = (System.Collections.IDictionary)typeof(ValmeTor.BxPPSForms.SBOMtx_BillOfMaterials).GetProperty("BoMOperations", flags).GetValue(matrix);
                // Taken from the matrix's loaded operations when the ID is there; otherwise the
                // matrix's own method loads it from the database.
                var operation = (BxPPSDataObjectSet.ProductTreeOperationObjectRow)(operations.Contains(operationID) ? operations[operationID]
                    : typeof(ValmeTor.BxPPSForms.SBOMtx_BillOfMaterials).GetMethod("LoadBoMOperationFromDB", flags).Invoke(matrix, new object[] { operationID }));
                operation.OperationTimeUoM = "s"; // the operation made here has neither time unit nor break type of its own
                operation.OperationBreak = BxPPSDataSet.VVOperationBreakTypeEnum.NoSplit;
                // The details form is built on that operation, the bill form is disabled while it
                // is open, and its UniqueID is returned for the client commands.
                var opened = new ValmeTor.BxPPSForms.Frm_BoMOperationDetails(myClient.AddOn, matrix, operation, 3, 2m);
                form.DisableForServerForm(opened);
                return opened.UniqueID;
            });
            myClient.Send("set " + details + " FeatureTrans F" + myKey); // the operation needs a feature
            // Opens the MaCC folder of the details.
            myClient.Send("click " + details + " BXPPTOCAP");
            myClient.Send("click " + details + " BxPMCCCA"); // the press on the grid adds its empty entry row
            myClient.Send("setcell " + details + " BxPMCCCA CostType 0 CTO" + myKey);
            // CTO with setup amount 2.
            myClient.Send("setcell " + details + " BxPMCCCA SetupAmount 0 2");
            myClient.Send("click " + details + " 1");
            myClient.Send("close " + details); // the bill goes to update mode
            string saved;
            // The bill save can take long; its output after the prompt comes back in the timeout's
            // message.
            try { saved = myClient.Send("click " + bom + " 1", 30); }
            catch (TimeoutException e) { saved = e.Message; }
            myClient.Send("close " + bom);
            Assert.DoesNotContain("smt_Error", saved);
            // One amount is stored under the operation's ID.
            Assert.Equal(1, Stored("SELECT COUNT(*) FROM [@BXPMACCCOSTAMOUNT] WHERE [U_BXPProductTreeOperation] = @k", operationID));
        }

        /// <summary>
        /// J72 in the production order (its operation's details from the order's matrix, MaCC folder, as the client sends it): the cost
        /// amount typed there alone is stored under the operation when the order is updated, shown in the details of the order found again, and
        /// charged once by the order's calculation (J69): on the operation's line, not a second time among the order's own amounts.
        /// </summary>
        [Fact]
        public void ProductionOrderOperationDetailsStoreTheOperationsCostAmounts()
        {
            AddCostType("CTR" + myKey, 10m);
            // Schema CR has one line: the job cost of CTR.
            AddCostSchema("CR" + myKey, l => { l.LineNo = 10; l.LineID = 1; l.Description = "Machine"; l.SourceField0 = "JobCost"; l.CostType0 = "CTR" + myKey; });
            // A product with a routing on a new work center, made by the production order test
            // helpers.
            string product = myOrders.Products.AddProductWithRouting(myOrders.Products.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // the BoM's operation line carries the operation's job time (half an hour), so closing the details writes no other value into the order
                tx.ExecuteSQL("UPDATE ITT1 SET Quantity = 0.5 WHERE Father = @p AND U_BXPRowType = @t", "@p", product, "@t", (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation);
                tx.Commit();
            }
            // Closes the form AddOnTheForm returns; the order it made is looked up later by item
            // code.
            myClient.Send("close " + myOrders.AddOnTheForm(product));
            // opened[0] is the order form and opened[1] the operation details, as the later
            // commands use them.
            string[] opened = myOrders.OpenOperationDetails(product);
            TypeCostAmount(opened[1], "CTR" + myKey, 1, ValmeTor.BxPPSForms.Frm_ProdOrderOperationDetails.UID_COSTAMOUNTPANE);
            myClient.Send("click " + opened[1] + " 1");
            myClient.Send("close " + opened[1]); // the order goes to update mode
            string updated;
            // The update press; its output after the prompt comes back in the timeout's message.
            try { updated = myClient.Send("click " + opened[0] + " 1", 30); }
            catch (TimeoutException e) { updated = e.Message; }
            myClient.Send("close " + opened[0]);
            Assert.DoesNotContain("smt_Error", updated);
            // Opens the order and the details again to see the stored amount.
            opened = myOrders.OpenOperationDetails(product);
            myClient.Send("click " + opened[1] + " " + ValmeTor.BxPPSForms.Frm_ProdOrderOperationDetails.UID_COSTAMOUNTPANE);
            string shown = myClient.Send("rows " + opened[1] + " BxPMCCCA");
            myClient.Send("close " + opened[1]);
            myClient.Send("close " + opened[0]);
            Assert.Contains("CTR" + myKey, shown);

            MaCCCalculator calculator = NewCalculator();
            string error = null;
            // The order's DocEntry is read by its item code; Stored converts it to int.
            Assert.True(calculator.AddProductionOrder(myModule.ProdOrderGetByDocEntry(myParams, Stored("SELECT DocEntry FROM OWOR WHERE ItemCode = @k", product)), "", "CR" + myKey,
                BxPPSDataSet.VVProductionOrderCalculationTypeEnum.PullFromRouting, true, ref error), error);
            while (calculator.CalculateOne())
            {
            }
            // CTR appears once among the header's cost types: charged on the operation's line, not
            // again as an order amount.
            Assert.Single(calculator.CalculatedObjects.Single().Lines.Single(l => l.IsHeaderTrans).CostTypes, c => c.CostType == "CTR" + myKey);
        }
    }
}
