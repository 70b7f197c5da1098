// Stand-in for the Crystal Reports runtime (CrystalDecisions.Shared and
// CrystalDecisions.CrystalReports.Engine), a report renderer that cannot be had here. A report
// document keeps the layout file it was loaded from and the data it was given; exporting writes
// that data out instead of a rendered page: XML (the data set with its schema) for every format
// but the separated-values ones, which get one CSV block per table.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        NoFormat = 0, CrystalReport = 1, RichText = 2, WordForWindows = 3, Excel = 4, PortableDocFormat = 5,
        HTML32 = 6, HTML40 = 7, ExcelRecord = 8, Text = 9, CharacterSeparatedValues = 10, TabSeperatedText = 11,
        EditableRTF = 12, Xml = 13, RPTR = 14, ExcelWorkbook = 15
    }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        private DataSet myData;

        /// <summary>The layout file the report was loaded from.</summary>
        public string FileName { get; private set; }
        public bool IsLoaded { get { return FileName != null; } }

        /// <summary>Loads a report layout (.rpt); the file must exist.</summary>
        public virtual void Load(string filename)
        {
            if (!File.Exists(filename)) throw new FileNotFoundException("Report file not found.", filename);
            FileName = filename;
        }

        /// <summary>The data the report shows: a data set or a data table.</summary>
        public virtual void SetDataSource(object val)
        {
            if (val is DataSet) myData = (DataSet)val;
            else if (val is DataTable)
            {
                var table = (DataTable)val;
                myData = table.DataSet ?? new DataSet("Report");
                if (table.DataSet == null) myData.Tables.Add(table);
            }
            else throw new ArgumentException("Unsupported data source: " + (val == null ? "null" : val.GetType().FullName));
        }

        /// <summary>The data given with SetDataSource (null before).</summary>
        public DataSet DataSource { get { return myData; } }

        /// <summary>Writes the report's data to a file (see the file's head for the formats).</summary>
        public virtual void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            if (myData == null) throw new InvalidOperationException("The report has no data source.");
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(dir);
            if (formatType == ExportFormatType.CharacterSeparatedValues || formatType == ExportFormatType.TabSeperatedText)
                File.WriteAllText(fileName, ToSeparatedValues(myData, formatType == ExportFormatType.TabSeperatedText ? "\t" : ","), Encoding.UTF8);
            else
                myData.WriteXml(fileName, XmlWriteMode.WriteSchema);
        }

        private static string ToSeparatedValues(DataSet data, string separator)
        {
            var text = new StringBuilder();
            foreach (DataTable table in data.Tables)
            {
                text.AppendLine("# " + table.TableName);
                text.AppendLine(string.Join(separator, table.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName, separator))));
                foreach (DataRow row in table.Rows)
                    text.AppendLine(string.Join(separator, row.ItemArray.Select(v => Quote(Convert.ToString(v, CultureInfo.InvariantCulture), separator))));
                text.AppendLine();
            }
            return text.ToString();
        }

        private static string Quote(string value, string separator)
        {
            return value.Contains(separator) || value.Contains("\"") || value.Contains("\n") ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }

        public virtual void Close() { myData = null; FileName = null; }
        public void Dispose() { Close(); }
    }
}
