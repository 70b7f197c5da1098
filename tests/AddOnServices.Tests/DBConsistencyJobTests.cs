using System;
using System.Reflection;
using BxDALforADONET;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "validate data consistency" (menu BXPPSVLDDB): the production order check reports a broken row; the user sees the findings.</summary>
    [Collection(ClientConsole.Collection)]
    public class DBConsistencyJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;

        public DBConsistencyJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        private bool Check(int docEntry, out string errors)
        {
            ValmeTor.BxPPSDICore di = (ValmeTor.BxPPSDICore)myApp.DIApplication;
            di.EnableAutomatedDBConsistencyValidation = true;
            return di.ExecuteDBValidatorSQLFile("check_PrO_justForExactDocEntryPart.sql", false, out errors,
                "%SQLWOR1WhereClauseForTreeCode", "[DocEntry] = " + docEntry,
                "%SQLOPERWhereClauseForTreeCode", "[U_DocEntry] = " + docEntry);
        }

        private void Run(string sql)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL(sql);
                tx.Commit();
            }
        }

        [Fact]
        public void OperationOfAMissingProductionOrderIsReported()
        {
            int docEntry = 1500000000 + new Random().Next(100000000);
            string code = "T" + docEntry, errors;
            Assert.False(Check(docEntry, out errors));
            Run("INSERT INTO [@BXPPSPRODORDEROPER] ([Code], [Name], [U_DocEntry]) VALUES ('" + code + "', '" + code + "', " + docEntry + ")");
            try
            {
                Assert.True(Check(docEntry, out errors));
                Assert.Contains("without production order", errors);
                // Switched off (menu BXPPSEnblDBCV), the check runs nothing and so reports no finding, as for a clean order
                // (the production order form repairs only on a finding).
                ((ValmeTor.BxPPSDICore)myApp.DIApplication).EnableAutomatedDBConsistencyValidation = false;
                Assert.False(((ValmeTor.BxPPSDICore)myApp.DIApplication).ValidateProductionOrdersDBConsistency(docEntry, false));
            }
            finally
            {
                ((ValmeTor.BxPPSDICore)myApp.DIApplication).EnableAutomatedDBConsistencyValidation = true;
                Run("DELETE FROM [@BXPPSPRODORDEROPER] WHERE [Code] = '" + code + "'");
            }
        }

        /// <summary>The menu's validation with a cost amount of a missing cost type: the client shows the FK finding under the outer message.</summary>
        [Fact]
        public void ValidationShowsItsFindings()
        {
            string code = "V" + new Random().Next(100000000);
            Run("INSERT INTO [@BXPMACCCOSTAMOUNT] ([Code], [Name], [U_BXPCostType]) VALUES ('" + code + "', '" + code + "', 'N" + code + "')");
            try
            {
                myClient.Run(() =>
                {
                    try { typeof(ValmeTor.ValmeTor).GetMethod("ValidateDBConsistency", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(myClient.AddOn, null); }
                    catch (TargetInvocationException e) { myClient.AddOn.HandleException(e.InnerException); }   // as the client's menu event reaches it
                    return 0;
                });
                string status = myClient.Send("status");
                Assert.Contains("Error in ValidateDBConsistency, ", status);
                Assert.Contains("@BXPMACCCOSTAMOUNT.U_BXPCostType -> @BXPMACCCOSTTYPE.Code", status);
            }
            finally
            {
                Run("DELETE FROM [@BXPMACCCOSTAMOUNT] WHERE [Code] = '" + code + "'");
            }
        }
    }
}
