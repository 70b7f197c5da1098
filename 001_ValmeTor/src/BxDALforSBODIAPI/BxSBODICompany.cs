/*
 * Wraps a DI API company so that a transaction can be flagged rollback-only, and converts amounts
 * between currencies by exchange rates read from the company database. BxSBODICompany passes user,
 * company and admin queries straight to the company object and keeps one flag.
 * SetRollbackOnlyTransaction sets that flag, and StartTransaction and EndTransaction clear it.
 * BxSBOCurrencyConverter converts through the local currency: it reads each side's rate in local
 * currency from ORTT in a transaction of its own.
 */
using System;
using BxDALforADONET;
using BxDALInterfaces;

namespace BxDALforSBODIAPI
{
    /// <summary>
    /// The application's DI API company with the add-on's transaction handling: a transaction can be marked
    /// rollback-only, so that ending it with commit rolls it back.
    /// </summary>
    public class BxSBODICompany
    {
        private readonly SAPbobsCOM.Company myCompany;
        /// <summary>
        /// Set by SetRollbackOnlyTransaction and cleared by StartTransaction and by every
        /// EndTransaction, so a flag never carries over into the next transaction.
        /// </summary>
        private bool myRollbackOnly;

        public BxSBODICompany(SAPbobsCOM.Company company)
        {
            myCompany = company;
        }

        public SAPbobsCOM.Company _DICompany { get { return myCompany; } }

        public object _GetBusinessObject(SAPbobsCOM.BoObjectTypes objectType)
        {
            return myCompany.GetBusinessObject(objectType);
        }

        public bool InTransaction { get { return myCompany.InTransaction; } }

        public void StartTransaction()
        {
            myRollbackOnly = false;
            myCompany.StartTransaction();
        }

        /// <summary>The running transaction can only be rolled back (EndTransaction(true) rolls it back).</summary>
        public void SetRollbackOnlyTransaction()
        {
            myRollbackOnly = true;
        }

        public void EndTransaction(bool commit)
        {
            // The flag is copied and cleared before the InTransaction check, so it is dropped even
            // when no transaction is open.
            bool rollbackOnly = myRollbackOnly;
            myRollbackOnly = false;
            if (myCompany.InTransaction)
                myCompany.EndTransaction(commit && !rollbackOnly ? SAPbobsCOM.BoWfTransOpt.wf_Commit : SAPbobsCOM.BoWfTransOpt.wf_RollBack);
        }

        public string GetLastErrorDescription()
        {
            return myCompany.GetLastErrorDescription();
        }

        public string UserName { get { return myCompany.UserName; } }
        public int UserSignature { get { return myCompany.UserSignature; } }
        public string CompanyName { get { return myCompany.CompanyName; } }

        public SAPbobsCOM.Users GetCurrentUser()
        {
            SAPbobsCOM.Users user = (SAPbobsCOM.Users)myCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUsers);
            // Null when no user has the session's signature as key.
            return user.GetByKey(myCompany.UserSignature) ? user : null;
        }

        public string DefaultWarehouse
        {
            get { return myCompany.GetCompanyService().GetAdminInfo().DefaultWarehouse; }
        }

        public string AttachmentPath
        {
            get { return myCompany.GetCompanyService().GetPathAdmin().AttachmentsFolderPath; }
        }
    }

    /// <summary>Converts amounts between currencies by the company's exchange rates (ORTT: rate of a currency in local currency).</summary>
    public class BxSBOCurrencyConverter
    {
        private readonly SAPbobsCOM.Company myCompany;

        public BxSBOCurrencyConverter(SAPbobsCOM.Company company)
        {
            myCompany = company;
        }

        /// <summary>False when a rate is missing; result is then the amount unchanged.</summary>
        public bool ConvertCurrency(decimal amount, string fromCurrency, string toCurrency, out decimal result)
        {
            // Preset so that every false return leaves the amount unchanged.
            result = amount;
            // Null currencies compare as empty, and codes equal apart from case need no rate
            // lookup.
            if (String.Equals(fromCurrency ?? "", toCurrency ?? "", StringComparison.OrdinalIgnoreCase))
                return true;
            string local = myCompany.GetCompanyService().GetAdminInfo().LocalCurrency;
            decimal fromRate, toRate;
            // A zero target rate is refused, since it would be the divisor below.
            if (!RateInLocal(fromCurrency, local, out fromRate) || !RateInLocal(toCurrency, local, out toRate) || toRate == 0m)
                return false;
            // Both rates are in local currency, so the amount passes through local: 100 at a rate
            // of 4, converted to a currency at a rate of 2, gives 100 * 4 / 2 = 200.
            result = amount * fromRate / toRate;
            return true;
        }

        private bool RateInLocal(string currency, string local, out decimal rate)
        {
            // The local currency itself counts as rate 1.
            rate = 1m;
            if (String.Equals(currency ?? "", local ?? "", StringComparison.OrdinalIgnoreCase))
                return true;
            try
            {
                using (BxADONETTransaction tx = new BxADONETTransaction(BxDBConnectionParams.FromCompany(myCompany), true))
                {
                    // Takes the latest rate dated today or earlier; a null result means there is
                    // no such rate, and the conversion fails.
                    object value = tx.ExecuteScalar("SELECT Rate FROM ORTT WHERE Currency = @c AND RateDate <= @d ORDER BY RateDate DESC LIMIT 1", "@c", currency, "@d", DateTime.Today);
                    if (value == null)
                        return false;
                    rate = Convert.ToDecimal(value);
                    return true;
                }
            }
            catch (MySqlConnector.MySqlException)
            {
                return false; // no exchange rates in the company database
            }
        }
    }
}
