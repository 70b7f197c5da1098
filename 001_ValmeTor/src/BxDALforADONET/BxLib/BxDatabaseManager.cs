using System;
using System.Collections.Generic;
using System.Data;
using BxDALforADONET;
using BxDALInterfaces;

namespace BxLib
{
    public enum DatabaseState
    {
        NotYetInstalled,
        InstalledCorrectly,
    }

    /// <summary>
    /// The application's database manager: tells whether the add-on's tables and fields are in the company
    /// database and creates or upgrades them from the application's data set.
    /// </summary>
    public class BxDatabaseManager : BxService
    {
        /// <summary>Foreign keys for the data set's relations are installed while this is on (off: the add-on's start installs none, its data management job does).</summary>
        public static bool CheckReferentialIntegrityEnabled = false;

        private readonly BxIDIApplication myApp;
        private DataSet myDataSet;

        public BxDatabaseManager(BxIDIApplication app)
        {
            myApp = app;
        }

        public BxIDIApplication App { get { return myApp; } }

        /// <summary>The prefix of the add-on's field names in the client's tables.</summary>
        public virtual string SAPDBFieldPrefix { get { return "BX"; } }

        /// <summary>Installed correctly when every table and field of the last set-up data set is in the database.</summary>
        public virtual DatabaseState CheckDatabaseVersion()
        {
            if (myDataSet == null)
            {
                // before any setup in this session: the add-on's user tables are there or not
                using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, true))
                    return Convert.ToInt64(tx.ExecuteScalar("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME LIKE @p",
                        "@p", "@" + SAPDBFieldPrefix + "%")) > 0 ? DatabaseState.InstalledCorrectly : DatabaseState.NotYetInstalled;
            }
            return new BxADONETDatabaseSetup(myApp.DBConnectionParams).IsInstalled(myDataSet)
                ? DatabaseState.InstalledCorrectly : DatabaseState.NotYetInstalled;
        }

        /// <summary>Creates what the company database lacks of the data set's tables, fields and indexes.</summary>
        public virtual List<string> SetupOrUpgradeFromDataSet(DataSet dataSet, BxDBConnectionParams dbConnectionParams)
        {
            myDataSet = dataSet;
            BxADONETDatabaseSetup setup = new BxADONETDatabaseSetup(dbConnectionParams);
            setup.InstallForeignKeys = CheckReferentialIntegrityEnabled;
            return setup.SetupOrUpgradeFromDataSet(dataSet);
        }
    }
}
