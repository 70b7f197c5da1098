using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "create MTO rework production order" (go-to BXCRWO of the production order 65211): what the go-to calls after its licence check, on the form's wrapper.</summary>
    [Collection(ClientConsole.Collection)]
    public class MTOReworkOrderJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        private readonly string myKey = "W" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public MTOReworkOrderJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        /// <summary>The rework order of the frame line is a special planned order of the rework BoM in the base order's scenario; the base order's reference is copied to it.</summary>
        [Fact]
        public void ReworkOrderOfALineGetsTheReworkBoMAndACopyOfTheReferences()
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, TreeType, InvntryUom) VALUES (@i, @i, 'P', 'pcs')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO OITT (Code, TreeType, Qauntity, ToWH) VALUES (@i, 'P', 1, '01')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type, U_BXPRowType) VALUES (@i, 0, 0, 'SCREW', 2, '01', 4, 11)", "@i", myKey);
                tx.Commit();
            }
            myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.ReworkOrderSpecialBoMItemCode = myKey);
            SAPbobsCOM.ProductionOrders order = (SAPbobsCOM.ProductionOrders)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            order.ItemNo = "BIKE";
            order.PlannedQuantity = 3;
            order.DueDate = new DateTime(2031, 4, 1);
            Assert.Equal(0, order.Add());
            int baseOrder = int.Parse(myApp.DICompany._DICompany.GetNewObjectKey());
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference = references.NewOrderRecomTopOrderLinesReferenceRow();
            reference.Code = reference.Name = myKey;
            reference.MTOScenario = myKey;
            reference.TopOrderType = BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder;
            reference.TopSalesOrderDocEntry = 1;
            reference.ProductionOrderDocEntry = baseOrder;
            references.AddOrderRecomTopOrderLinesReferenceRow(reference);
            myApp.BusinessTransactions.SOLReferences_Create(myApp.DBConnectionParams, references);

            string opened;
            try { opened = myClient.Send("record 65211 " + baseOrder, 20); }
            catch (TimeoutException e) { opened = e.Message; } // the order form's extension reports after the prompt
            string form = Regex.Match(opened, @"opened (F_\d+)").Groups[1].Value;
            string answer = myClient.Run(() =>
            {
                BxLib.BxFormUI wrapper = myClient.AddOn.GetBxFormByID(form);
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                wrapper.GetType().GetMethod("EnableMTOMenu", flags).Invoke(wrapper, null);   // the right-click that shows the go-to
                wrapper.GetType().GetMethod("CreateReworkOrder", flags).Invoke(wrapper, new object[] { myKey, 3m, baseOrder, baseOrder, "" }); // a line's item made by its BoM, with no default warehouse
                return myClient.AddOn.DICompany._DICompany.GetNewObjectKey();
            });
            int rework = int.Parse(answer);
            Assert.True(order.GetByKey(rework));
            string forms;
            try { forms = myClient.Send("forms", 20); }
            catch (TimeoutException e) { forms = e.Message; } // the new order's form reports its load after the prompt
            MatchCollection orderForms = Regex.Matches(forms, @"(F_\d+)  type 65211");
            Assert.Contains("18  it_EDIT = '" + order.DocumentNumber + "'", myClient.Send("items " + orderForms[orderForms.Count - 1].Groups[1].Value)); // the new order is shown
            foreach (Match orderForm in orderForms)
                myClient.Send("close " + orderForm.Groups[1].Value);

            Assert.Equal(SAPbobsCOM.BoProductionOrderTypeEnum.bopotSpecial, order.ProductionOrderType);
            Assert.Equal(myKey, order.UserFields.Fields.Item("U_BXPMTOScenario").Value);
            Assert.Equal("SCREW", order.Lines.ItemNo);
            Assert.Equal(SAPbobsCOM.ProductionItemType.pit_Item, order.Lines.ItemType); // a type the add-on's readers know
            Assert.Equal("01", order.Lines.Warehouse); // the rework BoM line's warehouse
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow[] scenario = myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey).Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().ToArray();
            Assert.Contains(scenario, r => r.ProductionOrderDocEntry == baseOrder && r.IsNull("ParentProdOrderDocEntry"));
            Assert.Contains(scenario, r => r.ProductionOrderDocEntry == rework && r.ParentProdOrderDocEntry == baseOrder && r.ItemCode == myKey);
        }
    }
}
