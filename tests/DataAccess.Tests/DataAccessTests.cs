using System;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPS_DAL;
using BxPPSDALModules;
using BxPPSDataSets;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>The company database of the stand-in (bash stubs/SAPBusinessOne/db/setup-db.sh), set up once with the add-on's tables.</summary>
    public class CompanyDatabase
    {
        public readonly BxDBConnectionParams Params = BxDBConnectionParams.FromSettings();
        public CompanyDatabase()
        {
            new BxADONETDatabaseSetup(Params).SetupOrUpgradeFromDataSet(new BxPPSDataSet());
        }
    }

    public class DataAccessTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;

        public DataAccessTests(CompanyDatabase db)
        {
            myParams = db.Params;
        }

        [Fact]
        public void SetupCreatesTheAddOnTablesAndFieldsAndIsIdempotent()
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("DROP TABLE [@BXPABSENCEREASONS]");
                tx.ExecuteSQL("DELETE FROM CUFD WHERE TableID = '@BXPABSENCEREASONS'");
                tx.ExecuteSQL("DELETE FROM OUTB WHERE TableName = 'BXPABSENCEREASONS'");
                tx.Commit();
            }
            BxADONETDatabaseSetup setup = new BxADONETDatabaseSetup(myParams);
            Assert.False(setup.IsInstalled(new BxPPSDataSet()));
            Assert.Equal(new[] {
                "CREATE TABLE [@BXPABSENCEREASONS] ([Code] NVARCHAR(50) NOT NULL PRIMARY KEY, [Name] NVARCHAR(100) NULL)",
                "ALTER TABLE [@BXPABSENCEREASONS] ADD [U_BXPReason] NVARCHAR(254) NULL" }, setup.SetupOrUpgradeFromDataSet(new BxPPSDataSet()));
            Assert.True(setup.IsInstalled(new BxPPSDataSet()));
            Assert.Empty(setup.SetupOrUpgradeFromDataSet(new BxPPSDataSet()));
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
            {
                // a user field added to a table of the client, registered as such
                Assert.Contains("U_BXPItemRole", BxADONETDatabaseSetup.ExistingColumns(tx, "OITM"));
                Assert.Equal(1L, Convert.ToInt64(tx.ExecuteScalar("SELECT COUNT(*) FROM CUFD WHERE TableID = 'OITM' AND AliasID = 'BXPItemRole'")));
            }
        }

        private static BxPPSDataSet.ShiftRow NewShift(BxPPSDataSet.ShiftDataTable table, string code)
        {
            BxPPSDataSet.ShiftRow row = table.NewShiftRow();
            row.Code = code;
            row.Name = code;
            row.Description = "Early shift";
            row.FromTime = new BxTime(6, 30);
            row.ToTime = new BxTime(14, 0);
            row.IsOvertime = false;
            row.IsProductive = true;
            row.ProductiveRatio = 0.875m;
            table.AddShiftRow(row);
            return row;
        }

        [Fact]
        public void WrittenRowIsReadBackWithItsValues()
        {
            string code = "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
            BxPPSDataSet.ShiftDataTable table = new BxPPSDataSet.ShiftDataTable();
            NewShift(table, code);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.SaveDataTable(table);
                tx.Commit();
            }
            table[0].Description = "Late shift";
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.SaveDataTable(table);
                tx.Commit();
            }
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
            {
                BxPPSDataSet.ShiftDataTable read = tx.QueryTable<BxPPSDataSet.ShiftDataTable>(
                    BxCoreUtility.ClauseEQ(read0().CodeColumn, code), null);
                Assert.Equal(1, read.Rows.Count);
                BxPPSDataSet.ShiftRow row = read[0];
                Assert.Equal("Late shift", row.Description);
                Assert.Equal(390, row.FromTime.TotalMinutes);
                Assert.True(row.IsProductive);
                Assert.False(row.IsOvertime);
                Assert.Equal(0.875m, row.ProductiveRatio);
                Assert.Equal("N", tx.ExecuteScalar("SELECT U_BXPIsOvertime FROM [@BXPSHIFT] WHERE Code = @c", "@c", code));
            }
        }

        private static BxPPSDataSet.ShiftDataTable read0() { return new BxPPSDataSet.ShiftDataTable(); }

        [Fact]
        public void RolledBackInsertLeavesNothing()
        {
            string code = "R" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using (BxPPSDALModule dal = BxPPS_DALModulesManager.Get(myParams).GetDALModule())
            {
                BxADONETTransaction tx = dal.StartADONETTransaction(false);
                BxPPSDataSet.ShiftDataTable table = new BxPPSDataSet.ShiftDataTable();
                tx.InsertDataRow(NewShift(table, code));
                Assert.NotNull(tx.GetByKey<BxPPSDataSet.ShiftDataTable, BxPPSDataSet.ShiftRow>(code));
                tx.Rollback();
            }
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Null(tx.GetByKey<BxPPSDataSet.ShiftDataTable, BxPPSDataSet.ShiftRow>(code));
        }

        [Fact]
        public void ItemLookupFindsTheItemOrNothing()
        {
            BxPPSDALModule dal = BxPPS_DALModulesManager.Get(myParams).GetMasterDataDALModule();
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
            {
                string someItem = (string)tx.ExecuteScalar("SELECT MIN(ItemCode) FROM OITM");
                Assert.Equal(someItem, dal.ItemsGetByKey(tx, someItem, false).ItemCodeSBO);
                Assert.Null(dal.ItemsGetByKey(tx, "NO-SUCH-ITEM", false));
                Assert.Throws<InvalidOperationException>(() => dal.ItemsGetByKey(tx, "NO-SUCH-ITEM", true));
            }
        }

        [Fact]
        public void SequenceNumbersAreNotHandedOutTwice()
        {
            BxISequenceService sequence = BxPPS_DALModulesManager.Get(myParams).GetSequenceService();
            long first = long.Parse(sequence.GetNextNumber());
            string from, to;
            sequence.GetBlock(5, out from, out to);
            Assert.Equal(first + 1, long.Parse(from));
            Assert.Equal(first + 5, long.Parse(to));
            Assert.Equal(first + 6, long.Parse(sequence.GetNextNumber()));
        }
    }
}
