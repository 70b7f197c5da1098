/*
 * Stores a user query in OUQR under a fresh name, then runs it by name through the business logic
 * module with a replacement for its [%0] placeholder. The test checks the column names, the
 * result, and what an unknown name gives.
 */
using System;
using System.Collections.Generic;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>The company's user queries run through the business logic module.</summary>
    public class B2UserQueryTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;

        public B2UserQueryTests(CompanyDatabase db)
        {
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
        }

        [Fact]
        public void PlaceholdersArePassedAsParametersAndAMissingQueryGivesNoRows()
        {
            string name = "B2TEST-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                // The new key is the highest IntrnalKey plus 1, or 1 in an empty table. The
                // doubled quotes store the text SELECT CONCAT([%0], '!').
                tx.ExecuteSQL("INSERT INTO OUQR (IntrnalKey, QCategory, QName, QString) SELECT COALESCE(MAX(IntrnalKey), 0) + 1, 0, @n, 'SELECT CONCAT([%0], ''!'') AS Result' FROM OUQR", "@n", name);
                tx.Commit();
            }
            List<string> fields = null;
            // fields is filled with the result's column names. The apostrophe in O'Neil comes back
            // unchanged in the result.
            List<List<object>> rows = myModule.UserQueryExecute_General(null, name, new Dictionary<string, string> { { "[%0]", "O'Neil" } }, ref fields);
            Assert.True(myModule.UserQueriesExists(myParams, name, 0));
            Assert.Equal(new[] { "Result" }, fields.ToArray());
            Assert.Equal("O'Neil!", Convert.ToString(rows[0][0]));

            // An unknown name gives an empty row list rather than an error.
            Assert.Empty(myModule.UserQueryExecute_General(null, name + "X", new Dictionary<string, string>(), ref fields));
            Assert.False(myModule.UserQueriesExists(myParams, name + "X", 0));
        }
    }
}
