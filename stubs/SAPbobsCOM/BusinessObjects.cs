// Stand-in for the SAP Business One DI API (SAPbobsCOM): business objects on the SAP tables of
// the company database (production orders OWOR/WOR1, product trees OITT/ITT1, marketing
// documents ORDR/RDR1..., items OITM with their price-list prices ITM1, item groups OITB, users OUSR, employees OHEM).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SAPbobsCOM.StandIn;

namespace SAPbobsCOM.StandIn
{
    /// <summary>A header row with optional lines, read by key and written with parameters.</summary>
    public abstract class BusinessObject : DIObject
    {
        internal readonly Company Co;
        private readonly string myHead, myLine, myKey, myLineKey;
        internal RowData Head;
        internal List<RowData> LineRows = new List<RowData>();
        internal int Current;
        private readonly RowData myLineTemplate;
        internal bool Loaded;

        internal BusinessObject(Company co, string head, string key, string line = null, string lineKey = null)
        {
            Co = co; myHead = head; myKey = key; myLine = line; myLineKey = lineKey;
            Head = RowData.FromSchema(co.Schema(head));
            if (line != null)
            {
                myLineTemplate = RowData.FromSchema(co.Schema(line));
                LineRows.Add(myLineTemplate.Fresh());
            }
        }

        public UserFields UserFields { get { return new UserFields(() => Head); } }
        internal RowData Line { get { return LineRows[Current]; } }
        internal void AddLine() { LineRows.Add(myLineTemplate.Fresh()); Current = LineRows.Count - 1; }

        /// <summary>Reads the object (and its lines) by key; false with the DI error -2028 if absent.</summary>
        internal bool Load(object key, string lineOrder)
        {
            DataTable t = Co.Query("SELECT * FROM [" + myHead + "] WHERE [" + myKey + "] = @k", "@k", key);
            if (t.Rows.Count == 0)
            {
                Co.Fail(-2028, "No matching records found (ODBC -2028)");
                return false;
            }
            Head = Head.Fresh();
            Head.Load(t.Rows[0]);
            if (myLine != null)
            {
                LineRows = new List<RowData>();
                foreach (DataRow r in Co.Query("SELECT * FROM [" + myLine + "] WHERE [" + myLineKey + "] = @k ORDER BY [" + lineOrder + "]", "@k", key).Rows)
                {
                    RowData d = myLineTemplate.Fresh();
                    d.Load(r);
                    LineRows.Add(d);
                }
                if (LineRows.Count == 0) LineRows.Add(myLineTemplate.Fresh());
                Current = 0;
            }
            Loaded = true;
            return true;
        }

        internal void Insert(string table, RowData r)
        {
            var cols = r.Names.Where(n => r.Values[n] != null).ToList();
            var args = new List<object>();
            for (int i = 0; i < cols.Count; i++) { args.Add("@p" + i); args.Add(r.Values[cols[i]]); }
            Co.Execute("INSERT INTO [" + table + "] (" + string.Join(", ", cols.Select(c => "[" + c + "]")) + ") VALUES (" +
                string.Join(", ", cols.Select((c, i) => "@p" + i)) + ")", args.ToArray());
        }

        internal void UpdateHead()
        {
            var cols = Head.Names.Where(n => !string.Equals(n, myKey, StringComparison.OrdinalIgnoreCase)).ToList();
            var args = new List<object> { "@k", Head.Get(myKey) };
            for (int i = 0; i < cols.Count; i++) { args.Add("@p" + i); args.Add(Head.Values[cols[i]]); }
            Co.Execute("UPDATE [" + myHead + "] SET " + string.Join(", ", cols.Select((c, i) => "[" + c + "] = @p" + i)) +
                " WHERE [" + myKey + "] = @k", args.ToArray());
        }

        /// <summary>Lines are written anew: the stored ones are replaced by the object's.</summary>
        internal void WriteLines(object key, Func<RowData, bool> isLine, string lineNum)
        {
            Co.Execute("DELETE FROM [" + myLine + "] WHERE [" + myLineKey + "] = @k", "@k", key);
            int n = 0;
            foreach (RowData l in LineRows.Where(isLine))
            {
                l.Values[myLineKey] = key;
                if (l.Has("VisOrder")) l.Values["VisOrder"] = n;
                l.Values[lineNum] = n++;
                Insert(myLine, l);
            }
        }

        /// <summary>
        /// A new object's defaults as the DI API gives them: the default series of its object type
        /// (ONNM) when none was set, and the user fields' default values (CUFD.Dflt) where none was set.
        /// </summary>
        internal void ApplyDefaults(string objectCode)
        {
            if (Head.Has("Series") && Head.Num("Series") == 0)
            {
                DataTable s = Co.Query("SELECT DfltSeries FROM ONNM WHERE ObjectCode = @o", "@o", objectCode);
                if (s.Rows.Count > 0 && s.Rows[0][0] != DBNull.Value) Head.Values["Series"] = s.Rows[0][0];
            }
            UserFieldDefaults(myHead, new[] { Head });
            if (myLine != null) UserFieldDefaults(myLine, LineRows);
        }

        private void UserFieldDefaults(string table, IEnumerable<RowData> rows)
        {
            foreach (DataRow f in Co.Query("SELECT AliasID, Dflt FROM CUFD WHERE TableID = @t AND Dflt IS NOT NULL AND Dflt <> ''", "@t", table).Rows)
                foreach (RowData r in rows)
                    if (r.Has("U_" + f[0]) && r.Get("U_" + f[0]) == null) r.Values["U_" + f[0]] = f[1];
        }

        /// <summary>
        /// Here DocNum is the largest DocNum in the table plus one, whatever the series. The DI API
        /// takes a document's DocNum from the next number of its numbering series (NNM1), so
        /// numbers from the stub can differ from real ones when more than one series is used.
        /// </summary>
        internal int NextNumber(string table, string column)
        {
            return Convert.ToInt32(Co.Query("SELECT COALESCE(MAX([" + column + "]), 0) + 1 FROM [" + table + "]").Rows[0][0]);
        }

        internal bool ItemExists(string code)
        {
            return Co.Query("SELECT ItemCode FROM OITM WHERE ItemCode = @c", "@c", code).Rows.Count > 0;
        }

        /// <summary>An existing item's name.</summary>
        internal object ItemName(string code)
        {
            return Co.Query("SELECT ItemName FROM OITM WHERE ItemCode = @c", "@c", code).Rows[0][0];
        }

        /// <summary>Runs a write; DI methods answer 0 or an error code (GetLastError).</summary>
        internal int Run(Func<int> body)
        {
            try { return body(); }
            catch (Exception e) { return Co.Fail(-1, e.Message); }
        }
    }

    public abstract class Lines : DIObject
    {
        internal readonly BusinessObject Owner;
        internal Lines(BusinessObject owner) { Owner = owner; }
        public int Count { get { return Owner.LineRows.Count; } }
        public void SetCurrentLine(int LineNum)
        {
            if (LineNum < 0 || LineNum >= Owner.LineRows.Count) throw new System.Runtime.InteropServices.COMException("Invalid row [" + LineNum + "]", -1);
            Owner.Current = LineNum;
        }
        /// <summary>Appends a line and makes it the current one.</summary>
        public void Add() { Owner.AddLine(); }
        public UserFields UserFields { get { return new UserFields(() => Owner.Line); } }
        internal RowData L { get { return Owner.Line; } }
    }

}

namespace SAPbobsCOM
{
    public class ProductionOrders : BusinessObject
    {
        internal ProductionOrders(Company co) : base(co, "OWOR", "DocEntry", "WOR1", "DocEntry")
        {
            Head.Values["Status"] = "P";
            Head.Values["Type"] = "S";
            Head.Values["PostDate"] = DateTime.Today;
        }
        private static readonly string[] theStatus = { "P", "R", "L", "C" };
        private static readonly string[] theType = { "S", "P", "D" };

        public int AbsoluteEntry { get { return (int)Head.Num("DocEntry"); } }
        public int DocumentNumber { get { return (int)Head.Num("DocNum"); } }
        public int Series { get { return (int)Head.Num("Series"); } set { Head.Set("Series", value); } }
        public string ItemNo { get { return Head.Str("ItemCode"); } set { Head.Set("ItemCode", value); } }
        public double PlannedQuantity { get { return Head.Num("PlannedQty"); } set { Head.Set("PlannedQty", value); } }
        public double CompletedQuantity { get { return Head.Num("CmpltQty"); } }
        public DateTime DueDate { get { return Head.Date("DueDate"); } set { Head.Set("DueDate", value); } }
        public DateTime StartDate { get { return Head.Date("StartDate"); } set { Head.Set("StartDate", value); } }
        public DateTime PostingDate { get { return Head.Date("PostDate"); } set { Head.Set("PostDate", value); } }
        public string Warehouse { get { return Head.Str("Warehouse"); } set { Head.Set("Warehouse", value); } }
        public string Project { get { return Head.Str("Project"); } set { Head.Set("Project", value); } }
        public string Remarks { get { return Head.Str("Comments"); } set { Head.Set("Comments", value); } }
        public BoProductionOrderStatusEnum ProductionOrderStatus
        {
            get { return (BoProductionOrderStatusEnum)Array.IndexOf(theStatus, Head.Str("Status")); }
            set { Head.Set("Status", theStatus[(int)value]); }
        }
        public BoProductionOrderTypeEnum ProductionOrderType
        {
            get { return (BoProductionOrderTypeEnum)Array.IndexOf(theType, Head.Str("Type")); }
            set { Head.Set("Type", theType[(int)value]); }
        }
        public ProductionOrders_Lines Lines { get { return new ProductionOrders_Lines(this); } }

        private string myStoredStatus;

        public bool GetByKey(int DocEntry)
        {
            bool ok = Load(DocEntry, "LineNum");
            myStoredStatus = ok ? Head.Str("Status") : null;
            return ok;
        }

        private int Check()
        {
            if (!ItemExists(ItemNo)) return Co.Fail(-10, "Invalid item number [OWOR.ItemCode] '" + ItemNo + "'");
            if (PlannedQuantity <= 0) return Co.Fail(-10, "Planned quantity must be greater than zero [OWOR.PlannedQty]");
            foreach (RowData l in LineRows.Where(IsLine))
                if (l.Num("ItemType") != (int)ProductionItemType.pit_Resource && !ItemExists(l.Str("ItemCode")))
                    return Co.Fail(-10, "Invalid item number [WOR1.ItemCode] '" + l.Str("ItemCode") + "'");
            return 0;
        }

        private static bool IsLine(RowData l) { return l.Str("ItemCode") != ""; }

        /// <summary>
        /// Adds the order (status planned or released). A standard order given no lines gets its
        /// item's bill of materials, scaled to the planned quantity.
        /// </summary>
        public int Add()
        {
            return Run(() =>
            {
                if (Head.Str("Status") != "P" && Head.Str("Status") != "R")
                    return Co.Fail(-5002, "A production order can only be added as planned or released");
                if (Head.Str("Warehouse") == "" && ItemExists(ItemNo))
                    Head.Values["Warehouse"] = Co.Query("SELECT DfltWH FROM OITM WHERE ItemCode = @c", "@c", ItemNo).Rows[0][0];
                if (Head.Str("ProdName") == "" && ItemExists(ItemNo)) Head.Values["ProdName"] = ItemName(ItemNo);
                if (Head.Str("Type") == "S" && !LineRows.Any(IsLine)) ExplodeBoM();
                ApplyDefaults("202");
                int rc = Check();
                if (rc != 0) return rc;
                int entry = 0;
                Co.Atomic(() =>
                {
                    entry = NextNumber("OWOR", "DocEntry");
                    Head.Values["DocEntry"] = entry;
                    Head.Values["DocNum"] = NextNumber("OWOR", "DocNum");
                    // the client numbers an order in the default series of production orders when none is given
                    if (Head.Num("Series") == 0) Head.Values["Series"] = Co.Query("SELECT DfltSeries FROM ONNM WHERE ObjectCode = @o", "@o", "202").Rows.Cast<DataRow>().Select(r => r[0]).FirstOrDefault() ?? 0;
                    if (Head.Get("DueDate") == null) Head.Values["DueDate"] = DateTime.Today;
                    if (Head.Get("StartDate") == null) Head.Values["StartDate"] = Head.Get("PostDate");
                    foreach (RowData l in LineRows.Where(IsLine))
                        if (l.Get("wareHouse") == null) l.Values["wareHouse"] = Head.Get("Warehouse");
                    Insert("OWOR", Head);
                    WriteLines(entry, IsLine, "LineNum");
                });
                Co.SetNewObject(entry.ToString(), "202");
                return 0;
            });
        }

        private void ExplodeBoM()
        {
            DataTable tree = Co.Query("SELECT Qauntity FROM OITT WHERE Code = @c", "@c", ItemNo);
            if (tree.Rows.Count == 0) return;
            double treeQty = Convert.ToDouble(tree.Rows[0][0]);
            if (treeQty == 0) treeQty = 1;
            LineRows.RemoveAll(l => !IsLine(l));
            foreach (DataRow c in Co.Query("SELECT Code, Quantity, Warehouse, Type FROM ITT1 WHERE Father = @c ORDER BY ChildNum", "@c", ItemNo).Rows)
            {
                AddLine();
                double baseQty = Convert.ToDouble(c["Quantity"]) / treeQty;
                Line.Values["ItemCode"] = c["Code"];
                Line.Values["BaseQty"] = baseQty;
                Line.Values["PlannedQty"] = baseQty * PlannedQuantity;
                Line.Values["wareHouse"] = c["Warehouse"] == DBNull.Value || (string)c["Warehouse"] == "" ? null : c["Warehouse"];
                Line.Values["ItemType"] = c["Type"] == DBNull.Value ? (int)ProductionItemType.pit_Item : Convert.ToInt32(c["Type"]);
            }
            if (LineRows.Count == 0) AddLine();
            Current = 0;
        }

        /// <summary>Writes the changes; closed or cancelled orders stay as they are, a released order goes back to planned only while nothing was issued to it or received from it.</summary>
        public int Update()
        {
            return Run(() =>
            {
                if (!Loaded) return Co.Fail(-5002, "No production order read (GetByKey)");
                if (myStoredStatus == "L" || myStoredStatus == "C") return Co.Fail(-5002, "Closed or canceled production orders cannot be changed");
                if (myStoredStatus == "R" && Head.Str("Status") == "P" && Co.Query("SELECT 1 FROM IGE1 WHERE BaseType = 202 AND BaseEntry = @e UNION ALL SELECT 1 FROM IGN1 WHERE BaseType = 202 AND BaseEntry = @e", "@e", Head.Get("DocEntry")).Rows.Count > 0)
                    return Co.Fail(-5002, "A released production order with issues or receipts cannot be set back to planned");
                if (Head.Str("Status") == "C") return Co.Fail(-5002, "Use Cancel to cancel a production order");
                int rc = Check();
                if (rc != 0) return rc;
                Co.Atomic(() =>
                {
                    if (Head.Str("Status") == "L" && Head.Get("CloseDate") == null && Head.Has("CloseDate")) Head.Values["CloseDate"] = DateTime.Today;
                    UpdateHead();
                    WriteLines(Head.Get("DocEntry"), IsLine, "LineNum");
                });
                myStoredStatus = Head.Str("Status");
                return 0;
            });
        }

        public int Cancel()
        {
            return Run(() =>
            {
                if (!Loaded) return Co.Fail(-5002, "No production order read (GetByKey)");
                if (myStoredStatus != "P" && myStoredStatus != "R") return Co.Fail(-5002, "Only planned or released production orders can be canceled");
                Co.Execute("UPDATE OWOR SET Status = 'C' WHERE DocEntry = @k", "@k", Head.Get("DocEntry"));
                Head.Values["Status"] = myStoredStatus = "C";
                return 0;
            });
        }
    }

    public class ProductionOrders_Lines : Lines
    {
        internal ProductionOrders_Lines(ProductionOrders owner) : base(owner) { }
        public int LineNumber { get { return (int)L.Num("LineNum"); } }
        public string ItemNo { get { return L.Str("ItemCode"); } set { L.Set("ItemCode", value); } }
        public ProductionItemType ItemType { get { return L.Get("ItemType") == null ? ProductionItemType.pit_Item : (ProductionItemType)(int)L.Num("ItemType"); } set { L.Set("ItemType", (int)value); } }
        public double BaseQuantity { get { return L.Num("BaseQty"); } set { L.Set("BaseQty", value); } }
        public double PlannedQuantity { get { return L.Num("PlannedQty"); } set { L.Set("PlannedQty", value); } }
        public double IssuedQuantity { get { return L.Num("IssuedQty"); } }
        public string Warehouse { get { return L.Str("wareHouse"); } set { L.Set("wareHouse", value); } }
        public BoIssueMethod ProductionOrderIssueType { get { return L.Str("IssueType") == "B" ? BoIssueMethod.im_Backflush : BoIssueMethod.im_Manual; } set { L.Set("IssueType", value == BoIssueMethod.im_Backflush ? "B" : "M"); } }
    }

    public class ProductTrees : BusinessObject
    {
        internal ProductTrees(Company co) : base(co, "OITT", "Code", "ITT1", "Father") { Head.Values["TreeType"] = "P"; Head.Values["Qauntity"] = 1.0; }
        public string TreeCode { get { return Head.Str("Code"); } set { Head.Set("Code", value); } }
        public double Quantity { get { return Head.Num("Qauntity"); } set { Head.Set("Qauntity", value); } }
        public string Warehouse { get { return Head.Str("ToWH"); } set { Head.Set("ToWH", value); } }
        public int PriceList { get { return (int)Head.Num("PriceList"); } set { Head.Set("PriceList", value); } }
        /// <summary>OITT.TreeType, one letter a type: N, A, S, P, T, I in the order of BoItemTreeTypes.</summary>
        public BoItemTreeTypes TreeType { get { return (BoItemTreeTypes)Math.Max(0, "NASPTI".IndexOf(Head.Str("TreeType"))); } set { Head.Set("TreeType", "NASPTI"[(int)value].ToString()); } }
        public ProductTrees_Lines Items { get { return new ProductTrees_Lines(this); } }
        public bool GetByKey(string TreeCode) { return Load(TreeCode, "ChildNum"); }

        private static bool IsLine(RowData l) { return l.Str("Code") != ""; }

        private int Check()
        {
            if (!ItemExists(TreeCode)) return Co.Fail(-10, "Invalid item number [OITT.Code] '" + TreeCode + "'");
            foreach (RowData l in LineRows.Where(IsLine))
            {
                if (l.Str("Code") == TreeCode) return Co.Fail(-10, "An item cannot be a component of itself [ITT1.Code]");
                if (l.Num("Type") != (int)ProductionItemType.pit_Resource && !ItemExists(l.Str("Code"))) return Co.Fail(-10, "Invalid item number [ITT1.Code] '" + l.Str("Code") + "'");
            }
            return 0;
        }

        public int Add()
        {
            return Run(() =>
            {
                int rc = Check();
                if (rc != 0) return rc;
                if (Co.Query("SELECT Code FROM OITT WHERE Code = @c", "@c", TreeCode).Rows.Count > 0) return Co.Fail(-2035, "This entry already exists in the following tables [OITT]");
                Co.Atomic(() =>
                {
                    Insert("OITT", Head);
                    WriteLines(TreeCode, IsLine, "ChildNum");
                    Co.Execute("UPDATE OITM SET TreeType = @t WHERE ItemCode = @c", "@t", Head.Str("TreeType"), "@c", TreeCode);
                });
                Co.SetNewObject(TreeCode, "66");
                return 0;
            });
        }

        public int Update()
        {
            return Run(() =>
            {
                if (!Loaded) return Co.Fail(-5002, "No product tree read (GetByKey)");
                int rc = Check();
                if (rc != 0) return rc;
                Co.Atomic(() => { UpdateHead(); WriteLines(TreeCode, IsLine, "ChildNum"); });
                return 0;
            });
        }
    }

    public class ProductTrees_Lines : Lines
    {
        internal ProductTrees_Lines(ProductTrees owner) : base(owner) { }
        public string ItemCode { get { return L.Str("Code"); } set { L.Set("Code", value); } }
        public double Quantity { get { return L.Num("Quantity"); } set { L.Set("Quantity", value); } }
        public string Warehouse { get { return L.Str("Warehouse"); } set { L.Set("Warehouse", value); } }
        public ProductionItemType ItemType { get { return L.Get("Type") == null ? ProductionItemType.pit_Item : (ProductionItemType)(int)L.Num("Type"); } set { L.Set("Type", (int)value); } }
        public string ParentItem { get { return L.Str("Father"); } }
        public int ChildNum { get { return (int)L.Num("ChildNum"); } }
    }

    /// <summary>Marketing and inventory documents: header and lines tables by object type.</summary>
    public class Documents : BusinessObject
    {
        private static readonly Dictionary<BoObjectTypes, string[]> theTables = new Dictionary<BoObjectTypes, string[]>
        {
            { BoObjectTypes.oOrders, new[] { "ORDR", "RDR1" } }, { BoObjectTypes.oPurchaseOrders, new[] { "OPOR", "POR1" } },
            { BoObjectTypes.oQuotations, new[] { "OQUT", "QUT1" } }, { BoObjectTypes.oDrafts, new[] { "ODRF", "DRF1" } },
            { BoObjectTypes.oInvoices, new[] { "OINV", "INV1" } }, { BoObjectTypes.oPurchaseInvoices, new[] { "OPCH", "PCH1" } },
            { BoObjectTypes.oInventoryGenEntry, new[] { "OIGN", "IGN1" } }, { BoObjectTypes.oInventoryGenExit, new[] { "OIGE", "IGE1" } },
            { BoObjectTypes.oStockTransfer, new[] { "OWTR", "WTR1" } }, { BoObjectTypes.oPurchaseQuotations, new[] { "OPQT", "PQT1" } },
            { BoObjectTypes.oPurchaseDeliveryNotes, new[] { "OPDN", "PDN1" } }, { BoObjectTypes.oPurchaseReturns, new[] { "ORPD", "RPD1" } },
            { BoObjectTypes.oDeliveryNotes, new[] { "ODLN", "DLN1" } }, { BoObjectTypes.oPurchaseRequest, new[] { "OPRQ", "PRQ1" } }
        };
        private readonly BoObjectTypes myType;
        internal Documents(Company co, BoObjectTypes type) : base(co, theTables[type][0], "DocEntry", theTables[type][1], "DocEntry")
        {
            myType = type;
            Head.Values["DocStatus"] = "O";
            Head.Values["CANCELED"] = "N";
            Head.Values["DocDate"] = DateTime.Today;
        }
        public int DocEntry { get { return (int)Head.Num("DocEntry"); } }
        public int DocNum { get { return (int)Head.Num("DocNum"); } }
        public string CardCode { get { return Head.Str("CardCode"); } set { Head.Set("CardCode", value); } }
        public DateTime DocDate { get { return Head.Date("DocDate"); } set { Head.Set("DocDate", value); } }
        public DateTime DocDueDate { get { return Head.Date("DocDueDate"); } set { Head.Set("DocDueDate", value); } }
        public string Comments { get { return Head.Str("Comments"); } set { Head.Set("Comments", value); } }
        public BoStatus DocumentStatus { get { return Head.Str("DocStatus") == "C" ? BoStatus.bost_Close : BoStatus.bost_Open; } }
        public BoYesNoEnum Cancelled { get { return Head.Str("CANCELED") == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO; } }
        public Document_Lines Lines { get { return new Document_Lines(this); } }
        /// <summary>A reserve invoice (A/R in OINV, A/P in OPCH) is an invoice with isIns 'Y'.</summary>
        public BoYesNoEnum ReserveInvoice { get { return Head.Str("isIns") == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO; } set { Head.Set("isIns", value == BoYesNoEnum.tYES ? "Y" : "N"); } }
        public bool GetByKey(int DocEntry) { return Load(DocEntry, "LineNum"); }

        private static bool IsLine(RowData l) { return l.Str("ItemCode") != ""; }

        /// <summary>Writes the changed header and lines of a document read with GetByKey.</summary>
        public int Update()
        {
            return Run(() =>
            {
                // This stub checks only that the object was read with GetByKey, then writes the
                // header and lines as they are. It does not run the item and quantity checks that
                // Add applies to lines, whereas the DI API validates the changed document.
                if (!Loaded) return Co.Fail(-5002, "No document read (GetByKey)");
                Co.Atomic(() => { UpdateHead(); WriteLines(Head.Values["DocEntry"], IsLine, "LineNum"); });
                return 0;
            });
        }

        /// <summary>Closes (or, canceled, cancels) an open document read with GetByKey: its header and lines are closed.</summary>
        public int Close() { return CloseAs("N"); }
        public int Cancel() { return CloseAs("Y"); }
        private int CloseAs(string canceled)
        {
            return Run(() =>
            {
                if (!Loaded) return Co.Fail(-5002, "No document read (GetByKey)");
                if (Head.Str("DocStatus") == "C") return Co.Fail(-5002, "Document is already closed");
                Co.Atomic(() =>
                {
                    Co.Execute("UPDATE [" + theTables[myType][0] + "] SET [DocStatus] = 'C', [CANCELED] = @c WHERE [DocEntry] = @k", "@c", canceled, "@k", Head.Get("DocEntry"));
                    Co.Execute("UPDATE [" + theTables[myType][1] + "] SET [LineStatus] = 'C' WHERE [DocEntry] = @k", "@k", Head.Get("DocEntry"));
                });
                Head.Values["DocStatus"] = "C";
                Head.Values["CANCELED"] = canceled;
                return 0;
            });
        }

        public int Add()
        {
            return Run(() =>
            {
                // This stub does not check that CardCode names an existing business partner, and
                // it does not compute line totals, document totals or taxes. The DI API rejects an
                // unknown business partner and fills in those amounts.
                foreach (RowData l in LineRows.Where(IsLine))
                {
                    if (!ItemExists(l.Str("ItemCode"))) return Co.Fail(-10, "Invalid item number '" + l.Str("ItemCode") + "'");
                    if (l.Num("Quantity") <= 0) return Co.Fail(-10, "Quantity must be greater than zero");
                    if (l.Has("OpenQty")) l.Values["OpenQty"] = l.Get("Quantity");
                    if (l.Has("LineStatus")) l.Values["LineStatus"] = "O";
                    if (l.Has("Dscription") && l.Str("Dscription") == "") l.Values["Dscription"] = ItemName(l.Str("ItemCode"));
                    if (l.Has("ShipDate") && l.Get("ShipDate") == null) l.Values["ShipDate"] = Head.Get("DocDueDate");   // a line's delivery date defaults to the document's
                    if (l.Has("BaseRef") && l.Num("BaseType") == 202)
                        l.Values["BaseRef"] = Co.Query("SELECT DocNum FROM OWOR WHERE DocEntry = @e", "@e", l.Get("BaseEntry")).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).FirstOrDefault();
                }
                if (Head.Has("CardName") && Head.Str("CardName") == "" && Head.Str("CardCode") != "")
                    Head.Values["CardName"] = Co.Query("SELECT CardName FROM OCRD WHERE CardCode = @c", "@c", Head.Str("CardCode")).Rows.Cast<DataRow>().Select(r => r[0]).FirstOrDefault();
                ApplyDefaults(((int)myType).ToString());
                int entry = 0;
                Co.Atomic(() =>
                {
                    entry = NextNumber(theTables[myType][0], "DocEntry");
                    Head.Values["DocEntry"] = entry;
                    Head.Values["DocNum"] = NextNumber(theTables[myType][0], "DocNum");
                    Insert(theTables[myType][0], Head);
                    WriteLines(entry, IsLine, "LineNum");
                });
                Co.SetNewObject(entry.ToString(), ((int)myType).ToString());
                return 0;
            });
        }
    }

    public class Document_Lines : Lines
    {
        internal Document_Lines(Documents owner) : base(owner) { }
        public int LineNum { get { return (int)L.Num("LineNum"); } }
        public string ItemCode { get { return L.Str("ItemCode"); } set { L.Set("ItemCode", value); } }
        public double Quantity { get { return L.Num("Quantity"); } set { L.Set("Quantity", value); } }
        public string WarehouseCode { get { return L.Str("WhsCode"); } set { L.Set("WhsCode", value); } }
        public DateTime ShipDate { get { return L.Date("ShipDate"); } set { L.Set("ShipDate", value); } }
        public double UnitPrice { get { return L.Num("Price"); } set { L.Set("Price", value); } }
        /// <summary>The base document (202: production order) and its DocEntry; Add fills the line's BaseRef with the base's DocNum.</summary>
        public int BaseType { get { return (int)L.Num("BaseType"); } set { L.Set("BaseType", value); } }
        public int BaseEntry { get { return (int)L.Num("BaseEntry"); } set { L.Set("BaseEntry", value); } }
        /// <summary>The base document's line (an issue for production: the production order's component line, WOR1.LineNum).</summary>
        public int BaseLine { get { return (int)L.Num("BaseLine"); } set { L.Set("BaseLine", value); } }
    }

    public class Items : BusinessObject
    {
        internal Items(Company co) : base(co, "OITM", "ItemCode") { }
        public string ItemCode { get { return Head.Str("ItemCode"); } set { Head.Set("ItemCode", value); } }
        public string ItemName { get { return Head.Str("ItemName"); } set { Head.Set("ItemName", value); } }
        public int ItemsGroupCode { get { return (int)Head.Num("ItmsGrpCod"); } set { Head.Set("ItmsGrpCod", value); } }
        public BoProcurementMethod ProcurementMethod { get { return Head.Str("PrcrmntMtd") == "M" ? BoProcurementMethod.bom_Make : BoProcurementMethod.bom_Buy; } set { Head.Set("PrcrmntMtd", value == BoProcurementMethod.bom_Make ? "M" : "B"); } }
        public int LeadTime { get { return (int)Head.Num("LeadTime"); } set { Head.Set("LeadTime", value); } }
        public BoPlanningSystem PlanningSystem { get { return Head.Str("PlanningSys") == "M" ? BoPlanningSystem.bop_MRP : BoPlanningSystem.bop_None; } set { Head.Set("PlanningSys", value == BoPlanningSystem.bop_MRP ? "M" : "N"); } }
        public string InventoryUOM { get { return Head.Str("InvntryUom"); } set { Head.Set("InvntryUom", value); } }
        public BoYesNoEnum InventoryItem { get { return Head.Str("InvntItem") == "N" ? BoYesNoEnum.tNO : BoYesNoEnum.tYES; } set { Head.Set("InvntItem", value == BoYesNoEnum.tYES ? "Y" : "N"); } }
        public BoYesNoEnum IsPhantom { get { return Head.Str("Phantom") == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO; } set { Head.Set("Phantom", value == BoYesNoEnum.tYES ? "Y" : "N"); } }
        /// <summary>Item properties 1..64 (QryGroupN, Y/N), as Properties[n].</summary>
        public ItemProperties Properties { get { return new ItemProperties(this); } }
        /// <summary>The item's price in each price list of the company (ITM1), as PriceList.SetCurrentLine(n).</summary>
        public Items_Prices PriceList { get { return myPrices ?? (myPrices = new Items_Prices(this)); } }
        private Items_Prices myPrices;
        public bool GetByKey(string ItemCode) { myPrices = null; return Load(ItemCode, null); }
        public int Update()
        {
            return Run(() =>
            {
                if (!Loaded) return Co.Fail(-5002, "No item read (GetByKey)");
                UpdateHead();
                if (myPrices != null) myPrices.Write();
                return 0;
            });
        }
        public int Add()
        {
            return Run(() =>
            {
                if (ItemCode == "") return Co.Fail(-10, "Item code missing [OITM.ItemCode]");
                if (ItemExists(ItemCode)) return Co.Fail(-2035, "This entry already exists in the following tables [OITM]");
                ApplyDefaults("4");
                Insert("OITM", Head);
                Co.Execute("UPDATE OITM SET DfltWH = (SELECT MAX(DfltWhs) FROM OADM) WHERE ItemCode = @c AND DfltWH IS NULL", "@c", ItemCode);   // the company's default warehouse
                Co.Execute("INSERT INTO OITW (ItemCode, WhsCode) SELECT @c, WhsCode FROM OWHS", "@c", ItemCode);   // the item in every warehouse, as the client adds them
                Co.Execute("UPDATE OITM SET EvalSystem = COALESCE((SELECT InvntSys FROM OITB WHERE OITB.ItmsGrpCod = OITM.ItmsGrpCod), EvalSystem) WHERE ItemCode = @c", "@c", ItemCode);   // the group's valuation method
                Co.SetNewObject(ItemCode, "4");
                return 0;
            });
        }
    }

}

namespace SAPbobsCOM
{
    /// <summary>Stands in for the DI API's Items_Prices: one line per price list (OPLN) with the item's price and currency.</summary>
    public class Items_Prices
    {
        private readonly Items myItem;
        private readonly DataTable myLines;
        private int myCurrent;
        internal Items_Prices(Items item)
        {
            myItem = item;
            myLines = item.Co.Query("SELECT p.ListNum, p.ListName, i.Price, i.Currency FROM OPLN p LEFT JOIN ITM1 i ON i.PriceList = p.ListNum AND i.ItemCode = @k ORDER BY p.ListNum",
                "@k", item.ItemCode);
            foreach (DataColumn c in myLines.Columns) c.ReadOnly = false;
        }
        public int Count { get { return myLines.Rows.Count; } }
        public void SetCurrentLine(int LineNum)
        {
            if (LineNum < 0 || LineNum >= Count) throw new System.Runtime.InteropServices.COMException("Invalid row [" + LineNum + "]", -1);
            myCurrent = LineNum;
        }
        private DataRow Line { get { return myLines.Rows[myCurrent]; } }
        public int PriceList { get { return Convert.ToInt32(Line["ListNum"]); } }
        public string PriceListName { get { return Convert.ToString(Line["ListName"]); } }
        public double Price { get { return Line.IsNull("Price") ? 0 : Convert.ToDouble(Line["Price"]); } set { Line["Price"] = (decimal)value; } }
        public string Currency { get { return Convert.ToString(Line["Currency"]); } set { Line["Currency"] = value; } }
        internal void Write()
        {
            foreach (DataRow r in myLines.Rows)
            {
                if (r.RowState != DataRowState.Modified) continue;
                myItem.Co.Execute("DELETE FROM ITM1 WHERE ItemCode = @k AND PriceList = @l", "@k", myItem.ItemCode, "@l", r["ListNum"]);
                myItem.Co.Execute("INSERT INTO ITM1 (ItemCode, PriceList, Price, Currency) VALUES (@k, @l, @p, @c)",
                    "@k", myItem.ItemCode, "@l", r["ListNum"], "@p", r["Price"], "@c", r["Currency"]);
            }
            myLines.AcceptChanges();
        }
    }
}

namespace SAPbobsCOM.StandIn
{
    public class ItemProperties : DIObject
    {
        private readonly Items myItem;
        internal ItemProperties(Items item) { myItem = item; }
        public BoYesNoEnum this[int Index]
        {
            get { return myItem.Head.Str(Prop(Index)) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO; }
            set { myItem.Head.Set(Prop(Index), value == BoYesNoEnum.tYES ? "Y" : "N"); }
        }
        private static string Prop(int i)
        {
            if (i < 1 || i > 64) throw new System.Runtime.InteropServices.COMException("Invalid property number [" + i + "]", -1);
            return "QryGroup" + i;
        }
    }

}

namespace SAPbobsCOM
{
    public class ItemGroups : BusinessObject
    {
        private static readonly string[] theSystems = { "S", "A", "F" };
        internal ItemGroups(Company co) : base(co, "OITB", "ItmsGrpCod") { Head.Values["InvntSys"] = "A"; }
        public int Number { get { return (int)Head.Num("ItmsGrpCod"); } }
        public string GroupName { get { return Head.Str("ItmsGrpNam"); } set { Head.Set("ItmsGrpNam", value); } }
        public BoInventorySystem InventorySystem
        {
            get { return (BoInventorySystem)Math.Max(0, Array.IndexOf(theSystems, Head.Str("InvntSys"))); }
            set { Head.Set("InvntSys", theSystems[(int)value]); }
        }
        public bool GetByKey(int Number) { return Load(Number, null); }
        public int Add()
        {
            return Run(() =>
            {
                if (GroupName == "") return Co.Fail(-10, "Group name missing [OITB.ItmsGrpNam]");
                if (Co.Query("SELECT ItmsGrpCod FROM OITB WHERE ItmsGrpNam = @n", "@n", GroupName).Rows.Count > 0)
                    return Co.Fail(-2035, "This entry already exists in the following tables [OITB]");
                int code = 0;
                Co.Atomic(() =>
                {
                    code = NextNumber("OITB", "ItmsGrpCod");
                    Head.Values["ItmsGrpCod"] = code;
                    Insert("OITB", Head);
                });
                Co.SetNewObject(code.ToString(), "52");
                return 0;
            });
        }
    }

    public class Users : BusinessObject
    {
        /// <summary>
        /// This stub offers only GetByKey. The DI API's Users object can also add and update users.
        /// </summary>
        internal Users(Company co) : base(co, "OUSR", "USERID") { }
        public int InternalKey { get { return (int)Head.Num("USERID"); } }
        public string UserCode { get { return Head.Str("USER_CODE"); } }
        public string UserName { get { return Head.Str("U_NAME"); } set { Head.Set("U_NAME", value); } }
        public bool GetByKey(int UserID) { return Load(UserID, null); }
    }

    /// <summary>Stands in for the DI API's EmployeesInfo: an employee (OHEM) with its user fields; a new one gets the next number.</summary>
    public class EmployeesInfo : BusinessObject
    {
        internal EmployeesInfo(Company co) : base(co, "OHEM", "empID") { }
        public string FirstName { get { return Head.Str("firstName"); } set { Head.Set("firstName", value); } }
        public string LastName { get { return Head.Str("lastName"); } set { Head.Set("lastName", value); } }
        public bool GetByKey(int EmployeeID) { return Load(EmployeeID, null); }
        public int Update()
        {
            return Run(() =>
            {
                if (!Loaded) return Co.Fail(-5002, "No employee read (GetByKey)");
                UpdateHead();
                return 0;
            });
        }
        public int Add()
        {
            return Run(() =>
            {
                int id = 0;
                Co.Atomic(() =>
                {
                    id = NextNumber("OHEM", "empID");
                    Head.Values["empID"] = id;
                    Insert("OHEM", Head);
                });
                Co.SetNewObject(id.ToString(), "171");
                return 0;
            });
        }
    }
}
