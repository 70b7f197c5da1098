/*
 * Builds a choose-from-list form over employees, returning the employee ID of the chosen row. Its
 * rows come from the master-data module's employee query with an optional where clause.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  public class CFL_Employees : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.Employees.EmployeeIDSBOColumn; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        // The ID is listed last, after last and first name, even though it is the return column.
        return new DataColumn[]
        {
          BxPPSDataSet.Me.Employees.LastNameSBOColumn,
          BxPPSDataSet.Me.Employees.FirstNameSBOColumn,
          BxPPSDataSet.Me.Employees.EmployeeIDSBOColumn
        };
      }
    }

    public const string FORM_TYPE_CODE = "BXPPSCFLEM";

    public CFL_Employees(BxApplication app, BxCFLContextBase context)
      : this(app, context, null)
    {
    }

    /// <summary>
    /// The where text goes into the parameters unchanged and reaches EmployeesQuery through
    /// myCFLParams.Where when GetDataTable runs; the two-argument constructor passes null.
    /// </summary>
    public CFL_Employees(BxApplication app, BxCFLContextBase context,
      string where)
      : base(app, context, FORM_TYPE_CODE, L.ListOfEmployees, null,
      new BxCFLFormParamsBase(where, null, null))
    {
    }

    protected override System.Data.DataTable GetDataTable()
    {
      return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule()
        .EmployeesQuery(((ValmeTor)App).DBConnectionParams, myCFLParams.Where);
    }
  }
}
