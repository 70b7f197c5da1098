/*
 * Report documents that each give a ReportType code and build their DataSet in GetData. Material
 * requirements and PDC sheet first fill a working DataSet with company details and a typed table.
 * They then create an output DataSet holding empty model tables and fill it with
 * CopyDataSetToModelDataSet. The two MRP summaries read the dataset of a shared BxPPSMRPStatistics
 * object and clear and detach it in AfterFormClose. The PDC sheet generates blank booking rows,
 * either once for each resource allocation found or once without an allocation.
 */
using System;
using System.Data;
using BxLib;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using static BxPPSDataSets.BxPPSDataSet;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework.MRP;
using BxExtensionModules.BxReportModule;

namespace ValmeTor.BxPPSReports
{
  /// <summary>
  /// Report Material Requirements.
  /// </summary>
  public class Rpt_MaterialRequirements: BxPPSReportDocument
  {
    public const string REPORTTYPE="MatReq";

    protected BxPPSDataSet.QueryParameters myParameters;

    public override string ReportType
    { get { return REPORTTYPE;} }

    public Rpt_MaterialRequirements(ValmeTor app, BxPPSDataSet.QueryParameters parameters): base(app)
    {
      myParameters=parameters;
    }

    /// <summary>
    /// Queries the production order lines for the stored query parameters and copies them into a
    /// typed table with all properties. The output DataSet is given empty CompanyDetails and
    /// ProductionOrders_Lines model tables before the copy.
    /// </summary>
    public override DataSet GetData()
    {
      // A static flag, so once set it stays on for every report that runs afterwards.
      BxReportModule.DumpXSDFiles=true;

      BxPPSDataObjectSet.ProductionOrders_LinesObjectList prodOrderLines=Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLinesDataQueryForMaterialRequirementsReport(Application.DBConnectionParams, myParameters);

      //Copy to end report data table
      DataSet ppsDataSet=new DataSet("BXPPSMaterialRequirements");

      InitCompanyDetails(ppsDataSet);

      BxPPSDataSet.ProductionOrders_LinesDataTable ppsDataTable=BxPPSDataSet.Me.NewProductionOrders_LinesDataTable();
      prodOrderLines.SaveToDataTableWithAllProperties(ppsDataTable);

      ppsDataSet.Tables.Add(ppsDataTable);

      // Copy to output data set
      DataSet ds=new DataSet("BXPPSMaterialRequirementsReport");

      BxPPSDataSetModel.CompanyDetailsDataTable companyDetailsDataTable=new BxPPSDataSetModel.CompanyDetailsDataTable();
      BxPPSDataSetModel.ProductionOrders_LinesDataTable modelDataTable=new BxPPSDataSetModel.ProductionOrders_LinesDataTable();
      ds.Tables.Add(companyDetailsDataTable);
      ds.Tables.Add(modelDataTable);

      CopyDataSetToModelDataSet(ppsDataSet, ds);

      return ds;
    }
  }

  /// <summary>
  /// Report MRP Summary.
  /// </summary>
  public class Rpt_MRPSummary: BxPPSReportDocument
  {
    public const string REPORTTYPE="MRPSum";

    protected BxPPSMRPStatistics myMRPStatistics;

    public override string ReportType
    { get { return REPORTTYPE;} }

    public Rpt_MRPSummary(ValmeTor app, BxPPSMRPStatistics mrpStats): base(app)
    {
      myMRPStatistics=mrpStats;
    }

    /// <summary>
    /// Empties and drops the statistics dataset on close. After this, GetData returns null for the
    /// same statistics object.
    /// </summary>
    public override void AfterFormClose()
    {
      base.AfterFormClose();

      myMRPStatistics.Dataset.Clear();
      myMRPStatistics.Dataset.Tables.Clear();
      myMRPStatistics.Dataset=null;
    }

    /// <summary>
    /// Returns the statistics dataset itself, with no copy into model tables.
    /// </summary>
    public override DataSet GetData()
    {
      return myMRPStatistics.Dataset;
    }
  }

  /// <summary>
  /// Report MRP Detailed Summary.
  /// </summary>
  public class Rpt_MRPSummaryDetailed: BxPPSReportDocument
  {
    private BxApplication myApplication;

    public const string REPORTTYPE="MRPSumD";

    protected BxPPSMRPStatistics myMRPStatistics;

    public override string ReportType
    { get { return REPORTTYPE;} }

    public Rpt_MRPSummaryDetailed(ValmeTor app, BxPPSMRPStatistics mrpStats): base(app)
    {
      myApplication=app;
      myMRPStatistics=mrpStats;
    }

    public override void AfterFormClose()
    {
      base.AfterFormClose();
      if (myMRPStatistics!=null)
      {
        if (myMRPStatistics.Dataset!=null)
        {
          myMRPStatistics.Dataset.Clear();
          myMRPStatistics.Dataset.Tables.Clear();
          myMRPStatistics.Dataset=null;
        }
      }
    }

    public override DataSet GetData()
    {
      BxReportModule.DumpXSDFiles=true;

      // With no statistics object, an empty dataset named "Statistics" is used, so the output
      // holds only empty model tables.
      DataSet statistics=myMRPStatistics!=null?myMRPStatistics.Dataset:new DataSet("Statistics");

      DataSet dsOut=new DataSet("BXPPSMRPSummaryDetailedReport");
      BxPPSDataSetModel.CompanyDetailsDataTable companyDetailsDataTable=new BxPPSDataSetModel.CompanyDetailsDataTable();
      BxPPSDataSetModel.MRPResourcePlanDataTable mrpResourcePlanTable=new BxPPSDataSetModel.MRPResourcePlanDataTable();
      BxPPSDataSetModel.MRPSummaryDetailsParamsDataTable parameterTable;
      BxPPSDataSetModel.MRPSummaryDetailsLogDataTable logTable;
      BxPPSDataSetModel.MRPErrorLogDataTable errorTable;

      // Adds a string LastModification column, at most 20 characters and nullable, only if the
      // model table does not already define one. This keeps the step from failing when the column
      // already exists.
      if (!mrpResourcePlanTable.Columns.Contains("LastModification"))
      {
        DataColumn col=new DataColumn("LastModification", typeof(string));
        col.MaxLength=20;
        col.Caption="Last Modif.";
        col.AllowDBNull=true;
        col.ExtendedProperties.Add("BXATTRID", "LastModification");
        col.ExtendedProperties.Add("BXEDITSIZE", 20);
        col.ExtendedProperties.Add("BXCOLHEADDESCRIPTION", "LastMod");

        mrpResourcePlanTable.Columns.Add(col);
      }

      parameterTable=new BxPPSDataSetModel.MRPSummaryDetailsParamsDataTable();
      logTable=new BxPPSDataSetModel.MRPSummaryDetailsLogDataTable();
      errorTable=new BxPPSDataSetModel.MRPErrorLogDataTable();

      dsOut.Tables.Add(companyDetailsDataTable);
      dsOut.Tables.Add(mrpResourcePlanTable);
      dsOut.Tables.Add(parameterTable);
      dsOut.Tables.Add(logTable);
      dsOut.Tables.Add(errorTable);

      CopyDataSetToModelDataSet(statistics, dsOut);

      return dsOut;
    }
  }

  /// <summary>
  /// Report PDCSheet used to enter manual data.
  /// </summary>
  public class Rpt_PDCSheet: BxPPSReportDocument
  {
    public const string REPORTTYPE="PDCSht";

    /// <summary>
    /// Consolidate all data needed to build the report.
    /// </summary>
    public class PDCReportParameters
    {
      /// <summary>
      /// Values written unchanged into every generated booking row. EmpID is parsed to an int when
      /// it is not empty.
      /// </summary>
      public string EmpID;
      public string EmpName;
      public int ProdOrderDocNumber;
      public string OperationCode;
      public string OperationName;
      public string WorkCenterID;
      public string WorkCenterName;
      
      /// <summary>
      /// the number of booking row to create
      /// </summary>
      public int Rows;
    }

    protected PDCReportParameters myParameters;
    protected BxPPSDataSet.ResourceAllocationDataTable myAllocations;

    public override string ReportType
    { get { return REPORTTYPE;} }

    public Rpt_PDCSheet(ValmeTor app, PDCReportParameters parameters): base(app)
    {
      myParameters=parameters;
      // Allocations are queried only if at least one of document number, work center or operation
      // code is non-empty by BxCoreUtility.IsEmpty. Otherwise myAllocations stays null, and
      // GetData makes one set of rows with no allocation.
      if (!BxCoreUtility.IsEmpty(parameters.ProdOrderDocNumber) || !BxCoreUtility.IsEmpty(parameters.WorkCenterID) || !BxCoreUtility.IsEmpty(parameters.OperationCode))
      {
        myAllocations=app.BLLModulesManager.GetProdOrderBLLModule().ResourceAllocationQueryByDocNumOrWorkCenterIDOrOperationCode(app.DBConnectionParams, parameters.ProdOrderDocNumber, parameters.WorkCenterID, parameters.OperationCode);
      }
      else
      {
        myAllocations=null;
      }
    }

    /// <summary>
    /// Creates myParameters.Rows rows, with codes running from start+1 to start+Rows. For example,
    /// with Rows=3 and start=3 the codes are 4, 5 and 6. Returns the count created, which is 0 when
    /// Rows is 0 or negative.
    /// </summary>
    protected int AddRowsForAllocation(BxPPSDataSet.PDCBookingDataTable bookingTable, string allocationID, string empID, int rows, int start)
    {
      int rows_created;

      for (rows_created=0; rows_created<myParameters.Rows; rows_created++)
      {
        BxPPSDataSet.PDCBookingRow bookingRow=bookingTable.NewPDCBookingRow();

        int code=start+rows_created+1;
        bookingRow.Code=bookingRow.Name=code.ToString();

        if (!BxCoreUtility.IsEmpty(myParameters.EmpID))
          bookingRow.EmployeeID=BxCoreUtility.IntParse(myParameters.EmpID);

        bookingRow.AllocationCode=allocationID;
        // Every generated row starts as not posted.
        bookingRow.PostingCode=BxPPSDataSet.VVPDCPostingCodeEnum.NotPosted;
        if (!BxCoreUtility.IsEmpty(myParameters.ProdOrderDocNumber))
          bookingRow.ProductionOrderDocNum=myParameters.ProdOrderDocNumber;
        if (!BxCoreUtility.IsEmpty(myParameters.EmpID))
          bookingRow.EmployeeID=BxCoreUtility.IntParse(myParameters.EmpID);
        bookingRow.EmployeeNameTrans=myParameters.EmpName;
        bookingRow.OperationCode=myParameters.OperationCode;
        bookingRow.OperationNameTrans=myParameters.OperationName;
        bookingRow.WorkCenter=myParameters.WorkCenterID;
        bookingRow.WorkCenterNameTrans=myParameters.WorkCenterName;

        bookingTable.AddPDCBookingRow(bookingRow);
      }

      return rows_created;
    }

    public override DataSet GetData()
    {
      BxPPSDataSet.PDCBookingDataTable bookingTable=BxPPSDataSet.Me.NewPDCBookingDataTable();

      int rows=0;
      if (myAllocations!=null)
      {
        foreach (BxPPSDataSet.ResourceAllocationRow row in myAllocations)
        {
          // The running total becomes the next start value, so codes stay unique across
          // allocations. For example, two allocations with Rows=4 give codes 1–4 and 5–8. An empty
          // allocation table produces no rows at all.
          rows+=AddRowsForAllocation(bookingTable, row.Code, myParameters.EmpID, myParameters.Rows, rows);
        }
      }
      else
      {
        // With no allocation query, one set of rows is made with an empty allocation code and
        // codes 1 to Rows.
        AddRowsForAllocation(bookingTable, "", myParameters.EmpID, myParameters.Rows, 0);
      }

      // Fill in custom datasets
      DataSet ppsDataSet=new DataSet("BxPPSPDCSheet");

      InitCompanyDetails(ppsDataSet);

      ppsDataSet.Tables.Add(bookingTable);

      DataSet ds=new DataSet("BxPPSPDCSheetReport");

      BxPPSDataSetModel.CompanyDetailsDataTable companyDetailsDataTable=new BxPPSDataSetModel.CompanyDetailsDataTable();
      BxPPSDataSetModel.PDCBookingDataTable modelBookingTable=new BxPPSDataSetModel.PDCBookingDataTable();

      ds.Tables.Add(companyDetailsDataTable);
      ds.Tables.Add(modelBookingTable);

      CopyDataSetToModelDataSet(ppsDataSet, ds);

      return ds;
    }
  }
}
