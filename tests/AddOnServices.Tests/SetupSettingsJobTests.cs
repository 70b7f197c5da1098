/*
 * Checks that configuration values written through one connected session are read back by a fresh
 * session on the same company database. Each test opens a session, records the current values,
 * writes new ones, checks them through a second session and restores the recorded values in
 * finally. The class fixture supplies the shared connection parameters.
 */
using System;
using System.Linq;
using BxDALforADONET;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Jobs "add-on settings" (BXPStng/BXPStngX) and "SQL connection setup" (BXPPSDBCS): what Frm_Settings and Frm_DBConnectionSetup store.</summary>
    public class SetupSettingsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly CompanyDatabase myDb;

        public SetupSettingsJobTests(CompanyDatabase db)
        {
            myDb = db;
        }

        /// <summary>
        /// Each call builds and connects a separate session, so a second call gives an independent
        /// reader for what the first one wrote.
        /// </summary>
        private ValmeTor.ValmeTor NewSession()
        {
            ValmeTor.ValmeTor app = new ValmeTor.ValmeTor();
            app.BrokerConnect(myDb.Params);
            return app;
        }

        /// <summary>OK on the settings form stores each changed field by its option (TxConfigurationSettingsForm.OnUpdateButtonPressed); the next session reads the typed option.</summary>
        [Fact]
        public void ChangedOptionIsReadByTheNextSession()
        {
            ValmeTor.ValmeTor app = NewSession();
            var def = app.ServiceManager.ConfigService.ConfigurationOptionDefs.Single(d => d.Code == "MULDIM");
            // The raw stored string is kept, not the typed flag, so finally can put back exactly
            // what was there.
            string before = app.ServiceManager.ConfigService.GetSettingString(def);
            bool multiDimension = app.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation;
            try
            {
                // Writes the opposite of the current flag, so the check cannot pass by accident:
                // if the flag is true, "N" is stored and the next session must report false.
                app.ServiceManager.ConfigService.SetSettingString(def, multiDimension ? "N" : "Y");
                Assert.Equal(!multiDimension, NewSession().ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);
                // the form's field checks: warehouses and time units
                Assert.True(app.BLLModulesManager.GetBLLModule().WarehousesExists(app.DBConnectionParams, "01"));
                // The lookups expect warehouse "01" to exist and the made-up codes to be absent.
                Assert.False(app.BLLModulesManager.GetBLLModule().WarehousesExists(app.DBConnectionParams, "NO-WH-X"));
                Assert.Null(app.BLLModulesManager.GetMasterDataBLLModule().TimeUnitsGetByKey(app.DBConnectionParams, "NO-UNIT-X"));
            }
            finally
            {
                app.ServiceManager.ConfigService.SetSettingString(def, before);
            }
        }

        /// <summary>Frm_DBConnectionSetup stores the database user and password; the next session reads them, the password not stored as typed.</summary>
        [Fact]
        public void DatabaseLoginIsStoredAndThePasswordNotInPlainText()
        {
            ValmeTor.ValmeTor app = NewSession();
            // Both values are recorded first so finally can restore them even if an assertion
            // fails.
            string user = app.ServiceManager.ConfigService.SQLDatabaseUser, password = app.ServiceManager.ConfigService.SQLDatabasePassword;
            try
            {
                app.ServiceManager.ConfigService.SQLDatabaseUser = "planner";
                app.ServiceManager.ConfigService.SQLDatabasePassword = "s3cret-pw";
                ValmeTor.ValmeTor next = NewSession();
                Assert.Equal("planner", next.ServiceManager.ConfigService.SQLDatabaseUser);
                Assert.Equal("s3cret-pw", next.ServiceManager.ConfigService.SQLDatabasePassword);
                // Reads the stored row directly with SQL, bypassing the config service, to compare
                // the raw stored value with the typed password.
                using (BxADONETTransaction tx = new BxADONETTransaction(myDb.Params, true))
                    Assert.NotEqual("s3cret-pw", (string)tx.ExecuteScalar("SELECT [U_BXPValue] FROM [@BXPCONFIG] WHERE [Code] = 'SQLPWD'"));
            }
            finally
            {
                app.ServiceManager.ConfigService.SQLDatabaseUser = user;
                app.ServiceManager.ConfigService.SQLDatabasePassword = password;
            }
        }
    }
}
