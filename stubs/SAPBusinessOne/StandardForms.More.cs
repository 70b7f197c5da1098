// Stand-in for the SAP Business One client program: more of the system forms the add-on extends
// (beside StandardForms.cs): issue for production 65213, A/R invoice 133, delivery 140, A/R and A/P
// reserve invoices 60091/60092 with the copy-from document list 10022, purchase quotation 540000988,
// purchase request 1470000200, inventory transfer 940, bin location master data 1470000002 and profit
// center 810, each with the items and matrix columns the add-on looks up.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SAPbouiCOM;
using SAPbouiCOM.Host;

namespace SAPBusinessOne
{
    public partial class StandardForms
    {
        static StandardForms()
        {
            // the menus the add-on activates to open these forms (4373 is the stand-in's choice)
            foreach (var m in new[] { ("4373", "65213"), ("2051", "140"), ("2053", "133"), ("2056", "60091"), ("2314", "60092"), ("39698", "540000988"),
                ("39724", "1470000200"), ("3080", "940"), ("1611", "1470000002"), ("1793", "810") })
                MenuForms.Add(m.Item1, m.Item2);
            foreach (var d in new[] { ("65213", "OIGE", "IGE1"), ("133", "OINV", "INV1"), ("140", "ODLN", "DLN1"), ("60091", "OINV", "INV1"), ("60092", "OPCH", "PCH1"),
                ("540000988", "OPQT", "PQT1"), ("1470000200", "OPRQ", "PRQ1"), ("940", "OWTR", "WTR1") })
                theRecords.Add(d.Item1, new[] { d.Item2, "DocEntry", d.Item3, "DocEntry", "DocumentParams", "DocEntry" });
            theRecords.Add("1470000002", new[] { "OBIN", "AbsEntry", null, null, "BinLocationParams", "AbsEntry" });
            theRecords.Add("810", new[] { "OPRC", "PrcCode", null, null, "ProfitCenterParams", "CenterCode" });
            foreach (var d in new[] { ("65213", SAPbobsCOM.BoObjectTypes.oInventoryGenExit), ("133", SAPbobsCOM.BoObjectTypes.oInvoices), ("140", SAPbobsCOM.BoObjectTypes.oDeliveryNotes),
                ("60091", SAPbobsCOM.BoObjectTypes.oInvoices), ("60092", SAPbobsCOM.BoObjectTypes.oPurchaseInvoices), ("540000988", SAPbobsCOM.BoObjectTypes.oPurchaseQuotations),
                ("1470000200", SAPbobsCOM.BoObjectTypes.oPurchaseRequest), ("940", SAPbobsCOM.BoObjectTypes.oStockTransfer) })
                theDocuments.Add(d.Item1, d.Item2);
        }

        private static readonly Dictionary<string, string> theMoreTitles = new Dictionary<string, string>
        {
            { "65213", "Issue for Production" }, { "133", "A/R Invoice" }, { "140", "Delivery" }, { "60091", "A/R Reserve Invoice" }, { "60092", "A/P Reserve Invoice" },
            { "10022", "Document List" }, { "540000988", "Purchase Quotation" }, { "1470000200", "Purchase Request" }, { "940", "Inventory Transfer" },
            { "1470000002", "Bin Location Master Data" }, { "810", "Profit Center" }
        };

        /// <summary>The documents a sales document is copied from (its "Copy From" button 10000330): object type, name, header and lines table.</summary>
        private static readonly Dictionary<string, (string, string, string)> theBaseDocuments = new Dictionary<string, (string, string, string)>
        {
            { "23", ("Sales Quotations", "OQUT", "QUT1") }, { "17", ("Sales Orders", "ORDR", "RDR1") }, { "15", ("Deliveries", "ODLN", "DLN1") }
        };

        /// <summary>The copy-from bases of each sales document form.</summary>
        private static readonly Dictionary<string, string[]> theCopyFrom = new Dictionary<string, string[]>
        {
            { "139", new[] { "23" } }, { "140", new[] { "23", "17" } }, { "133", new[] { "23", "17", "15" } }, { "60091", new[] { "23", "17" } }
        };

        /// <summary>An open document list (10022): the form it copies into and the base object type.</summary>
        private readonly Dictionary<string, (string, string)> myChoosers = new Dictionary<string, (string, string)>();

        /// <summary>The matrix holding a document form's lines.</summary>
        private static string LinesMatrix(string formType)
        {
            return formType == "65214" || formType == "65213" ? "13" : formType == "940" ? "23" : "38";
        }

        /// <summary>The menu entries of the forms of this file (Financials 1536 and the issue for production's 4373 are the stand-in's choice).</summary>
        private void BuildMoreMenus()
        {
            foreach (var e in new[] { ("2048", "2051", "Delivery"), ("2048", "2053", "A/R Invoice"), ("2048", "2056", "A/R Reserve Invoice"),
                ("2304", "39724", "Purchase Request"), ("2304", "39698", "Purchase Quotation"), ("2304", "2314", "A/P Reserve Invoice"),
                ("3072", "3080", "Inventory Transfer"), ("3072", "1611", "Bin Locations"), ("4352", "4373", "Issue for Production") })
                myApp.Menus.Find(e.Item1).SubMenusHost.Add(e.Item2, e.Item3, BoMenuType.mt_STRING, -1);
            Popup(myApp.Menus.Find("43520").SubMenusHost, "1536", "Financials").Add("1793", "Profit Centers", BoMenuType.mt_STRING, -1);
        }

        /// <summary>The items of the forms of this file (after the document forms' common items, before the buttons 1 and 2).</summary>
        private void BuildMore(FormHost f, string type)
        {
            if (theCopyFrom.ContainsKey(type))
            {
                Combo(f, "10000330", null, null, theCopyFrom[type].Select(b => (b, theBaseDocuments[b].Item1)).ToArray());
                f.ItemsHost.Get("10000330").AffectsFormMode = false;
            }
            string title;
            if (!theMoreTitles.TryGetValue(type, out title)) return;
            f.Title = title;
            switch (type)
            {
                case "540000988":
                case "1470000200":
                    Matrix(f, "38", theRecords[type][2], ("3", "Dscription"), ("212", "unitMsr"));
                    break;
                case "65213":
                    // lines: the production order's number (61) and its component line (60), the quantity (9)
                    f.ObjectType = "60";
                    Db(f, "OIGE"); Db(f, "IGE1");
                    f.DataSources.DBDataSources.Item("OIGE").SetValue("Series", 0, DefaultSeries("60"));
                    Edit(f, "7", "OIGE", "DocNum");
                    Matrix(f, "13", "IGE1", ("0", "VisOrder"), ("61", "BaseRef"), ("60", "BaseLine"), ("1", "ItemCode"), ("9", "Quantity"), ("15", "WhsCode"));
                    ((MatrixHost)f.ItemsHost.Get("13").Specific).AddRow(1);
                    break;
                case "940":
                    f.ObjectType = "67";
                    Db(f, "OWTR"); Db(f, "WTR1");
                    Edit(f, "11", "OWTR", "DocNum"); Edit(f, "3", "OWTR", "CardCode"); Edit(f, "14", "OWTR", "DocDate");
                    Matrix(f, "23", "WTR1", ("0", "VisOrder"), ("1", "ItemCode"), ("10", "Quantity"), ("5", "WhsCode"));
                    ((MatrixHost)f.ItemsHost.Get("23").Specific).AddRow(1);
                    break;
                case "1470000002":
                    // the client's OK button of this form is 1470000004
                    Db(f, "OBIN");
                    Edit(f, "1470000031", "OBIN", "BinCode"); Edit(f, "1470000008", "OBIN", "WhsCode"); Edit(f, "1470000018", "OBIN", "Descr");
                    Button(f, "1470000004", "OK");
                    break;
                case "810":
                    Db(f, "OPRC");
                    Edit(f, "5", "OPRC", "PrcCode"); Edit(f, "6", "OPRC", "PrcName");
                    break;
                case "10022":
                    var list = (SAPbouiCOM.Matrix)Add(f, "7", BoFormItemTypes.it_MATRIX).Specific;
                    foreach (string c in new[] { "DocNum", "CardCode", "DocDate", "DocDueDate" }) list.Columns.Add(c, BoFormItemTypes.it_EDIT);
                    list.SelectionMode = BoMatrixSelect.ms_Single;
                    break;
            }
        }

        /// <summary>
        /// The client's reaction to a change on the forms of this file, before the add-ons hear of
        /// it: a base chosen in "Copy From" (10000330) opens the list of the business partner's open
        /// documents of that base (10022); a production order's number or component line typed into
        /// an issue row (65213) gives the component's item and warehouse; the bin location form's OK
        /// (1470000004) finds in find mode.
        /// </summary>
        public void OnMoreClientItemAction(FormHost form, ItemEventData e)
        {
            if (e.EventType == BoEventTypes.et_COMBO_SELECT && e.ItemUID == "10000330" && theCopyFrom.ContainsKey(form.TypeEx))
            {
                string baseType = ((ComboBox)form.Items.Item("10000330").Specific).Value;
                if (baseType != "") OpenDocumentList(form, baseType);
                return;
            }
            if (form.TypeEx == "1470000002" && e.EventType == BoEventTypes.et_ITEM_PRESSED && e.ItemUID == "1470000004" && form.Mode == BoFormMode.fm_FIND_MODE)
            {
                FindRecord(form);
                return;
            }
            if (form.TypeEx != "65213" || e.EventType != BoEventTypes.et_VALIDATE || !e.ItemChanged || e.ItemUID != "13" || (e.ColUID != "61" && e.ColUID != "60")) return;
            var m = (MatrixHost)form.ItemsHost.Get("13").Specific;
            if (((EditText)m.GetCellSpecific("60", e.Row)).Value == "") m.SetCellWithoutValidation(e.Row, "60", "0");
            System.Data.DataTable t = myApp.QueryRunner("SELECT o.DocEntry, l.ItemCode, l.wareHouse FROM OWOR o JOIN WOR1 l ON l.DocEntry = o.DocEntry WHERE o.DocNum = @n AND l.LineNum = @l",
                new Dictionary<string, object> { { "@n", ((EditText)m.GetCellSpecific("61", e.Row)).Value }, { "@l", ((EditText)m.GetCellSpecific("60", e.Row)).Value } });
            if (t.Rows.Count == 0) return;
            m.SetCellWithoutValidation(e.Row, "1", Convert.ToString(t.Rows[0][1]));
            m.SetCellWithoutValidation(e.Row, "15", Convert.ToString(t.Rows[0][2]));
            m.FlushToDataSource();
            ((DBDataSourceHost)form.DataSources.DBDataSources.Item("IGE1")).SetValue("BaseEntry", e.Row - 1, Convert.ToString(t.Rows[0][0]));
            if (e.Row == m.RowCount) m.AddRow(1);
        }

        /// <summary>The document list (10022) of the open documents of the base type, of the form's business partner when one is typed.</summary>
        private void OpenDocumentList(FormHost target, string baseType)
        {
            string card = ((DBDataSourceHost)target.DataSources.DBDataSources.Item(theRecords[target.TypeEx][0])).GetValue("CardCode", 0).Trim();
            FormHost list = Open("10022");
            if (list == null) return;
            myChoosers[list.UniqueID] = (target.UniqueID, baseType);
            System.Data.DataTable t = myApp.QueryRunner("SELECT DocNum, CardCode, DocDate, DocDueDate FROM [" + theBaseDocuments[baseType].Item2 + "] WHERE DocStatus = 'O' AND (@c = '' OR CardCode = @c) ORDER BY DocNum",
                new Dictionary<string, object> { { "@c", card } });
            var m = (MatrixHost)list.ItemsHost.Get("7").Specific;
            m.AddRow(t.Rows.Count);
            for (int r = 0; r < t.Rows.Count; r++)
                for (int c = 0; c < 4; c++)
                    m.SetCellWithoutValidation(r + 1, new[] { "DocNum", "CardCode", "DocDate", "DocDueDate" }[c], Text(t.Rows[r][c]));
        }

        /// <summary>Button "1" of the document list: the selected document's lines (and its business partner, if none is typed) go into the form it was opened from; the list closes.</summary>
        private void ChooseDocument(FormHost list)
        {
            var m = (MatrixHost)list.ItemsHost.Get("7").Specific;
            int row = m.GetNextSelectedRow();
            (string, string) link;
            if (!myChoosers.TryGetValue(list.UniqueID, out link) || row < 1) { list.Close(); return; }
            myChoosers.Remove(list.UniqueID);
            FormHost target = myApp.Forms.List.ToArray().FirstOrDefault(x => x.UniqueID == link.Item1);
            (string, string, string) source = theBaseDocuments[link.Item2];
            System.Data.DataTable t = myApp.QueryRunner("SELECT h.CardCode, l.ItemCode, l.Quantity, l.WhsCode, l.ShipDate, l.Price FROM [" + source.Item2 + "] h JOIN [" + source.Item3 +
                "] l ON l.DocEntry = h.DocEntry WHERE h.DocNum = @n ORDER BY l.LineNum", new Dictionary<string, object> { { "@n", ((EditText)m.GetCellSpecific("DocNum", row)).Value } });
            list.Close();
            if (target == null || t.Rows.Count == 0) return;
            string[] r = theRecords[target.TypeEx];
            var head = (DBDataSourceHost)target.DataSources.DBDataSources.Item(r[0]);
            if (head.GetValue("CardCode", 0).Trim() == "") head.SetValue("CardCode", 0, Convert.ToString(t.Rows[0][0]));
            var matrix = (MatrixHost)target.ItemsHost.Get("38").Specific;
            matrix.FlushToDataSource();
            var lines = (DBDataSourceHost)target.DataSources.DBDataSources.Item(r[2]);
            for (int i = lines.Size - 1; i >= 0; i--) if (lines.GetValue("ItemCode", i) == "") lines.RemoveRecord(i);
            foreach (System.Data.DataRow l in t.Rows)
            {
                int n = lines.Size;
                lines.InsertRecord(n);
                lines.SetValue("VisOrder", n, n.ToString());
                foreach (string field in new[] { "ItemCode", "Quantity", "WhsCode", "ShipDate", "Price" }) lines.SetValue(field, n, Text(l[field]));
            }
            matrix.LoadFromDataSource();
            matrix.AddRow(1);
            target.Select();
        }

        private static string Text(object v)
        {
            if (v == null || v == DBNull.Value) return "";
            if (v is DateTime d) return d.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
