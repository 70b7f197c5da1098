using System;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using Xunit;
using ValmeTor.BxPPSReports;

namespace AddOnServices.Tests
{
    /// <summary>Job "PDC sheet generator" (menu BXPPSPDCSG): the rows of the sheet Frm_PDCSheetGeneratorParameters prints for a production order.</summary>
    public class PDCSheetJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly BxDBConnectionParams myParams;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public PDCSheetJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
            myApp.BrokerConnect(db.Params);
        }

        [Fact]
        public void SheetHasTheAskedRowsForEachAllocationOfTheOrder()
        {
            PDCOrder order = new PDCOrder(myParams, myKey);
            string first = order.Allocate(), second = order.Allocate();
            Rpt_PDCSheet.PDCReportParameters parameters = new Rpt_PDCSheet.PDCReportParameters();
            parameters.EmpID = "";
            parameters.ProdOrderDocNumber = order.DocNum;
            parameters.OperationCode = "";
            parameters.WorkCenterID = "";
            parameters.Rows = 3;

            DataTable rows = myApp.ServiceManager.ReportFactory.NewRpt_PDCSheet(parameters).GetData().Tables["PDCBooking"];

            Assert.Equal(new[] { first, first, first, second, second, second }, rows.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["AllocationCode"])).ToArray());
            Assert.Equal(order.DocNum, Convert.ToInt32(rows.Rows[0]["ProductionOrderDocNum"]));
        }
    }
}
