// Stand-in for the SAP Business One UI API (SAPbouiCOM): a form's definition as XML, as
// Form.GetAsXML gives it and FormCreationParams.XmlData takes it to create a form: the form's
// settings, its data sources (DB, user, data tables with their columns) and its items with their
// places, settings, data bindings, valid values and grid columns. Values shown, whether an item is
// enabled, the focus and the objects an add-on makes (choose-from-lists, ActiveX objects) are no
// part of it: the add-on sets them for what the form shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace SAPbouiCOM.Host
{
    /// <summary>
    /// Turns a form into XML and back by reflection. Write builds the form element from the public
    /// settable string, int, bool and enum properties of the form, of each item, of its specific
    /// object and of each grid column, leaving out those named in NotSaved. It adds the data
    /// sources, data bindings, combo valid values, folder groups and auto-managed attributes. Read
    /// walks the same elements in the same order. It adds the data sources before the items, so a
    /// grid's DataTable attribute can find its table.
    /// </summary>
    internal static class FormXml
    {
        private static readonly string[] NotSaved = { "Value", "String", "RawValue", "Checked", "Picture", "Enabled", "Active", "ActiveItem", "ClassID" };

        public static string Write(FormHost f)
        {
            DataSourcesHost ds = f.DataSourcesHost;
            XElement form = Settings(f, new XElement("form", new XAttribute("FormType", f.TypeEx), new XAttribute("uid", f.UniqueID)));
            form.Add(new XElement("datasources",
                new XElement("dbdatasources", ds.DBs.List.ToArray().Select(d => new XElement("datasource", new XAttribute("tablename", d.TableName)))),
                new XElement("userdatasources", ds.Users.List.ToArray().Select(u => new XElement("datasource",
                    new XAttribute("uid", u.UID), new XAttribute("type", u.DataType), new XAttribute("size", u.Length)))),
                new XElement("DataTables", ds.Tables.List.ToArray().Select(t => new XElement("DataTable", new XAttribute("Uid", t.UniqueID),
                    t.ColumnList.Select(c => new XElement("Column", new XAttribute("Uid", c.Name), new XAttribute("Type", c.Type), new XAttribute("MaxLength", c.MaxLength))))))),
                new XElement("items", f.ItemsHost.List.ToArray().Select(Item)));
            return new XElement("Application", new XElement("forms", new XElement("action", new XAttribute("type", "add"), form))).ToString();
        }

        private static XElement Item(ItemHost i)
        {
            object s = i.Specific;
            XElement spec = Settings(s, new XElement("specific"));
            if (s is SpecificBase b && b.Bind.DataBound)
                spec.Add(new XElement("databind", new XAttribute("table", b.Bind.TableName), new XAttribute("alias", b.Bind.Alias)));
            if (s is ComboBoxHost c)
                spec.Add(new XElement("ValidValues", ((ValidValuesHost)c.ValidValues).List.ToArray().Select(v =>
                    new XElement("ValidValue", new XAttribute("value", v.Value), new XAttribute("description", v.Description ?? "")))));
            if (s is FolderHost folder)
                spec.SetAttributeValue("GroupWith", folder.Group);
            if (s is GridHost g)
            {
                if (g.Table != null) spec.SetAttributeValue("DataTable", g.Table.UniqueID);
                spec.Add(g.ColumnsHost.List.ToArray().Select(col => Settings(col, new XElement("GridColumn",
                    new XAttribute("UniqueID", col.UniqueID), new XAttribute("Title", col.TitleObject.Caption)))));
            }
            XElement item = Settings(i, new XElement("item", new XAttribute("uid", i.UniqueID), new XAttribute("type", i.Type)));
            item.Add(i.AutoManaged.Select(a => new XElement("AutoManagedAttribute", new XAttribute("key", a.Key), new XAttribute("value", a.Value))), spec);
            return item;
        }

        /// <summary>Fills the new form from the XML (as Write gives it).</summary>
        public static void Read(FormHost f, string xml)
        {
            XElement form = XElement.Parse(xml).Descendants("form").First();
            Apply(f, form);
            DataSourcesHost ds = f.DataSourcesHost;
            XElement sources = form.Element("datasources");
            foreach (XElement d in sources.Element("dbdatasources").Elements())
                ds.DBs.Add((string)d.Attribute("tablename"));
            foreach (XElement u in sources.Element("userdatasources").Elements())
                ds.Users.Add((string)u.Attribute("uid"), (BoDataType)Enum.Parse(typeof(BoDataType), (string)u.Attribute("type")), (int)u.Attribute("size"));
            foreach (XElement t in sources.Element("DataTables").Elements())
            {
                DataTable table = ds.Tables.Add((string)t.Attribute("Uid"));
                foreach (XElement c in t.Elements())
                    table.Columns.Add((string)c.Attribute("Uid"), (BoFieldsType)Enum.Parse(typeof(BoFieldsType), (string)c.Attribute("Type")), (int)c.Attribute("MaxLength"));
            }
            foreach (XElement x in form.Element("items").Elements())
            {
                var item = (ItemHost)f.ItemsHost.Add((string)x.Attribute("uid"), (BoFormItemTypes)Enum.Parse(typeof(BoFormItemTypes), (string)x.Attribute("type")));
                Apply(item, x);
                foreach (XElement a in x.Elements("AutoManagedAttribute"))
                    item.AutoManaged[(string)a.Attribute("key")] = (BoModeVisualBehavior)Enum.Parse(typeof(BoModeVisualBehavior), (string)a.Attribute("value"));
                XElement spec = x.Element("specific");
                object s = item.Specific;
                Apply(s, spec);
                XElement bind = spec.Element("databind");
                if (bind != null)
                    ((SpecificBase)s).Bind.SetBound(true, (string)bind.Attribute("table"), (string)bind.Attribute("alias"));
                foreach (XElement v in spec.Descendants("ValidValue"))
                    ((ComboBoxHost)s).ValidValues.Add((string)v.Attribute("value"), (string)v.Attribute("description"));
                if (s is FolderHost folder && (string)spec.Attribute("GroupWith") != item.UniqueID)
                    folder.GroupWith((string)spec.Attribute("GroupWith"));
                if (s is GridHost g && spec.Attribute("DataTable") != null)
                    g.DataTable = ds.Tables.Item((string)spec.Attribute("DataTable"));
                foreach (XElement c in spec.Elements("GridColumn"))
                {
                    GridColumn col = ((GridHost)s).Columns.Item((string)c.Attribute("UniqueID"));
                    Apply(col, c);
                    col.TitleObject.Caption = (string)c.Attribute("Title");
                }
            }
        }

        /// <summary>The object's settings (public settable texts, numbers, flags and enumerations) as attributes.</summary>
        private static XElement Settings(object o, XElement e)
        {
            foreach (PropertyInfo p in Saved(o))
                e.SetAttributeValue(p.Name, Convert.ToString(p.GetValue(o), CultureInfo.InvariantCulture));
            return e;
        }

        private static void Apply(object o, XElement e)
        {
            foreach (PropertyInfo p in Saved(o))
            {
                XAttribute a = e.Attribute(p.Name);
                if (a != null)
                    p.SetValue(o, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, a.Value) : Convert.ChangeType(a.Value, p.PropertyType, CultureInfo.InvariantCulture));
            }
        }

        private static PropertyInfo[] Saved(object o)
        {
            return o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetSetMethod() != null
                && p.GetIndexParameters().Length == 0 && !NotSaved.Contains(p.Name)
                && (p.PropertyType == typeof(string) || p.PropertyType == typeof(int) || p.PropertyType == typeof(bool) || p.PropertyType.IsEnum)).ToArray();
        }
    }
}
