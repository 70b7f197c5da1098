/*
 * Works against the company database through the master data module. An attendance booking is
 * written, found again by employee and time to the second, and its integrity signature is checked.
 * A cost schema goes through save, read and delete, and an item is moved into an item group looked
 * up by name. Random employee numbers, group codes and keyed names keep runs apart.
 */
using System;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>The attendance journal, cost schemas and item group lookups of the business logic module on the company database.</summary>
    public class BLLModuleK2Tests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public BLLModuleK2Tests(CompanyDatabase db)
        {
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetMasterDataBLLModule();
        }

        [Fact]
        public void BookingIsFoundByEmployeeAndTimeAndItsSignatureShowsAChange()
        {
            // Next(99999) gives 0 to 99998, so employees fall between 700000 and 799998.
            int employee = 700000 + new Random().Next(99999);
            DateTime at = new DateTime(2026, 3, 2, 7, 30, 15);
            BxPPSDataSet.AttendanceLogDataTable t = new BxPPSDataSet.AttendanceLogDataTable();
            BxPPSDataSet.AttendanceLogRow r = t.NewAttendanceLogRow();
            r.Code = myModule.TempCode;
            r.Name = myModule.TempCode;
            r.Canceled = false;
            r.EmployeeID = employee;
            r.ErrorCode = "";
            // TimeStampOriginal starts equal to TimeStamp, and the signature is made last, over
            // the filled row.
            r.TimeStamp = myModule.AttendanceLogDateTimeToTimeStamp(at);
            r.TimeStampOriginal = r.TimeStamp;
            r.IntegritySignature = myModule.AttendanceLogGenerateSignature(r);
            myModule.AttendanceLogInsert(myParams, r);

            BxPPSDataSet.AttendanceLogRow read = myModule.AttendanceLogGetByEmployeeAndDateTime(myParams, employee, at);
            // Converting the stored stamp back gives the same time to the second. One second later
            // finds nothing, so the lookup matches exactly.
            Assert.Equal(at, myModule.AttendanceLogTimeStampToDateTime(read.TimeStamp));
            Assert.Equal(read.IntegritySignature, myModule.AttendanceLogGenerateSignature(read));
            Assert.Null(myModule.AttendanceLogGetByEmployeeAndDateTime(myParams, employee, at.AddSeconds(1)));

            // a canceled booking is left out of the journal when canceled ones are not wanted
            read.Canceled = true;
            // The signature covers Canceled: flipping that field alone gives a different value.
            Assert.NotEqual(read.IntegritySignature, myModule.AttendanceLogGenerateSignature(read));
            myModule.AttendanceLogUpdate(myParams, (BxPPSDataSet.AttendanceLogDataTable)read.Table);
            // Over a one-day range, the canceled booking is returned when the last argument is
            // false and left out when it is true.
            Assert.Single(myModule.AttendanceLogQueryByParameters(myParams, employee, int.MinValue, at.Date, at.Date, false));
            Assert.Empty(myModule.AttendanceLogQueryByParameters(myParams, employee, int.MinValue, at.Date, at.Date, true));
        }

        [Fact]
        public void CostSchemaIsSavedReadBackAndDeleted()
        {
            BxPPSDataObjectSet.MaCCCostSchemaObjectList schemas = new BxPPSDataObjectSet.MaCCCostSchemaObjectList();
            schemas.Add(new BxPPSDataObjectSet.MaCCCostSchemaObjectRow { Code = "S" + myKey, Name = "Schema " + myKey });
            // The object list is saved in one call. Its Code is what GetByCode and Delete use.
            myModule.MaCCCostSchemaUpdate(myParams, schemas);

            Assert.Equal("Schema " + myKey, myModule.MaCCCostSchemaGetByCode(myParams, "S" + myKey).Name);
            myModule.MaCCCostSchemaDelete(myParams, "S" + myKey);
            Assert.Null(myModule.MaCCCostSchemaGetByCode(myParams, "S" + myKey));
        }

        [Fact]
        public void OperationItemIsMovedIntoTheConfiguredGroupThroughTheDIAPI()
        {
            int group = 5000 + new Random().Next(90000);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITB (ItmsGrpCod, ItmsGrpNam) VALUES (@g, @n)", "@g", group, "@n", "G" + myKey);
                // The item starts in group 100, and the new group exists under the name G plus the
                // key before the move.
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, ItmsGrpCod) VALUES (@c, @c, 100)", "@c", "OP" + myKey);
                tx.Commit();
            }
            // A group name that does not exist gives -1.
            Assert.Equal(-1, myModule.ItemGroupGetCodeByGroupName(myParams, "NO-" + myKey));

            myModule.ItemGroupUpdateForOperation(myParams, "OP" + myKey, "G" + myKey);

            using (BxIADONETTransaction tx = myModule.StartADONETReadOnlyTransaction(null, myParams))
                Assert.Equal(group, myModule.ItemsGetByKey(tx, "OP" + myKey, true).ItemsGroupCodeSBO);
        }
    }
}
