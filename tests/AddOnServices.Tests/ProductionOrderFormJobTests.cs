using System;
using System.Reflection;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "production order form extension" (form 65211): an order added on the client's form as the client sends it.</summary>
    [Collection(ClientConsole.Collection)]
    public class ProductionOrderFormJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        private readonly ProductionOrderFixupJobTests myProducts;
        internal ProductionOrderFixupJobTests Products { get { return myProducts; } }

        public ProductionOrderFormJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
            myProducts = new ProductionOrderFixupJobTests(db);
        }

        /// <summary>Enters an order (status P or R, type if given) of 3 of the product on form 65211 (menu 4369), due in 20 days, and adds it by button 1 without error; the form's UID.</summary>
        internal string AddOnTheForm(string product, string status = "P", string type = null)
        {
            myClient.Send("menu 4369");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 65211").Groups[1].Value;
            myClient.Send("set " + form + " 10 " + status);
            if (type != null) myClient.Send("set " + form + " 20 " + type);
            myClient.Send("set " + form + " 12 3");
            Assert.DoesNotContain("smt_Error", myClient.Send("set " + form + " 6 " + product));
            myClient.Send("set " + form + " 26 " + DateTime.Today.AddDays(20).ToString("yyyyMMdd"));
            string added;
            try { added = myClient.Send("click " + form + " 1", 30); }
            catch (TimeoutException e) { added = e.Message; } // the allocation's reload of the order is told after the client's prompt
            Assert.DoesNotContain("smt_Error", added);
            return form;
        }

        /// <summary>A product with routing whose operation is a milestone, and its order added on the form (closed); the product.</summary>
        private string AddMilestoneOrderOnTheForm()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("UPDATE ITT1 SET U_BXPMilestoneType = @m WHERE Father = @p AND Code <> 'FRAME'", "@m", (int)BxPPSDataSets.BxPPSDataSet.VVMilestoneTypeEnum.Milestone, "@p", product);
                tx.Commit();
            }
            myClient.Send("close " + AddOnTheForm(product));
            return product;
        }

        /// <summary>The DocEntry of the stored order of the product.</summary>
        private string StoredOrderOf(string product)
        {
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                return Convert.ToString(tx.Query("SELECT DocEntry FROM OWOR WHERE ItemCode = @p", "@p", product).Rows[0][0]);
        }

        /// <summary>Opens the stored order on 65211, sets its status to closed (L) and presses button 1; the client's answer (its boxes with it). Closes the form.</summary>
        internal static string CloseByItsStatus(ClientConsole client, string docEntry)
        {
            string form = Regex.Match(client.Send("record 65211 " + docEntry), @"opened (F_\d+)").Groups[1].Value;
            client.Send("set " + form + " 10 L");
            string answer = client.Send("click " + form + " 1", 30);
            client.Send("close " + form);
            return answer;
        }

        /// <summary>Button 1 adds the order of a product with routing; the add-on's part (item types of the lines, the added order's key) raises no error.</summary>
        [Fact]
        public void OrderAddedOnTheFormIsStoredWithoutError()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            string form = AddOnTheForm(product);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal(1, tx.Query("SELECT DocEntry FROM OWOR WHERE ItemCode = @p", "@p", product).Rows.Count);
            myClient.Send("close " + form);
        }

        /// <summary>The product typed before the quantity, as a user does: the order's operation line is made (no box) and stored with the quantity typed after it.</summary>
        [Fact]
        public void OrderWhoseProductIsTypedFirstGetsItsOperation()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            myClient.Send("menu 4369");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 65211").Groups[1].Value;
            Assert.DoesNotContain("smt_Error", myClient.Send("set " + form + " 6 " + product));
            myClient.Send("set " + form + " 12 3");
            myClient.Send("set " + form + " 26 " + DateTime.Today.AddDays(20).ToString("yyyyMMdd"));
            try { Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1", 30)); }
            catch (TimeoutException) { } // the allocation's reload of the order is told after the client's prompt
            myClient.Send("close " + form);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal(3m, Convert.ToDecimal(tx.Query("SELECT p.U_BXPPlannedQuantity FROM [@BXPPSPRODORDEROPER] p JOIN OWOR o ON o.DocEntry = p.U_DocEntry WHERE o.ItemCode = @p", "@p", product).Rows[0][0]));
        }

        /// <summary>An order added on the form whose operation is a milestone: its material line joins the operation's milestone group,
        /// as in an order the add-on makes (a PDC booking on the operation issues the group's materials).</summary>
        [Fact]
        public void OrderAddedOnTheFormGivesItsMaterialTheOperationsMilestoneGroup()
        {
            string product = AddMilestoneOrderOnTheForm();
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                var lines = tx.Query("SELECT l.ItemCode, l.U_BXPMilestoneGroup FROM WOR1 l JOIN OWOR o ON o.DocEntry = l.DocEntry WHERE o.ItemCode = @p ORDER BY l.LineNum", "@p", product).Rows;
                Assert.Equal("M" + myProducts.Planning.Key + "#2", lines[1][1]);
                Assert.Equal("FRAME", lines[0][0]);
                Assert.Equal(lines[1][1], lines[0][1]);
            }
        }

        /// <summary>An order of two operations added on the form, the first starting at the allocation's start (now + 1 h, in the work center's
        /// shift, widened to the whole day): the order begins when its first operation begins, not its second.</summary>
        [Fact]
        public void OrderAddedOnTheFormBeginsWithItsFirstOperation()
        {
            string workCenter = myProducts.Planning.AddWorkCenterWithShifts(), key = myProducts.Planning.Key;
            string product = myProducts.AddProductWithRouting(workCenter, myClient.AddOn.ServiceManager.GetNextSequence());
            string second = myClient.AddOn.ServiceManager.GetNextSequence(), operationItem = myProducts.Planning.AddOperationItem("b");
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity], [Type], [U_BXPRowType], [U_BXPBxID]) VALUES (@p, 2, 2, @o, 1, 4, 18, @b)",
                    "@p", product, "@o", operationItem, "@b", second);
                tx.ExecuteSQL("UPDATE [@BXPSHIFT] SET [U_BXPFromTime] = 0, [U_BXPToTime] = 2359 WHERE [Code] = @s", "@s", "S" + key); // now + 1 h in the shift at any hour
                tx.Commit();
            }
            myProducts.AddRoutingOperation(workCenter, second, operationItem, "b");
            myClient.Send("close " + AddOnTheForm(product));
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                var times = tx.Query("SELECT o.U_BXPBeginDate, o.U_BXPBeginTime, p.U_BXPBeginDate, p.U_BXPBeginTime FROM OWOR o JOIN [@BXPPSPRODORDEROPER] p ON p.U_DocEntry = o.DocEntry " +
                    "WHERE o.ItemCode = @p ORDER BY p.U_BXPBeginDate, p.U_BXPBeginTime", "@p", product).Rows;
                Assert.Equal(2, times.Count);
                Assert.Equal(times[0][2] + " " + times[0][3], times[0][0] + " " + times[0][1]);
            }
        }

        /// <summary>A special order (type P) of an item without a bill has no lines: button 1 stores it and allocates it without error (nothing to allocate).</summary>
        [Fact]
        public void SpecialOrderWithoutLinesIsStoredAndAllocated()
        {
            string product = "L" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p)", "@p", product);
                tx.Commit();
            }
            string form = AddOnTheForm(product, "P", "P");
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal("1", Convert.ToString(tx.Query("SELECT U_BXPAllocationState FROM OWOR WHERE ItemCode = @p", "@p", product).Rows[0][0]));
            myClient.Send("close " + form);
        }

        /// <summary>A bill whose operation line has no BoM operation (no BxID) and whose operation item has no manufacturing operation: the add-on refuses the order on button 1 with its
        /// message ("No obj entry defined for row"), and the client does not store it.</summary>
        [Fact]
        public void OrderRefusedByTheAddOnIsNotStored()
        {
            string product = "N" + Guid.NewGuid().ToString("N").Substring(0, 10), operation = myProducts.Planning.AddOperationItem("n");
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p)", "@p", product);
                tx.ExecuteSQL("INSERT INTO [OITT] ([Code], [TreeType], [Qauntity]) VALUES (@p, 'P', 1)", "@p", product);
                tx.ExecuteSQL("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity], [Warehouse], [Type], [U_BXPRowType]) VALUES (@p, 0, 0, @o, 0.5, '01', 4, 18)", "@p", product, "@o", operation);
                tx.ExecuteSQL("DELETE FROM [@BXPMANUFACTURINGOPERATION] WHERE [U_BXPOperationCode] = @o", "@o", operation); // nothing the BoM repair could make it from
                tx.Commit();
            }
            myClient.Send("menu 4369");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 65211").Groups[1].Value;
            myClient.Send("set " + form + " 12 3");
            myClient.Send("set " + form + " 6 " + product);
            myClient.Send("set " + form + " 26 " + DateTime.Today.AddDays(20).ToString("yyyyMMdd"));
            Assert.Contains(L.NoObjEntryDefinedForRowFormat(1), myClient.Send("click " + form + " 1", 30));
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal(0, tx.Query("SELECT DocEntry FROM OWOR WHERE ItemCode = @p", "@p", product).Rows.Count);
            myClient.Send("close " + form);
        }

        /// <summary>An order whose quantity is set to 0 after its product is refused by the client alone: the add-on's checks (its operation's
        /// in-house quantity follows the order's) and its work after an add raise no error of their own, and nothing is stored.</summary>
        [Fact]
        public void OrderOfQuantityZeroIsRefusedByTheClientAlone()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            myClient.Send("menu 4369");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 65211").Groups[1].Value;
            myClient.Send("set " + form + " 6 " + product);
            myClient.Send("set " + form + " 12 0");
            myClient.Send("set " + form + " 26 " + DateTime.Today.AddDays(20).ToString("yyyyMMdd"));
            string answer = myClient.Send("click " + form + " 1", 30);
            Assert.Single(Regex.Matches(answer, @"\[smt_Error\]: [^\n]*"));
            Assert.Contains("[smt_Error]: Planned quantity must be greater than zero", answer);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal(0, tx.Query("SELECT DocEntry FROM OWOR WHERE ItemCode = @p", "@p", product).Rows.Count);
            myClient.Send("close " + form);
        }

        /// <summary>A released order added on the form is shown afterwards: the add-on reloads it in find mode (set by the form's Mode), which starts from an empty form.</summary>
        [Fact]
        public void ReleasedOrderAddedOnTheFormIsShown()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            string form = AddOnTheForm(product, "R");
            string number;
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                number = Convert.ToString(tx.Query("SELECT DocNum FROM OWOR WHERE ItemCode = @p", "@p", product).Rows[0][0]);
            HostWithAddOn.Wait(() =>
            {
                try { return myClient.Send("items " + form, 10).Contains("18  it_EDIT = '" + number + "'"); }
                catch (TimeoutException e) { return e.Message.Contains("18  it_EDIT = '" + number + "'"); }
            }, 60, "the added order is not shown");
            myClient.Send("close " + form);
        }

        /// <summary>Find mode (menu 1281) starts from an empty form, without the add mode's status and type: a special order is found by its number.</summary>
        [Fact]
        public void SpecialOrderIsFoundByItsNumber()
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            var order = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            order.ItemNo = "BIKE";
            order.PlannedQuantity = 1;
            order.ProductionOrderType = SAPbobsCOM.BoProductionOrderTypeEnum.bopotSpecial;
            Assert.Equal(0, order.Add());
            order.GetByKey(int.Parse(company.GetNewObjectKey()));
            myClient.Send("menu 4369");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 65211").Groups[1].Value;
            myClient.Send("menu 1281");
            myClient.Send("set " + form + " 18 " + order.DocumentNumber);
            myClient.Send("click " + form + " 1");
            Assert.Contains("20  it_COMBO_BOX = 'P'", myClient.Send("items " + form));
            myClient.Send("close " + form);
        }

        /// <summary>A bill with the resource line WC-ASSY (ITT1.Type 290): typing the product loads its lines, button 1 stores the
        /// order; the item line gets its row type and BxID, the resource line is no item to look up.</summary>
        [Fact]
        public void OrderOfABillWithAResourceLineIsStored()
        {
            string product = "R" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p)", "@p", product);
                tx.ExecuteSQL("INSERT INTO [OITT] ([Code], [TreeType], [Qauntity]) VALUES (@p, 'P', 1)", "@p", product);
                tx.ExecuteSQL("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity], [Warehouse], [Type], [U_BXPRowType]) VALUES (@p, 0, 0, 'FRAME', 1, '01', 4, 1)", "@p", product);
                tx.ExecuteSQL("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity], [Type]) VALUES (@p, 1, 1, 'WC-ASSY', 1.5, 290)", "@p", product);
                tx.Commit();
            }
            string form = AddOnTheForm(product);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                var lines = tx.Query("SELECT l.ItemCode, l.U_BXPRowTy, l.U_BXPBxID FROM WOR1 l JOIN OWOR o ON o.DocEntry = l.DocEntry WHERE o.ItemCode = @p ORDER BY l.LineNum", "@p", product).Rows;
                Assert.Equal(2, lines.Count);
                Assert.Equal("1", Convert.ToString(lines[0][1]));
                Assert.NotEqual("", Convert.ToString(lines[0][2]));
                Assert.Equal("WC-ASSY", lines[1][0]);
            }
            // a repair of the added order (when it needs one) runs on a thread of the add-on's own and reloads the form, told
            // after the client's prompt: waited for a while before the form is closed
            try
            {
                HostWithAddOn.Wait(() =>
                {
                    try { return myClient.Send("status", 10).Contains(L.ProductionOrderHasBeenAutomaticallyRecoveredFromInconsistantState); }
                    catch (TimeoutException e) { return e.Message.Contains(L.ProductionOrderHasBeenAutomaticallyRecoveredFromInconsistantState); }
                }, 45, "no repair");
            }
            catch (TimeoutException) { }
            myClient.CloseAfterWork(form);
        }
        /// <summary>A released order set back to planned on the form (no issue or receipt yet) is stored planned, and the add-on releases its work center allocations.</summary>
        [Fact]
        public void ReleasedOrderSetBackToPlannedLosesItsAllocations()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            myClient.Send("close " + AddOnTheForm(product, "R"));
            string docNum;
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                docNum = Convert.ToString(tx.Query("SELECT DocNum FROM OWOR WHERE ItemCode = @p", "@p", product).Rows[0][0]);
            myClient.Send("menu 4369");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 65211").Groups[1].Value;
            myClient.Send("menu 1281");
            myClient.Send("set " + form + " 18 " + docNum);
            myClient.Send("click " + form + " 1");
            myClient.Send("set " + form + " 10 P");
            try { myClient.Send("click " + form + " 1", 30); }
            catch (TimeoutException) { } // the allocation's reload of the order is told after the client's prompt
            myClient.Send("close " + form);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                Assert.Equal("P", tx.Query("SELECT Status FROM OWOR WHERE ItemCode = @p", "@p", product).Rows[0][0]);
                Assert.Equal(0, tx.Query("SELECT a.Code FROM [@BXPRESOURCEALLOCATION] a JOIN OWOR o ON o.DocEntry = a.U_BXPProductionOrderDocEntry WHERE o.ItemCode = @p", "@p", product).Rows.Count);
            }
        }

        /// <summary>A released order cancelled on the form (Data > Cancel, confirmed) is stored cancelled, and the add-on releases its work center allocations.</summary>
        [Fact]
        public void ReleasedOrderCancelledOnTheFormLosesItsAllocations()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            myClient.Send("close " + AddOnTheForm(product, "R"));
            string docEntry = StoredOrderOf(product);
            string form = Regex.Match(myClient.Send("record 65211 " + docEntry), @"opened (F_\d+)").Groups[1].Value;
            myClient.Send("menu 1284"); // the client's question is answered Yes
            myClient.Send("close " + form);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                Assert.Equal("C", tx.Query("SELECT Status FROM OWOR WHERE DocEntry = @d", "@d", docEntry).Rows[0][0]);
                Assert.Equal(0, tx.Query("SELECT Code FROM [@BXPRESOURCEALLOCATION] WHERE U_BXPProductionOrderDocEntry = @d", "@d", docEntry).Rows.Count);
            }
        }

        /// <summary>An order closed by its status (L, button 1) on a freshly opened form while its milestone operation has 0 of 3 done: the add-on
        /// asks whether to close it; answered No, the order stays open.</summary>
        [Fact]
        public void OrderClosedByItsStatusWithAnOpenOperationIsAskedAbout()
        {
            string product = AddMilestoneOrderOnTheForm();
            string docEntry = StoredOrderOf(product), answer;
            myClient.BoxAnswer = 2;
            try { answer = CloseByItsStatus(myClient, docEntry); }
            finally { myClient.BoxAnswer = 1; }
            Assert.Contains(L.SomeOperationsAreNotCompletedAreYouSureYouWantToCloseThisProductionOrder, answer);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal("P", tx.Query("SELECT Status FROM OWOR WHERE DocEntry = @d", "@d", docEntry).Rows[0][0]);
        }

        /// <summary>"Load bom UDF" (BXPLBU, what its handler calls after the licence check) on a stored order copies the BoM's header field that changed since, and button 1 stores it.</summary>
        [Fact]
        public void BoMHeaderFieldLoadedIntoAStoredOrderIsStored()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            myClient.Send("close " + AddOnTheForm(product));
            string docEntry;
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                docEntry = Convert.ToString(tx.Query("SELECT DocEntry FROM OWOR WHERE ItemCode = @p", "@p", product).Rows[0][0]);
                tx.ExecuteSQL("UPDATE OWOR SET U_BXPRejectedWarehouse = NULL WHERE DocEntry = @d", "@d", docEntry);
                tx.ExecuteSQL("UPDATE OITT SET U_BXPRejectedWarehouse = '01' WHERE Code = @p", "@p", product);
                tx.Commit();
            }
            string form = Regex.Match(myClient.Send("record 65211 " + docEntry), @"opened (F_\d+)").Groups[1].Value;
            myClient.Run(() => typeof(ValmeTor.BxPPSForms.SBOFrm_ProductionOrder).GetMethod("CopyBoMHeadUDFsOverToProdOrderHead", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(myClient.AddOn.GetBxFormByID(form), new object[] { null }));
            try { myClient.Send("click " + form + " 1", 30); }
            catch (TimeoutException) { } // the allocation's reload of the order is told after the client's prompt
            myClient.Send("close " + form);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal("01", tx.Query("SELECT U_BXPRejectedWarehouse FROM OWOR WHERE DocEntry = @d", "@d", docEntry).Rows[0][0]);
        }

        /// <summary>The operation details opened from the order's matrix (what the matrix does after its licence check) name the feature and the preferred work center of the operation's requirement.</summary>
        [Fact]
        public void OperationDetailsNameTheFeatureAndThePreferredWorkCenter()
        {
            string workCenter = myProducts.Planning.AddWorkCenterWithShifts();
            string product = myProducts.AddProductWithRouting(workCenter, myClient.AddOn.ServiceManager.GetNextSequence());
            myClient.Send("close " + AddOnTheForm(product));
            string docNum, bxID;
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                var line = tx.Query("SELECT o.DocNum, l.U_BXPBxID FROM WOR1 l JOIN OWOR o ON o.DocEntry = l.DocEntry WHERE o.ItemCode = @p AND l.LineNum = 1", "@p", product).Rows[0];
                docNum = Convert.ToString(line[0]);
                bxID = Convert.ToString(line[1]);
            }
            myClient.Send("menu 4369");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 65211").Groups[1].Value;
            myClient.Send("menu 1281");
            myClient.Send("set " + form + " 18 " + docNum);
            myClient.Send("click " + form + " 1");
            string details = myClient.Run(() =>
            {
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                var order = (ValmeTor.BxPPSForms.SBOFrm_ProductionOrder)myClient.AddOn.GetBxFormByID(form);
                var matrix = (ValmeTor.BxPPSForms.SBOMtx_ProductionOrder)typeof(ValmeTor.BxPPSForms.SBOFrm_ProductionOrder).GetField("myProductionOrderMtx", flags).GetValue(order);
                var operations = (BxLibCore.BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow>)typeof(ValmeTor.BxPPSForms.SBOMtx_ProductionOrder).GetProperty("ProdOrderOperations", flags).GetValue(matrix);
                if (!operations.ContainsKey(bxID))
                    typeof(ValmeTor.BxPPSForms.SBOMtx_ProductionOrder).GetMethod("LoadProdOrderOperation", flags, null, new[] { typeof(string), typeof(int) }, null).Invoke(matrix, new object[] { bxID, 2 });
                var opened = new ValmeTor.BxPPSForms.Frm_ProdOrderOperationDetails(myClient.AddOn, matrix, operations[bxID], 2);
                order.DisableForServerForm(opened);
                return opened.UniqueID;
            });
            string items = myClient.Send("items " + details);
            myClient.Send("close " + details);
            myClient.Send("close " + form);
            Assert.Contains("FeatureNameTrans  it_EDIT = 'F" + myProducts.Planning.Key + "'", items);
            Assert.Contains("PreferredWorkCenterNameTrans  it_EDIT = '" + workCenter + "'", items);
        }

        /// <summary>
        /// Finds the order of the product on form 65211 (menu 4369, Find by its number) and opens the details of its operation (line 1) from
        /// the order's matrix, editable (what the matrix does after its licence check); the order form's and the details' UIDs and the operation's code.
        /// </summary>
        internal string[] OpenOperationDetails(string product)
        {
            string docNum, bxID;
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                var line = tx.Query("SELECT o.DocNum, l.U_BXPBxID FROM WOR1 l JOIN OWOR o ON o.DocEntry = l.DocEntry WHERE o.ItemCode = @p AND l.LineNum = 1", "@p", product).Rows[0];
                docNum = Convert.ToString(line[0]);
                bxID = Convert.ToString(line[1]);
            }
            myClient.Send("menu 4369");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 65211").Groups[1].Value;
            myClient.Send("menu 1281");
            myClient.Send("set " + form + " 18 " + docNum);
            myClient.Send("click " + form + " 1");
            string details = myClient.Run(() =>
            {
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                var order = (ValmeTor.BxPPSForms.SBOFrm_ProductionOrder)myClient.AddOn.GetBxFormByID(form);
                var matrix = (ValmeTor.BxPPSForms.SBOMtx_ProductionOrder)typeof(ValmeTor.BxPPSForms.SBOFrm_ProductionOrder).GetField("myProductionOrderMtx", flags).GetValue(order);
                var operations = (BxLibCore.BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow>)typeof(ValmeTor.BxPPSForms.SBOMtx_ProductionOrder).GetProperty("ProdOrderOperations", flags).GetValue(matrix);
                if (!operations.ContainsKey(bxID))
                    typeof(ValmeTor.BxPPSForms.SBOMtx_ProductionOrder).GetMethod("LoadProdOrderOperation", flags, null, new[] { typeof(string), typeof(int) }, null).Invoke(matrix, new object[] { bxID, 2 });
                operations[bxID].IsEditableTrans = true;
                var opened = new ValmeTor.BxPPSForms.Frm_ProdOrderOperationDetails(myClient.AddOn, matrix, operations[bxID], 2);
                order.DisableForServerForm(opened);
                return opened.UniqueID;
            });
            return new[] { form, details, bxID };
        }

        /// <summary>The operation details opened from the order's matrix (what the matrix does after its licence check): job time 2 h,
        /// button 1, close; button 1 on the order then updates the stored operation, not adds it again ("Duplicate entry").</summary>
        [Fact]
        public void OperationDetailsChangedOnTheOrderAreStoredOnUpdate()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            myClient.Send("close " + AddOnTheForm(product));
            string[] opened = OpenOperationDetails(product);
            string form = opened[0], details = opened[1], bxID = opened[2];
            myClient.Send("set " + details + " JobTimeConvertedTrans 2");
            myClient.Send("click " + details + " 1");
            myClient.Send("close " + details); // the order form is activated: it writes the row and goes to update mode
            string updated;
            try { updated = myClient.Send("click " + form + " 1", 30); }
            catch (TimeoutException e) { updated = e.Message; }
            Assert.DoesNotContain("Duplicate entry", updated);
            Assert.Equal(7200m, BxPPS_BLLModulesManager.Get(myParams).GetProdOrderBLLModule().ProdOrderOperationGetByCode(myParams, bxID).JobTimeInSeconds);
            myClient.Send("close " + form);
        }

        /// <summary>An order closed by its status (L, button 1) whose PDC booking was processed without error (its goods issue made) is not asked about
        /// PDC errors (only about its open milestone operation, answered No); once a booking's processing failed (its material unknown), it is.</summary>
        [Fact]
        public void OrderClosedByItsStatusIsAskedAboutItsFailedPDCBookingsOnly()
        {
            string product = AddMilestoneOrderOnTheForm();
            string docEntry = StoredOrderOf(product);
            PDCOrder order = new PDCOrder(myParams, int.Parse(docEntry));
            string[] answers = new string[2];
            myClient.BoxAnswer = 2;
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    order.Post(1m, 1m, null, i == 0 ? "FRAME" : "X" + product, i == 0);
                    answers[i] = CloseByItsStatus(myClient, docEntry);
                }
            }
            finally { myClient.BoxAnswer = 1; }
            Assert.DoesNotContain(L.PDCErrorProdOrder, answers[0]);
            Assert.Contains(L.PDCErrorProdOrder, answers[1]);
        }

        /// <summary>A PDC booking whose posting failed (its material unknown) and that was undone on the PDC administration is done with: closing the order
        /// by its status (answered No) is not asked about PDC errors, and Redo, the undone bookings listed and its material known by then, posts no goods issue for it.</summary>
        [Fact]
        public void FailedPDCBookingUndoneIsNotAskedAboutOnCloseNorRedone()
        {
            string product = AddMilestoneOrderOnTheForm();
            string docEntry = StoredOrderOf(product), material = "X" + product, closing;
            PDCOrder order = new PDCOrder(myParams, int.Parse(docEntry));
            string failed = order.Post(1m, 1m, null, material, false);
            myClient.AddOn.ServiceManager.ConfigService.PDCAllowUndo = true;
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_PDCAdministration());
            myClient.Send("set " + form + " BXPPSPOF " + order.DocNum);
            myClient.Send("set " + form + " BXPPSPOT " + order.DocNum);
            myClient.Send("click " + form + " BXPPSRELOA");
            PDCAdministrationJobTests.Select(myClient, form, failed);
            myClient.Send("click " + form + " BXPPSUNDO");
            myClient.BoxAnswer = 2;
            try { closing = CloseByItsStatus(myClient, docEntry); }
            finally { myClient.BoxAnswer = 1; }
            SAPbobsCOM.Items item = (SAPbobsCOM.Items)BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams).GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            item.ItemCode = material;
            Assert.Equal(0, item.Add());
            myClient.Send("click " + form + " BXPPSUNDON"); // Hide undone unticked
            myClient.Send("click " + form + " BXPPSRELOA");
            PDCAdministrationJobTests.Select(myClient, form, failed);
            myClient.Send("click " + form + " BXPPSREDO");
            myClient.Send("click " + form + " BXPPSCLOSE");
            Assert.DoesNotContain(L.PDCErrorProdOrder, closing);
            Assert.Equal(0m, PDCOrder.Posted(myParams, "OIGE", failed, material));
        }
    }
}
