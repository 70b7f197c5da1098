/*
 * Generates a PDC sheet for one allocated production order through the sheet parameters form, then
 * reads the XML file it writes back into a DataSet. The allocation comes from
 * PDCBookingJobTests.AllocatedOperation with an empty suffix, and the form is given that
 * allocation's production order DocNum. The checks require the first three PDCBooking rows to
 * carry that allocation, every allocation code to appear exactly three times, and each code to
 * belong to the same order.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxPPS_BLL;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "PDC sheet generator" (menu BXPPSPDCSG): the sheet's data file Frm_PDCSheetGeneratorParameters writes for a production order, as the client sends it.</summary>
    [Collection(ClientConsole.Collection)]
    public class PDCSheetJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ClientConsole myClient;
        private readonly AllocationJobTests myPlanning;

        public PDCSheetJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myPlanning = new AllocationJobTests(db);
        }

        [Fact]
        public void SheetHasTheAskedRowsForTheAllocationOfTheOrder()
        {
            string allocation = PDCBookingJobTests.AllocatedOperation(myClient, myPlanning, myPlanning.AddWorkCenterWithShifts(), "");
            BxDBConnectionParams dbParams = myClient.AddOn.DBConnectionParams;
            // The form takes the order's DocNum, so it is looked up from the allocation code.
            int docNum = BxPPS_BLLModulesManager.Get(dbParams).GetBLLModule().ResourceAllocationGetByCode(dbParams, allocation).ProductionOrderDocNum;

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_PDCSheetGeneratorParameters());
            myClient.Send("click " + form + " BXPPSPREF");
            myClient.Send("set " + form + " ProductionOrderDocNum " + docNum);
            // The assertions below expect exactly 3 rows per allocation, matching the value set
            // here.
            myClient.Send("set " + form + " BXPPSRPA 3");
            // The file path is the first non-space run ending in ".xml" after "[smt_Success]: " in
            // the click's answer; if nothing matches, Value is an empty string.
            string file = Regex.Match(myClient.Send("click " + form + " BXPOK"), @"\[smt_Success\]: (\S+\.xml)").Groups[1].Value;
            myClient.Send("close " + form);

            DataSet sheet = new DataSet();
            sheet.ReadXml(file);
            // 3 rows for each allocation of the order (its operation is split at a shift's end when allocated late in the day)
            string[] codes = sheet.Tables["PDCBooking"].Rows.Cast<DataRow>().Select(r => Convert.ToString(r["AllocationCode"])).ToArray();
            Assert.Equal(new[] { allocation, allocation, allocation }, codes.Take(3).ToArray());
            // Grouping by code covers an operation split into several allocations. With two
            // allocations, for example, the sheet has six rows, and each group of three must name
            // the same order.
            Assert.All(codes.GroupBy(c => c), g =>
            {
                Assert.Equal(3, g.Count());
                Assert.Equal(docNum, BxPPS_BLLModulesManager.Get(dbParams).GetBLLModule().ResourceAllocationGetByCode(dbParams, g.Key).ProductionOrderDocNum);
            });
            // The first row's DocNum must be the requested order's.
            Assert.Equal(docNum, Convert.ToInt32(sheet.Tables["PDCBooking"].Rows[0]["ProductionOrderDocNum"]));
        }
    }
}
