/*
 * Lists resource features for choosing by code. CFL_ResFeatParams adds a resource type, a resource
 * code and a linked flag to the base parameters. The constructors chain to the six-argument one,
 * using type 0 and a null code where these are omitted, and linked is true unless given.
 * GetDataTable branches on the flag: linked lists come from a query that takes type, code and
 * where, while unlinked lists build their own type filter and do not use the stored where or code.
 * The New button opens the resource feature form, passing this form.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// All three values are set by the constructor and exposed through get-only properties.
  /// </summary>
  public class CFL_ResFeatParams : BxCFLFormParamsBase
  {
    protected BxPPSDataSet.VVOperationResourceTypeEnum myResourceType;
    protected string myResourceCode;
    protected bool myLinked;

    public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
    {
      get { return myResourceType; }
    }

    public string ResourceCode
    {
      get { return myResourceCode; }
    }

    public bool Linked
    {
      get { return myLinked; }
    }

    public CFL_ResFeatParams(string where, string orderBy, DataTable dataTable,
      BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode,
      bool linked)
      : base(where, orderBy, dataTable)
    {
      myResourceType = resourceType;
      myResourceCode = resourceCode;
      myLinked = linked;
    }
  }

  public class CFL_ResourceFeature : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.ResourceFeature.CodeColumn; }
    }

    protected CFL_ResFeatParams CFLParams
    {
      get { return (CFL_ResFeatParams)myCFLParams; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[] {
          BxPPSDataSet.Me.ResourceFeature.CodeColumn,
          BxPPSDataSet.Me.ResourceFeature.NameColumn };
      }
    }

    public const string FORM_TYPE_CODE = "BXPPSCFLRF";

    /// <summary>
    /// Passes type 0 and a null code through the five-argument overload, so linked ends up true.
    /// </summary>
    public CFL_ResourceFeature(BxApplication app, BxCFLContextBase context)
      : this(app, context, 0, null, null)
    {
    }

    /// <summary>
    /// Passes 0 as the resource type; on the unlinked path, a type of 0 adds no type filter.
    /// </summary>
    public CFL_ResourceFeature(BxApplication app, BxCFLContextBase context,
      string resourceCode)
      : this(app, context, 0, resourceCode, null)
    { }

    public CFL_ResourceFeature(BxApplication app, BxCFLContextBase context, 
      BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
      : this(app, context, resourceType, null, null)
    {}

    public CFL_ResourceFeature(BxApplication app, BxCFLContextBase context,
      BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode, 
      string where)
      : this(app, context, resourceType, resourceCode, where, true)
    {}

    public CFL_ResourceFeature(BxApplication app, BxCFLContextBase context, 
      BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode, 
      string where, bool linked)
      : base(app, context, FORM_TYPE_CODE, L.ChooseResourceFeature, null,
      new CFL_ResFeatParams(where, null, null, resourceType, resourceCode, linked))
    {
    }

    protected override System.Data.DataTable GetDataTable()
    {
      // On the linked path, the type, code and where clause go unchanged to
      // ResourceFeaturesQueryLinked.
      if (CFLParams.Linked)
        return ((ValmeTor)App).BLLModulesManager.GetManufacturingResourceManagementBLLModule().
          ResourceFeaturesQueryLinked(((ValmeTor)App).DBConnectionParams, CFLParams.ResourceType,
          CFLParams.ResourceCode, CFLParams.Where);
      else
      {
        string where = null;
        // Only a nonzero type adds an equality clause on the type column, with the enum value
        // converted by VVOperationResourceType.ToInt; otherwise where stays null.
        if (CFLParams.ResourceType != 0)
          where = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ResourceFeature.ResourceTypeColumn,
            BxPPSDataSet.VVOperationResourceType.ToInt(CFLParams.ResourceType));
        // Uses App.DBConnectionParams directly, unlike the other branch, which casts App to
        // ValmeTor first.
        return ((ValmeTor)App).BLLModulesManager.GetManufacturingResourceManagementBLLModule().
          ResourceFeaturesQuery(App.DBConnectionParams, where, null, 0);
      }
    }

    /// <summary>
    /// Runs the base handling first, then opens the resource feature form through the UI factory
    /// with this form passed in. The 'as' cast yields null when App is not a ValmeTor, which would
    /// make this line throw NullReferenceException.
    /// </summary>
    public override void OnNewButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.OnNewButtonPressed(eventData, bubbleEvent);
      (App as ValmeTor).ServiceManager.UIFactory.NewFrm_ResourceFeature(this);
    }
  }
}
