/*
 * Extends the base choose-from-list parameters with a production order document number, set by the
 * constructor and exposed through a get-only property.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  public class CFL_WorkCenterAllocationParams : BxCFLFormParamsBase
  {
    protected int myProdOrderDocNum;
    public int ProdOrderDocNum
    {
      get { return myProdOrderDocNum; }
    }

    public CFL_WorkCenterAllocationParams(string where, string orderBy,
      DataTable dataTable, int prodOrderDocNum)
      : base(where, orderBy, dataTable)
    {
      myProdOrderDocNum = prodOrderDocNum;
    }
  }
}
