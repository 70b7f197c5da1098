/*
 * Abstract base for a folder pane that lists operation parameters. Each subclass names the twelve
 * DataColumns that hold a parameter's code, name, number, type, valid values, default, PDC and
 * quality flags, and min and max. The subclass also decides whether to create the grid stored in
 * myParametersGrid. InitializeComponent here only lays out the pane's item box, and
 * Fdr_BoMOpDetailsParam calls it before adding its grid.
 */
using System.Windows.Forms;

using BxLib;
using SAPbouiCOM;
using BxPPSBLLModules;
using BxPPSDataSets.DataObjects;
using static BxPPSDataSets.BxPPSDataSet;
using BxLibCore;

using ValmeTor.UISupport;
using TxLocalization;
using System.Data;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms
{
  public abstract class Fdr_OperationParamBase : BxPPSFolderPane
  {
    /// <summary>
    /// Grid where parameters will be loaded
    /// </summary>
    protected Grd_OperationParametersBase myParametersGrid;
    
    public ValmeTor App { get { return (ValmeTor)base.App; } }
    public new BxPPSFormDA ContainerForm { get { return (BxPPSFormDA)base.ContainerForm; } }

    protected abstract System.Data.DataColumn myCodeDataColumn { get; }
    protected abstract System.Data.DataColumn myNameDataColumn { get; }
    protected abstract System.Data.DataColumn myNumberDataColumn { get; }
    protected abstract System.Data.DataColumn myTypeDataColumn { get; }
    protected abstract System.Data.DataColumn myValidValuesDataColumn { get; }
    protected abstract System.Data.DataColumn myDefaultValueDataColumn { get; }
    protected abstract System.Data.DataColumn myPDCStateDataColumn { get; }
    protected abstract System.Data.DataColumn myPDCStateMandatoryDataColumn { get; }
    protected abstract System.Data.DataColumn myQualityAssuranceDataColumn { get; }
    protected abstract System.Data.DataColumn myQualityAssuranceMandatoryDataColumn { get; }
    protected abstract System.Data.DataColumn myMinimumValueDataColumn { get; }
    protected abstract System.Data.DataColumn myMaximumValueDataColumn { get; }

    public Fdr_OperationParamBase(BxApplication app, BxTabStrip parent, string caption, string uid): base(app, parent, caption, uid, 2)
    {
    }

    /// <summary>
    /// Adds only the layout box. No grid is created here.
    /// </summary>
    public override void InitializeComponent()
    {
      BxItemBox itemBox=new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(1, true, 2, false));
    }
  }
}
