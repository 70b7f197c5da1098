using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace BxDALInterfaces
{
    /// <summary>
    /// Where the company database is: server, port, database, user and password. The add-on takes them from the
    /// client's company; on this machine the client is the stand-in, whose settings file names the database.
    /// </summary>
    [Serializable]
    public partial class BxDBConnectionParams
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public string CompanyDB { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        private BxDBLogger myLogger;

        public BxDBConnectionParams(string server, int port, string database, string user, string password)
        {
            Server = server;
            Port = port;
            CompanyDB = database;
            User = user;
            Password = password;
        }

        public BxDBLogger Logger
        {
            get
            {
                if (myLogger == null)
                    myLogger = new BxDBLogger();
                return myLogger;
            }
        }

        /// <summary>The company database named in the client's settings file (SBO_SETTINGS, or SAPBusinessOne.settings.xml
        /// beside the program).</summary>
        public static BxDBConnectionParams FromSettings()
        {
            BxDBConnectionParams result = new BxDBConnectionParams("127.0.0.1", 3306, "SBODEMO", "sbo", "");
            string file = Environment.GetEnvironmentVariable("SBO_SETTINGS");
            if (String.IsNullOrEmpty(file) || !File.Exists(file))
            {
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SAPBusinessOne.settings.xml");
                if (!File.Exists(file))
                    file = Path.Combine(Path.GetDirectoryName(typeof(BxDBConnectionParams).Assembly.Location), "SAPBusinessOne.settings.xml");
            }
            if (!File.Exists(file))
                return result;
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlElement company = doc.SelectSingleNode("/settings/company") as XmlElement;
            if (company == null)
                return result;
            if (company.HasAttribute("server")) result.Server = company.GetAttribute("server");
            if (company.HasAttribute("port")) result.Port = Int32.Parse(company.GetAttribute("port"));
            if (company.HasAttribute("database")) result.CompanyDB = company.GetAttribute("database");
            if (company.HasAttribute("user")) result.User = company.GetAttribute("user");
            if (company.HasAttribute("password")) result.Password = company.GetAttribute("password");
            return result;
        }

        /// <summary>The database that a DI API company is connected to.</summary>
        public static BxDBConnectionParams FromCompany(SAPbobsCOM.Company company)
        {
            return new BxDBConnectionParams(company.Server, company.Port, company.CompanyDB, company.DbUserName, company.DbPassword);
        }

        public override string ToString()
        {
            return User + "@" + Server + ":" + Port + "/" + CompanyDB;
        }
    }

    /// <summary>Writes the data layer's log entries to the trace listeners.</summary>
    [Serializable]
    public class BxDBLogger
    {
        public void Log(EventLogEntryType type, string message, params object[] details)
        {
            Trace.WriteLine(DateTime.Now.ToString("s") + " " + type + ": " + message
                + (details == null ? "" : " " + String.Join(" ", Array.ConvertAll(details, d => d == null ? "" : d.ToString())).Trim()));
        }
    }

    /// <summary>A transaction of the data layer: ends with Commit or Rollback; Dispose rolls back what is still open.</summary>
    public interface BxIDALTransaction : IDisposable
    {
        void Commit();
        void Rollback();
        /// <summary>The writes of this transaction are not written to the audit log.</summary>
        void AuditDisable();
        bool AuditEnabled { get; }
        /// <summary>Runs a script file (batches separated by GO lines) in this transaction.</summary>
        void ExecuteSQLFileInThisTransaction(string fileName, params string[] args);
    }

    /// <summary>A transaction on the company database through ADO.NET.</summary>
    public interface BxIADONETTransaction : BxIDALTransaction
    {
        BxDBConnectionParams DBConnectionParams { get; }
        bool InTransaction { get; }
        /// <summary>Runs a statement; parameters as name/value pairs ("@code", value, ...).</summary>
        int ExecuteSQL(string sql, params object[] parameters);
        object ExecuteScalar(string sql, params object[] parameters);
        DataTable Query(string sql, params object[] parameters);
        /// <summary>Fills a typed table from its database table; where/orderBy are SQL text (may be null), values as parameters.</summary>
        int Fill(DataTable table, string where, string orderBy, params object[] parameters);
        void InsertDataRow(DataRow row);
        void UpdateDataRow(DataRow row);
        void DeleteDataRow(DataRow row);
        /// <summary>Writes the added, modified and deleted rows of a typed table and accepts its changes.</summary>
        void SaveDataTable(DataTable table);
    }

    /// <summary>A transaction of the DI API company.</summary>
    public interface BxISBODITransaction : BxIDALTransaction
    {
        bool InTransaction { get; }
    }

    /// <summary>Hands out the numbers used as codes of the add-on's rows.</summary>
    public interface BxISequenceService
    {
        string GetNextNumber();
        void GetBlock(int blockSize, out string firstUsableNumber, out string lastUsableNumber);
    }
}

namespace BxDALinterfaces
{
    // the first commit also names the namespace in this spelling
    internal static class NamespaceMarker { }
}

namespace BxDALInterfacesModule
{
    internal static class NamespaceMarker { }
}
