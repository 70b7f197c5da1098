// Stand-in for the SAP Business One client program: its standard menus and the system forms the
// add-on extends, each with just the items, data sources and matrix columns the add-on looks up.
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using SAPbouiCOM.Host;

namespace SAPBusinessOne
{
    public partial class StandardForms
    {
        private readonly ApplicationHost myApp;

        /// <summary>Menu entry opening a system form: menu UID -> form type.</summary>
        public static readonly Dictionary<string, string> MenuForms = new Dictionary<string, string>
        {
            { "2049", "149" }, { "2050", "139" }, { "2305", "142" }, { "3073", "150" },
            { "4353", "672" }, { "4369", "65211" }, { "4368", "65215" }, { "4370", "65200" }, { "4371", "540010007" }, { "2306", "143" }, { "2307", "182" }, { "3590", "60100" }, { "4372", "65214" }
        };

        /// <summary>Form type of a business object's form (Application.OpenForm).</summary>
        public static readonly Dictionary<BoFormObjectEnum, string> ObjectForms = new Dictionary<BoFormObjectEnum, string>
        {
            { BoFormObjectEnum.fo_ProductionOrder, "65211" }, { BoFormObjectEnum.fo_Order, "139" }, { BoFormObjectEnum.fo_PurchaseOrder, "142" },
            { BoFormObjectEnum.fo_ProductTree, "672" }, { BoFormObjectEnum.fo_Items, "150" }
        };

        /// <summary>The record behind a form type: header table and key, lines table and key, ObjectKey XML tags.</summary>
        private static readonly Dictionary<string, string[]> theRecords = new Dictionary<string, string[]>
        {
            { "65211", new[] { "OWOR", "DocEntry", "WOR1", "DocEntry", "ProductionOrderParams", "AbsoluteEntry" } },
            { "672", new[] { "OITT", "Code", "ITT1", "Father", "ProductTreeParams", "TreeCode" } },
            { "150", new[] { "OITM", "ItemCode", null, null, "ItemParams", "ItemCode" } },
            { "139", new[] { "ORDR", "DocEntry", "RDR1", "DocEntry", "DocumentParams", "DocEntry" } },
            { "149", new[] { "OQUT", "DocEntry", "QUT1", "DocEntry", "DocumentParams", "DocEntry" } },
            { "142", new[] { "OPOR", "DocEntry", "POR1", "DocEntry", "DocumentParams", "DocEntry" } },
            { "143", new[] { "OPDN", "DocEntry", "PDN1", "DocEntry", "DocumentParams", "DocEntry" } },
            { "182", new[] { "ORPD", "DocEntry", "RPD1", "DocEntry", "DocumentParams", "DocEntry" } },
            { "65214", new[] { "OIGN", "DocEntry", "IGN1", "DocEntry", "DocumentParams", "DocEntry" } },
            { "60100", new[] { "OHEM", "empID", null, null, "EmployeeInfoParams", "EmployeeID" } }
        };

        /// <summary>The DI API object of a document form.</summary>
        private static readonly Dictionary<string, SAPbobsCOM.BoObjectTypes> theDocuments = new Dictionary<string, SAPbobsCOM.BoObjectTypes>
        {
            { "139", SAPbobsCOM.BoObjectTypes.oOrders }, { "149", SAPbobsCOM.BoObjectTypes.oQuotations }, { "142", SAPbobsCOM.BoObjectTypes.oPurchaseOrders },
            { "143", SAPbobsCOM.BoObjectTypes.oPurchaseDeliveryNotes }, { "182", SAPbobsCOM.BoObjectTypes.oPurchaseReturns }, { "65214", SAPbobsCOM.BoObjectTypes.oInventoryGenEntry }
        };

        public static string ObjectKeyXml(string formType, string key)
        {
            string[] r = theRecords[formType];
            return "<?xml version=\"1.0\" encoding=\"UTF-16\" ?><" + r[4] + "><" + r[5] + ">" + System.Security.SecurityElement.Escape(key) + "</" + r[5] + "></" + r[4] + ">";
        }

        /// <summary>Opens a business object's form showing one record (et_FORM_DATA_LOAD to the add-ons).</summary>
        public Form OpenRecord(BoFormObjectEnum type, string key)
        {
            string formType;
            if (!ObjectForms.TryGetValue(type, out formType)) formType = ((int)type).ToString();
            FormHost f = Open(formType);
            if (f == null || string.IsNullOrEmpty(key) || !theRecords.ContainsKey(formType)) return f;
            LoadRecord(f, key);
            return f;
        }

        /// <summary>Find mode, button "1": the first record whose header matches the values typed into the form's bound fields is loaded.</summary>
        public void FindRecord(FormHost f)
        {
            string[] r;
            if (!theRecords.TryGetValue(f.TypeEx, out r)) return;
            var head = (DBDataSourceHost)f.DataSources.DBDataSources.Item(r[0]);
            var conditions = new ConditionsHost();
            foreach (ItemHost it in f.ItemsHost.List.ToArray())
            {
                if (!(it.Specific is SpecificBase sb) || !sb.Bind.DataBound || sb.Bind.TableName != r[0] || sb.RawValue == "") continue;
                // Find mode here joins the filled bound fields only by equality on their raw
                // values, so each must match exactly; the client also accepts wildcards such as *
                // in find mode, which this stub does not.
                Condition c = conditions.Count == 0 ? conditions.Add() : AndNext(conditions);
                c.Alias = sb.Bind.Alias;
                c.Operation = BoConditionOperation.co_EQUAL;
                c.CondVal = sb.RawValue;
            }
            head.Query(conditions);
            if (head.Size == 0)
            {
                head.InsertRecord(0);
                myApp.StatusBar.SetText("No matching records found", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return;
            }
            // Only the first matching header record is loaded in this stub; the client opens a
            // list of the matching records for the user to choose from when more than one matches.
            LoadRecord(f, head.GetValue(r[1], 0));
        }

        private static Condition AndNext(Conditions conditions)
        {
            conditions.Item(conditions.Count - 1).Relationship = BoConditionRelationship.cr_AND;
            return conditions.Add();
        }

        /// <summary>Shows a record in a system form: et_FORM_DATA_LOAD before and after, OK mode.</summary>
        private void LoadRecord(FormHost f, string key)
        {
            string formType = f.TypeEx;
            string[] r = theRecords[formType];
            string xml = ObjectKeyXml(formType, key);
            if (!f.RaiseData(BoEventTypes.et_FORM_DATA_LOAD, true, xml)) return;
            Query(f, r[0], r[1], key);
            if (((DBDataSourceHost)f.DataSources.DBDataSources.Item(r[0])).Size == 0)
                throw new System.Runtime.InteropServices.COMException("No matching records found [" + r[0] + " " + key + "]", -2028);
            if (formType == "150") Query(f, "OITW", "ItemCode", key);
            if (r[2] != null)
            {
                Query(f, r[2], r[3], key);
                foreach (ItemHost it in f.ItemsHost.List.ToArray())
                    if (it.Specific is MatrixHost m) { m.LoadFromDataSource(); if (formType == "672") { for (int row = 1; row <= m.RowCount; row++) ShowUnit(m, row); m.AddRow(1); } }
            }
            f.Mode = BoFormMode.fm_OK_MODE;
            f.RaiseData(BoEventTypes.et_FORM_DATA_LOAD, false, xml);
        }

        /// <summary>A BoM row's unit column (45) shows its item's inventory unit.</summary>
        private void ShowUnit(MatrixHost m, int row)
        {
            System.Data.DataTable t = myApp.QueryRunner("SELECT InvntryUom FROM OITM WHERE ItemCode = @c", new Dictionary<string, object> { { "@c", ((EditText)m.GetCellSpecific("1", row)).Value } });
            m.SetCellWithoutValidation(row, "45", t.Rows.Count > 0 ? Convert.ToString(t.Rows[0][0]) : "");
        }

        private static void Query(FormHost f, string table, string keyColumn, string key)
        {
            var conditions = new ConditionsHost();
            Condition c = conditions.Add();
            c.Alias = keyColumn;
            c.Operation = BoConditionOperation.co_EQUAL;
            c.CondVal = key;
            f.DataSources.DBDataSources.Item(table).Query(conditions);
        }

        /// <summary>Stores a new production order (65211), BoM (672) or document (139, 149, 142, 143, 182, 65214) from its form through the DI API; returns the ObjectKey XML.</summary>
        public string AddData(FormHost f)
        {
            if (theDocuments.ContainsKey(f.TypeEx)) return WriteDocument(f, false);
            if (f.TypeEx == "672") return WriteProductTree(f, false);
            if (f.TypeEx == "60100") return WriteEmployee(f, false);
            if (f.TypeEx == "150") return WriteItem(f, false);
            if (f.TypeEx != "65211") return "";
            return WriteProductionOrder(f, false);
        }

        /// <summary>Stores the changes of the record shown (update mode, button "1") through the DI API; returns the ObjectKey XML.</summary>
        public string UpdateData(FormHost f)
        {
            if (theDocuments.ContainsKey(f.TypeEx)) return WriteDocument(f, true);
            if (f.TypeEx == "672") return WriteProductTree(f, true);
            if (f.TypeEx == "60100") return WriteEmployee(f, true);
            if (f.TypeEx == "150") return WriteItem(f, true);
            if (f.TypeEx != "65211") return "";
            return WriteProductionOrder(f, true);
        }

        private string WriteProductionOrder(FormHost f, bool update)
        {
            var head = (DBDataSourceHost)f.DataSources.DBDataSources.Item("OWOR");
            var matrix = (MatrixHost)f.ItemsHost.Get("37").Specific;
            matrix.FlushToDataSource();
            var lines = (DBDataSourceHost)f.DataSources.DBDataSources.Item("WOR1");
            var company = (SAPbobsCOM.Company)myApp.DICompanyFactory();
            try
            {
                var order = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                if (update && !order.GetByKey(int.Parse(head.GetValue("DocEntry", 0)))) throw new Exception(company.GetLastErrorDescription());
                // Only item, series, planned quantity, due date, warehouse, remarks, status, type,
                // the component lines' listed fields and user fields reach the DI object here; the
                // client stores every field of the production order form.
                order.ItemNo = head.GetValue("ItemCode", 0);
                if (head.GetValue("Series", 0) != "") order.Series = int.Parse(head.GetValue("Series", 0));
                order.PlannedQuantity = Num(head.GetValue("PlannedQty", 0));
                string due = head.GetValue("DueDate", 0);
                if (due != "") order.DueDate = DateTime.ParseExact(due, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                if (head.GetValue("Warehouse", 0) != "") order.Warehouse = head.GetValue("Warehouse", 0);
                if (head.GetValue("Comments", 0) != "") order.Remarks = head.GetValue("Comments", 0);
                string status = head.GetValue("Status", 0);
                if (status != "") order.ProductionOrderStatus = (SAPbobsCOM.BoProductionOrderStatusEnum)"PRLC".IndexOf(status);
                if (head.GetValue("Type", 0) != "") order.ProductionOrderType = (SAPbobsCOM.BoProductionOrderTypeEnum)"SPD".IndexOf(head.GetValue("Type", 0));
                int n = 0;
                for (int i = 0; i < lines.Size; i++)
                {
                    if (lines.GetValue("ItemCode", i) == "") continue;
                    NextLine(order.Lines, n++);
                    order.Lines.ItemNo = lines.GetValue("ItemCode", i);
                    if (lines.GetValue("ItemType", i) != "") order.Lines.ItemType = (SAPbobsCOM.ProductionItemType)int.Parse(lines.GetValue("ItemType", i));
                    order.Lines.PlannedQuantity = Num(lines.GetValue("PlannedQty", i));
                    if (lines.GetValue("BaseQty", i) != "") order.Lines.BaseQuantity = Num(lines.GetValue("BaseQty", i));
                    if (lines.GetValue("wareHouse", i) != "") order.Lines.Warehouse = lines.GetValue("wareHouse", i);
                    if (lines.GetValue("IssueType", i) != "") order.Lines.ProductionOrderIssueType = lines.GetValue("IssueType", i) == "B" ? SAPbobsCOM.BoIssueMethod.im_Backflush : SAPbobsCOM.BoIssueMethod.im_Manual;
                    CopyUserFields(lines, i, order.Lines.UserFields);
                }
                for (; n < order.Lines.Count; n++) { order.Lines.SetCurrentLine(n); order.Lines.ItemNo = ""; }
                CopyUserFields(head, 0, order.UserFields);
                if ((update ? order.Update() : order.Add()) != 0) throw new Exception(company.GetLastErrorDescription());
                return ObjectKeyXml("65211", update ? head.GetValue("DocEntry", 0) : company.GetNewObjectKey());
            }
            finally { company.Disconnect(); }
        }

        /// <summary>A document (header and matrix 38 lines; a receipt from production: matrix 13, lines on their production order) added or updated through the DI API.</summary>
        private string WriteDocument(FormHost f, bool update)
        {
            string[] r = theRecords[f.TypeEx];
            var head = (DBDataSourceHost)f.DataSources.DBDataSources.Item(r[0]);
            var matrix = (MatrixHost)f.ItemsHost.Get(LinesMatrix(f.TypeEx)).Specific;
            matrix.FlushToDataSource();
            var lines = (DBDataSourceHost)f.DataSources.DBDataSources.Item(r[2]);
            var company = (SAPbobsCOM.Company)myApp.DICompanyFactory();
            try
            {
                var doc = (SAPbobsCOM.Documents)company.GetBusinessObject(theDocuments[f.TypeEx]);
                if (update && !doc.GetByKey(int.Parse(head.GetValue("DocEntry", 0)))) throw new Exception(company.GetLastErrorDescription());
                // Only card code, the two dates, comments and user fields of the header, and item,
                // quantity, warehouse, ship date, price and base link of each line, are written
                // here; the client stores every field of the document form.
                doc.CardCode = head.GetValue("CardCode", 0);
                if (head.GetValue("DocDate", 0) != "") doc.DocDate = Date(head.GetValue("DocDate", 0));
                if (head.GetValue("DocDueDate", 0) != "") doc.DocDueDate = Date(head.GetValue("DocDueDate", 0));
                if (head.GetValue("Comments", 0) != "") doc.Comments = head.GetValue("Comments", 0);
                CopyUserFields(head, 0, doc.UserFields);
                if (f.TypeEx == "60091" || f.TypeEx == "60092") doc.ReserveInvoice = SAPbobsCOM.BoYesNoEnum.tYES;
                int n = 0;
                for (int i = 0; i < lines.Size; i++)
                {
                    if (lines.GetValue("ItemCode", i) == "") continue;
                    NextLine(doc.Lines, n++);
                    doc.Lines.ItemCode = lines.GetValue("ItemCode", i);
                    doc.Lines.Quantity = Num(lines.GetValue("Quantity", i));
                    if (lines.GetValue("WhsCode", i) != "") doc.Lines.WarehouseCode = lines.GetValue("WhsCode", i);
                    if (lines.GetValue("ShipDate", i) != "") doc.Lines.ShipDate = Date(lines.GetValue("ShipDate", i));
                    if (lines.GetValue("Price", i) != "") doc.Lines.UnitPrice = Num(lines.GetValue("Price", i));
                    if (f.TypeEx == "65214" && lines.GetValue("BaseEntry", i) != "") { doc.Lines.BaseType = int.Parse(lines.GetValue("BaseType", i)); doc.Lines.BaseEntry = int.Parse(lines.GetValue("BaseEntry", i)); }
                    if (f.TypeEx == "65213" && lines.GetValue("BaseEntry", i) != "") { doc.Lines.BaseType = 202; doc.Lines.BaseEntry = int.Parse(lines.GetValue("BaseEntry", i)); doc.Lines.BaseLine = int.Parse(lines.GetValue("BaseLine", i)); }
                    CopyUserFields(lines, i, doc.Lines.UserFields);
                }
                for (; n < doc.Lines.Count; n++) { doc.Lines.SetCurrentLine(n); doc.Lines.ItemCode = ""; }
                if ((update ? doc.Update() : doc.Add()) != 0) throw new Exception(company.GetLastErrorDescription());
                return ObjectKeyXml(f.TypeEx, update ? head.GetValue("DocEntry", 0) : company.GetNewObjectKey());
            }
            finally { company.Disconnect(); }
        }

        /// <summary>Data menu Close (or Cancel) of a shown document: the document is closed (canceled) through the DI API and shown again.</summary>
        private void CloseDocument(FormHost f, bool cancel)
        {
            string key = ((DBDataSourceHost)f.DataSources.DBDataSources.Item(theRecords[f.TypeEx][0])).GetValue("DocEntry", 0);
            var company = (SAPbobsCOM.Company)myApp.DICompanyFactory();
            try
            {
                var doc = (SAPbobsCOM.Documents)company.GetBusinessObject(theDocuments[f.TypeEx]);
                // Close and Cancel go straight to the DI API in this stub with no confirmation;
                // the client first asks the user to confirm, as the stub's production order cancel
                // does.
                if (!doc.GetByKey(int.Parse(key)) || (cancel ? doc.Cancel() : doc.Close()) != 0)
                {
                    myApp.StatusBar.SetText(company.GetLastErrorDescription(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return;
                }
            }
            finally { company.Disconnect(); }
            LoadRecord(f, key);
        }

        /// <summary>Data menu Duplicate of a shown document: add mode showing a copy of its header and lines (user fields too), with no number and today's date.</summary>
        private void DuplicateDocument(FormHost f)
        {
            var head = (DBDataSourceHost)f.DataSources.DBDataSources.Item(theRecords[f.TypeEx][0]);
            var matrix = (MatrixHost)f.ItemsHost.Get(LinesMatrix(f.TypeEx)).Specific;
            matrix.FlushToDataSource();
            f.Mode = BoFormMode.fm_ADD_MODE;
            head.SetValue("DocEntry", 0, "");
            head.SetValue("DocNum", 0, "");
            head.SetValue("DocDate", 0, DateTime.Today.ToString("yyyyMMdd"));
            matrix.LoadFromDataSource();
            matrix.AddRow(1);
        }

        /// <summary>
        /// Data menu Duplicate of a shown item: add mode showing a copy of it. The code stays, as with manual numbering,
        /// for the user to type the new one: its field is editable again as in every add mode (an add-on may have disabled it for the record shown).
        /// </summary>
        private static void DuplicateItem(FormHost f)
        {
            f.Mode = BoFormMode.fm_ADD_MODE;
            f.ItemsHost.Get("5").Enabled = true;
        }

        /// <summary>
        /// Data menu Duplicate of a shown BoM: add mode showing a copy of its header and lines. The product code stays, as on the
        /// item form, for the user to type the new one; the empty last row stays the new row.
        /// </summary>
        private void DuplicateProductTree(FormHost f)
        {
            var matrix = (MatrixHost)f.ItemsHost.Get("3").Specific;
            matrix.FlushToDataSource();
            f.Mode = BoFormMode.fm_ADD_MODE;
            f.ItemsHost.Get("4").Enabled = true;
            matrix.LoadFromDataSource();
            for (int row = 1; row <= matrix.RowCount; row++) ShowUnit(matrix, row);
        }

        /// <summary>A BoM (header and matrix 3 lines) added or updated through the DI API.</summary>
        private string WriteProductTree(FormHost f, bool update)
        {
            var head = (DBDataSourceHost)f.DataSources.DBDataSources.Item("OITT");
            ((MatrixHost)f.ItemsHost.Get("3").Specific).FlushToDataSource();
            var lines = (DBDataSourceHost)f.DataSources.DBDataSources.Item("ITT1");
            var company = (SAPbobsCOM.Company)myApp.DICompanyFactory();
            try
            {
                var tree = (SAPbobsCOM.ProductTrees)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
                if (update && !tree.GetByKey(head.GetValue("Code", 0))) throw new Exception(company.GetLastErrorDescription());
                tree.TreeCode = head.GetValue("Code", 0);
                if (head.GetValue("Qauntity", 0) != "") tree.Quantity = Num(head.GetValue("Qauntity", 0));
                if (head.GetValue("ToWH", 0) != "") tree.Warehouse = head.GetValue("ToWH", 0);
                if (head.GetValue("PriceList", 0) != "") tree.PriceList = (int)Num(head.GetValue("PriceList", 0));
                if (head.GetValue("TreeType", 0) != "") tree.TreeType = (SAPbobsCOM.BoItemTreeTypes)"NASPTI".IndexOf(head.GetValue("TreeType", 0));
                CopyUserFields(head, 0, tree.UserFields);
                int n = 0;
                for (int i = 0; i < lines.Size; i++)
                {
                    if (lines.GetValue("Code", i) == "") continue;
                    NextLine(tree.Items, n++);
                    tree.Items.ItemCode = lines.GetValue("Code", i);
                    tree.Items.Quantity = Num(lines.GetValue("Quantity", i));
                    if (lines.GetValue("Warehouse", i) != "") tree.Items.Warehouse = lines.GetValue("Warehouse", i);
                    if (lines.GetValue("Type", i) != "") tree.Items.ItemType = (SAPbobsCOM.ProductionItemType)int.Parse(lines.GetValue("Type", i));
                    CopyUserFields(lines, i, tree.Items.UserFields);
                }
                for (; n < tree.Items.Count; n++) { tree.Items.SetCurrentLine(n); tree.Items.ItemCode = ""; }
                if ((update ? tree.Update() : tree.Add()) != 0) throw new Exception(company.GetLastErrorDescription());
                return ObjectKeyXml("672", tree.TreeCode);
            }
            finally { company.Disconnect(); }
        }

        /// <summary>An employee (60100: names and user fields) added or updated through the DI API.</summary>
        private string WriteEmployee(FormHost f, bool update)
        {
            var head = (DBDataSourceHost)f.DataSources.DBDataSources.Item("OHEM");
            var company = (SAPbobsCOM.Company)myApp.DICompanyFactory();
            try
            {
                var employee = (SAPbobsCOM.EmployeesInfo)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oEmployeesInfo);
                if (update && !employee.GetByKey(int.Parse(head.GetValue("empID", 0)))) throw new Exception(company.GetLastErrorDescription());
                // Only first and last name and the user fields are written in this stub; the
                // client stores every field of the employee form.
                employee.FirstName = head.GetValue("firstName", 0);
                employee.LastName = head.GetValue("lastName", 0);
                CopyUserFields(head, 0, employee.UserFields);
                if ((update ? employee.Update() : employee.Add()) != 0) throw new Exception(company.GetLastErrorDescription());
                if (update) return ObjectKeyXml("60100", head.GetValue("empID", 0));
                string key = company.GetNewObjectKey();
                head.Clear(); head.InsertRecord(0);
                return ObjectKeyXml("60100", key);
            }
            finally { company.Disconnect(); }
        }

        /// <summary>An item (150: code, name, group, lead time, inventory unit, make or buy, inventory and phantom item, user fields) added or updated through the DI API.</summary>
        private string WriteItem(FormHost f, bool update)
        {
            var head = (DBDataSourceHost)f.DataSources.DBDataSources.Item("OITM");
            var company = (SAPbobsCOM.Company)myApp.DICompanyFactory();
            try
            {
                var item = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                if (update && !item.GetByKey(head.GetValue("ItemCode", 0))) throw new Exception(company.GetLastErrorDescription());
                // Only the fields set below and the user fields are written in this stub; the
                // client stores every field of the item form.
                item.ItemCode = head.GetValue("ItemCode", 0);
                item.ItemName = head.GetValue("ItemName", 0);
                if (head.GetValue("ItmsGrpCod", 0) != "") item.ItemsGroupCode = int.Parse(head.GetValue("ItmsGrpCod", 0));
                if (head.GetValue("LeadTime", 0) != "") item.LeadTime = int.Parse(head.GetValue("LeadTime", 0));
                if (head.GetValue("InvntryUom", 0) != "") item.InventoryUOM = head.GetValue("InvntryUom", 0);
                if (head.GetValue("PlanningSys", 0) != "") item.PlanningSystem = head.GetValue("PlanningSys", 0) == "M" ? SAPbobsCOM.BoPlanningSystem.bop_MRP : SAPbobsCOM.BoPlanningSystem.bop_None;
                if (head.GetValue("InvntItem", 0) != "") item.InventoryItem = head.GetValue("InvntItem", 0) == "Y" ? SAPbobsCOM.BoYesNoEnum.tYES : SAPbobsCOM.BoYesNoEnum.tNO;
                if (head.GetValue("Phantom", 0) != "") item.IsPhantom = head.GetValue("Phantom", 0) == "Y" ? SAPbobsCOM.BoYesNoEnum.tYES : SAPbobsCOM.BoYesNoEnum.tNO;
                if (head.GetValue("PrcrmntMtd", 0) != "") item.ProcurementMethod = head.GetValue("PrcrmntMtd", 0) == "M" ? SAPbobsCOM.BoProcurementMethod.bom_Make : SAPbobsCOM.BoProcurementMethod.bom_Buy;
                CopyUserFields(head, 0, item.UserFields);
                if ((update ? item.Update() : item.Add()) != 0) throw new Exception(company.GetLastErrorDescription());
                return ObjectKeyXml("150", item.ItemCode);
            }
            finally { company.Disconnect(); }
        }

        /// <summary>After a record is added (and the add-ons heard of it): the form is empty for the next one, as the client leaves it.</summary>
        public void NewRecord(FormHost f)
        {
            string[] r;
            if (!theRecords.TryGetValue(f.TypeEx, out r)) return;
            var head = (DBDataSourceHost)f.DataSources.DBDataSources.Item(r[0]);
            head.Clear(); head.InsertRecord(0);
            if (f.TypeEx == "150") head.SetValue("InvntItem", 0, "Y"); // a new item is an inventory item, as the client checks box 14
            if (r[2] == null) return;
            if (f.TypeEx == "65211") { head.SetValue("Status", 0, "P"); head.SetValue("Type", 0, "S"); }
            if (f.TypeEx == "672") head.SetValue("TreeType", 0, "P");
            // Add mode here clears the header and sets only these defaults (and the series);
            // unlike the client, it fills in neither the next document number nor today's posting
            // date.
            if (f.ObjectType != "") head.SetValue("Series", 0, DefaultSeries(f.ObjectType));
            ((DBDataSourceHost)f.DataSources.DBDataSources.Item(r[2])).Clear(); ((DBDataSourceHost)f.DataSources.DBDataSources.Item(r[2])).InsertRecord(0);
            var matrix = (MatrixHost)f.ItemsHost.Get(f.TypeEx == "65211" ? "37" : f.TypeEx == "672" ? "3" : LinesMatrix(f.TypeEx)).Specific;
            matrix.Clear();
            if (f.TypeEx != "65211") matrix.AddRow(1);
        }

        /// <summary>Find mode: a system form's fields are empty (no add mode defaults), so that only what is typed is searched for.</summary>
        public static void EmptyRecord(FormHost f)
        {
            string[] r;
            if (!theRecords.TryGetValue(f.TypeEx, out r)) return;
            foreach (string table in new[] { r[0], r[2] }.Where(t => t != null))
            {
                var ds = (DBDataSourceHost)f.DataSources.DBDataSources.Item(table);
                ds.Clear(); ds.InsertRecord(0);
            }
            foreach (ItemHost it in f.ItemsHost.List.ToArray()) if (it.Specific is MatrixHost m) m.Clear();
        }

        /// <summary>The n-th line of a DI object's lines (from 0): an existing one, else a new one.</summary>
        private static void NextLine(SAPbobsCOM.StandIn.Lines lines, int n)
        {
            if (n < lines.Count) lines.SetCurrentLine(n);
            else lines.Add();
        }

        /// <summary>The user fields (U_...) a record of the form holds go to the DI object; empty ones are left as they are.</summary>
        private static void CopyUserFields(DBDataSourceHost source, int record, SAPbobsCOM.UserFields target)
        {
            SAPbobsCOM.Fields fields = target.Fields;
            for (int i = 0; i < fields.Count; i++)
            {
                SAPbobsCOM.Field field = fields.Item(i);
                string v = source.GetValue(field.Name, record);
                if (v != "") field.Value = v;
            }
        }

        private static DateTime Date(string yyyyMMdd)
        {
            return DateTime.ParseExact(yyyyMMdd, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        }

        private static double Num(string s)
        {
            return s == "" ? 0 : double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        }

        public StandardForms(ApplicationHost app) { myApp = app; }

        public void BuildMenus()
        {
            // Only a handful of modules and entries are built in this stub; the client's menu tree
            // has many more.
            MenusHost top = myApp.Menus;
            Popup(top, "512", "File");
            MenusHost data = Popup(top, "1280", "Data");
            foreach (var e in new[] { ("1281", "Find"), ("1282", "Add"), ("1283", "Remove"), ("1284", "Cancel"), ("1285", "Restore"),
                ("1286", "Close"), ("1287", "Duplicate"), ("1288", "Next Record"), ("1289", "Previous Record"), ("1290", "First Data Record"),
                ("1291", "Last Data Record"), ("1292", "Add Row"), ("1293", "Delete Row"), ("1294", "Duplicate Row"), ("1304", "Refresh") })
                data.Add(e.Item1, e.Item2, BoMenuType.mt_STRING, -1);
            MenusHost modules = Popup(top, "43520", "Modules");
            MenusHost admin = Popup(modules, "3328", "Administration");
            Popup(admin, "8448", "Setup");
            MenusHost sales = Popup(modules, "2048", "Sales - A/R");
            sales.Add("2049", "Sales Quotation", BoMenuType.mt_STRING, -1);
            sales.Add("2050", "Sales Order", BoMenuType.mt_STRING, -1);
            MenusHost purch = Popup(modules, "2304", "Purchasing - A/P");
            purch.Add("2305", "Purchase Order", BoMenuType.mt_STRING, -1);
            purch.Add("2306", "Goods Receipt PO", BoMenuType.mt_STRING, -1);
            purch.Add("2307", "Goods Return", BoMenuType.mt_STRING, -1);
            MenusHost inv = Popup(modules, "3072", "Inventory");
            inv.Add("3073", "Item Master Data", BoMenuType.mt_STRING, -1);
            MenusHost prod = Popup(modules, "4352", "Production");
            prod.Add("4353", "Bill of Materials", BoMenuType.mt_STRING, -1);
            prod.Add("4369", "Production Order", BoMenuType.mt_STRING, -1);
            prod.Add("4372", "Receipt from Production", BoMenuType.mt_STRING, -1);
            Popup(prod, "43542", "Production Reports");
            MenusHost mrp = Popup(modules, "43543", "MRP");
            mrp.Add("4370", "MRP Wizard", BoMenuType.mt_STRING, -1);
            mrp.Add("4368", "Order Recommendation", BoMenuType.mt_STRING, -1);
            mrp.Add("4371", "Procurement Confirmation Wizard", BoMenuType.mt_STRING, -1);
            MenusHost hr = Popup(modules, "3584", "Human Resources");
            hr.Add("3590", "Employee Master Data", BoMenuType.mt_STRING, -1);
            Popup(top, "4864", "Tools");
            Popup(top, "5888", "Window");
            MenusHost help = Popup(top, "6144", "Help");
            help.Add(DemoMessageBoxMenu, "Message Box (stand-in demo)", BoMenuType.mt_STRING, -1);
            BuildMoreMenus();
        }

        /// <summary>Stand-in's own entry: shows a message box (for trying a script's or a person's answer to one).</summary>
        public const string DemoMessageBoxMenu = "SBODemoMsgBox";

        private static MenusHost Popup(MenusHost parent, string uid, string text)
        {
            return ((MenuItemHost)parent.Add(uid, text, BoMenuType.mt_POPUP, -1)).SubMenusHost;
        }

        /// <summary>Host-side actions of the standard menus: open a form, switch the active form's mode.</summary>
        public void OnMenu(string uid)
        {
            string type;
            if (MenuForms.TryGetValue(uid, out type)) { Open(type); return; }
            if (uid == DemoMessageBoxMenu)
            {
                int answer = myApp.MessageBox("Message box demo: which button?", 1, "Yes", "No", "Cancel");
                myApp.StatusBar.SetText("Message box demo answered with button " + answer, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                return;
            }
            FormHost active = myApp.Forms.ActiveFormHost;
            if (active == null) return;
            if (uid == "1292" && Types.Contains(active.TypeEx) && active.ItemsHost.Get(active.ActiveItem)?.Specific is MatrixHost rows) rows.AddRow(1);
            // Only Find, Add, Refresh, Cancel, Close, Duplicate and Add Row do anything here; the
            // record navigation entries (Next, Previous, First, Last) and Remove do nothing in
            // this stub, unlike the client, which moves between records or removes the one shown.
            if (uid == "1281") active.Mode = BoFormMode.fm_FIND_MODE;
            else if (uid == "1282") { active.Mode = BoFormMode.fm_ADD_MODE; NewRecord(active); }
            else if (uid == "1304" && myReports.ContainsKey(active.UniqueID)) ListRecommendations(active, myReports[active.UniqueID]);
            else if (uid == "1284" && active.TypeEx == "65211") CancelProductionOrder(active);
            else if ((uid == "1284" || uid == "1286") && theDocuments.ContainsKey(active.TypeEx) && theRecords.ContainsKey(active.TypeEx) && active.Mode == BoFormMode.fm_OK_MODE) CloseDocument(active, uid == "1284");
            else if (uid == "1287" && theDocuments.ContainsKey(active.TypeEx) && theRecords.ContainsKey(active.TypeEx) && active.Mode == BoFormMode.fm_OK_MODE) DuplicateDocument(active);
            else if (uid == "1287" && active.TypeEx == "150" && active.Mode == BoFormMode.fm_OK_MODE) DuplicateItem(active);
            else if (uid == "1287" && active.TypeEx == "672" && active.Mode == BoFormMode.fm_OK_MODE) DuplicateProductTree(active);
        }

        /// <summary>Data > Cancel on a production order shown in OK mode: once the user confirms, the DI API cancels it and the form shows it again.</summary>
        private void CancelProductionOrder(FormHost f)
        {
            string key = ((DBDataSourceHost)f.DataSources.DBDataSources.Item("OWOR")).GetValue("DocEntry", 0);
            if (f.Mode != BoFormMode.fm_OK_MODE || key == "" ||
                myApp.MessageBox("Canceling a document is irreversible. Document status will be changed to \"Canceled\". Do you want to continue?", 1, "Yes", "No", "") != 1) return;
            var company = (SAPbobsCOM.Company)myApp.DICompanyFactory();
            try
            {
                var order = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                if (!order.GetByKey(int.Parse(key)) || order.Cancel() != 0)
                {
                    myApp.StatusBar.SetText(company.GetLastErrorDescription(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return;
                }
            }
            finally { company.Disconnect(); }
            LoadRecord(f, key);
        }

        public static readonly string[] Types = { "169", "65211", "672", "150", "139", "149", "142", "143", "182", "65214", "65200", "65217", "65215", "540010007", "60100",
            "65213", "133", "140", "60091", "60092", "10022", "540000988", "1470000200", "940", "1470000002", "810" };

        /// <summary>Opens a system form of the given type (et_FORM_LOAD to the add-ons); null if one stopped it.</summary>
        public FormHost Open(string type)
        {
            return myApp.Forms.Open(type, f => Build(f, type));
        }

        private void Build(FormHost f, string type)
        {
            switch (type)
            {
                case "169": f.Title = "Main Menu"; BuildMainMenu(f); return;
                case "65211":
                    f.Title = "Production Order";
                    f.ObjectType = "202";
                    Db(f, "OWOR"); Db(f, "WOR1");
                    f.DataSources.DBDataSources.Item("OWOR").SetValue("Status", 0, "P");
                    f.DataSources.DBDataSources.Item("OWOR").SetValue("Series", 0, DefaultSeries("202"));
                    f.DataSources.DBDataSources.Item("OWOR").SetValue("Type", 0, "S");
                    Edit(f, "18", "OWOR", "DocNum"); Edit(f, "6", "OWOR", "ItemCode"); Edit(f, "8", "OWOR", "ProdName");
                    Edit(f, "12", "OWOR", "PlannedQty"); Edit(f, "26", "OWOR", "DueDate"); Edit(f, "17", "OWOR", "Warehouse");
                    Combo(f, "10", "OWOR", "Status", ("P", "Planned"), ("R", "Released"), ("L", "Closed"), ("C", "Canceled"));
                    Matrix(f, "37", "WOR1", ("0", "VisOrder"), ("4", "ItemCode"), ("2", "BaseQty"), ("14", "PlannedQty"), ("10", "wareHouse"),
                        ("9", "IssueType"), ("11", null), ("1880000002", "ItemType"), ("U_BXPRowImage", "U_BXPRowImage"), ("U_BXPMSTyp", "U_BXPMSTyp"),
                        ("U_BXPMilestoneGroup", "U_BXPMilestoneGroup"), ("U_BXPRowTy", "U_BXPRowTy"), ("U_BXPOperationReference", "U_BXPOperationReference"),
                        ("U_BXPOutsourcedQuantityOnOrder", "U_BXPOutsourcedQuantityOnOrder"), ("U_BXPPlannedOutsourcedQuantity", "U_BXPPlannedOutsourcedQuantity"),
                        ("U_BXPBxID", "U_BXPBxID"), ("U_BXPProfitCenter", "U_BXPProfitCenter"), ("U_BXPRejectedWarehouse", "U_BXPRejectedWarehouse"),
                        ("U_BXPComment", "U_BXPComment"), ("U_BXPDrawingPosNumber", "U_BXPDrawingPosNumber"), ("U_BXPDueDate", "U_BXPDueDate"),
                        ("U_BXPDueTime", "U_BXPDueTime"), ("U_BXPMRPResult", "U_BXPMRPResult"));
                    Edit(f, "3", "OWOR", "Comments");
                    Combo(f, "20", "OWOR", "Type", ("S", "Standard"), ("P", "Special"), ("D", "Disassembly"));
                    Combo(f, "22", "OWOR", "Series", Series("202"));
                    Folder(f, "35", "Components"); Folder(f, "36", "Summary");
                    ((FolderHost)f.ItemsHost.Get("36").Specific).GroupWith("35");
                    foreach (string s in new[] { "39", "140", "41", "43", "45", "47" }) Edit(f, s, null, null);
                    break;
                case "672":
                    f.Title = "Bill of Materials";
                    Db(f, "OITT"); Db(f, "ITT1");
                    f.DataSources.DBDataSources.Item("OITT").SetValue("TreeType", 0, "P");   // a new BoM is a production BoM
                    Edit(f, "4", "OITT", "Code"); Combo(f, "6", "OITT", "TreeType", ("P", "Production"), ("S", "Sales"), ("A", "Assembly"), ("T", "Template"));
                    Edit(f, "16", "OITT", "ToWH"); Edit(f, "17", "OITT", "Qauntity"); Edit(f, "7", "OITT", "PriceList");
                    Matrix(f, "3", "ITT1", ("0", "VisOrder"), ("1", "Code"), ("2", "Quantity"), ("3", "Warehouse"),
                        ("46", "IssueMthd"), ("45", null), ("48", null), ("1880000002", "Type"), ("U_BXPRowImage", "U_BXPRowImage"),
                        ("U_BXPMilestoneType", "U_BXPMilestoneType"), ("U_BXPRowType", "U_BXPRowType"), ("U_BXPBxID", "U_BXPBxID"),
                        ("U_BXPProfitCenter", "U_BXPProfitCenter"), ("U_BXPRejectedWarehouse", "U_BXPRejectedWarehouse"), ("U_BXPDrawingPosNumber", "U_BXPDrawingPosNumber"));
                    ((MatrixHost)f.ItemsHost.Get("3").Specific).AddRow(1);
                    // the item number column chooses from the items' list (object 4)
                    f.ChooseFromLists.Add(new ChooseFromListCreationParamsHost { UniqueID = "CFL_3", ObjectType = "4" });
                    ((SAPbouiCOM.Matrix)f.Items.Item("3").Specific).Columns.Item("1").ChooseFromListUID = "CFL_3";
                    ((SAPbouiCOM.Matrix)f.Items.Item("3").Specific).Columns.Item("1").ChooseFromListAlias = "ItemCode";
                    break;
                case "150":
                    f.Title = "Item Master Data";
                    Db(f, "OITM");
                    Edit(f, "5", "OITM", "ItemCode"); Edit(f, "7", "OITM", "ItemName"); Edit(f, "39", "OITM", "ItmsGrpCod");
                    Edit(f, "123", "OITM", "LeadTime"); Edit(f, "251", "OITM", "InvntryUom");
                    Combo(f, "49", "OITM", "PrcrmntMtd", ("B", "Buy"), ("M", "Make"));
                    Combo(f, "PlanSys", "OITM", "PlanningSys", ("M", "MRP"), ("N", "None"));
                    foreach (var c in new[] { ("14", "InvntItem"), ("172", "Phantom") }) ((CheckBox)Add(f, c.Item1, BoFormItemTypes.it_CHECK_BOX).Specific).DataBind.SetBound(true, "OITM", c.Item2);
                    Db(f, "OITW");   // the item's warehouses, read with the item
                    // the user fields (the client's side form of them) are typed here: an item U_<field> each
                    foreach (System.Data.DataRow u in myApp.QueryRunner("SELECT AliasID FROM CUFD WHERE TableID = 'OITM' ORDER BY FieldID", null).Rows)
                        Edit(f, "U_" + u[0], "OITM", "U_" + u[0]);
                    foreach (string s in new[] { "93", "124", "174", "100", "102", "103", "163", "303" }) Static(f, s, "");
                    Folder(f, "BPFDR0", "General");
                    break;
                case "60100":
                    // the add-on's shift plan field is typed here, not in the user-defined fields' side form
                    f.Title = "Employee Master Data";
                    f.ObjectType = "171";
                    Db(f, "OHEM");
                    Edit(f, "33", "OHEM", "empID"); Edit(f, "firstName", "OHEM", "firstName"); Edit(f, "lastName", "OHEM", "lastName");
                    Edit(f, "U_BXPShiftPlan", "OHEM", "U_BXPShiftPlan");
                    break;
                case "139":
                case "149":
                case "142":
                case "143":
                case "182":
                case "133": case "140": case "60091": case "60092": case "540000988": case "1470000200":
                    string head = theRecords[type][0], lines = theRecords[type][2];
                    f.Title = type == "139" ? "Sales Order" : type == "149" ? "Sales Quotation" : type == "142" ? "Purchase Order" : type == "143" ? "Goods Receipt PO" : "Goods Return";
                    f.ObjectType = ((int)theDocuments[type]).ToString();
                    Db(f, head); Db(f, lines);
                    f.DataSources.DBDataSources.Item(head).SetValue("Series", 0, DefaultSeries(f.ObjectType));
                    Edit(f, "4", head, "CardCode"); Edit(f, "8", head, "DocNum"); Edit(f, "10", head, "DocDate"); Edit(f, "12", head, "DocDueDate");
                    Edit(f, "16", head, "Comments");
                    Static(f, "29", ""); Static(f, "30", "");
                    Matrix(f, "38", lines, ("0", "VisOrder"), ("1", "ItemCode"), ("11", "Quantity"), ("24", "WhsCode"), ("25", "ShipDate"), ("14", "Price"), ("110", "LineNum"));
                    var rowType = ((SAPbouiCOM.Matrix)f.Items.Item("38").Specific).Columns.Add("257", BoFormItemTypes.it_COMBO_BOX);
                    foreach (var v in new[] { ("", ""), ("T", "Text"), ("S", "Subtotal") }) rowType.ValidValues.Add(v.Item1, v.Item2);
                    ((MatrixHost)f.ItemsHost.Get("38").Specific).AddRow(1);
                    if (type == "149")
                        foreach (string u in new[] { "U_BXPMRPMrk", "U_BXPMTOSc", "U_BXPMRPBDt", "U_BXPMRPBTm", "U_BXPMRPEDt", "U_BXPMRPETm", "U_BXPDelTm", "U_BXPRdDDt", "U_BXPRdDTm" })
                            Matrix(f, "38", lines, (u, u));
                    break;
                case "65214":
                    // lines: the production order's number (61), its type (69: complete or reject) and quantity (9)
                    f.Title = "Receipt from Production";
                    f.ObjectType = "59";
                    Db(f, "OIGN"); Db(f, "IGN1");
                    f.DataSources.DBDataSources.Item("OIGN").SetValue("Series", 0, DefaultSeries("59"));
                    Edit(f, "7", "OIGN", "DocNum");
                    Matrix(f, "13", "IGN1", ("0", "VisOrder"), ("61", "BaseRef"), ("1", "ItemCode"), ("9", "Quantity"), ("15", "WhsCode"));
                    var tranType = ((SAPbouiCOM.Matrix)f.Items.Item("13").Specific).Columns.Add("69", BoFormItemTypes.it_COMBO_BOX);
                    foreach (var v in new[] { ("C", "Complete"), ("R", "Reject") }) tranType.ValidValues.Add(v.Item1, v.Item2);
                    ((MatrixHost)f.ItemsHost.Get("13").Specific).AddRow(1);
                    break;
                case "65200":
                    // Pane 1: the scenario (OMRP: code 6, description 8, dates 10/11, period 13, the items' codes
                    // from/to ItmFrom/ItmTo, its warehouses in matrix WhsMtx: the stand-in's UIDs), saved by button 77;
                    // pane 3: the saved scenarios (matrix 69, code in column 2).
                    f.Title = "MRP Wizard";
                    f.PaneLevel = 1;
                    Db(f, "OMRP");
                    foreach (var o in theScenarioOptions) f.DataSources.DBDataSources.Item("OMRP").SetValue(o.Item1, 0, o.Item2);
                    foreach (string s in new[] { "54", "56", "1250000166", "1250000167" }) Static(f, s, "");
                    Edit(f, "6", "OMRP", "MRPScenarioCode"); Edit(f, "8", "OMRP", "Description");
                    Edit(f, "10", "OMRP", "StartDate"); Edit(f, "11", "OMRP", "EndDate");
                    Edit(f, "ItmFrom", "OMRP", "ItemsCodesFrom"); Edit(f, "ItmTo", "OMRP", "ItemsCodesTo");
                    // the company's warehouses (OWHS), each taken into the scenario when its Include box is checked
                    var warehouses = (SAPbouiCOM.Matrix)Add(f, "WhsMtx", BoFormItemTypes.it_MATRIX).Specific;
                    warehouses.Columns.Add("Include", BoFormItemTypes.it_CHECK_BOX); warehouses.Columns.Add("WhsCode", BoFormItemTypes.it_EDIT); warehouses.Columns.Add("WhsName", BoFormItemTypes.it_EDIT);
                    System.Data.DataTable owhs = myApp.QueryRunner("SELECT WhsCode, WhsName FROM OWHS ORDER BY WhsCode", null);
                    ((MatrixHost)warehouses).AddRow(owhs.Rows.Count);
                    for (int r = 0; r < owhs.Rows.Count; r++)
                        foreach (var c in new[] { ("Include", "N"), ("WhsCode", Convert.ToString(owhs.Rows[r][0])), ("WhsName", Convert.ToString(owhs.Rows[r][1])) })
                            ((MatrixHost)warehouses).SetCellWithoutValidation(r + 1, c.Item1, c.Item2);
                    f.DataSources.UserDataSources.Add("Period", BoDataType.dt_SHORT_TEXT, 1).ValueEx = "D";
                    Combo(f, "13", null, "Period", ("D", "Days"), ("W", "Weeks"), ("M", "Months"));
                    Button(f, "77", "Save Scenario");
                    var list = (SAPbouiCOM.Matrix)Add(f, "69", BoFormItemTypes.it_MATRIX).Specific;
                    foreach (string c in new[] { "0", "2", "3" }) list.Columns.Add(c, BoFormItemTypes.it_EDIT);
                    FillScenarios(f);
                    Button(f, "3", "Run"); Button(f, "74", "Back"); Button(f, "75", "Next");
                    break;
                case "65215":
                    f.Title = "Order Recommendation - Selection Criteria";
                    Combo(f, "44", null, null, myApp.QueryRunner("SELECT AbsEntry, MRPScenarioCode FROM OMRP ORDER BY AbsEntry", null).Rows.Cast<System.Data.DataRow>()
                        .Select(r => (Convert.ToString(r[0]), Convert.ToString(r[1]))).ToArray());
                    Combo(f, "4", null, null, ("", "All"), ("P", "Production Orders"), ("R", "Purchase Orders"));
                    Combo(f, "18", null, null, new[] { ("", "All") }.Concat(myApp.QueryRunner("SELECT ItmsGrpCod, ItmsGrpNam FROM OITB ORDER BY ItmsGrpCod", null).Rows
                        .Cast<System.Data.DataRow>().Select(r => (Convert.ToString(r[0]), Convert.ToString(r[1])))).ToArray());
                    Combo(f, "37", null, null, ("", "All"));
                    foreach (string s in new[] { "7", "9", "48", "49", "14", "34", "32", "35" }) Edit(f, s, null, null);
                    foreach (ItemHost it in f.ItemsHost.List) it.AffectsFormMode = false;   // selection criteria: the form stays in OK mode
                    break;
                case "65217":
                    // the recommendations of the scenario chosen in the criteria (matrix 3, the stand-in's UID; a column per field)
                    f.Title = "Order Recommendation";
                    var recommendations = (SAPbouiCOM.Matrix)Add(f, "3", BoFormItemTypes.it_MATRIX).Specific;
                    foreach (string c in new[] { "DocEntry", "OrderType", "ItemCode", "Quantity", "DueDate", "Warehouse", "CardCode" }) recommendations.Columns.Add(c, BoFormItemTypes.it_EDIT);
                    break;
                case "540010007":
                    f.Title = "Procurement Confirmation Wizard";
                    f.PaneLevel = 1;
                    Combo(f, "44", null, null, myApp.QueryRunner("SELECT AbsEntry, MRPScenarioCode FROM OMRP ORDER BY AbsEntry", null).Rows.Cast<System.Data.DataRow>()
                        .Select(r => (Convert.ToString(r[0]), Convert.ToString(r[1]))).ToArray());
                    Button(f, "_wiz_back_", "Back"); Button(f, "_wiz_next_", "Next");
                    break;
                default:
                    // A form type with no case gets only this title and the OK and Cancel buttons
                    // in this stub; the client's form has its full layout of items.
                    f.Title = "Form " + type;
                    break;
            }
            BuildMore(f, type);
            if (type != "169")
            {
                Button(f, "1", "OK");
                Button(f, "2", "Cancel");
                // the item master data opens in find mode, as the client opens it; the other forms with a record in add mode
                f.Mode = f.DataSourcesHost.DBs.Count == 0 ? BoFormMode.fm_OK_MODE : type == "150" ? BoFormMode.fm_FIND_MODE : BoFormMode.fm_ADD_MODE;
            }
        }

        private void Db(FormHost f, string table)
        {
            var ds = (DBDataSourceHost)f.DataSources.DBDataSources.Add(table);
            ds.InsertRecord(0);
        }

        private static ItemHost Add(FormHost f, string uid, BoFormItemTypes type) { return (ItemHost)f.Items.Add(uid, type); }

        private static void Edit(FormHost f, string uid, string table, string field)
        {
            var e = (EditText)Add(f, uid, BoFormItemTypes.it_EDIT).Specific;
            if (table != null) e.DataBind.SetBound(true, table, field);
        }

        private static void Static(FormHost f, string uid, string caption) { ((StaticText)Add(f, uid, BoFormItemTypes.it_STATIC).Specific).Caption = caption; }
        private static void Button(FormHost f, string uid, string caption) { ((SAPbouiCOM.Button)Add(f, uid, BoFormItemTypes.it_BUTTON).Specific).Caption = caption; }
        private static void Folder(FormHost f, string uid, string caption) { ((SAPbouiCOM.Folder)Add(f, uid, BoFormItemTypes.it_FOLDER).Specific).Caption = caption; }

        /// <summary>A combo box bound to a DB field (table given) or a user data source (field only), else holding its own value.</summary>
        private static void Combo(FormHost f, string uid, string table, string field, params (string, string)[] values)
        {
            var c = (ComboBox)Add(f, uid, BoFormItemTypes.it_COMBO_BOX).Specific;
            foreach (var v in values) c.ValidValues.Add(v.Item1, v.Item2);
            if (field != null) c.DataBind.SetBound(true, table ?? "", field);
        }

        /// <summary>The MRP wizard's list of saved scenarios (matrix 69): number, code, description.</summary>
        private void FillScenarios(FormHost f)
        {
            var m = (MatrixHost)f.ItemsHost.Get("69").Specific;
            System.Data.DataTable t = myApp.QueryRunner("SELECT AbsEntry, MRPScenarioCode, Description FROM OMRP ORDER BY AbsEntry", null);
            m.Clear();
            m.AddRow(t.Rows.Count);
            for (int r = 0; r < t.Rows.Count; r++)
                for (int c = 0; c < 3; c++) m.SetCellWithoutValidation(r + 1, new[] { "0", "2", "3" }[c], Convert.ToString(t.Rows[r][c]));
        }

        /// <summary>
        /// A new MRP scenario's options as the client sets them: no forecast, existing stock, purchase, sales and production
        /// orders considered, no holidays, all items (no range, group or properties), no minimum stock level, purchase
        /// orders recommended, no simulation, sorted by the total stock deficit.
        /// </summary>
        private static readonly (string, string)[] theScenarioOptions =
        {
            ("ForecastAbsoluteEntry", "0"), ("ConsiderPurchaseOrders", "Y"), ("ConsiderSalesOrders", "Y"), ("ConsiderWorkOrders", "Y"), ("ExistStock", "Y"),
            ("HolidaysForProduction", "N"), ("ItemsCodesFrom", ""), ("ItemsCodesTo", ""), ("ItemsGroups", "0"), ("ItemsWithoutRequirement", "N"), ("ItmQryGrp", ""),
            ("MinimumStockLevel", "N"), ("RecommendPurchaseOrders", "Y"), ("Simulation", "N"), ("SortBy", "0")
        };

        /// <summary>
        /// The MRP wizard's scenario saved (button 77): a new OMRP row from the form's data source (its options and the
        /// user fields of OMRP, an empty one with the field's default), which then holds the stored scenario, and its
        /// warehouses (MRP1), those whose Include box is checked in matrix WhsMtx; the button is disabled (the scenario is saved).
        /// </summary>
        private void SaveScenario(FormHost f)
        {
            var ds = (DBDataSourceHost)f.DataSources.DBDataSources.Item("OMRP");
            if (ds.GetValue("MRPScenarioCode", 0).Trim() == "")
            {
                myApp.StatusBar.SetText("Enter a scenario name", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return;
            }
            int entry = Convert.ToInt32(myApp.QueryRunner("SELECT COALESCE(MAX(AbsEntry), 0) + 1 FROM OMRP", null).Rows[0][0]);
            Func<string, object> date = v => v == "" ? (object)null : Date(v);
            var values = new Dictionary<string, object> { { "@e", entry }, { "@c", ds.GetValue("MRPScenarioCode", 0).Trim() }, { "@d", ds.GetValue("Description", 0) },
                    { "@s", date(ds.GetValue("StartDate", 0)) }, { "@t", date(ds.GetValue("EndDate", 0)) },
                    { "@p", "DWM".IndexOf(((UserDataSourceHost)f.DataSources.UserDataSources.Item("Period")).ValueEx) } };
            var fields = theScenarioOptions.Select(o => o.Item1).ToList();
            foreach (var o in fields) values["@" + o] = ds.GetValue(o, 0);
            foreach (System.Data.DataRow u in myApp.QueryRunner("SELECT AliasID, Dflt FROM CUFD WHERE TableID = 'OMRP' ORDER BY FieldID", null).Rows)
            {
                string field = "U_" + u[0], v = ds.GetValue(field, 0);
                fields.Add(field);
                values["@" + field] = v != "" ? v : u[1] == DBNull.Value ? null : u[1];
            }
            myApp.QueryRunner("INSERT INTO OMRP (AbsEntry, Code, AbsoluteEntry, MRPScenarioCode, Description, StartDate, EndDate, GroupDataIntoPeriodsOf, " + string.Join(", ", fields.Select(x => "[" + x + "]")) +
                ") VALUES (@e, @c, @e, @c, @d, @s, @t, @p, " + string.Join(", ", fields.Select(x => "@" + x)) + ")", values);
            var warehouses = (MatrixHost)f.ItemsHost.Get("WhsMtx").Specific;
            for (int r = 1; r <= warehouses.RowCount; r++)
                if (((CheckBox)warehouses.GetCellSpecific("Include", r)).Checked)
                    myApp.QueryRunner("INSERT INTO MRP1 (AbsEntry, WhsCode) VALUES (@e, @w)", new Dictionary<string, object> { { "@e", entry }, { "@w", ((EditText)warehouses.GetCellSpecific("WhsCode", r)).Value } });
            Query(f, "OMRP", "AbsEntry", entry.ToString());
            f.ItemsHost.Get("77").Enabled = false;
            FillScenarios(f);
        }

        /// <summary>
        /// The procurement confirmation wizard's step to its last page (8): the open order recommendations of the
        /// scenario chosen in combo 44 become documents through the DI API, a production recommendation (order type 0)
        /// a planned standard production order, a purchase one (1) a purchase order of its vendor; a confirmed
        /// recommendation leaves the list (status D).
        /// </summary>
        private void ConfirmRecommendations(FormHost f)
        {
            System.Data.DataTable t = OpenRecommendations(((ComboBox)f.Items.Item("44").Specific).Value);
            var company = (SAPbobsCOM.Company)myApp.DICompanyFactory();
            try
            {
                foreach (System.Data.DataRow r in t.Rows)
                {
                    string warehouse = Convert.ToString(r["Warehouse"]);
                    int rc;
                    if (Convert.ToInt32(r["OrderType"]) == 0)
                    {
                        var order = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                        order.ItemNo = Convert.ToString(r["ItemCode"]);
                        order.PlannedQuantity = Convert.ToDouble(r["Quantity"]);
                        order.DueDate = Convert.ToDateTime(r["DueDate"]);
                        if (warehouse != "") order.Warehouse = warehouse;
                        rc = order.Add();
                    }
                    else if (Convert.ToInt32(r["OrderType"]) == 1)
                    {
                        var doc = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oPurchaseOrders);
                        doc.CardCode = Convert.ToString(r["CardCode"]);
                        doc.DocDueDate = Convert.ToDateTime(r["DueDate"]);
                        doc.Lines.ItemCode = Convert.ToString(r["ItemCode"]);
                        doc.Lines.Quantity = Convert.ToDouble(r["Quantity"]);
                        if (warehouse != "") doc.Lines.WarehouseCode = warehouse;
                        rc = doc.Add();
                    }
                    else continue;
                    if (rc != 0)
                        myApp.StatusBar.SetText(company.GetLastErrorDescription(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    else
                        myApp.QueryRunner("UPDATE [@BXPORDERRECOMMENDATION] SET Status = 'D' WHERE DocEntry = @d", new Dictionary<string, object> { { "@d", r["DocEntry"] } });
                }
            }
            finally { company.Disconnect(); }
        }

        /// <summary>The order recommendation report (65217, also on Refresh 1304): the open recommendations of the scenario, one row each.</summary>
        private void ListRecommendations(FormHost report, string scenario)
        {
            if (report == null) return;
            myReports[report.UniqueID] = scenario;
            System.Data.DataTable t = OpenRecommendations(scenario);
            var m = (MatrixHost)report.ItemsHost.Get("3").Specific;
            m.Clear();
            m.AddRow(t.Rows.Count);
            for (int r = 0; r < t.Rows.Count; r++)
                foreach (System.Data.DataColumn c in t.Columns) m.SetCellWithoutValidation(r + 1, c.ColumnName, Text(t.Rows[r][c]));
        }

        /// <summary>The open order recommendations of a scenario (its AbsEntry), the report's columns.</summary>
        private System.Data.DataTable OpenRecommendations(string scenario)
        {
            return myApp.QueryRunner("SELECT DocEntry, OrderType, ItemCode, Quantity, DueDate, Warehouse, CardCode FROM [@BXPORDERRECOMMENDATION] " +
                "WHERE ObjAbs = @s AND Status = 'O' ORDER BY DocEntry", new Dictionary<string, object> { { "@s", scenario } });
        }

        /// <summary>The open order recommendation reports and their scenarios.</summary>
        private readonly Dictionary<string, string> myReports = new Dictionary<string, string>();

        /// <summary>Button "1" in OK mode: the order recommendation criteria (65215) open the report (65217) of the scenario chosen (combo 44); other forms close (null).</summary>
        public Action OkButtonAction(FormHost f)
        {
            if (f.TypeEx == "65215") return () => ListRecommendations(Open("65217"), ((ComboBox)f.Items.Item("44").Specific).Value);
            if (f.TypeEx == "10022") return () => ChooseDocument(f);
            return null;
        }

        /// <summary>Values of the standard matrix columns that the client shows as combo boxes, by bound field.</summary>
        private static readonly Dictionary<string, (string, string)[]> theComboFields = new Dictionary<string, (string, string)[]>
        {
            { "IssueType", new[] { ("B", "Backflush"), ("M", "Manual") } }, { "IssueMthd", new[] { ("B", "Backflush"), ("M", "Manual") } },
            { "ItemType", new[] { ("4", "Item"), ("290", "Resource"), ("-18", "Text") } }, { "Type", new[] { ("4", "Item"), ("290", "Resource"), ("-18", "Text") } }
        };

        /// <summary>
        /// A matrix (added, or the existing one extended) whose columns are bound to the table (a user field only once it is defined), then
        /// one column per user field of the table (UID U_...), as the client shows them: a column is
        /// a combo box when its field is one of the client's combo fields or a user field with valid
        /// values (UFD1), a picture for the row image (U_BXPRowImage, an image field), else an edit text.
        /// </summary>
        private void Matrix(FormHost f, string uid, string table, params (string, string)[] columns)
        {
            ItemHost item = f.ItemsHost.Get(uid) ?? Add(f, uid, BoFormItemTypes.it_MATRIX);
            var m = (SAPbouiCOM.Matrix)item.Specific;
            var userValues = new Dictionary<string, List<(string, string)>>();
            System.Data.DataTable t = myApp.QueryRunner("SELECT c.AliasID, u.FldValue, u.Descr FROM CUFD c LEFT JOIN UFD1 u ON u.TableID = c.TableID AND u.FieldID = c.FieldID WHERE c.TableID = @t ORDER BY c.FieldID, u.IndexID",
                new Dictionary<string, object> { { "@t", table } });
            foreach (System.Data.DataRow r in t.Rows)
            {
                string alias = "U_" + r[0];
                if (!userValues.ContainsKey(alias)) userValues[alias] = new List<(string, string)>();
                if (r[1] != DBNull.Value) userValues[alias].Add((Convert.ToString(r[1]), Convert.ToString(r[2])));
            }
            var all = columns.Concat(userValues.Keys.Select(a => (a, a))).ToList();
            var fields = new HashSet<string>(myApp.QueryRunner("SELECT * FROM [" + table + "] WHERE 1 = 0", null).Columns.Cast<System.Data.DataColumn>().Select(x => x.ColumnName), StringComparer.OrdinalIgnoreCase);
            foreach (var c in all)
            {
                if (((MatrixHost)m).ColumnList.Any(x => x.UniqueID == c.Item1)) continue;
                if (c.Item2 != null && c.Item2.StartsWith("U_") && !fields.Contains(c.Item2)) continue;   // a user field not (yet) defined
                (string, string)[] values = c.Item2 == null ? null : theComboFields.TryGetValue(c.Item2, out var v) ? v : userValues.TryGetValue(c.Item2, out var u) && u.Count > 0 ? u.ToArray() : null;
                Column col = m.Columns.Add(c.Item1, values != null ? BoFormItemTypes.it_COMBO_BOX : c.Item2 == "U_BXPRowImage" ? BoFormItemTypes.it_PICTURE : BoFormItemTypes.it_EDIT);
                if (values != null) foreach (var x in values) col.ValidValues.Add(x.Item1, x.Item2);
                if (c.Item2 != null) col.DataBind.SetBound(true, table, c.Item2);
            }
        }

        /// <summary>The default numbering series of an object (ONNM), "" when it has none.</summary>
        private string DefaultSeries(string objectCode)
        {
            System.Data.DataTable t = myApp.QueryRunner("SELECT DfltSeries FROM ONNM WHERE ObjectCode = @o", new Dictionary<string, object> { { "@o", objectCode } });
            return t.Rows.Count == 0 ? "" : Convert.ToString(t.Rows[0][0]);
        }

        /// <summary>The numbering series of an object (NNM1) as combo values: series number and name.</summary>
        private (string, string)[] Series(string objectCode)
        {
            System.Data.DataTable t = myApp.QueryRunner("SELECT Series, SeriesName FROM NNM1 WHERE ObjectCode = @o ORDER BY Series", new Dictionary<string, object> { { "@o", objectCode } });
            return t.Rows.Cast<System.Data.DataRow>().Select(r => (Convert.ToString(r[0]), Convert.ToString(r[1]))).ToArray();
        }

        // ---- main menu form 169: matrix "6"; column "0" menu UID, "1" row state (bound to a user
        // data source), "7" caption. A click on a module or folder row opens or closes it, on an
        // entry row activates the menu.
        private readonly HashSet<string> myExpanded = new HashSet<string>();

        private void BuildMainMenu(FormHost f)
        {
            f.DataSources.UserDataSources.Add("MnuState", BoDataType.dt_SHORT_TEXT, 30);
            var m = (SAPbouiCOM.Matrix)Add(f, "6", BoFormItemTypes.it_MATRIX).Specific;
            m.Columns.Add("0", BoFormItemTypes.it_EDIT);
            m.Columns.Add("1", BoFormItemTypes.it_EDIT).DataBind.SetBound(true, "", "MnuState");
            m.Columns.Add("7", BoFormItemTypes.it_EDIT);
            m.SelectionMode = BoMatrixSelect.ms_None;
            FillMainMenu(f);
        }

        private void FillMainMenu(FormHost f)
        {
            var m = (MatrixHost)f.ItemsHost.Get("6").Specific;
            var rows = new List<(string, string, string)>();
            MenuItemHost modules = myApp.Menus.Find("43520");
            Walk(modules.SubMenusHost, true, rows);
            m.Clear();
            m.AddRow(rows.Count);
            for (int r = 0; r < rows.Count; r++)
            {
                ((EditText)m.GetCellSpecific("0", r + 1)).Value = rows[r].Item1;
                ((EditText)m.GetCellSpecific("1", r + 1)).Value = rows[r].Item2;
                ((EditText)m.GetCellSpecific("7", r + 1)).Value = rows[r].Item3;
            }
        }

        private void Walk(MenusHost menus, bool top, List<(string, string, string)> rows)
        {
            foreach (MenuItemHost mi in menus.List.ToArray())
            {
                bool open = myExpanded.Contains(mi.UID);
                string state = mi.SubMenusHost == null ? "ENTRY" : (top ? "MODULE" : "FOLDER") + (open ? "_ON" : "");
                rows.Add((mi.UID, state, mi.String));
                if (open && mi.SubMenusHost != null) Walk(mi.SubMenusHost, false, rows);
            }
        }

        /// <summary>
        /// The client's reaction to a change, before the add-ons hear of it: the wizards' pages (MRP
        /// wizard 65200, procurement confirmation wizard 540010007); on a production order in
        /// add mode, a typed product (item 6) loads its BoM into the components (WOR1, matrix 37);
        /// a typed planned quantity (item 12) scales the components' planned quantities.
        /// </summary>
        public void OnClientItemAction(FormHost form, ItemEventData e)
        {
            if (e.EventType == BoEventTypes.et_ITEM_PRESSED && (form.TypeEx == "65200" || form.TypeEx == "540010007"))
            {
                // The wizards' pages: Back and Next move between the panes; the MRP wizard's 77 saves the scenario.
                if (e.ItemUID == "74" || e.ItemUID == "_wiz_back_") form.PaneLevel = Math.Max(1, form.PaneLevel - 1);
                else if (e.ItemUID == "75" || e.ItemUID == "_wiz_next_")
                {
                    if (form.TypeEx == "540010007" && form.PaneLevel == 7) ConfirmRecommendations(form);
                    form.PaneLevel = Math.Min(8, form.PaneLevel + 1);
                }
                else if (e.ItemUID == "77" && form.TypeEx == "65200") SaveScenario(form);
                return;
            }
            if (theDocuments.ContainsKey(form.TypeEx) && e.EventType == BoEventTypes.et_VALIDATE && e.ItemChanged && e.ItemUID == "38" && e.ColUID == "1")
            {
                // An item typed into a document row: quantity 1, the item's default warehouse, the
                // document's due date; an item in the last row opens a new empty row.
                var m = (MatrixHost)form.ItemsHost.Get("38").Specific;
                string item = ((EditText)m.GetCellSpecific("1", e.Row)).Value;
                if (item == "") return;
                // A typed item gets only quantity, warehouse and ship date here; the client also
                // fills in its description and price.
                System.Data.DataTable t = myApp.QueryRunner("SELECT DfltWH FROM OITM WHERE ItemCode = @c", new Dictionary<string, object> { { "@c", item } });
                if (((EditText)m.GetCellSpecific("11", e.Row)).Value == "") m.SetCellWithoutValidation(e.Row, "11", "1");
                if (t.Rows.Count > 0 && ((EditText)m.GetCellSpecific("24", e.Row)).Value == "") m.SetCellWithoutValidation(e.Row, "24", Convert.ToString(t.Rows[0][0]));
                if (((EditText)m.GetCellSpecific("25", e.Row)).Value == "") m.SetCellWithoutValidation(e.Row, "25", ((EditText)form.Items.Item("12").Specific).Value);
                if (e.Row == m.RowCount) m.AddRow(1);
                return;
            }
            if (form.TypeEx == "65214" && e.EventType == BoEventTypes.et_VALIDATE && e.ItemChanged && e.ItemUID == "13" && e.ColUID == "61")
            {
                // A production order's number typed into a receipt row: its product, warehouse and
                // entry (base document 202), type complete; a new empty row after the last one.
                var m = (MatrixHost)form.ItemsHost.Get("13").Specific;
                System.Data.DataTable t = myApp.QueryRunner("SELECT DocEntry, ItemCode, Warehouse FROM OWOR WHERE DocNum = @n",
                    new Dictionary<string, object> { { "@n", ((EditText)m.GetCellSpecific("61", e.Row)).Value } });
                if (t.Rows.Count == 0) return;
                m.SetCellWithoutValidation(e.Row, "1", Convert.ToString(t.Rows[0][1]));
                m.SetCellWithoutValidation(e.Row, "15", Convert.ToString(t.Rows[0][2]));
                if (((SpecificBase)m.GetCellSpecific("69", e.Row)).RawValue == "") m.SetCellWithoutValidation(e.Row, "69", "C");
                m.FlushToDataSource();
                var receiptLines = (DBDataSourceHost)form.DataSources.DBDataSources.Item("IGN1");
                receiptLines.SetValue("BaseType", e.Row - 1, "202");
                receiptLines.SetValue("BaseEntry", e.Row - 1, Convert.ToString(t.Rows[0][0]));
                if (e.Row == m.RowCount) m.AddRow(1);
                return;
            }
            if (form.TypeEx == "672" && e.EventType == BoEventTypes.et_VALIDATE && e.ItemChanged && e.ItemUID == "3" && e.ColUID == "1")
            {
                // An item typed into a BoM row: quantity 1, the item's default warehouse, manual issue, item type, its inventory unit;
                // an item in the last row opens a new empty row.
                var m = (MatrixHost)form.ItemsHost.Get("3").Specific;
                string item = ((EditText)m.GetCellSpecific("1", e.Row)).Value;
                if (item == "") return;
                // A BoM row gets only quantity, warehouse, issue method, type and unit here; the
                // client also fills in the item's description and price.
                System.Data.DataTable t = myApp.QueryRunner("SELECT DfltWH FROM OITM WHERE ItemCode = @c", new Dictionary<string, object> { { "@c", item } });
                foreach (var d in new[] { ("2", "1"), ("3", t.Rows.Count > 0 ? Convert.ToString(t.Rows[0][0]) : ""), ("46", "M"), ("1880000002", "4") })
                    if (((SpecificBase)m.GetCellSpecific(d.Item1, e.Row)).RawValue == "") m.SetCellWithoutValidation(e.Row, d.Item1, d.Item2);
                ShowUnit(m, e.Row);
                if (e.Row == m.RowCount) m.AddRow(1);
                return;
            }
            if (form.TypeEx != "65211" || e.EventType != BoEventTypes.et_VALIDATE || !e.ItemChanged || form.Mode == BoFormMode.fm_FIND_MODE) return;
            var head = (DBDataSourceHost)form.DataSources.DBDataSources.Item("OWOR");
            var lines = (DBDataSourceHost)form.DataSources.DBDataSources.Item("WOR1");
            var matrix = (MatrixHost)form.ItemsHost.Get("37").Specific;
            double qty = Num(head.GetValue("PlannedQty", 0));
            if (e.ItemUID == "6" && form.Mode == BoFormMode.fm_ADD_MODE)
            {
                System.Data.DataTable t = myApp.QueryRunner("SELECT m.ItemName, t.ToWH, t.Qauntity, l.Code, l.Quantity, l.Warehouse, l.Type, l.IssueMthd FROM OITM m LEFT JOIN OITT t ON t.Code = m.ItemCode " +
                    "LEFT JOIN ITT1 l ON l.Father = t.Code WHERE m.ItemCode = @c ORDER BY l.VisOrder, l.ChildNum", new Dictionary<string, object> { { "@c", head.GetValue("ItemCode", 0) } });
                lines.Clear();
                foreach (System.Data.DataRow r in t.Rows)
                {
                    head.SetValue("ProdName", 0, Convert.ToString(r[0]));
                    if (r[1] != DBNull.Value && head.GetValue("Warehouse", 0) == "") head.SetValue("Warehouse", 0, Convert.ToString(r[1]));
                    if (r[2] != DBNull.Value && qty <= 0) head.SetValue("PlannedQty", 0, Convert.ToString(qty = Convert.ToDouble(r[2]), System.Globalization.CultureInfo.InvariantCulture));   // the bill's quantity
                    if (r[3] == DBNull.Value) continue;
                    int n = lines.Size;
                    lines.InsertRecord(n);
                    double baseQty = Convert.ToDouble(r[4]) / (r[2] == DBNull.Value || Convert.ToDouble(r[2]) == 0 ? 1 : Convert.ToDouble(r[2]));
                    lines.SetValue("VisOrder", n, n.ToString());
                    lines.SetValue("ItemCode", n, Convert.ToString(r[3]));
                    lines.SetValue("BaseQty", n, baseQty.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    lines.SetValue("PlannedQty", n, (baseQty * qty).ToString(System.Globalization.CultureInfo.InvariantCulture));
                    lines.SetValue("wareHouse", n, Convert.ToString(r[5]));
                    lines.SetValue("ItemType", n, Convert.ToString(r[6]));
                    lines.SetValue("IssueType", n, Convert.ToString(r[7]));
                }
                matrix.LoadFromDataSource();
            }
            else if (e.ItemUID == "37" && e.ColUID == "2")
            {
                matrix.FlushToDataSource();
                lines.SetValue("PlannedQty", e.Row - 1, (Num(lines.GetValue("BaseQty", e.Row - 1)) * qty).ToString(System.Globalization.CultureInfo.InvariantCulture));
                matrix.LoadFromDataSource();
            }
            else if (e.ItemUID == "12")
            {
                matrix.FlushToDataSource();
                for (int i = 0; i < lines.Size; i++)
                    lines.SetValue("PlannedQty", i, (Num(lines.GetValue("BaseQty", i)) * qty).ToString(System.Globalization.CultureInfo.InvariantCulture));
                matrix.LoadFromDataSource();
            }
        }

        /// <summary>Host behaviour after item events: the main menu form reacts to clicks on its rows.</summary>
        public void OnAfterItemEvent(FormHost form, ItemEventData e)
        {
            if (form.TypeEx != "169" || e.EventType != BoEventTypes.et_CLICK || e.ItemUID != "6" || e.Row < 1) return;
            var m = (MatrixHost)form.ItemsHost.Get("6").Specific;
            string uid = ((EditText)m.GetCellSpecific("0", e.Row)).Value;
            MenuItemHost mi = myApp.Menus.Find(uid);
            if (mi == null) return;
            if (mi.SubMenusHost != null)
            {
                if (!myExpanded.Remove(uid)) myExpanded.Add(uid);
                FillMainMenu(form);
            }
            else myApp.ActivateMenuItem(uid);
        }
    }
}
