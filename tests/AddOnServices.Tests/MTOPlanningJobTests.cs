using System;
using System.Collections.Generic;
using System.Linq;
using BxDALforADONET;
using BxLibCore;
using BxPPSBOImplementations;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "MTO planning" (menu BxMTOScn, go-to BXMTOPL): what Frm_SOLPicker's CreateMTOScenario and HandleMTOResults call for a picked sales order line.</summary>
    public class MTOPlanningJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly string myKey = "M" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public MTOPlanningJobTests(CompanyDatabase db)
        {
            myApp.BrokerConnect(db.Params);
        }

        /// <summary>A made-to-order item (planned by MRP, or by its tree with planning "N") whose tree has a material and an assembly operation of one hour.</summary>
        internal static void AddMTOItem(ValmeTor.ValmeTor app, string itemCode, int operationID, string planning = "M")
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(app.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, TreeType, PrcrmntMtd, DfltWH, InvntryUom, PlanningSys, U_BXPMTOPlanning) VALUES (@i, @i, 'P', 'M', '01', 'pcs', @p, 'Y')", "@i", itemCode, "@p", planning);
                tx.ExecuteSQL("INSERT INTO OITT (Code, TreeType, Qauntity, ToWH) VALUES (@i, 'P', 1, '01')", "@i", itemCode);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type, U_BXPRowType) VALUES (@i, 0, 0, 'FRAME', 1, '01', 4, @t)", "@i", itemCode, "@t", (int)BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial);
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, InvntryUom, U_BXPItemRole) VALUES (@o, @o, 'h', @r)", "@o", "O" + itemCode, "@r", (int)BxPPSDataSet.VVItemRoleEnum.ManufacturingOperation);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type, U_BXPRowType, U_BXPBxID) VALUES (@i, 1, 1, @o, 1, '01', 4, @t, @b)", "@i", itemCode, "@o", "O" + itemCode, "@t", (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation, "@b", operationID);
                tx.ExecuteSQL("INSERT INTO [@BXPMANUFACTURINGOPERATION] (Code, Name, U_BXPOperationCode, U_BXPTimeBase, U_BXPOperationTimeUoM) VALUES (@o, @o, @o, 1, 'h')", "@o", "O" + itemCode);
                tx.ExecuteSQL("INSERT INTO [@BXPPRODTREEOPER] (Code, Name, U_BXPOperationCode, U_BXPMPCod, U_BXPTimeBase, U_BXPJobTimeInSeconds) VALUES (@b, @b, @o, @i, 1, 3600)", "@i", itemCode, "@o", "O" + itemCode, "@b", operationID.ToString());
                tx.Commit();
            }
        }

        [Fact]
        public void PickedSalesOrderLineIsPlannedIntoRecommendationsOfTheScenario()
        {
            int scenario = 1000000 + new Random().Next(100000000);
            AddMTOItem(myApp, myKey, scenario);
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OMRP (AbsEntry, AbsoluteEntry, MRPScenarioCode, Code) VALUES (@a, @a, @c, @c)", "@a", scenario, "@c", myKey);
                tx.Commit();
            }
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1000";
            order.DocDueDate = DateTime.Today.AddDays(40);
            order.Lines.ItemCode = myKey;
            order.Lines.Quantity = 7;
            order.Lines.WarehouseCode = "01";
            order.Lines.ShipDate = DateTime.Today.AddDays(40);
            Assert.Equal(0, order.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());

            BxPPSDataSet.TopOrdersLinesForPickerRow picked = myApp.BusinessTransactions.SalesOrders_QueryForPicker(myApp.DBConnectionParams, true, docEntry, -1, null, null, null, BxCoreUtility.NULL_Date, BxCoreUtility.NULL_Date).Single();
            List<BxOrderReference> topOrders = new List<BxOrderReference> { new BxOrderReference(picked.OrderTypeTrans, picked.DocEntryTrans, picked.DocLineTrans - 1) };
            BxPPSDataSet result = myApp.ServiceManager.OpenBxPPSBSMRP().Run_MTOScenario(myApp, myKey, topOrders, null, false, BxCoreUtility.NULL_Date);
            BxPPSDataSet.OrderRecommendationDataTable created;
            int absEntry = myApp.BusinessTransactions.OrderRecommendations_CreateFromPPS(myApp.DBConnectionParams, myKey, result, false, out created);

            Assert.Equal(scenario, absEntry);
            Assert.Contains(created, r => r.ItemCodeSBO == myKey && r.QuantitySBO == 7m);
            Assert.Contains(myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey), r => r.TopSalesOrderDocEntry == docEntry);
        }
    }
}
