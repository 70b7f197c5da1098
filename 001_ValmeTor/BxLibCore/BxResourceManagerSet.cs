using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Text.RegularExpressions;

namespace BxLibCore
{
    /// <summary>
    /// The string tables the add-on has registered, searched in the order added for texts that
    /// are not reached through a table's own members (captions of data columns, valid values).
    /// </summary>
    public class BxResourceManagerSet
    {
        public static readonly BxResourceManagerSet Me = new BxResourceManagerSet();

        private readonly List<ResourceManager> myManagers = new List<ResourceManager>();

        /// <summary>When on, every text shows its key in front ("[Key] text"), to find where a text comes from.</summary>
        public bool Debugging { get; set; }

        public void Add(ResourceManager manager)
        {
            lock (myManagers)
                if (manager != null && !myManagers.Contains(manager)) myManagers.Add(manager);
        }

        public void Remove(ResourceManager manager)
        {
            lock (myManagers)
                myManagers.Remove(manager);
        }

        private bool TryGet(string key, out string text)
        {
            text = null;
            lock (myManagers)
                foreach (ResourceManager manager in myManagers)
                {
                    BxResourceManager bx = manager as BxResourceManager;
                    if (bx != null)
                    {
                        if (bx.TryGetString(key, CultureInfo.CurrentUICulture, out text)) return true;
                    }
                    else if ((text = manager.GetString(key)) != null) return true;
                }
            return false;
        }

        /// <summary>The text for key from the first table that has it; the key itself when none does.</summary>
        public string GetLocalizedString(string key)
        {
            string text;
            if (!TryGet(key, out text)) text = key;
            return Debugging ? "[" + key + "] " + text : text;
        }

        public string GetDataColumnCaption(DataColumn column)
        {
            return GetDataColumnCaption(column, false);
        }

        /// <summary>
        /// A data column's caption: the text keyed &lt;table&gt;_&lt;field&gt; (database names without "@"
        /// and "U_", e.g. BXPWORKCENTER_BXPBinLoc), else the column's own Caption, else its name
        /// in words without a Trans/SBO ending ("DueDateTrans" gives "Due Date"). With
        /// withTableName the table's caption (keyed by its database name) comes first: "Table: Column".
        /// </summary>
        public string GetDataColumnCaption(DataColumn column, bool withTableName)
        {
            string tableKey = column.Table == null ? string.Empty : BxCoreUtility.DBTableName(column.Table).TrimStart('@');
            string fieldKey = BxCoreUtility.DBColumnName(column);
            if (fieldKey.StartsWith("U_", StringComparison.Ordinal)) fieldKey = fieldKey.Substring(2);

            string caption;
            if (!TryGet(tableKey + "_" + fieldKey, out caption))
                caption = column.Caption != column.ColumnName ? column.Caption : Words(column.ColumnName);

            if (withTableName && column.Table != null)
            {
                string tableCaption;
                if (!TryGet(tableKey, out tableCaption)) tableCaption = Words(column.Table.TableName);
                caption = tableCaption + ": " + caption;
            }
            return Debugging ? "[" + tableKey + "_" + fieldKey + "] " + caption : caption;
        }

        private static string Words(string name)
        {
            name = Regex.Replace(name, "(Trans|SBO)$", "");
            return Regex.Replace(name.Replace('_', ' '), "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ").Trim();
        }
    }
}
