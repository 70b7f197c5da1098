// Stand-in for the SAP Business One UI API (SAPbouiCOM): conditions and choose-from-list objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SAPbouiCOM.Host
{
    public class ConditionsHost : HostObject, Conditions
    {
        public readonly List<ConditionHost> List = new List<ConditionHost>();
        public int Count { get { return List.Count; } }
        public Condition Item(object Index) { return Lookup.Find(List, Index, c => c.Alias, "Condition"); }
        public Condition Add() { var c = new ConditionHost(); List.Add(c); return c; }

        public string GetAsXML()
        {
            var doc = new System.Xml.XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("conditions"));
            foreach (ConditionHost c in List)
            {
                var e = root.AppendChild(doc.CreateElement("condition"));
                e.AppendChild(doc.CreateElement("bracket_open_num")).InnerText = c.BracketOpenNum.ToString();
                e.AppendChild(doc.CreateElement("alias")).InnerText = c.Alias;
                e.AppendChild(doc.CreateElement("cond_end_val")).InnerText = c.CondEndVal;
                e.AppendChild(doc.CreateElement("cond_val")).InnerText = c.CondVal;
                e.AppendChild(doc.CreateElement("operation")).InnerText = ((int)c.Operation).ToString();
                e.AppendChild(doc.CreateElement("relationship")).InnerText = ((int)c.Relationship).ToString();
                e.AppendChild(doc.CreateElement("bracket_close_num")).InnerText = c.BracketCloseNum.ToString();
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-16\"?>" + doc.OuterXml;
        }

        /// <summary>Replaces the conditions by those of the XML (as GetAsXML writes it).</summary>
        public void LoadFromXML(string XmlString)
        {
            var doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(System.Text.RegularExpressions.Regex.Replace(XmlString, @"^<\?xml[^>]*\?>", ""));
            List.Clear();
            foreach (System.Xml.XmlElement e in doc.SelectNodes("/conditions/condition"))
            {
                Func<string, string> v = n => e[n]?.InnerText ?? "";
                Func<string, int> i = n => int.TryParse(v(n), out int x) ? x : 0;
                List.Add(new ConditionHost
                {
                    BracketOpenNum = i("bracket_open_num"), Alias = v("alias"), CondEndVal = v("cond_end_val"), CondVal = v("cond_val"),
                    Operation = (BoConditionOperation)i("operation"), Relationship = (BoConditionRelationship)i("relationship"),
                    BracketCloseNum = i("bracket_close_num")
                });
            }
        }

        /// <summary>A copy made through the interface (the conditions may live in another process).</summary>
        public static ConditionsHost CopyOf(Conditions source)
        {
            var copy = new ConditionsHost();
            if (source != null) copy.LoadFromXML(source.GetAsXML());
            return copy;
        }

        /// <summary>The conditions as a SQL WHERE clause; values become parameters @c0, @c1...</summary>
        public string ToSql(IDictionary<string, object> parameters)
        {
            // ToSql is not a member of the UI API's Conditions; in this stub
            // DBDataSourceHost.Query uses it to turn the conditions into SQL. The LIKE wildcards
            // go into the parameter value, not the SQL text. With an empty dictionary, a co_START
            // condition on alias ItemCode with CondVal "A" gives "[ItemCode] LIKE @c0" with @c0 =
            // "A%". Its p is then cleared, so the plain CondVal set after the switch does not
            // overwrite that value.
            var sb = new StringBuilder();
            foreach (ConditionHost c in List)
            {
                sb.Append(new string('(', c.BracketOpenNum));
                string col = "[" + c.Alias.Replace("]", "]]") + "]";
                string p = "@c" + parameters.Count;
                switch (c.Operation)
                {
                    case BoConditionOperation.co_IS_NULL: sb.Append(col + " IS NULL"); p = null; break;
                    case BoConditionOperation.co_NOT_NULL: sb.Append(col + " IS NOT NULL"); p = null; break;
                    case BoConditionOperation.co_EQUAL: sb.Append(col + " = " + p); break;
                    case BoConditionOperation.co_NOT_EQUAL: sb.Append(col + " <> " + p); break;
                    case BoConditionOperation.co_GRATER_THAN: sb.Append(col + " > " + p); break;
                    case BoConditionOperation.co_LESS_THAN: sb.Append(col + " < " + p); break;
                    case BoConditionOperation.co_GRATER_EQUAL: sb.Append(col + " >= " + p); break;
                    case BoConditionOperation.co_LESS_EQUAL: sb.Append(col + " <= " + p); break;
                    case BoConditionOperation.co_CONTAIN: sb.Append(col + " LIKE " + p); parameters[p] = "%" + c.CondVal + "%"; p = null; break;
                    case BoConditionOperation.co_NOT_CONTAIN: sb.Append(col + " NOT LIKE " + p); parameters[p] = "%" + c.CondVal + "%"; p = null; break;
                    case BoConditionOperation.co_START: sb.Append(col + " LIKE " + p); parameters[p] = c.CondVal + "%"; p = null; break;
                    case BoConditionOperation.co_END: sb.Append(col + " LIKE " + p); parameters[p] = "%" + c.CondVal; p = null; break;
                    case BoConditionOperation.co_BETWEEN:
                    case BoConditionOperation.co_NOT_BETWEEN:
                        string p2 = "@c" + (parameters.Count + 1);
                        sb.Append(col + (c.Operation == BoConditionOperation.co_NOT_BETWEEN ? " NOT" : "") + " BETWEEN " + p + " AND " + p2);
                        parameters[p] = c.CondVal;
                        parameters[p2] = c.CondEndVal;
                        p = null;
                        break;
                    default: throw Err.Make("Conditions - Operation not supported [" + c.Operation + "]");
                }
                if (p != null) parameters[p] = c.CondVal;
                sb.Append(new string(')', c.BracketCloseNum));
                if (c.Relationship == BoConditionRelationship.cr_AND) sb.Append(" AND ");
                else if (c.Relationship == BoConditionRelationship.cr_OR) sb.Append(" OR ");
            }
            return sb.ToString();
        }
    }

}

namespace SAPbouiCOM
{
    /// <summary>The UI API's class for a conditions object made by the caller itself.</summary>
    public class ConditionsClass : SAPbouiCOM.Host.ConditionsHost { }
}

namespace SAPbouiCOM.Host
{
    public class ConditionHost : HostObject, Condition
    {
        public string Alias { get; set; } = "";
        public BoConditionOperation Operation { get; set; }
        public string CondVal { get; set; } = "";
        public string CondEndVal { get; set; } = "";
        public BoConditionRelationship Relationship { get; set; }
        public int BracketOpenNum { get; set; }
        public int BracketCloseNum { get; set; }
    }

    public class ChooseFromListCreationParamsHost : HostObject, ChooseFromListCreationParams
    {
        public string UniqueID { get; set; } = "";
        public string ObjectType { get; set; } = "";
        public bool MultiSelection { get; set; }
    }

    public class ChooseFromListCollectionHost : HostObject, ChooseFromListCollection
    {
        public readonly List<ChooseFromListHost> List = new List<ChooseFromListHost>();
        public int Count { get { return List.Count; } }
        public ChooseFromList Item(object Index) { return Lookup.Find(List, Index, c => c.UniqueID, "ChooseFromList"); }
        public ChooseFromList Add(ChooseFromListCreationParams CreationParams)
        {
            if (List.Any(c => c.UniqueID == CreationParams.UniqueID)) throw Err.Make("ChooseFromList - Already exists [" + CreationParams.UniqueID + "]");
            var c = new ChooseFromListHost(CreationParams.UniqueID, CreationParams.ObjectType, CreationParams.MultiSelection);
            List.Add(c);
            return c;
        }
        public IEnumerator GetEnumerator() { return new SnapshotEnumerator(List.ToArray()); }
    }

    public class ChooseFromListHost : HostObject, ChooseFromList
    {
        private ConditionsHost myConditions = new ConditionsHost();
        public ChooseFromListHost(string uid, string objectType, bool multi) { UniqueID = uid; ObjectType = objectType; MultiSelection = multi; }
        public string UniqueID { get; private set; }
        public string ObjectType { get; private set; }
        public bool MultiSelection { get; private set; }
        /// <summary>A copy the caller may change and hand back with SetConditions.</summary>
        public Conditions GetConditions() { return ConditionsHost.CopyOf(myConditions); }
        public void SetConditions(Conditions Conditions) { myConditions = ConditionsHost.CopyOf(Conditions); }

        /// <summary>Table and key field of the objects a list offers, by object type.</summary>
        private static readonly Dictionary<string, string[]> theObjectTables = new Dictionary<string, string[]>
        {
            { "2", new[] { "OCRD", "CardCode" } }, { "4", new[] { "OITM", "ItemCode" } }, { "17", new[] { "ORDR", "DocEntry" } },
            { "22", new[] { "OPOR", "DocEntry" } }, { "52", new[] { "OITB", "ItmsGrpCod" } }, { "63", new[] { "OPRJ", "PrjCode" } },
            { "64", new[] { "OWHS", "WhsCode" } }, { "66", new[] { "OITT", "Code" } }, { "171", new[] { "OHEM", "empID" } },
            { "202", new[] { "OWOR", "DocEntry" } }, { "290", new[] { "ORSC", "VisResCode" } }
        };

        /// <summary>The chosen objects' rows (by key, in the order given), as the after event's SelectedObjects.</summary>
        internal DataTableHost Rows(ApplicationHost app, string[] keys)
        {
            // In this stub only the object types listed in theObjectTables resolve to rows, and
            // any other type throws. A choose-from-list in the SAP Business One client serves many
            // more business object types. The rows are also read straight from the company
            // database through QueryRunner, so without one this fails too.
            string[] t;
            if (!theObjectTables.TryGetValue(ObjectType, out t)) throw Err.Make("ChooseFromList - Object type not supported [" + ObjectType + "]");
            if (app.QueryRunner == null) throw Err.Make("ChooseFromList - No company database");
            var parameters = new Dictionary<string, object>();
            for (int i = 0; i < keys.Length; i++) parameters["@k" + i] = keys[i];
            System.Data.DataTable result = app.QueryRunner("SELECT * FROM [" + t[0] + "] WHERE [" + t[1] + "] IN (" + string.Join(", ", parameters.Keys) + ")", parameters);
            var rows = result.Clone();
            foreach (string k in keys)
            {
                System.Data.DataRow r = result.Rows.Cast<System.Data.DataRow>().FirstOrDefault(x => Convert.ToString(x[t[1]]) == k);
                if (r == null) throw Err.Make("ChooseFromList - No matching record [" + t[0] + " " + k + "]");
                rows.ImportRow(r);
            }
            var table = new DataTableHost(app, UniqueID);
            table.Fill(rows);
            return table;
        }
    }
}
