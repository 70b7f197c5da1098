/*
 * Sets up production orders with one operation and drives the PDC administration form against
 * them. PDCOrder either adds a BIKE production order of 3 through the DI API and gives it one
 * operation, or wraps a stored order and its single operation. It books quantities through the PDC
 * module, optionally using a material, and reads back the operation's booked quantity and the
 * inventory posted for a booking. The tests list an order's bookings in Frm_PDCAdministration,
 * then modify, undo and redo bookings through client console commands. They also check the filters
 * on the form's choose-from lists.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>A released BIKE production order with one operation, and bookings on it, made by the PDC job tests.</summary>
    internal class PDCOrder
    {
        public readonly BxDBConnectionParams Params;
        public readonly BxPPSBLLModule Module;
        public readonly int DocEntry, DocNum;
        /// <summary>
        /// Replaced in the second constructor by the operation read from the database.
        /// </summary>
        public readonly BxPPSDataObjectSet.ProductionOrderOperationObjectRow Operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow();

        public PDCOrder(BxDBConnectionParams dbParams, string key)
        {
            Params = dbParams;
            // The PDC module is used for every call in this class.
            Module = BxPPS_BLLModulesManager.Get(dbParams).GetPDCBLLModule();
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = "BIKE";
            document.PlannedQuantity = 3;
            document.DueDate = new DateTime(2031, 8, 1);
            // The DI API returns 0 on success.
            Assert.Equal(0, document.Add());
            DocEntry = int.Parse(company.GetNewObjectKey());
            // The document number is assigned on add, so it is read back through the module.
            DocNum = Module.ProdOrderGetByDocEntry(dbParams, DocEntry).DocumentNumberSBO;
            Operation.Code = "O" + key;
            Operation.Name = Operation.Code;
            Operation.ProductionOrderDocEntry = DocEntry;
            // The key makes the operation code unique to each test.
            Operation.OperationCode = "OP-" + key;
            Operation.PlannedQuantity = 3m;
            Operation.OperationTimeUoM = "h";
            BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            operations.Add(Operation);
            Module.ProductionOrderOperationCreateOrUpdate(dbParams, operations, true, true, false);
        }

        /// <summary>The stored order and its one operation, to book on.</summary>
        public PDCOrder(BxDBConnectionParams dbParams, int docEntry)
        {
            Params = dbParams;
            Module = BxPPS_BLLModulesManager.Get(dbParams).GetPDCBLLModule();
            DocEntry = docEntry;
            DocNum = Module.ProdOrderGetByDocEntry(dbParams, docEntry).DocumentNumberSBO;
            // Single() throws unless the stored order has exactly one operation.
            Operation = Module.ProdOrderOperationsQueryForDocEntry(dbParams, docEntry).Single();
        }

        /// <summary>Allocates the operation on the work center for two hours a week ahead; the allocation's code.</summary>
        public string Allocate()
        {
            BxPPSDataSet.ResourceAllocationDataTable allocations = BxPPSDataSet.Me.NewResourceAllocationDataTable();
            BxPPSDataSet.ResourceAllocationRow allocation = allocations.NewResourceAllocationRow();
            // Starts with the module's temporary code; the code is read again after the create
            // call, so the caller gets whatever the create left on the row.
            allocation.Code = allocation.Name = Module.TempCode;
            allocation.ProductionOrderOperationID = Operation.Code;
            allocation.ProductionOrderDocEntry = DocEntry;
            allocation.ProductionOrderDocNum = DocNum;
            allocation.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            allocation.WorkCenterCode = "WC-ASSY";
            // Same day a week ahead, from 8:00 to 10:00, which is two hours.
            allocation.DateFrom = allocation.DateTo = DateTime.Today.AddDays(7);
            allocation.TimeFrom = new BxLibCore.BxTime(8, 0);
            allocation.TimeTo = new BxLibCore.BxTime(10, 0);
            allocations.AddResourceAllocationRow(allocation);
            // The allocation is committed only if the create call returns; otherwise the
            // transaction is disposed without a commit.
            using (BxIADONETTransaction tx = Module.StartADONETTransaction())
            {
                Module.ResourceAllocationCreateInner(tx, allocation);
                tx.Commit();
            }
            return allocation.Code;
        }

        /// <summary>
        /// Builds an unsaved booking of the operation at WC-ASSY, at today's date and the current
        /// hour and minute, with the given completed quantity and nothing rejected. The row is
        /// added to a fresh table so that it belongs to one.
        /// </summary>
        public BxPPSDataSet.PDCBookingRow NewBooking(BxPPSDataSet.VVPDCPostingCodeEnum postingCode, decimal completed)
        {
            BxPPSDataSet.PDCBookingDataTable bookings = BxPPSDataSet.Me.NewPDCBookingDataTable();
            BxPPSDataSet.PDCBookingRow booking = bookings.NewPDCBookingRow();
            booking.ProductionOrderDocEntry = DocEntry;
            booking.ProductionOrderOperationID = Operation.Code;
            booking.OperationCode = Operation.OperationCode;
            booking.WorkCenter = "WC-ASSY";
            booking.PostingCode = postingCode;
            booking.PostingDate = DateTime.Today;
            booking.PostingTime = new BxLibCore.BxTime(DateTime.Now.Hour, DateTime.Now.Minute);
            booking.CompletedQuantity = completed;
            booking.RejectedQuantity = 0m;
            bookings.AddPDCBookingRow(booking);
            return booking;
        }

        /// <summary>Books the quantity and uses <paramref name="screws"/> screws (of the order's line with the id, if given; no material when 0), as the office terminal posts a line; the new booking's code.</summary>
        public string Post(decimal completed, decimal screws, string screwLineID = null, string material = "SCREW", bool posted = true)
        {
            BxPPSDataSet.PDCBookingRow booking = NewBooking(BxPPSDataSet.VVPDCPostingCodeEnum.Job_Partial, completed);
            BxPPSDataSet.PDCSerialBatchDataTable serialBatches;
            BxPPSDataSet.PDCMaterialQuantitiesDataTable materials;
            BxPPSDataSet.PDCProductQuantitiesDataTable products;
            // Lets the module fill the serial/batch, material and product tables for the booking,
            // as the terminal does before posting.
            Module.PDCBookingGenerateQuantities(Params, booking, out serialBatches, out materials, out products);
            BxPPSDataSet.PDCMaterialQuantitiesRow screw = materials.NewPDCMaterialQuantitiesRow();
            screw.Code = Module.TempCode;
            screw.MaterialCode = material;
            screw.UsedQuantity = screws;
            // Set through the column indexer, so the line id stays DBNull when none is given.
            if (screwLineID != null)
                screw[materials.ProductionOrderMaterialLineIDColumn] = screwLineID;
            // With 0 screws no material row is added, so Post(2m, 0m) books the quantity without
            // using material.
            if (screws != 0m)
                materials.AddPDCMaterialQuantitiesRow(screw);
            string processInfo = null, bookingCode = null;
            // The create-and-process call returns whether it posted; posted=false expects a
            // failure, such as a material item that does not exist. The booking code comes back
            // through ref either way.
            Assert.Equal(posted, Module.PDCBookingCreateAndProcess(Params, booking, serialBatches, materials, products, ref processInfo, ref bookingCode, null));
            return bookingCode;
        }

        public decimal Booked()
        {
            // Single() again requires exactly one operation on the order.
            return Module.ProdOrderOperationsQueryForDocEntry(Params, DocEntry).Single().BookedCompletedQuantity;
        }

        /// <summary>The quantity of the item in the inventory documents (OIGE issues, OIGN receipts) posted for the booking.</summary>
        public static decimal Posted(BxDBConnectionParams dbParams, string documents, string bookingCode, string itemCode)
        {
            // The line table is named from the header table: "OIGE" becomes "IGE1" and "OIGN"
            // becomes "IGN1". Documents are matched by a comment containing "PDC <code> /", and
            // COALESCE gives 0 when none match.
            using (BxADONETTransaction tx = new BxADONETTransaction(dbParams, true))
                return Convert.ToDecimal(tx.ExecuteScalar("SELECT COALESCE(SUM(l.[Quantity]), 0) FROM [" + documents + "] d JOIN [" + documents.Replace("O", "") + "1] l ON l.[DocEntry] = d.[DocEntry]"
                    + " WHERE d.[Comments] LIKE @comment AND l.[ItemCode] = @item", "@comment", "%PDC " + bookingCode + " /%", "@item", itemCode));
        }
    }

    /// <summary>Job "PDC administration" (menu BXPPSPDCAdmin): the bookings Frm_PDCAdministration lists, edits, undoes and redoes, as the client sends it.</summary>
    [Collection(ClientConsole.Collection)]
    public class PDCAdministrationJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCAdministrationJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
        }

        /// <summary>Selects the booking's row in the listed bookings (grid rows from 0).</summary>
        internal static void Select(ClientConsole client, string form, string code)
        {
            // Each grid row starts with its index, then " | ", the booking code and " |". The code
            // is escaped, and Multiline makes ^ match at every row.
            string row = Regex.Match(client.Send("rows " + form + " GRDPDCBOOK"), "^(\\d+) \\| " + Regex.Escape(code) + " \\|", RegexOptions.Multiline).Groups[1].Value;
            // An empty match means the booking is not listed.
            Assert.NotEqual("", row);
            client.Send("select " + form + " GRDPDCBOOK " + row);
        }

        /// <summary>
        /// The order's bookings are listed; Modify changes a booking's quantity (counted on its operation), Undo takes a
        /// booking back by an adjusting one, and Redo posts a booking whose posting failed once its cause is mended.
        /// </summary>
        [Fact]
        public void BookingsAreListedEditedUndoneAndRedone()
        {
            PDCOrder order = new PDCOrder(myParams, myKey);
            // "edited" books 2 with no material; "undone" books 1 and uses 8 screws.
            string edited = order.Post(2m, 0m), undone = order.Post(1m, 8m);
            // The material item X+key does not exist yet, so this posting must fail; the booking
            // is kept for Redo.
            string item = "X" + myKey, failed = order.Post(1m, 4m, null, item, false);
            // Set before the form opens.
            myClient.AddOn.ServiceManager.ConfigService.PDCAllowUndo = true;

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_PDCAdministration());
            // From and to are both this order's number, so only its bookings are listed.
            myClient.Send("set " + form + " BXPPSPOF " + order.DocNum);
            myClient.Send("set " + form + " BXPPSPOT " + order.DocNum);
            myClient.Send("click " + form + " BXPPSRELOA");
            // each booking shows its order's product
            Assert.Matches("(?m)^\\d+ \\| " + edited + " \\|.*\\| BIKE \\|", myClient.Send("rows " + form + " GRDPDCBOOK"));
            // Baseline taken before Modify, because earlier bookings already count on the
            // operation.
            decimal booked = order.Booked();
            Select(myClient, form, edited);
            string edit = Regex.Match(myClient.Send("click " + form + " BXPPSMOD"), @"form opened: (\S+)").Groups[1].Value;
            // Raising the booking from 2 to 3 adds 1 to the operation's booked quantity.
            myClient.Send("set " + edit + " CompletedQuantity 3");
            Assert.Contains(L.PDCBookingHasBeenChangedSuccessfully, myClient.Send("click " + edit + " 1"));
            Assert.Equal(3m, order.Module.PDCBookingGetByCode(myParams, edited).CompletedQuantity);
            Assert.Equal(booked += 1m, order.Booked());

            Select(myClient, form, undone);
            // Undoing the booking of 1 adds an adjusting booking, so the booked quantity drops by
            // 1.
            myClient.Send("click " + form + " BXPPSUNDO");
            Assert.True(order.Module.PDCBookingGetByCode(myParams, undone).IsUndone);
            Assert.Equal(booked - 1m, order.Booked());

            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            SAPbobsCOM.Items newItem = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            newItem.ItemCode = item;
            // Creating the missing item removes the cause of the failed posting before Redo.
            Assert.Equal(0, newItem.Add());
            Select(myClient, form, failed);
            myClient.Send("click " + form + " BXPPSREDO");
            Assert.Equal(BxPPSDataSet.VVPDCProcessStateEnum.InventoryTransactionCreatedInSAP, order.Module.PDCBookingGetByCode(myParams, failed).InventoryProcessState);
            // The 4 units of the new item must now appear in a goods issue posted for the failed
            // booking.
            Assert.Equal(4m, PDCOrder.Posted(myParams, "OIGE", failed, item));
            myClient.Send("click " + form + " BXPPSCLOSE");
        }

        /// <summary>The operation field's choose-from list shows the items whose role is Operation, the item field's every other item.</summary>
        [Fact]
        public void ItemListsAreFilteredByTheOperationRole()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_PDCAdministration());
            // The role's numeric value, as it appears in the conditions XML.
            string operation = ((int)BxPPSDataSet.VVItemRoleEnum.Operation).ToString();
            // The operation field and the item field are checked in turn.
            foreach (string uid in new[] { BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn),
                BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn) })
            {
                myClient.Send("cfl " + form + " " + uid);
                string conditions = myClient.Run(() =>
                {
                    SAPbouiCOM.Form f = myClient.AddOn.SBOApplication.Forms.Item(form);
                    // Reads the conditions of the choose-from list attached to the field's edit
                    // text.
                    return f.ChooseFromLists.Item(((SAPbouiCOM.EditText)f.Items.Item(uid).Specific).ChooseFromListUID).GetConditions().GetAsXML();
                });
                // Only the presence of the role value is checked, not whether the list includes or
                // excludes it.
                Assert.Contains("<cond_val>" + operation + "</cond_val>", conditions);
            }
            myClient.Send("click " + form + " BXPPSCLOSE");
        }
    }
}
