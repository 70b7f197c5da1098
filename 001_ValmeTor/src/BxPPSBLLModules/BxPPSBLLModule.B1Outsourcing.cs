// Outsourced manufacturing: the purchase orders and quotations placed with a supplier for an
// outsourced operation (through the DI API) with the add-on's extension rows (what is on order,
// which materials go to the supplier, which products come back), the inventory documents of the
// outsourcing (issue or transfer of materials, receipt of products, goods receipt PO) and the
// updates of the extensions when goods are received or returned.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>
        /// Gives 0 when the row's table has no such column or the value is DB null, so rows of
        /// tables with fewer columns, or with empty quantities, can still be added up. Otherwise
        /// Convert.ToDecimal turns whatever type the column holds into a decimal.
        /// </summary>
        private static decimal Dec(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && !row.IsNull(column) ? Convert.ToDecimal(row[column]) : 0m;
        }

        #region purchase orders and quotations

        /// <summary>Adds a purchase order (or quotation) of the outsourced operation with the supplier; its BxID.</summary>
        private string OutsourcingDocumentCreate(BxDBConnectionParams dbParams, SAPbobsCOM.BoObjectTypes type, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder,
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation, BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier, decimal quantity)
        {
            // The BxID is drawn before the document is added because it is written into the
            // document's U_BXPBxID header field afterwards. PurchaseQuotationGetByBxId later finds
            // a quotation by this same value.
            string bxID = Manager.GetSequenceService().GetNextNumber();
            // The due date is the operation's end date, or the production order's due date when
            // the end date is empty. The same date goes on the header as due date and on the
            // single line as ship date.
            DateTime due = !BxCoreUtility.IsEmpty(operation.EndDate) ? operation.EndDate : prodOrder.DueDateSBO;
            // There is exactly one line: the operation code as item, the given quantity, and the
            // production order's warehouse.
            DocumentLine line = new DocumentLine(operation.OperationCode, quantity, prodOrder.WarehouseSBO) { ShipDate = due };
            int docNum;
            // The comment reads "BX <production order number> / <operation code>". With a quantity
            // of 0 or less, or an empty operation code, AddDocument adds nothing and returns 0.
            // That 0 then reaches SetDocumentUserField, which throws when GetByKey finds no
            // document with it.
            int docEntry = AddDocument(dbParams, type, supplier.SupplierCode, DateTime.Today, due, "BX " + prodOrder.DocumentNumberSBO + " / " + operation.OperationCode, new[] { line }, out docNum);
            // A second DI API round trip: the document is read back by its entry, and only its
            // user field is changed and updated.
            SetDocumentUserField(dbParams, type, docEntry, "U_BXPBxID", bxID);
            // Callers get the BxID, not the doc entry. The document is found again through the
            // U_BXPBxID field.
            return bxID;
        }

        /// <summary>Sets a field of the add-on on the document's header through the DI API.</summary>
        private static void SetDocumentUserField(BxDBConnectionParams dbParams, SAPbobsCOM.BoObjectTypes type, int docEntry, string field, object value)
        {
            // The company comes from the same transaction cache that AddDocument uses, so the
            // update runs on the same DI API connection that added the document.
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            SAPbobsCOM.Documents document = (SAPbobsCOM.Documents)company.GetBusinessObject(type);
            try
            {
                // A document that cannot be loaded is an error here. AddOutsourcingText, in
                // contrast, just returns.
                if (!document.GetByKey(docEntry))
                    throw new Exception("Document " + docEntry + " not found");
                SAPbobsCOM.Fields fields = document.UserFields.Fields;
                bool found = false;
                // The field names are compared without regard to case. The loop does not stop at
                // the first match, so every field whose name matches gets the value.
                for (int i = 0; i < fields.Count; i++)
                    if (string.Equals(fields.Item(i).Name, field, StringComparison.OrdinalIgnoreCase))
                    {
                        fields.Item(i).Value = value;
                        found = true;
                    }
                // When the document type has no such user field, the method throws instead of
                // updating silently with nothing set.
                if (!found)
                    throw new Exception("Field " + field + " missing on document type " + type);
                // A non-zero result from Update is a DI API error. Its code and text are thrown as
                // one message, as AddDocument does.
                if (document.Update() != 0)
                {
                    int code;
                    string text;
                    company.GetLastError(out code, out text);
                    throw new Exception(code + " - " + text);
                }
            }
            finally
            {
                // Only the document's COM wrapper is released. The company object stays with the
                // transaction cache.
                if (Marshal.IsComObject(document))
                    Marshal.FinalReleaseComObject(document);
            }
        }

        /// <summary>Adds the purchase order of the outsourced operation with the supplier for the quantity; its BxID.</summary>
        public string PurchaseOrderCreate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation,
            BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier, decimal quantity)
        {
            // Adds the purchase order through the shared path; only the object type differs from
            // the quotation.
            return OutsourcingDocumentCreate(dbParams, SAPbobsCOM.BoObjectTypes.oPurchaseOrders, prodOrder, operation, supplier, quantity);
        }

        /// <summary>Adds the purchase quotation of the outsourced operation with the supplier for the quantity; its BxID.</summary>
        public string PurchaseQuotationCreate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation,
            BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier, decimal quantity)
        {
            // Adds the quotation through the same path as the purchase order, with the quotation
            // object type.
            return OutsourcingDocumentCreate(dbParams, SAPbobsCOM.BoObjectTypes.oPurchaseQuotations, prodOrder, operation, supplier, quantity);
        }

        /// <summary>
        /// The quotation whose U_BXPBxID header field equals the given BxID. The matching rows are
        /// sorted by doc entry and the first is taken.
        /// </summary>
        public BxPPSDataSet.PurchaseQuotationsRow PurchaseQuotationGetByBxId(BxDBConnectionParams dbParams, string bxID)
        {
            BxPPSDataSet.PurchaseQuotationsDataTable table = new BxPPSDataSet.PurchaseQuotationsDataTable();
            // The column name is written as a literal bracketed name, not through a typed column
            // of the table.
            return First<BxPPSDataSet.PurchaseQuotationsRow>(Fill(dbParams, table, "[U_BXPBxID] = @0", Q(table.DocEntrySBOColumn), bxID));
        }

        /// <summary>
        /// Adds the text of the outsourcing to the purchase order's remarks: the operation, the
        /// quantity, the materials sent to the supplier and the products expected back.
        /// </summary>
        public void PurchaseOrderTextLinesCreate(BxDBConnectionParams dbParams, BxPPSDataSet.PurchaseOrdersRow purchaseOrder, BxPPSDataObjectSet.ProductionOrders_LinesObjectList materials,
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList products, string operationCode, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, decimal quantity, BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation)
        {
            // Writes the outsourcing text into the purchase order's remarks. The Comments field is
            // assigned, so what was there before is replaced.
            AddOutsourcingText(dbParams, SAPbobsCOM.BoObjectTypes.oPurchaseOrders, purchaseOrder.DocEntrySBO, materials, products, prodOrder, quantity, operation);
        }

        /// <summary>
        /// Writes the outsourcing text into the quotation's remarks, replacing the existing text,
        /// in the same way as for purchase orders.
        /// </summary>
        public void PurchaseQuotationTextLinesCreate(BxDBConnectionParams dbParams, BxPPSDataSet.PurchaseQuotationsRow quotation, BxPPSDataObjectSet.ProductionOrders_LinesObjectList materials,
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList products, string operationCode, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, decimal quantity, BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation)
        {
            AddOutsourcingText(dbParams, SAPbobsCOM.BoObjectTypes.oPurchaseQuotations, quotation.DocEntrySBO, materials, products, prodOrder, quantity, operation);
        }

        /// <summary>
        /// Builds one line of remarks and writes it to the document's Comments through the DI API.
        /// A document that cannot be loaded is skipped without error.
        /// </summary>
        private static void AddOutsourcingText(BxDBConnectionParams dbParams, SAPbobsCOM.BoObjectTypes type, int docEntry, BxPPSDataObjectSet.ProductionOrders_LinesObjectList materials,
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList products, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, decimal quantity, BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation)
        {
            // Example: operation OP10 "Paint", quantity 5, production order 1234; material M1 with
            // base quantity 2; product P1 with base quantity -1. This gives "OP10 Paint x 5
            // (1234); M1 10; -> P1 5". The "0.######" format shows up to six decimals without
            // trailing zeros, so 2.50 prints as 2.5. Math.Abs makes negative product base
            // quantities count as positive.
            string text = operation.OperationCode + " " + operation.OperationName + " x " + quantity.ToString("0.######") + " (" + prodOrder.DocumentNumberSBO + ")"
                + (materials.Count == 0 ? "" : "; " + string.Join(", ", materials.Select(m => m.ItemNoSBO + " " + (m.BaseQuantitySBO * quantity).ToString("0.######"))))
                + (products.Count == 0 ? "" : "; -> " + string.Join(", ", products.Select(p => p.ItemNoSBO + " " + (Math.Abs(p.BaseQuantitySBO) * quantity).ToString("0.######"))));
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            SAPbobsCOM.Documents document = (SAPbobsCOM.Documents)company.GetBusinessObject(type);
            try
            {
                if (!document.GetByKey(docEntry))
                    return;
                // The text is cut to 254 characters, the same limit AddDocument applies to
                // comments.
                document.Comments = text.Length > 254 ? text.Substring(0, 254) : text;
                // The result of Update is not checked here.
                document.Update();
            }
            finally
            {
                if (Marshal.IsComObject(document))
                    Marshal.FinalReleaseComObject(document);
            }
        }

        /// <summary>Stores the outsourcing extension of the purchase order: what of the operation is on order with the supplier.</summary>
        public void PurchaseOrderLineExtensionCreate(BxDBConnectionParams dbParams, BxPPSDataSet.PurchaseOrdersRow purchaseOrder, BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation, string supplierCode, decimal inventoryQuantity)
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable t = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            // The production order is looked up only for its document number and main product.
            // When it is not found, those two columns stay unset.
            BxPPSDataObjectSet.ProductionOrdersObjectRow order = ProdOrderGetByDocEntry(dbParams, operation.ProductionOrderDocEntry);
            BxPPSDataSet.PurchaseOrderLineExtensionRow row = t.NewPurchaseOrderLineExtensionRow();
            // a sequence number, as the quotation's: the two extensions' materials share one table under their codes
            row.Code = Manager.GetSequenceService().GetNextNumber();
            row.OperationCode = operation.OperationCode;
            row.ProductionOrderOperationLineID = operation.Code;
            row.ProductionOrderDocEntry = operation.ProductionOrderDocEntry;
            // The production order line with the operation's code supplies the production order
            // line number, if there is one.
            BxPPSDataSet.ProductionOrders_LinesRow operationLine = ProdOrderLineGetByObjEntry(dbParams, operation.Code);
            if (operationLine != null)
                row.ProductionOrderDocLine = operationLine.LineNumberSBO;
            if (order != null)
            {
                row.ProductionOrderDocNum = order.DocumentNumberSBO;
                row.MainProductCode = order.ItemNoSBO;
            }
            row.PurchaseOrderDocEntry = purchaseOrder.DocEntrySBO;
            row.PurchaseOrderDocNum = purchaseOrder.DocNumSBO;
            // The purchase order's BxID may be DB null, and the null is carried over as DBNull.
            // The column is set by name instead of through the typed property.
            row["PurchaseOrderID"] = purchaseOrder.IsNull("BxID") ? (object)DBNull.Value : purchaseOrder.BxID;
            row.Supplier = supplierCode;
            row.OutsourcingUoM = operation.OutsourcingUoM;
            // ItemsPerOutsourcingUoM, QuantityOnOrder and the other decimal columns are set by
            // name, as objects.
            row["ItemsPerOutsourcingUoM"] = operation.ItemsPerOutsourcingUnit;
            row["QuantityOnOrder"] = inventoryQuantity;
            // This converts the inventory quantity into outsourcing units. For example, 120 pieces
            // at 12 per unit gives 10. When the conversion factor is 0 or less, the inventory
            // quantity is stored unchanged instead of dividing by it.
            row["OutsourcingQuantityOnOrder"] = operation.ItemsPerOutsourcingUnit > 0 ? inventoryQuantity / operation.ItemsPerOutsourcingUnit : inventoryQuantity;
            // A new extension starts with nothing received. Goods receipts PO add to this amount
            // and goods returns take from it.
            row["QuantityReceived"] = 0m;
            t.AddPurchaseOrderLineExtensionRow(row);
            // The one new row is written with SaveAll from this method's own table.
            SaveAll(dbParams, t);
        }

        /// <summary>Stores the outsourcing extension of the purchase quotation.</summary>
        public void PurchaseQuotationLineExtensionCreate(BxDBConnectionParams dbParams, BxPPSDataSet.PurchaseQuotationsRow quotation, BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation, string supplierCode, decimal inventoryQuantity)
        {
            BxPPSDataSet.PurchaseQuotationLineExtensionDataTable t = new BxPPSDataSet.PurchaseQuotationLineExtensionDataTable();
            BxPPSDataSet.PurchaseQuotationLineExtensionRow row = t.NewPurchaseQuotationLineExtensionRow();
            // a sequence number, as the purchase order's: the two extensions' materials share one table under their codes
            row.Code = Manager.GetSequenceService().GetNextNumber();
            row.PurchaseQuotationDocEntry = quotation.DocEntrySBO;
            row.PurchaseQuotationDocNum = quotation.DocNumSBO;
            // Unlike the purchase order row, the quotation row may lack a BxID column altogether.
            // Both a missing column and a null value are stored as DBNull.
            row["PurchaseQuotationID"] = quotation.Table.Columns.Contains("BxID") && !quotation.IsNull("BxID") ? quotation["BxID"] : DBNull.Value;
            row.Supplier = supplierCode;
            row.ProductionOrderOperationLineID = operation.Code;
            row["QuantityQuoted"] = inventoryQuantity;
            // Same conversion as for the purchase order: the inventory quantity is divided by the
            // items per outsourcing unit when that factor is positive.
            row["OutsourcingQuantityQuoted"] = operation.ItemsPerOutsourcingUnit > 0 ? inventoryQuantity / operation.ItemsPerOutsourcingUnit : inventoryQuantity;
            // QuantityReceivedNoOrder collects what came on goods receipts PO beyond the open
            // purchase order quantities (see
            // PurchaseQuotationLineExtensionUpdateForGoodsReceiptPO).
            row["QuantityReceivedNoOrder"] = 0m;
            t.AddPurchaseQuotationLineExtensionRow(row);
            SaveAll(dbParams, t);
        }

        /// <summary>
        /// The quotation extension of the quotation's doc entry, first by code.
        /// </summary>
        public BxPPSDataSet.PurchaseQuotationLineExtensionRow PurchaseQuotationLineExtensionGetByPurchaseQuotationDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.PurchaseQuotationLineExtensionDataTable t = new BxPPSDataSet.PurchaseQuotationLineExtensionDataTable();
            return First<BxPPSDataSet.PurchaseQuotationLineExtensionRow>(Fill(dbParams, t, Q(t.PurchaseQuotationDocEntryColumn) + " = @0", Q(t.CodeColumn), docEntry));
        }

        /// <summary>
        /// The parameter is compared with ProductionOrderOperationLineID, which
        /// PurchaseQuotationLineExtensionCreate fills with the operation row's Code. Results are
        /// sorted by code.
        /// </summary>
        public BxPPSDataSet.PurchaseQuotationLineExtensionDataTable PurchaseQuotationLineExtensionsQueryByOperationBxId(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.PurchaseQuotationLineExtensionDataTable t = new BxPPSDataSet.PurchaseQuotationLineExtensionDataTable();
            return Fill(dbParams, t, Q(t.ProductionOrderOperationLineIDColumn) + " = @0", Q(t.CodeColumn), operationCode);
        }

        /// <summary>Stores the materials that go to the supplier with the purchase order: each line's base quantity times the quantity.</summary>
        public void PurchaseOrderLineMaterialsCreate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrders_LinesObjectList materials, string supplierCode, string operationCode,
            string extensionCode, decimal quantityDelivered, decimal quantity)
        {
            // One row per material line of the list. An empty list still reaches SaveAll, with a
            // table that has no rows.
            BxPPSDataSet.PurchaseOrderLineMaterialsDataTable t = new BxPPSDataSet.PurchaseOrderLineMaterialsDataTable();
            foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in materials)
            {
                BxPPSDataSet.PurchaseOrderLineMaterialsRow row = t.NewPurchaseOrderLineMaterialsRow();
                // Every row starts with TEMP_CODE as both its Code and its Name.
                row.Code = row.Name = TEMP_CODE;
                row.MaterialCode = line.ItemNoSBO;
                row.ProductionOrderMaterialLineID = line.BxID;
                row["ProductionOrderOperationID"] = operationCode;
                // The planned quantity is the material's base quantity per unit times the
                // operation quantity; for example, 2 × 5 = 10.
                row["QuantityPlanned"] = line.BaseQuantitySBO * quantity;
                // Every material row gets the same delivered quantity, the one passed in, not a
                // per-line value.
                row.QuantityDelivered = quantityDelivered;
                row["QuantityTransfered"] = 0m;
                row.RowType = line.RowType;
                // The link to the extension is set through the column found by name. This is what
                // the materials query filters on later.
                row[t.Columns["PurchaseOrderLineExtensionCode"]] = extensionCode;
                t.AddPurchaseOrderLineMaterialsRow(row);
            }
            SaveAll(dbParams, t);
        }

        /// <summary>The materials of the purchase order's outsourcing quotation (stored as its materials, see the purchase order ones).</summary>
        public void PurchaseQuotationLineMaterialsCreate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrders_LinesObjectList materials, string supplierCode, string operationCode,
            string extensionCode, decimal quantityDelivered, decimal quantity)
        {
            // Quotation materials go into the purchase order materials table under the quotation
            // extension's code. This is why both kinds of extension take their codes from one
            // sequence.
            PurchaseOrderLineMaterialsCreate(dbParams, materials, supplierCode, operationCode, extensionCode, quantityDelivered, quantity);
        }

        /// <summary>Stores the products that come back from the supplier: each line's base quantity times the quantity (the main product: the quantity).</summary>
        public void PurchaseOrderLineProductsCreate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrders_LinesObjectList products, string supplierCode, string operationCode,
            BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, string extensionCode, decimal quantityReceived, decimal quantity)
        {
            // One row per product line, linked to the extension code like the materials.
            BxPPSDataSet.PurchaseOrderLineProductsDataTable t = new BxPPSDataSet.PurchaseOrderLineProductsDataTable();
            foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in products)
            {
                BxPPSDataSet.PurchaseOrderLineProductsRow row = t.NewPurchaseOrderLineProductsRow();
                // The Code column is set by name. Unlike the material rows, no Name is set.
                row[t.Columns["Code"]] = TEMP_CODE;
                row.ProductCode = line.ItemNoSBO;
                row["ProductionOrderProductLineID"] = line.BxID;
                // Every product row is stored as a subassembly, whatever the production order line
                // is.
                row.ProductType = BxPPSDataSet.VVProductTypeEnum.Subassembly;
                row["QuantityReceived"] = quantityReceived;
                // The quantity to receive is the absolute base quantity times the operation
                // quantity, so negative product base quantities become positive. For example, -1 ×
                // 5 = 5.
                row["QuantityToReceive"] = Math.Abs(line.BaseQuantitySBO) * quantity;
                row[t.Columns["PurchaseOrderLineExtensionCode"]] = extensionCode;
                t.AddPurchaseOrderLineProductsRow(row);
            }
            SaveAll(dbParams, t);
        }

        public void PurchaseQuotationLineProductsCreate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrders_LinesObjectList products, string supplierCode, string operationCode,
            BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, string extensionCode, decimal quantityReceived, decimal quantity)
        {
            // Quotation products share the purchase order products table and are told apart only
            // by the extension code.
            PurchaseOrderLineProductsCreate(dbParams, products, supplierCode, operationCode, prodOrder, extensionCode, quantityReceived, quantity);
        }

        /// <summary>The materials of the purchase order's extension with their item names; with <paramref name="withWarehouses"/> their items' warehouses too.</summary>
        public BxPPSDataSet.PurchaseOrderLineMaterialsDataTable PurchaseOrderLineMaterialsQueryByPurchaseOrderLineExtensionCode(BxDBConnectionParams dbParams, string extensionCode, bool withWarehouses)
        {
            // Reads the extension's material rows by code and adds the display values the grids
            // show.
            BxPPSDataSet.PurchaseOrderLineMaterialsDataTable t = new BxPPSDataSet.PurchaseOrderLineMaterialsDataTable();
            Fill(dbParams, t, Q(t.Columns["PurchaseOrderLineExtensionCode"]) + " = @0", Q(t.CodeColumn), extensionCode);
            foreach (BxPPSDataSet.PurchaseOrderLineMaterialsRow row in t)
            {
                // The quantity still to transfer is planned minus transferred, never below 0. For
                // example, planned 10 and transferred 4 gives 6; planned 10 and transferred 12
                // gives 0.
                row["QuantityToTransferTrans"] = Math.Max(0m, Dec(row, "QuantityPlanned") - Dec(row, "QuantityTransfered"));
                // One item lookup per material row, for the item name and, when asked, the item's
                // default warehouse.
                BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, row.MaterialCode);
                if (item != null)
                {
                    row.MaterialNameTrans = item.ItemNameSBO;
                    if (withWarehouses)
                        row.WarehouseTrans = item.IsNull("DefaultWarehouseSBO") ? "" : item.DefaultWarehouseSBO;
                }
            }
            // The display values are set on rows that have just been filled. AcceptChanges brings
            // the rows back to the Unchanged state.
            t.AcceptChanges();
            return t;
        }

        public BxPPSDataSet.PurchaseOrderLineProductsDataTable PurchaseOrderLineProductsQueryByPurchaseOrderLineExtensionCode(BxDBConnectionParams dbParams, string extensionCode)
        {
            BxPPSDataSet.PurchaseOrderLineProductsDataTable t = new BxPPSDataSet.PurchaseOrderLineProductsDataTable();
            // The products are read without a sort order. The default warehouse is always filled
            // here, unlike for materials.
            Fill(dbParams, t, Q(t.Columns["PurchaseOrderLineExtensionCode"]) + " = @0", null, extensionCode);
            foreach (BxPPSDataSet.PurchaseOrderLineProductsRow row in t)
            {
                BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, row.ProductCode);
                if (item != null)
                {
                    row.ProductNameTrans = item.ItemNameSBO;
                    row.WarehouseTrans = item.IsNull("DefaultWarehouseSBO") ? "" : item.DefaultWarehouseSBO;
                }
            }
            // As for the materials, the rows are set back to Unchanged after the display columns
            // are filled.
            t.AcceptChanges();
            return t;
        }

        /// <summary>The product row of the extension for the production order line, or null.</summary>
        public BxPPSDataSet.PurchaseOrderLineProductsRow PurchaseOrderLineProductsGetByPurchaseOrderLineExtensionCodeAndProductBxID(BxDBConnectionParams dbParams, string extensionCode, string productBxID)
        {
            BxPPSDataSet.PurchaseOrderLineProductsDataTable t = new BxPPSDataSet.PurchaseOrderLineProductsDataTable();
            // Both conditions must hold: the extension code and the production order product
            // line's BxID.
            return First<BxPPSDataSet.PurchaseOrderLineProductsRow>(Fill(dbParams, t, And(Q(t.Columns["PurchaseOrderLineExtensionCode"]) + " = @0", Q(t.ProductionOrderProductLineIDColumn) + " = @1"), null, extensionCode, productBxID));
        }

        /// <summary>Adds the quantity of the operation received back from the supplier to the extension.</summary>
        public void PurchaseOrderLineExtensionUpdateQuantityReceived(BxDBConnectionParams dbParams, string extensionCode, decimal operationQuantity)
        {
            // The read and the save run inside one transaction, so the addition works on the
            // stored value read in that same transaction.
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable t = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            InTransaction(dbParams, tx =>
            {
                // When no extension has the code, the transaction closes without any change.
                BxPPSDataSet.PurchaseOrderLineExtensionRow row = First<BxPPSDataSet.PurchaseOrderLineExtensionRow>(Fill(tx, t, Q(t.CodeColumn) + " = @0", null, extensionCode));
                if (row == null)
                    return;
                // The received quantity is added to what is stored; a null value counts as 0.
                row["QuantityReceived"] = Dec(row, "QuantityReceived") + operationQuantity;
                Save(tx, t);
            });
        }

        /// <summary>
        /// The outsourcing extensions of the purchase orders not closed or cancelled, with the
        /// supplier's, operation's and main product's names, the purchase order's dates and state,
        /// and the production order's due date.
        /// </summary>
        public BxPPSDataSet.PurchaseOrderLineExtensionDataTable PurchaseOrderLineExtensionQueryOutsourcedManufacturingOverview(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable t = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            // Only extensions whose purchase order (OPOR) is neither cancelled nor has DocStatus
            // 'C'. They are sorted by purchase order and then by code.
            Fill(dbParams, t, Q(t.PurchaseOrderDocEntryColumn) + " IN (SELECT [DocEntry] FROM [OPOR] WHERE [CANCELED] <> 'Y' AND [DocStatus] <> 'C')",
                Q(t.PurchaseOrderDocEntryColumn) + ", " + Q(t.CodeColumn));
            foreach (BxPPSDataSet.PurchaseOrderLineExtensionRow row in t)
                PurchaseOrderLineExtensionFillNames(dbParams, row);
            t.AcceptChanges();
            return t;
        }

        /// <summary>The names and dates the extension shows: of the supplier and purchase order, the production order, the operation and the main product.</summary>
        private void PurchaseOrderLineExtensionFillNames(BxDBConnectionParams dbParams, BxPPSDataSet.PurchaseOrderLineExtensionRow row)
        {
            // Each part is filled only when its lookup finds a row, so missing documents leave
            // their display columns empty.
            BxPPSDataSet.PurchaseOrdersRow po = PurchaseOrderGetByDocEntry(dbParams, row.PurchaseOrderDocEntry);
            if (po != null)
            {
                row.PurchaseOrderDocDateTrans = po.DocDateSBO;
                row.PurchaseOrderDueDateTrans = po.DocDueDateSBO;
                row.SupplierNameTrans = po.CardNameSBO;
            }
            BxPPSDataObjectSet.ProductionOrdersObjectRow order = ProdOrderGetByDocEntry(dbParams, row.ProductionOrderDocEntry);
            if (order != null)
            {
                row.ProductionOrderDueDateTrans = order.DueDateSBO;
                // The main product quantity shown is the production order's planned quantity.
                row.MainProductQuantityTrans = order.PlannedQuantitySBO;
            }
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = ProdOrderOperationGetByCode(dbParams, row.ProductionOrderOperationLineID);
            if (operation != null)
            {
                row.OperationNameTrans = operation.OperationName;
                row.OperationDueDateTrans = operation.EndDate;
                row.OperationDueTimeTrans = operation.EndTime;
                // The operation quantity and the planned quantity both show the operation's
                // PlannedQuantity.
                row.OperationQuantityTrans = operation.PlannedQuantity;
                row.InHouseQuantityTrans = operation.InHouseQuantity;
                row.PlannedQuantityTrans = operation.PlannedQuantity;
            }
            BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, row.MainProductCode);
            if (item != null)
                row.MainProductNameTrans = item.ItemNameSBO;
        }

        /// <summary>
        /// For a purchase order added in the client: an outsourcing extension for each of its lines
        /// whose item is an outsourced operation of an open production order without one yet (the
        /// operation of the earliest order).
        /// </summary>
        public void PurchaseOrderLineExtensionCreateForPO(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.PurchaseOrdersRow po = PurchaseOrderGetByDocEntry(dbParams, docEntry);
            // Nothing is done when the purchase order is not found, or when an extension is
            // already found for it. Running this again for the same purchase order therefore adds
            // nothing new.
            if (po == null || PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(dbParams, docEntry) != null)
                return;
            BxPPSDataSet.PurchaseOrders_LinesDataTable lines = new BxPPSDataSet.PurchaseOrders_LinesDataTable();
            // The purchase order lines are read by raw column names and sorted by line number.
            Fill(dbParams, lines, "[DocEntry] = @0", "[LineNum]", docEntry);
            BxPPSDataSet.ProductionOrderOperationDataTable ops = new BxPPSDataSet.ProductionOrderOperationDataTable();
            // The shared data set's production orders table is used only for its column and table
            // names in the subquery.
            BxPPSDataSet.ProductionOrdersDataTable orders = BxPPSDataSet.Me.ProductionOrders;
            foreach (DataRow line in lines.Rows)
            {
                string itemCode = Convert.ToString(line["ItemCodeSBO"]);
                // The same operations table is reused for every line, so it is cleared first to
                // keep earlier lines' operations out.
                ops.Clear();
                // The operation's code must equal the line's item code, the operation must be
                // outsourced, and its production order must be planned or released. The rows are
                // sorted by the operation's end date, so the earliest one comes first.
                Fill(dbParams, ops, And(Q(ops.OperationCodeColumn) + " = @0", Q(ops.IsOutsourcedColumn) + " = 'Y'", Q(ops.ProductionOrderDocEntryColumn) + " IN (SELECT " + Q(orders.AbsoluteEntrySBOColumn)
                    + " FROM " + Q(orders) + " WHERE " + Q(orders.ProductionOrderStatusSBOColumn) + " IN (@1))"), Q(ops.EndDateColumn), itemCode,
                    new[] { BxPPSDataSet.VVProductionOrderStatusEnum.Planned, BxPPSDataSet.VVProductionOrderStatusEnum.Released }.Select(StatusCode).ToList());
                BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
                operations.LoadFromDataTableWithAllProperties(ops);
                // The first operation in end-date order for which no purchase order extension is
                // found yet. A line whose operations all have one is skipped.
                BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = operations.FirstOrDefault(o => PurchaseOrderLineExtensionsQueryByOperationBxId(dbParams, o.Code).Count == 0);
                if (operation == null)
                    continue;
                // The line's quantity becomes the inventory quantity on order. The purchase
                // order's supplier is used as the extension's supplier.
                PurchaseOrderLineExtensionCreate(dbParams, po, operation, po.CardCodeSBO, Dec(line, "QuantitySBO"));
                // The new extension's code is read back by querying the operation's extensions and
                // taking the first row. The materials and products below are linked to it.
                string extensionCode = PurchaseOrderLineExtensionsQueryByOperationBxId(dbParams, operation.Code)[0].Code;
                // Materials and products start with nothing delivered or received, and are scaled
                // by the purchase order line's quantity.
                PurchaseOrderLineMaterialsCreate(dbParams, MaterialsGetAllRequiredForProdOrderOperation(dbParams, operation.Code), po.CardCodeSBO, operation.Code, extensionCode, 0m, Dec(line, "QuantitySBO"));
                PurchaseOrderLineProductsCreate(dbParams, ProdOrderProductLinesQueryForOperationCode(dbParams, operation.Code), po.CardCodeSBO, operation.Code, null, extensionCode, 0m, Dec(line, "QuantitySBO"));
            }
        }

        /// <summary>
        /// After a goods receipt PO: its quantities are added as received to the supplier's open
        /// outsourcing extensions of the received operations (oldest purchase order first).
        /// </summary>
        public void PurchaseOrderLineExtensionUpdateForGoodsReceiptPO(BxDBConnectionParams dbParams, int receiptDocEntry)
        {
            // Each item code of the receipt comes once, with its quantities summed over all lines
            // of that item.
            foreach (KeyValuePair<string, decimal> received in ReceivedQuantities(dbParams, "OPDN", "PDN1", receiptDocEntry))
            {
                // A new table for each item, so the save below covers only that item's extensions.
                BxPPSDataSet.PurchaseOrderLineExtensionDataTable t = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
                decimal left = received.Value;
                InTransaction(dbParams, tx =>
                {
                    // The receipt's supplier is read inside the same transaction. Extensions are
                    // matched on operation code and supplier and sorted by purchase order doc
                    // entry, oldest first.
                    Fill(tx, t, And(Q(t.OperationCodeColumn) + " = @0", Q(t.SupplierColumn) + " = @1"), Q(t.PurchaseOrderDocEntryColumn), received.Key, ReceiptSupplier(tx, "OPDN", receiptDocEntry));
                    foreach (BxPPSDataSet.PurchaseOrderLineExtensionRow row in t)
                    {
                        // The open quantity is on order minus received, never below 0, so
                        // over-received extensions take nothing.
                        decimal open = Math.Max(0m, Dec(row, "QuantityOnOrder") - Dec(row, "QuantityReceived"));
                        // Example: 10 received; extension A is open 4 and B is open 8. A takes 4
                        // and B takes 6, leaving 0. Whatever is left after the last extension is
                        // not booked anywhere.
                        decimal taken = Math.Min(open, left);
                        row["QuantityReceived"] = Dec(row, "QuantityReceived") + taken;
                        left -= taken;
                    }
                    Save(tx, t);
                });
            }
        }

        /// <summary>After a goods receipt PO: what of a quoted operation came without a purchase order is added to the quotation's extension.</summary>
        public void PurchaseQuotationLineExtensionUpdateForGoodsReceiptPO(BxDBConnectionParams dbParams, int receiptDocEntry)
        {
            foreach (KeyValuePair<string, decimal> received in ReceivedQuantities(dbParams, "OPDN", "PDN1", receiptDocEntry))
            {
                // The open quantity is summed over all purchase order extensions of the operation,
                // from every supplier.
                decimal onOrder = 0m;
                BxPPSDataSet.PurchaseOrderLineExtensionDataTable orders = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
                // These amounts are read as they are stored now. The result therefore depends on
                // whether the purchase order extensions were already updated for this receipt.
                Fill(dbParams, orders, Q(orders.OperationCodeColumn) + " = @0", null, received.Key);
                foreach (BxPPSDataSet.PurchaseOrderLineExtensionRow row in orders)
                    onOrder += Math.Max(0m, Dec(row, "QuantityOnOrder") - Dec(row, "QuantityReceived"));
                // Example: 10 received against 7 still open on purchase orders gives 3 received
                // without an order. When nothing is left over, this item is skipped.
                decimal withoutOrder = received.Value - onOrder;
                if (withoutOrder <= 0)
                    continue;
                BxPPSDataSet.PurchaseQuotationLineExtensionDataTable t = new BxPPSDataSet.PurchaseQuotationLineExtensionDataTable();
                // The shared data set's operations table supplies only the names for the subquery.
                BxPPSDataSet.ProductionOrderOperationDataTable ops = BxPPSDataSet.Me.ProductionOrderOperation;
                InTransaction(dbParams, tx =>
                {
                    // These are quotation extensions whose operation line carries the operation
                    // code and whose supplier is the receipt's supplier. They are sorted by
                    // quotation doc entry.
                    Fill(tx, t, And(Q(t.ProductionOrderOperationLineIDColumn) + " IN (SELECT " + Q(ops.CodeColumn) + " FROM " + Q(ops) + " WHERE " + Q(ops.OperationCodeColumn) + " = @0)",
                        Q(t.SupplierColumn) + " = @1"), Q(t.PurchaseQuotationDocEntryColumn), received.Key, ReceiptSupplier(tx, "OPDN", receiptDocEntry));
                    // Only the first quotation extension gets the amount. When there is none,
                    // nothing is saved.
                    BxPPSDataSet.PurchaseQuotationLineExtensionRow row = t.Cast<BxPPSDataSet.PurchaseQuotationLineExtensionRow>().FirstOrDefault();
                    if (row != null)
                    {
                        row["QuantityReceivedNoOrder"] = Dec(row, "QuantityReceivedNoOrder") + withoutOrder;
                        Save(tx, t);
                    }
                });
            }
        }

        /// <summary>
        /// After a goods return to a supplier: the returned quantities are taken off what the
        /// supplier's outsourcing extensions of the returned operations have received (newest first).
        /// </summary>
        public void OutsourcingDataUpdateForGoodsReturn(BxDBConnectionParams dbParams, int returnDocEntry)
        {
            // Counts tables named RPD1 in the current schema. Only when the count comes back as a
            // long equal to 0 is the return skipped; any other result type lets the update go
            // ahead.
            if (Scalar(dbParams, "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'RPD1'") is long count && count == 0)
                return;
            // Each returned item comes once, with its total quantity, read from the return's line
            // table.
            foreach (KeyValuePair<string, decimal> returned in ReceivedQuantities(dbParams, "ORPD", "RPD1", returnDocEntry))
            {
                BxPPSDataSet.PurchaseOrderLineExtensionDataTable t = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
                decimal left = returned.Value;
                InTransaction(dbParams, tx =>
                {
                    // Sorted newest purchase order first, so returns are taken from the latest
                    // receipts first.
                    Fill(tx, t, And(Q(t.OperationCodeColumn) + " = @0", Q(t.SupplierColumn) + " = @1"), Q(t.PurchaseOrderDocEntryColumn) + " DESC", returned.Key, ReceiptSupplier(tx, "ORPD", returnDocEntry));
                    foreach (BxPPSDataSet.PurchaseOrderLineExtensionRow row in t)
                    {
                        // Example: 5 returned; C has 3 received and B has 6. C goes to 0, leaving
                        // 2, and B goes to 4. Received quantities never go below 0.
                        decimal taken = Math.Min(Dec(row, "QuantityReceived"), left);
                        row["QuantityReceived"] = Dec(row, "QuantityReceived") - taken;
                        left -= taken;
                    }
                    Save(tx, t);
                });
            }
        }

        /// <summary>The quantities of a document's lines by item.</summary>
        private IEnumerable<KeyValuePair<string, decimal>> ReceivedQuantities(BxDBConnectionParams dbParams, string headTable, string lineTable, int docEntry)
        {
            // A read-only transaction that ends with the using block. ToList makes the pairs
            // inside the block.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // Bind turns the @0 placeholder into an entry of the parameter dictionary. The
                // table name is put into the text directly.
                string sql = Bind("SELECT [ItemCode], SUM([Quantity]) FROM [" + lineTable + "] WHERE [DocEntry] = @0 GROUP BY [ItemCode]", new object[] { docEntry }, parameters);
                return tx.Query(sql, Pairs(parameters)).Rows.Cast<DataRow>().Select(r => new KeyValuePair<string, decimal>(Convert.ToString(r[0]), Convert.ToDecimal(r[1]))).ToList();
            }
        }

        private static string ReceiptSupplier(BxIADONETTransaction tx, string headTable, int docEntry)
        {
            // Convert.ToString turns a null or DBNull result into an empty text, which then
            // matches no supplier.
            return Convert.ToString(Scalar(tx, "SELECT [CardCode] FROM [" + headTable + "] WHERE [DocEntry] = @0", docEntry));
        }

        /// <summary>The goods receipts PO of the production order's outsourced operations (by supplier and operation item), their doc entries.</summary>
        public List<int> GoodsReceiptPODocEntriesByProductionOrderDocEntry(BxDBConnectionParams dbParams, int prodOrderDocEntry)
        {
            // The production order's purchase order extensions. Only those with something received
            // are searched for receipts.
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable t = PurchaseOrderLineExtensionsGetByProductionOrderDocEntry(dbParams, prodOrderDocEntry);
            List<int> result = new List<int>();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                foreach (BxPPSDataSet.PurchaseOrderLineExtensionRow row in t.Cast<BxPPSDataSet.PurchaseOrderLineExtensionRow>().Where(r => Dec(r, "QuantityReceived") > 0))
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    // Receipts are matched by supplier and operation item only, not cancelled. Any
                    // receipt of that item from that supplier is therefore returned.
                    string sql = Bind("SELECT DISTINCT h.[DocEntry] FROM [OPDN] h JOIN [PDN1] l ON l.[DocEntry] = h.[DocEntry] WHERE h.[CardCode] = @0 AND l.[ItemCode] = @1 AND h.[CANCELED] <> 'Y'",
                        new object[] { row.Supplier, row.OperationCode }, parameters);
                    result.AddRange(tx.Query(sql, Pairs(parameters)).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));
                }
            // Several extensions can find the same receipt, so the doc entries are made distinct
            // before returning.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// The purchase orders not cancelled of the WHERE text (may be empty), of the supplier and
        /// series when given, by series and/or doc entry in the order asked for.
        /// </summary>
        public BxPPSDataSet.PurchaseOrdersDataTable PurchaseOrdersQueryNonCanceled(BxDBConnectionParams dbParams, string whereClause, bool orderBySeriesDescending, bool byDocEntryDescending, string cardCode, int series)
        {
            BxPPSDataSet.PurchaseOrdersDataTable t = new BxPPSDataSet.PurchaseOrdersDataTable();
            // The caller's WHERE text is added as given. The card code (@0) and the series (@1)
            // are passed in every case but appear in the text only when a card code is given or
            // the series is positive. The series is sorted before the doc entry, each in the
            // direction asked for.
            return Fill(dbParams, t, And(Q(t.CancelledSBOColumn) + " <> 'Y'", whereClause, string.IsNullOrEmpty(cardCode) ? null : Q(t.CardCodeSBOColumn) + " = @0",
                series > 0 ? Q(t.SeriesSBOColumn) + " = @1" : null),
                Q(t.SeriesSBOColumn) + (orderBySeriesDescending ? " DESC" : "") + ", " + Q(t.DocEntrySBOColumn) + (byDocEntryDescending ? " DESC" : ""), cardCode, series);
        }

        #endregion
    }
}
