/*
 * Integration tests work on the company database directly, through ADO.NET transactions and the
 * DAL modules, below the business logic layer. CompanyDatabase is the class fixture used by every
 * test class in this document: it reads connection parameters from settings and runs setup or
 * upgrade of the add-on tables from the typed data set before that class's tests run. The tests
 * cover that setup, writing and reading typed rows, rollback, item lookup, sequence numbers,
 * chained capacity segments built from an in-memory shift plan, and a DI API transaction marked
 * rollback-only.
 */
using System;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPS_DAL;
using BxPPSDALModules;
using BxPPSDataSets;
using Xunit;

// the tests of this assembly share one company database
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataAccess.Tests
{
    /// <summary>The company database of the stand-in (bash stubs/SAPBusinessOne/db/setup-db.sh), set up once with the add-on's tables.</summary>
    public class CompanyDatabase
    {
        public readonly BxDBConnectionParams Params = BxDBConnectionParams.FromSettings();
        public CompanyDatabase()
        {
            // xUnit creates one fixture for each test class that asks for it, so this setup can
            // run several times. Once the tables are in place, a further run returns no
            // statements, as the setup test checks.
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
                // The absence reasons table is dropped together with its rows in CUFD and OUTB, so
                // that setup sees it as not installed at all.
                tx.ExecuteSQL("DROP TABLE [@BXPABSENCEREASONS]");
                tx.ExecuteSQL("DELETE FROM CUFD WHERE TableID = '@BXPABSENCEREASONS'");
                tx.ExecuteSQL("DELETE FROM OUTB WHERE TableName = 'BXPABSENCEREASONS'");
                tx.Commit();
            }
            BxADONETDatabaseSetup setup = new BxADONETDatabaseSetup(myParams);
            Assert.False(setup.IsInstalled(new BxPPSDataSet()));
            // SetupOrUpgradeFromDataSet returns the statements it ran: the table with Code and
            // Name first, then each user field as its own ALTER.
            Assert.Equal(new[] {
                "CREATE TABLE [@BXPABSENCEREASONS] ([Code] NVARCHAR(50) NOT NULL PRIMARY KEY, [Name] NVARCHAR(100) NULL)",
                "ALTER TABLE [@BXPABSENCEREASONS] ADD [U_BXPReason] NVARCHAR(254) NULL" }, setup.SetupOrUpgradeFromDataSet(new BxPPSDataSet()));
            Assert.True(setup.IsInstalled(new BxPPSDataSet()));
            // A second run on an installed database returns no statements.
            Assert.Empty(setup.SetupOrUpgradeFromDataSet(new BxPPSDataSet()));
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
            {
                // a user field added to a table of the client, registered as such
                Assert.Contains("U_BXPItemRole", BxADONETDatabaseSetup.ExistingColumns(tx, "OITM"));
                // The field is registered in CUFD under its alias without the U_ prefix, exactly
                // once.
                Assert.Equal(1L, Convert.ToInt64(tx.ExecuteScalar("SELECT COUNT(*) FROM CUFD WHERE TableID = 'OITM' AND AliasID = 'BXPItemRole'")));
            }
        }

        /// <summary>
        /// Adds an early shift from 6:30 to 14:00 with fixed values to table and returns it,
        /// unsaved.
        /// </summary>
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
            // The first save inserts the row. After the description changes, the second save is
            // expected to update that same row, since exactly one row is read back below.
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
                // A FromTime of 6:30 is 6 * 60 + 30 = 390 minutes.
                Assert.Equal(390, row.FromTime.TotalMinutes);
                Assert.True(row.IsProductive);
                Assert.False(row.IsOvertime);
                Assert.Equal(0.875m, row.ProductiveRatio);
                // The boolean false is stored as N in the text column U_BXPIsOvertime.
                Assert.Equal("N", tx.ExecuteScalar("SELECT U_BXPIsOvertime FROM [@BXPSHIFT] WHERE Code = @c", "@c", code));
            }
        }

        /// <summary>
        /// Returns an empty shift table, used only to reach CodeColumn for the where clause above.
        /// </summary>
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
                // A read by key in the same transaction sees the inserted row before the rollback.
                Assert.NotNull(tx.GetByKey<BxPPSDataSet.ShiftDataTable, BxPPSDataSet.ShiftRow>(code));
                tx.Rollback();
            }
            // A new transaction opened afterwards finds no row with that code.
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Null(tx.GetByKey<BxPPSDataSet.ShiftDataTable, BxPPSDataSet.ShiftRow>(code));
        }

        [Fact]
        public void ItemLookupFindsTheItemOrNothing()
        {
            BxPPSDALModule dal = BxPPS_DALModulesManager.Get(myParams).GetMasterDataDALModule();
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
            {
                // MIN(ItemCode) picks an existing item without hard-coding a code.
                string someItem = (string)tx.ExecuteScalar("SELECT MIN(ItemCode) FROM OITM");
                Assert.Equal(someItem, dal.ItemsGetByKey(tx, someItem, false).ItemCodeSBO);
                Assert.Null(dal.ItemsGetByKey(tx, "NO-SUCH-ITEM", false));
                // With true as the last argument, a missing item throws InvalidOperationException
                // instead of returning null.
                Assert.Throws<InvalidOperationException>(() => dal.ItemsGetByKey(tx, "NO-SUCH-ITEM", true));
            }
        }

        [Fact]
        public void SequenceNumbersAreNotHandedOutTwice()
        {
            BxISequenceService sequence = BxPPS_DALModulesManager.Get(myParams).GetSequenceService();
            // Example: if first is 100, GetBlock(5) must hand out 101 to 105, and the next single
            // number must be 106.
            long first = long.Parse(sequence.GetNextNumber());
            string from, to;
            sequence.GetBlock(5, out from, out to);
            Assert.Equal(first + 1, long.Parse(from));
            Assert.Equal(first + 5, long.Parse(to));
            Assert.Equal(first + 6, long.Parse(sequence.GetNextNumber()));
        }

        [Fact]
        public void CapacitySegmentsFollowTheShiftPlanAndChain()
        {
            BxPPSDataSet shifts = new BxPPSDataSet();
            // Three plan days of day type WD are created, and the third lies outside the range
            // passed below.
            foreach (int d in new[] { 1, 2, 5 })
                shifts.ShiftPlanDay.AddShiftPlanDayRow(NewPlanDay(shifts, "SP1", new DateTime(2026, 3, d)));
            BxPPSDataSet.ShiftRow early = NewShift(shifts.Shift, "S1");
            early.ShiftDayType = "WD";
            BxPPSDataSet.ShiftRow night = NewShift(shifts.Shift, "S2");
            night.ShiftDayType = "WD";
            // The night shift runs from 22:00 to 6:00 and crosses midnight, so its segment ends on
            // the next day and lasts 8 * 3600 = 28800 seconds.
            night.FromTime = new BxTime(22, 0);
            night.ToTime = new BxTime(6, 0);
            BxPPSDataSet.WorkCenterDataTable resources = new BxPPSDataSet.WorkCenterDataTable();
            BxPPSDataSet.WorkCenterRow wc = resources.NewWorkCenterRow();
            wc.Code = "WC1";
            wc.ShiftModel = "SP1";
            resources.AddWorkCenterRow(wc);

            // min and max are passed by ref, and the test expects max to come back changed.
            DateTime min = new DateTime(2026, 3, 1), max = new DateTime(2026, 3, 3);
            BxPPSDataSet.ResourceCapacitySegmentDataTable segments = null;
            BxPPSDataSet.ResourceCapacitySegmentRow last = null;
            string lastCode = null;
            // segments, last and lastCode start as null and are filled through ref. The shifts and
            // the work center come from in-memory tables, not from the database.
            using (BxPPSDALModule dal = BxPPS_DALModulesManager.Get(myParams).GetDALModule())
            using (BxADONETTransaction tx = dal.StartADONETTransaction(true))
                dal.ResourceCapacitySegmentCreateCoreToDataTable(tx, wc, ref min, ref max, null, BxPPS_DALModulesManager.Get(myParams).GetSequenceService(),
                    ref segments, ref last, ref lastCode, shifts);

            Assert.Equal(4, segments.Rows.Count); // two shifts on each of the two plan days in range
            // max is expected back as the second day rather than the third passed in.
            Assert.Equal(new DateTime(2026, 3, 2), max);
            BxPPSDataSet.ResourceCapacitySegmentRow firstNight = segments[1];
            Assert.Equal(new DateTime(2026, 3, 2), firstNight.DateTo);
            Assert.Equal(8 * 3600m, firstNight.Duration);
            Assert.Equal("WC1", firstNight.WorkCenterCode);
            // The segments are chained in table order, so each segment's PrevCode and NextCode
            // name its neighbours.
            Assert.Equal(segments[0].Code, firstNight.PrevCode);
            Assert.Equal(segments[2].Code, firstNight.NextCode);
            // last is the final segment row itself, and lastCode holds its code.
            Assert.Same(segments[3], last);
            Assert.Equal(last.Code, lastCode);
        }

        private static BxPPSDataSet.ShiftPlanDayRow NewPlanDay(BxPPSDataSet ds, string plan, DateTime date)
        {
            BxPPSDataSet.ShiftPlanDayRow row = ds.ShiftPlanDay.NewShiftPlanDayRow();
            row.Code = plan + date.ToString("yyyyMMdd");
            row.ShiftPlan = plan;
            row.Date = date;
            row.ShiftDayType = "WD";
            return row;
        }

        [Fact]
        public void RollbackOnlyDITransactionIsRolledBackWhenCommitted()
        {
            BxDALforSBODIAPI.BxSBODICompany company = new BxDALforSBODIAPI.BxSBODICompany(BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams));
            string name;
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                name = (string)tx.ExecuteScalar("SELECT ItemName FROM OITM WHERE ItemCode = 'BIKE'");
            company.StartTransaction();
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)company._GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery("UPDATE OITM SET ItemName = 'changed' WHERE ItemCode = 'BIKE'");
            // The test expects that after marking the transaction rollback-only,
            // EndTransaction(true), a commit request, undoes the update and leaves no transaction
            // open.
            company.SetRollbackOnlyTransaction();
            company.EndTransaction(true);
            Assert.False(company.InTransaction);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(name, tx.ExecuteScalar("SELECT ItemName FROM OITM WHERE ItemCode = 'BIKE'"));
        }
    }
}
