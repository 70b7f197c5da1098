// Stand-in for the SAP Business One DI API (SAPbobsCOM): the company connection on the MariaDB
// company database (server, port, database and users from SAPBusinessOne.settings.xml; every
// session runs in sql_mode MSSQL so T-SQL with [brackets] runs as written).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using MySqlConnector;
using SAPbobsCOM.StandIn;

namespace SAPbobsCOM.StandIn
{
    /// <summary>DI objects may be handed to another process (the UI API's GetDICompany) by reference.</summary>
    public abstract class DIObject : MarshalByRefObject
    {
        /// <summary>A company is kept for the whole session; other objects are dropped after ten idle minutes.</summary>
        public override object InitializeLifetimeService()
        {
            if (this is Company) return null;
            var lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.FromMinutes(10);
                lease.RenewOnCallTime = TimeSpan.FromMinutes(10);
            }
            return lease;
        }
    }

    /// <summary>Company database settings from the stand-in's settings file (element company).</summary>
    public class DbSettings
    {
        public string Server = "127.0.0.1", Database = "SBODEMO", User = "sbo", Password = "", CompanyUser = "manager", Attachments = Path.GetTempPath();
        public int Port = 3306;

        public static DbSettings Load()
        {
            var s = new DbSettings();
            string file = Environment.GetEnvironmentVariable("SBO_SETTINGS");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                file = null;
                foreach (string dir in new[] { Path.GetDirectoryName(typeof(DbSettings).Assembly.Location), AppDomain.CurrentDomain.BaseDirectory })
                    if (!string.IsNullOrEmpty(dir) && File.Exists(Path.Combine(dir, "SAPBusinessOne.settings.xml"))) { file = Path.Combine(dir, "SAPBusinessOne.settings.xml"); break; }
            }
            if (file == null) return s;
            var doc = new XmlDocument();
            doc.Load(file);
            var e = (XmlElement)doc.SelectSingleNode("/settings/company");
            if (e == null) return s;
            if (e.HasAttribute("server")) s.Server = e.GetAttribute("server");
            if (e.HasAttribute("port")) s.Port = int.Parse(e.GetAttribute("port"));
            if (e.HasAttribute("database")) s.Database = e.GetAttribute("database");
            if (e.HasAttribute("user")) s.User = e.GetAttribute("user");
            if (e.HasAttribute("password")) s.Password = e.GetAttribute("password");
            if (e.HasAttribute("sboUser")) s.CompanyUser = e.GetAttribute("sboUser");
            if (e.HasAttribute("attachments")) s.Attachments = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), e.GetAttribute("attachments")));
            return s;
        }
    }

}

namespace SAPbobsCOM
{
    public class Company : DIObject
    {
        private MySqlConnection myConn;
        private MySqlTransaction myTrans;
        private int myLastErrorCode;
        private string myLastError = "";
        private string myNewKey = "";
        private string myNewType = "";
        private readonly Dictionary<string, DataTable> mySchemas = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);

        public Company()
        {
            // Connection settings are preloaded from the settings file in this stub, whereas a new
            // DI API Company starts with these properties unset until the caller assigns them.
            DbSettings s = DbSettings.Load();
            Server = s.Server;
            CompanyDB = s.Database;
            DbUserName = s.User;
            DbPassword = s.Password;
            UserName = s.CompanyUser;
            Port = s.Port;
            AttachmentsFolder = s.Attachments;
        }

        public string Server { get; set; }
        public int Port { get; set; }
        public string CompanyDB { get; set; }
        public string DbUserName { get; set; }
        public string DbPassword { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; } = "";
        public string LicenseServer { get; set; } = "";
        public BoDataServerTypes DbServerType { get; set; } = BoDataServerTypes.dst_MSSQL2016;
        public bool UseTrusted { get; set; }
        public string CompanyName { get; private set; } = "";
        /// <summary>Internal key (OUSR.USERID) of the user logged in.</summary>
        public int UserSignature { get; private set; }
        /// <summary>Company attachments folder (the settings' company attachments attribute, else the temp folder).</summary>
        internal string AttachmentsFolder;
        public bool Connected { get { return myConn != null && myConn.State == ConnectionState.Open; } }
        public bool InTransaction { get { return myTrans != null; } }

        /// <summary>Opens the company database; 0 on success, else an error code (see GetLastError).</summary>
        public int Connect()
        {
            try
            {
                var b = new MySqlConnectionStringBuilder
                {
                    Server = Server, Port = (uint)Port, Database = CompanyDB, UserID = DbUserName, Password = DbPassword,
                    AllowUserVariables = true, SslMode = MySqlSslMode.None, ConvertZeroDateTime = true, Pooling = false
                };
                var conn = new MySqlConnection(b.ConnectionString);
                conn.Open();
                using (var cmd = new MySqlCommand("SET sql_mode='MSSQL'", conn)) cmd.ExecuteNonQuery();
                myConn = conn;
                // Only the user code is looked up here. Password, LicenseServer, DbServerType and
                // UseTrusted are ignored in this stub, whereas the DI API authenticates the
                // company user and password through the license server.
                DataTable user = Query("SELECT USERID FROM OUSR WHERE USER_CODE = @u", "@u", UserName);
                if (user.Rows.Count == 0)
                {
                    Disconnect();
                    return Fail(-4008, "Invalid user name [" + UserName + "]");
                }
                UserSignature = Convert.ToInt32(user.Rows[0][0]);
                DataTable adm = Query("SELECT CompnyName FROM OADM");
                CompanyName = adm.Rows.Count > 0 ? Convert.ToString(adm.Rows[0][0]) : CompanyDB;
                return 0;
            }
            catch (Exception e)
            {
                myConn = null;
                return Fail(-111, "Connection to the company database failed: " + e.Message);
            }
        }

        public void Disconnect()
        {
            if (myTrans != null) { try { myTrans.Rollback(); } catch (Exception) { } myTrans = null; }
            myConn?.Dispose();
            myConn = null;
        }

        public void GetLastError(out int errCode, out string errMsg) { errCode = myLastErrorCode; errMsg = myLastError; }
        public int GetLastErrorCode() { return myLastErrorCode; }
        public string GetLastErrorDescription() { return myLastError; }
        public string GetNewObjectKey() { return myNewKey; }
        public string GetNewObjectType() { return myNewType; }

        internal int Fail(int code, string message) { myLastErrorCode = code; myLastError = message; return code; }
        internal void SetNewObject(string key, string type) { myNewKey = key; myNewType = type; }

        public void StartTransaction()
        {
            CheckConnected();
            if (myTrans != null) throw new COMException("Transaction already started", -1);
            myTrans = myConn.BeginTransaction();
        }

        public void EndTransaction(BoWfTransOpt endType)
        {
            if (myTrans == null) throw new COMException("No transaction to end", -1);
            try
            {
                if (endType == BoWfTransOpt.wf_Commit) myTrans.Commit(); else myTrans.Rollback();
            }
            finally { myTrans = null; }
        }

        public object GetBusinessObject(BoObjectTypes Object)
        {
            CheckConnected();
            switch (Object)
            {
                case BoObjectTypes.BoRecordset: return new Recordset(this);
                case BoObjectTypes.oProductionOrders: return new ProductionOrders(this);
                case BoObjectTypes.oProductTrees: return new ProductTrees(this);
                case BoObjectTypes.oItems: return new Items(this);
                case BoObjectTypes.oItemGroups: return new ItemGroups(this);
                case BoObjectTypes.oUsers: return new Users(this);
                case BoObjectTypes.oEmployeesInfo: return new EmployeesInfo(this);
                case BoObjectTypes.oUserFields: return new UserFieldsMD(this);
                case BoObjectTypes.oUserTables: return new UserTablesMD(this);
                case BoObjectTypes.oOrders:
                case BoObjectTypes.oPurchaseOrders:
                case BoObjectTypes.oQuotations:
                case BoObjectTypes.oDrafts:
                case BoObjectTypes.oInvoices:
                case BoObjectTypes.oPurchaseInvoices:
                case BoObjectTypes.oInventoryGenEntry:
                case BoObjectTypes.oInventoryGenExit:
                case BoObjectTypes.oStockTransfer:
                case BoObjectTypes.oPurchaseQuotations:
                case BoObjectTypes.oPurchaseDeliveryNotes:
                case BoObjectTypes.oPurchaseReturns:
                case BoObjectTypes.oDeliveryNotes:
                case BoObjectTypes.oPurchaseRequest:
                    return new Documents(this, Object);
            }
            // Any object type not listed above throws in this stub, while the DI API also returns
            // many other business objects, such as business partners.
            throw new COMException("Business object not supported: " + Object, -1);
        }

        public CompanyService GetCompanyService() { CheckConnected(); return new CompanyService(this); }

        // ---- database access for the DI objects ----
        internal void CheckConnected()
        {
            if (!Connected) throw new COMException("You are not connected to a company", -1101);
        }

        internal MySqlCommand Command(string sql, object[] args)
        {
            CheckConnected();
            var cmd = new MySqlCommand(sql, myConn, myTrans);
            for (int i = 0; i + 1 < args.Length; i += 2) cmd.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>Runs a query; args are name, value pairs.</summary>
        internal DataTable Query(string sql, params object[] args)
        {
            using (MySqlCommand cmd = Command(sql, args))
            using (var adapter = new MySqlDataAdapter(cmd))
            {
                var t = new DataTable();
                adapter.Fill(t);   // every row: no key taken from a column that is only part of a key (DataTable.Load merges rows so)
                return t;
            }
        }

        internal int Execute(string sql, params object[] args)
        {
            using (MySqlCommand cmd = Command(sql, args)) return cmd.ExecuteNonQuery();
        }

        /// <summary>Runs the action in the open transaction, or in its own one.</summary>
        internal void Atomic(Action action)
        {
            if (myTrans != null) { action(); return; }
            myTrans = myConn.BeginTransaction();
            try { action(); myTrans.Commit(); }
            catch { myTrans.Rollback(); throw; }
            finally { myTrans = null; }
        }

        /// <summary>Columns of a table (name, type, size), cached.</summary>
        internal DataTable Schema(string table)
        {
            DataTable t;
            if (mySchemas.TryGetValue(table, out t)) return t;
            using (MySqlCommand cmd = Command("SELECT * FROM [" + table + "] WHERE 1 = 0", new object[0]))
            using (MySqlDataReader r = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
                t = r.GetSchemaTable();
            mySchemas[table] = t;
            return t;
        }

        internal void ForgetSchema(string table) { mySchemas.Remove(table); }
    }

    /// <summary>The DI API's coclass name for Company.</summary>
    public class CompanyClass : Company { }

    public class CompanyService : DIObject
    {
        private readonly Company myCompany;
        internal CompanyService(Company company) { myCompany = company; }
        public AdminInfo GetAdminInfo()
        {
            DataTable t = myCompany.Query("SELECT MainCurncy, SysCurrncy, CompnyName, DfltWhs FROM OADM");
            if (t.Rows.Count == 0) throw new COMException("No administration data (OADM)", -2028);
            return new AdminInfo
            {
                LocalCurrency = Convert.ToString(t.Rows[0][0]), SystemCurrency = Convert.ToString(t.Rows[0][1]),
                CompanyName = Convert.ToString(t.Rows[0][2]), DefaultWarehouse = Convert.ToString(t.Rows[0][3])
            };
        }
        public PathAdmin GetPathAdmin() { return new PathAdmin { AttachmentsFolderPath = myCompany.AttachmentsFolder }; }
    }

    [Serializable]
    public class AdminInfo
    {
        public string LocalCurrency { get; set; }
        public string SystemCurrency { get; set; }
        public string CompanyName { get; set; }
        public string DefaultWarehouse { get; set; }
    }

    [Serializable]
    public class PathAdmin
    {
        public string AttachmentsFolderPath { get; set; }
    }
}
