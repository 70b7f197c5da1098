using System;
using System.Text.RegularExpressions;
using BxDALforADONET;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "navigation into SAP documents and master data from BX forms": a BX form's link leaves the number or code in the
    /// post office and activates the client's menu; the system form's extension opens on it.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class NavigationJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        private readonly string myKey = "N" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public NavigationJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        /// <summary>The inventory transfer (940, menu 3080) opens on its number, the bin location (1470000002, menu 1611) on its code.</summary>
        [Fact]
        public void InventoryTransferAndBinLocationOpenOnTheirNumberAndCode()
        {
            SAPbobsCOM.Documents transfer = (SAPbobsCOM.Documents)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oStockTransfer);
            transfer.Lines.ItemCode = "SCREW";
            transfer.Lines.Quantity = 7;
            Assert.Equal(0, transfer.Add());
            transfer.GetByKey(int.Parse(myApp.DICompany._DICompany.GetNewObjectKey()));
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OBIN (AbsEntry, BinCode, WhsCode, Descr) VALUES (@a, @c, '01', @c)", "@a", 1000000 + new Random().Next(100000000), "@c", myKey);
                tx.Commit();
            }

            myClient.Run(() => myClient.AddOn.ServiceManager.PostOffice.StockTransfer_DocNumToDisplayWhenStockTransferFormOpened = transfer.DocNum);
            string form = Regex.Match(myClient.Send("menu 3080"), @"form opened: (F_\d+)").Groups[1].Value;
            Assert.Contains("11  it_EDIT = '" + transfer.DocNum + "'", myClient.Send("items " + form));
            string rows = myClient.Send("rows " + form + " 23");
            myClient.Send("close " + form);
            Assert.Contains("| SCREW | 7.000000 |", rows);

            myClient.Run(() => myClient.AddOn.ServiceManager.PostOffice.BinLocation_BinLocationToDisplayWhenBLFormOpened = myKey);
            form = Regex.Match(myClient.Send("menu 1611"), @"form opened: (F_\d+)").Groups[1].Value;
            string items = myClient.Send("items " + form);
            myClient.Send("close " + form);
            Assert.Contains("1470000018  it_EDIT = '" + myKey + "'", items);
        }

        /// <summary>The item master data (150, menu 3073) opens on the item of a BoM tree's or usage's link (it stayed an empty new item with the code typed).</summary>
        [Fact]
        public void ItemMasterDataOpensOnTheLinkedItem()
        {
            myClient.Run(() => myClient.AddOn.ServiceManager.PostOffice.IMD_ItemToDisplayWhenIMDFormOpened = "SCREW");
            string form = Regex.Match(myClient.Send("menu 3073"), @"form opened: (F_\d+)").Groups[1].Value;
            string items = myClient.Send("items " + form);
            myClient.Send("close " + form);
            Assert.Contains("7  it_EDIT = 'Screw M6'", items);
        }

        /// <summary>The link arrow of an order's number in a report (open production orders, J51) opens the production order (65211) on it.</summary>
        [Fact]
        public void ReportsOrderNumberLinkOpensTheProductionOrder()
        {
            var order = (SAPbobsCOM.ProductionOrders)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            order.ItemNo = "FRAME";
            order.PlannedQuantity = 4;
            order.DueDate = DateTime.Today.AddDays(5);
            Assert.Equal(0, order.Add());
            order.GetByKey(int.Parse(myApp.DICompany._DICompany.GetNewObjectKey()));

            string report = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_OpenProductionOrders());
            string row = Regex.Match(myClient.Send("rows " + report + " GRDPRO"), @"\n(\d+) \| N \| " + order.DocumentNumber + " \\|").Groups[1].Value;
            string form = Regex.Match(myClient.Send("link " + report + " GRDPRO DocumentNumberSBO " + row), @"form opened: (F_\d+) \(type 65211\)").Groups[1].Value;
            string items = myClient.Send("items " + form);
            myClient.Send("close " + form);
            myClient.Send("close " + report);
            Assert.Contains("18  it_EDIT = '" + order.DocumentNumber + "'", items);
        }
    }
}
