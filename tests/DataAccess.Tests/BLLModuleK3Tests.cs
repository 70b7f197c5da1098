/*
 * Integration tests run the main business logic module against the shared company database
 * fixture. They save a shift day type twice and then remove it along with its shifts. They delete
 * the bill of materials operations of one parent, and they read production orders between a first
 * and a last series/number pair. Each test tags its codes with a random ten-character key or
 * random numeric IDs so that its assertions can pick out its own rows. Rows go in through module
 * update calls or through raw SQL in a committed transaction from StartADONETTransaction, and they
 * are read back only through module queries.
 */
using System;
using System.Linq;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>Shift day types, bill of materials operations and order ranges through the business logic module.</summary>
    public class BLLModuleK3Tests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        /// <summary>
        /// The key is the first ten hex characters of a new GUID. xUnit builds a new instance of
        /// the class for each test, so each test gets its own key to append to the codes it writes.
        /// </summary>
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public BLLModuleK3Tests(CompanyDatabase db)
        {
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
        }

        /// <summary>
        /// Builds an unsaved shift table with one row per code, all tied to dayType, with Name
        /// equal to Code and Shift set to S plus the code. With no codes it returns an empty table.
        /// </summary>
        private BxPPSDataSet.ShiftDataTable Shifts(string dayType, params string[] codes)
        {
            BxPPSDataSet.ShiftDataTable shifts = new BxPPSDataSet.ShiftDataTable();
            foreach (string code in codes)
            {
                BxPPSDataSet.ShiftRow shift = shifts.NewShiftRow();
                shift.Code = code;
                shift.Name = code;
                shift.ShiftDayType = dayType;
                shift.Shift = "S" + code;
                shifts.AddShiftRow(shift);
            }
            return shifts;
        }

        [Fact]
        public void ShiftDayTypeSavedAgainFromTheFormIsOverwrittenAndRemovedWithItsShifts()
        {
            string dayType = "D" + myKey;
            BxPPSDataSet.ShiftDayTypeDataTable dayTypes = new BxPPSDataSet.ShiftDayTypeDataTable();
            BxPPSDataSet.ShiftDayTypeRow row = dayTypes.NewShiftDayTypeRow();
            row.Code = dayType;
            row.Name = "Early " + myKey;
            row.TotalTime = 480;
            dayTypes.AddShiftDayTypeRow(row);
            // Shifts A and B are stored under the new day type, and the fourth argument is null
            // because nothing is taken off yet.
            myModule.ShiftDayTypeUpdate(myParams, dayTypes, Shifts(dayType, "A" + myKey, "B" + myKey), null);

            // the form builds new rows for what is stored already; shift B is taken off
            dayTypes = new BxPPSDataSet.ShiftDayTypeDataTable();
            row = dayTypes.NewShiftDayTypeRow();
            row.Code = dayType;
            row.Name = "Late " + myKey;
            row.TotalTime = 420;
            dayTypes.AddShiftDayTypeRow(row);
            // The day type row is in Added state although its code is already stored, so the
            // update has to overwrite it: the name becomes Late, the total time becomes 420, A is
            // saved again, and B, passed in the fourth argument, must be dropped.
            myModule.ShiftDayTypeUpdate(myParams, dayTypes, Shifts(dayType, "A" + myKey), Shifts(dayType, "B" + myKey));

            Assert.Equal("Late " + myKey, myModule.ShiftDayTypeGetByCode(myParams, dayType).Name);
            // The shift query returns a table, so its rows are cast before their codes are
            // compared, and only A may remain.
            Assert.Equal(new[] { "A" + myKey }, myModule.ShiftQueryByShiftDayType(myParams, dayType).Cast<BxPPSDataSet.ShiftRow>().Select(s => s.Code).ToArray());

            // Removing the day type must also remove its remaining shift A, as the empty query
            // below checks.
            myModule.ShiftDayTypeRemove(myParams, dayType);
            Assert.Null(myModule.ShiftDayTypeGetByCode(myParams, dayType));
            Assert.Empty(myModule.ShiftQueryByShiftDayType(myParams, dayType));
        }

        [Fact]
        public void DeletingTheOperationsOfABillOfMaterialsLeavesOtherBillsAlone()
        {
            // lineID and lineID + 1 lie between 700000 and 799999. They serve both as U_BXPBxID of
            // the two ITT1 lines and as Code of the matching operation rows.
            int lineID = 700000 + new Random().Next(99999);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // Two bill lines carry the same operation code OP: one sits under parent P with ID
                // lineID, and the other under parent Q with ID lineID + 1.
                tx.ExecuteSQL("INSERT INTO \"ITT1\" (\"Father\", \"ChildNum\", \"Code\", \"U_BXPBxID\") VALUES (@f, 0, @c, @id), (@g, 0, @c, @id2)",
                    "@f", "P" + myKey, "@g", "Q" + myKey, "@c", "OP" + myKey, "@id", lineID, "@id2", lineID + 1);
                BxPPSDataSet.ProductTreeOperationDataTable operations = new BxPPSDataSet.ProductTreeOperationDataTable();
                foreach (int id in new[] { lineID, lineID + 1 })
                {
                    BxPPSDataSet.ProductTreeOperationRow operation = operations.NewProductTreeOperationRow();
                    operation.Code = id.ToString();
                    operation.OperationCode = "OP" + myKey;
                    operation.IsOutsourced = true;
                    operations.AddProductTreeOperationRow(operation);
                }
                // The operations are saved in the same transaction as the raw inserts, so Commit
                // makes them all visible together.
                tx.SaveDataTable(operations);
                tx.Commit();
            }

            // Only the operation whose ITT1 line sits under parent P, code lineID, should be
            // deleted.
            myModule.ProductTreeOperationsDeleteForProductTreeCode(myParams, "P" + myKey);

            var left = myModule.ProductTreeOperationsGetByCodes(myParams, new[] { lineID.ToString(), (lineID + 1).ToString() }, true, true);
            Assert.Equal(new[] { (lineID + 1).ToString() }, left.Select(o => o.Code).ToArray());
            // After the delete, the outsourced operation with code OP is found only under parent
            // Q.
            Assert.Equal(new[] { "Q" + myKey }, myModule.ProductTreeCodesForOutsourcedProductionTreeOperationsByMaterialCode(myParams, "OP" + myKey).ToArray());
        }

        [Fact]
        public void OrderRangeRunsFromTheFirstSeriesAndNumberToTheLast()
        {
            int docNum = 800000 + new Random().Next(99999);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // (series 1, n), (1, n+5), (2, n-3), (3, n): the range (1, n+1)..(2, n) holds only the middle two
                tx.ExecuteSQL("INSERT INTO \"OWOR\" (\"DocEntry\", \"DocNum\", \"Series\", \"ItemCode\") VALUES (@e, @n, 1, @i), (@e1, @n5, 1, @i), (@e2, @n3, 2, @i), (@e3, @n, 3, @i)",
                    "@e", docNum, "@e1", docNum + 1, "@e2", docNum + 2, "@e3", docNum + 3, "@n", docNum, "@n5", docNum + 5, "@n3", docNum - 3, "@i", "I" + myKey);
                tx.Commit();
            }

            var orders = myModule.ProdOrdersGetByDocNumAndSeries(myParams, docNum + 1, 1, docNum, 2);

            // AbsoluteEntrySBO is compared with DocEntry, which was set to docNum + 1 and docNum +
            // 2 for the two rows in range. Filtering on this test's item code ignores any other
            // orders that fall in the same range.
            Assert.Equal(new[] { docNum + 1, docNum + 2 }, orders.Where(o => o.ItemNoSBO == "I" + myKey).Select(o => o.AbsoluteEntrySBO).ToArray());
        }
    }
}
