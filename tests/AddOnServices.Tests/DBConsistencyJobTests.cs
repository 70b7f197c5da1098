using System;
using BxDALforADONET;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "validate data consistency" (menu BXPPSVLDDB): the production order check reports a broken row.</summary>
    public class DBConsistencyJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();

        public DBConsistencyJobTests(CompanyDatabase db)
        {
            myApp.BrokerConnect(db.Params);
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
            }
            finally
            {
                Run("DELETE FROM [@BXPPSPRODORDEROPER] WHERE [Code] = '" + code + "'");
            }
        }
    }
}
