/*
 * Extends the base database check with BxPPS-specific version rules. When the base reports not
 * installed or installed correctly, the field checksum must match the compiled hash constant. The
 * stored version from the config service is then compared numerically with the required version.
 * Other base states pass through unchanged.
 */
using System;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using ValmeTor.BusinessLogicLayer;
using ValmeTor.BusinessServiceFramework;

namespace ValmeTor.DataAccessObjects
{
    public class BxPPSDatabaseManager : BxDatabaseManager
    {
        public override string SAPDBFieldPrefix
        {
            // Prefix for this add-on's database field names.
            get { return "BXP"; }
        }

        public virtual string DBFieldCheckSum
        {
            get { return BxPPSDataSet.Me.DBFieldCheckSum; }
        }

        public BxPPSIDICore App
        {
            // Cast through object because the base App type is not directly convertible to
            // BxPPSIDICore.
            get { return (BxPPSIDICore)(object)base.App; }
        }

        public BxPPSDatabaseManager(BxIDIApplication app)
            : base(app)
        {
        }

        // Check for installed BxPPS database version
        public override DatabaseState CheckDatabaseVersion()
        {
            DatabaseState state = base.CheckDatabaseVersion();
            if (state == DatabaseState.NotYetInstalled || state == DatabaseState.InstalledCorrectly)
            {
                // A mismatch aborts with a user exception, whatever the stored version.
                if (BxPPSVersions.DATABASEVERSIONBASEDONHASH != DBFieldCheckSum)
                {
                    throw new BxUserException(BxPPSLocalization.L.SomeLazyProgrammerForgotToCopyGeneratedBxPPSUTManagerDBFieldChecksumToBxPPSVersionscsExiting);
                }

                // Check versions
                string currentVersion = GetCurrentBxPPSDatabaseVersion();
                string requiredVersion = GetRequiredBxPPSDatabaseVersion();
                // A missing or non-numeric stored version counts as 0, which means not yet
                // installed.
                int currentVersionInt = currentVersion.IntParseable() ? currentVersion.IntParse() : 0;
                if (currentVersionInt == 0)
                    state = DatabaseState.NotYetInstalled;
                else
                {
                    if (!requiredVersion.IntParseable())
                        throw new Exception("RequiredVersion " + requiredVersion + " is not an integer!");
                    int requiredVersionInt = requiredVersion.IntParse();
                    // For example, stored 8 with required 7 throws, because the database is newer
                    // than the add-on. Stored 5 with required 7 gives NotYetInstalled. Equal
                    // values keep the base state.
                    if (currentVersionInt > requiredVersionInt)
                        throw new BxUserException(BxPPSLocalization.L.DatabaseRequiresNewAddOnFormat(currentVersion, requiredVersion));
                    if (currentVersionInt < requiredVersionInt)
                        state = DatabaseState.NotYetInstalled;
                }
            }
            return state;
        }


        public virtual string GetRequiredBxPPSDatabaseVersion() 
        {
            // Virtual, so a subclass can require a different version.
            return BxPPSVersions.DATABASEVERSION;
        }

        public string GetCurrentBxPPSDatabaseVersion()
        {
            return App.ServiceManager.ConfigService.BxPPSDatabaseVersion;
        }

        public BxPPSSMForDBM ServiceManager
        {
            get { return App.ServiceManager; }
        }
    }
}
