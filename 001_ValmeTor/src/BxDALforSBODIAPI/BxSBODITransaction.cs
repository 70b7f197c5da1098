/*
 * Keeps one connected DI API company per company database and wraps it in transactions and COM
 * object references. BxSBODITransactionCache.Me is the shared cache. The first connection
 * parameters it is given become its defaults, so later lookups by database name reuse that server,
 * port and login. BxSBODITransaction takes a company from the cache and starts a transaction in
 * its constructor. Commit, Rollback or Dispose ends it. Because the company is shared, only one
 * such transaction can be open on a database at a time. COMObjRef releases a business object
 * obtained from a company when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BxDALInterfaces;

namespace BxDALforSBODIAPI
{
    /// <summary>The DI API companies of the data layer, one for each company database, connected on first use.</summary>
    public class BxSBODITransactionCache
    {
        /// <summary>
        /// The single shared instance; every BxSBODITransaction built from connection parameters
        /// gets its company through it.
        /// </summary>
        public static readonly BxSBODITransactionCache Me = new BxSBODITransactionCache();

        /// <summary>
        /// Keyed by CompanyDB with the default case-sensitive string comparison, so names that
        /// differ only in case get separate connections.
        /// </summary>
        private readonly Dictionary<string, SAPbobsCOM.Company> myCompanies = new Dictionary<string, SAPbobsCOM.Company>();
        /// <summary>
        /// Set by the first GetCompany(params) call and never replaced afterwards;
        /// GetCompany(string) borrows its server, port, user and password to reach another
        /// database.
        /// </summary>
        private BxDBConnectionParams myDefaultParams;

        /// <summary>The company of these connection parameters, connected when needed.</summary>
        public SAPbobsCOM.Company GetCompany(BxDBConnectionParams dbConnectionParams)
        {
            // One lock guards both the dictionary and the defaults. GetCompany(string) calls this
            // method while already holding it, which works because C# locks are re-entrant.
            lock (myCompanies)
            {
                if (myDefaultParams == null)
                    myDefaultParams = dbConnectionParams;
                SAPbobsCOM.Company company;
                // A cached company that has lost its connection is replaced by a new Company
                // object rather than reconnected.
                if (!myCompanies.TryGetValue(dbConnectionParams.CompanyDB, out company) || !company.Connected)
                {
                    company = new SAPbobsCOM.Company();
                    company.Server = dbConnectionParams.Server;
                    company.Port = dbConnectionParams.Port;
                    company.CompanyDB = dbConnectionParams.CompanyDB;
                    company.DbUserName = dbConnectionParams.User;
                    company.DbPassword = dbConnectionParams.Password;
                    // Connect returns 0 on success. On failure the company is never cached, so the
                    // next call for this database tries again.
                    if (company.Connect() != 0)
                        throw new InvalidOperationException("DI API: " + company.GetLastErrorDescription());
                    myCompanies[dbConnectionParams.CompanyDB] = company;
                }
                return company;
            }
        }

        /// <summary>The company of the named database (connected before through its connection parameters).</summary>
        public SAPbobsCOM.Company GetCompany(string companyDB)
        {
            lock (myCompanies)
            {
                SAPbobsCOM.Company company;
                if (myCompanies.TryGetValue(companyDB, out company) && company.Connected)
                    return company;
                BxDBConnectionParams p = myDefaultParams ?? BxDBConnectionParams.FromSettings();
                // Example: with defaults for server S and database A, asking for B connects to B
                // on S with A's user and password, then caches it under B.
                return GetCompany(new BxDBConnectionParams(p.Server, p.Port, companyDB, p.User, p.Password));
            }
        }
    }

    /// <summary>A transaction of the DI API company (StartTransaction ... EndTransaction).</summary>
    public class BxSBODITransaction : BxISBODITransaction
    {
        private readonly SAPbobsCOM.Company myCompany;
        private bool myAuditEnabled = true;

        public BxSBODITransaction(BxDBConnectionParams dbConnectionParams)
            : this(BxSBODITransactionCache.Me.GetCompany(dbConnectionParams))
        {
        }

        public BxSBODITransaction(SAPbobsCOM.Company company)
        {
            myCompany = company;
            // The company comes shared from the cache, so opening a second transaction on the same
            // database while one is open throws here instead of joining it.
            if (myCompany.InTransaction)
                throw new InvalidOperationException("the DI API company is already in a transaction");
            myCompany.StartTransaction();
        }

        public SAPbobsCOM.Company Company { get { return myCompany; } }
        public bool InTransaction { get { return myCompany.InTransaction; } }
        public bool AuditEnabled { get { return myAuditEnabled; } }

        public void AuditDisable()
        {
            // Only clears this object's flag; the company and its transaction are not touched.
            myAuditEnabled = false;
        }

        public void Commit()
        {
            // Guarded so that ending an already ended transaction does nothing.
            if (myCompany.InTransaction)
                myCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
        }

        public void Rollback()
        {
            if (myCompany.InTransaction)
                myCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
        }

        public void ExecuteSQLFileInThisTransaction(string fileName, params string[] args)
        {
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)myCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Each batch that ReadSQLFile yields runs, in order, through the same recordset inside
            // the open transaction. If DoQuery throws, the later batches are not run.
            foreach (string batch in BxDALforADONET.BxADONETTransaction.ReadSQLFile(fileName, args))
                rs.DoQuery(batch);
        }

        /// <summary>
        /// Example: in using (tx) { ...; tx.Commit(); } the commit ends the transaction and this
        /// Rollback finds nothing to do. An exception before Commit leaves the transaction open,
        /// and it is rolled back here.
        /// </summary>
        public void Dispose()
        {
            Rollback();
        }
    }

    /// <summary>A DI API business object that is released when the reference is disposed.</summary>
    public class COMObjRef<T> : IDisposable where T : class
    {
        private T myObj;

        public COMObjRef(SAPbobsCOM.Company company, SAPbobsCOM.BoObjectTypes objectType)
        {
            // The cast throws InvalidCastException when the returned object is not a T.
            myObj = (T)company.GetBusinessObject(objectType);
        }

        public COMObjRef(T obj)
        {
            myObj = obj;
        }

        public T Obj { get { return myObj; } }

        public void Dispose()
        {
            // Objects that are not COM objects are only dropped. Setting the field to null makes a
            // second Dispose do nothing, and Obj returns null afterwards.
            if (myObj != null && Marshal.IsComObject(myObj))
                Marshal.ReleaseComObject(myObj);
            myObj = null;
        }
    }
}

namespace BxDALForSBODIAPI { internal static class NamespaceMarker { } }
namespace BxDALForSBODIAPIModule { internal static class NamespaceMarker { } }
namespace BxDALforSBODB { internal static class NamespaceMarker { } }
namespace BxDALforBO { internal static class NamespaceMarker { } }
namespace BxDALDataObjects { internal static class NamespaceMarker { } }
