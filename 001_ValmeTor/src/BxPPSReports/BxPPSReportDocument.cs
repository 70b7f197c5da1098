using System;
using System.Data;
using System.IO;
using BxLibCore;
using BxPPSDataSets;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using BxExtensionModules.BxReportModule;

namespace ValmeTor.BxPPSReports
{
    /// <summary>
    /// Base of the add-on's reports: a report builds its data (GetData) into the tables of the
    /// report model; ShowDialogAndPrint hands that data to the report renderer and writes the
    /// report out under the add-on's Reports folder as &lt;ReportType&gt;_&lt;time&gt;.xml.
    /// </summary>
    public abstract class BxPPSReportDocument : ReportDocument
    {
        private readonly ValmeTor myApplication;

        protected BxPPSReportDocument(ValmeTor app)
        {
            myApplication = app;
        }

        public ValmeTor Application { get { return myApplication; } }

        /// <summary>Short code of the report (names its layout and its output files).</summary>
        public abstract string ReportType { get; }

        /// <summary>The report's data: a data set whose tables are those of the report model.</summary>
        public abstract DataSet GetData();

        /// <summary>Called once the report has been shown; reports release their data here.</summary>
        public virtual void AfterFormClose()
        {
        }

        /// <summary>The folder the reports are written to.</summary>
        public static string ReportDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports"); }
        }

        public void ShowDialogAndPrint()
        {
            ShowDialogAndPrint(null);
        }

        /// <summary>
        /// Builds the data, gives it to the renderer and writes the report file; the status bar
        /// names the file. The owner form is not needed by the renderer here.
        /// </summary>
        public virtual void ShowDialogAndPrint(object owner)
        {
            DataSet data = GetData();
            if (data == null)
                throw new InvalidOperationException("The report " + ReportType + " has no data.");
            Directory.CreateDirectory(ReportDirectory);
            if (BxReportModule.DumpXSDFiles)
                data.WriteXmlSchema(Path.Combine(ReportDirectory, ReportType + ".xsd"));
            string fileName = Path.Combine(ReportDirectory, ReportType + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xml");
            SetDataSource(data);
            ExportToDisk(ExportFormatType.Xml, fileName);
            Application.ShowGreenText(fileName);
            AfterFormClose();
        }

        /// <summary>Adds the company details table (one row, from the company) to the data set.</summary>
        protected void InitCompanyDetails(DataSet dataSet)
        {
            BxPPSDataSet.CompanyDetailsDataTable companyTable = BxPPSDataSet.Me.NewCompanyDetailsDataTable();
            dataSet.Tables.Add(companyTable);
            BxPPSDataSet.CompanyDetailsRow companyRow = companyTable.NewCompanyDetailsRow();
            Application.BLLModulesManager.GetMasterDataBLLModule().CompanyDetailsGet(Application, null, companyRow);
            if (companyRow.RowState == DataRowState.Detached)
                companyTable.AddCompanyDetailsRow(companyRow);
        }

        /// <summary>
        /// Copies the rows of each source table into the output table of the same name, value by
        /// value for the columns both tables have. Only tables that exist in the output set are
        /// filled; source tables without a counterpart are left out.
        /// </summary>
        protected static void CopyDataSetToModelDataSet(DataSet source, DataSet model)
        {
            foreach (DataTable target in model.Tables)
            {
                DataTable from = source.Tables[target.TableName];
                if (from == null)
                    continue;
                foreach (DataRow row in from.Rows)
                {
                    DataRow copy = target.NewRow();
                    foreach (DataColumn column in target.Columns)
                        if (from.Columns.Contains(column.ColumnName) && !row.IsNull(column.ColumnName))
                            copy[column] = row[column.ColumnName];
                    target.Rows.Add(copy);
                }
            }
        }
    }

    /// <summary>
    /// The application's report set-up: run when the database is set up or upgraded; it makes the
    /// folder the reports are written to.
    /// </summary>
    public class BxPPSReportManager
    {
        public virtual void Setup(ValmeTor app)
        {
            Directory.CreateDirectory(BxPPSReportDocument.ReportDirectory);
        }
    }
}
