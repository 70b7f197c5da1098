/*
 * Shows, as a read-only tree, where one item is used. The constructor passes the item code to
 * FillTree, which runs BoMUsageThread on the calling thread to load a usage hierarchy and add a
 * root row. DisplayNode then adds one row per node, recursively, with an icon chosen from its type
 * and procurement method. Unlike the BoM view, no node type is filtered out and only the item name
 * and MTO columns are filled. During the fill the form is frozen, tree updates are batched and
 * events are disabled; all are restored in a finally block.
 */
using System;

namespace ValmeTor.BxPPSForms
{
  public class Frm_BoMUsage : UISupport.BxPPSFormDA
  {
    #region Constants
    public const string FORM_TYPE_CODE = "BXPPSBoMUS";
    #endregion

    #region Private/Protected Variables
    protected EXTREELib.Tree myTree;
    protected UISupport.ExTree myTreeActiveXItem;
    /// <summary>
    /// Root of the usage hierarchy, rebuilt on each fill; its Nodes become the first level below
    /// the root row.
    /// </summary>
    protected BusinessServiceFramework.MRP.BxPPSBoMUsageNode myTreeStructure;
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets the application object.
    /// </summary>
    public new ValmeTor App
    {
      get { return (ValmeTor) base.App; }
    }
    #endregion

    #region Services
    public string COLID_ITEMCODE = BxPPSLocalization.L.ItemCode;
    public string COLID_ITEMNAME = BxPPSLocalization.L.ItemName;
    public string COLID_ISMTOPLANNING = BxPPSLocalization.L.IsMTO;
    #endregion
    
    #region Constructor
    /// <summary>
    /// The item code goes to the base form as its instance parameter and is also used at once to
    /// fill the tree.
    /// </summary>
    public Frm_BoMUsage(BxLib.BxApplication app, string itemCode):
      base(app, BxLib.BxFormBorderStyle.fbs_Floating, FORM_TYPE_CODE, BxPPSLocalization.L.BOMUsage,
      app.CalculateFormWidth(300, 500), app.CalculateFormHeight(600), BxLib.BxFormMode.fm_View,
      null, itemCode)
    {
      FillTree(itemCode);
    }
    #endregion

    #region Fill Tree
    protected void FillTree(string itemCode)
    {
      // The tree is filled on the calling UI thread, so localized captions use the form's UI culture
      // and the tree and event switch are only touched from that thread.
      BoMUsageThread(itemCode);
    }

    private void BoMUsageThread(object itemCodeObj)
    {
      // Takes an object but expects a string; any other argument type throws an
      // InvalidCastException here.
      string itemCode = (string) itemCodeObj;
      // An empty code returns before the progress bar, freeze and event switch, so there is
      // nothing to restore and the tree stays empty.
      if (BxLibCore.BxCoreUtility.IsEmpty(itemCode)) return;
      App.StartSBOProgressBar(BxPPSLocalization.L.BOMUsage, 2, false);
      Freeze();
      try
      {
        App.EnableEvents = false;
        App.IncrementSBOProgressBar(1);
        // The usage structure is built from the application object itself, and its nodes form the
        // first level shown under the root.
        myTreeStructure = new BusinessServiceFramework.MRP.BxPPSBoMUsageNode(App, itemCode);
        myTree.BeginUpdate();
        // The root row shows a formatted caption naming the item, and the item name column holds
        // its master-data name.
        int rootItem = myTree.Items.AddItem(BxPPSLocalization.L.BoMUsingItemCodeFormat(itemCode));
        BxPPSDataSets.BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
        myTree.Items.set_CellCaption(rootItem, COLID_ITEMNAME, item.ItemNameSBO);
        foreach (BusinessServiceFramework.MRP.BxPPSBoMUsageNode node in myTreeStructure.Nodes)
        {
          DisplayNode(rootItem, node);
        }
        myTree.Columns[COLID_ITEMNAME].Width = myTree.Columns[COLID_ITEMNAME].AutoWidth;
      }
      catch (Exception exception)
      {
        try
        {
          // Aborts are not reported and a failing handler is swallowed, so the cleanup in finally
          // always runs.
          if (!(exception is System.Threading.ThreadAbortException))
            App.HandleException(exception);
        }
        catch (Exception) { }
      }
      finally
      {
        // Runs on success and on failure: ends update batching, re-enables events, stops the
        // progress bar and unfreezes the form.
        myTree.EndUpdate();
        App.EnableEvents = true;
        App.StopSBOProgressBar();
        UnFreeze();
      }
    }
    #endregion

    #region InitializeComponent
    public override void InitializeComponent()
    {
      base.InitializeComponent();
      myTreeActiveXItem = new UISupport.ExTree(App, this, new BxLib.BxLayoutConditions(1, true, 5, false), "TXTREE", SBOForm.ClientHeight - 10);
      myTree = myTreeActiveXItem.Tree;
      SupportedModes = (int)BxLib.BxFormMode.fm_View;
      AddOKButton();
    }
    #endregion

    #region tree
    protected void AddPictureToList(string pictureName)
    {
      // Registers the picture file under pictureName, resolving its full path from the company's
      // image location.
      string imageFullPath = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, pictureName);
      myTree.set_HTMLPicture(pictureName, imageFullPath);
    }

    /// <summary>
    /// Every node is inserted whatever its type, and its children follow beneath it recursively,
    /// depth-first.
    /// </summary>
    protected void DisplayNode(int parent, BusinessServiceFramework.MRP.BxPPSBoMUsageNode node)
    {
      string picturePath;
      switch (node.Type)
      {
        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_ByProduct:
          picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_ByProductIconGif;
          break;
        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_Cost:
          picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_CostIconGif;
          break;
        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_Material:
          picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_MaterialIconGif;
          break;
        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_BOMOperation:
          picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_OperationIconGif;
          break;
        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_Phantom:
          picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_PhantomIconGif;
          break;
        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_SupplierMaterial:
          picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_SupplierMaterialIconGif;
          break;
        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_UnfinishedMaterial:
          picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_UnfinishedMaterialIconGif;
          break;
        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_UnfinishedProduct:
          picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_UnfinishedProductIconGif;
          break;
        default:
          picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_MaterialIconGif;
          break;
      }
      // Only nodes left on the plain material icon switch to the make icon when procured by Make;
      // for example, a Make-procured by-product keeps the by-product icon.
      if (node.ProcurementMethod == BxPPSDataSets.BxPPSDataSet.VVProcurementMethodEnum.VVProcurementMethod_Make &&
          picturePath == App.BLLModulesManager.GetBLLModule().PICPATH_MaterialIconGif)
      {
        picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_MaterialMakeIcon;
      }
      // The handle returned by InsertItem addresses this row's cells and becomes the parent for
      // the node's children.
      int current = myTree.Items.InsertItem(parent, null, "<img>" + picturePath + "</img> " + node.ItemCode);
      myTree.Items.set_CellCaption(current, COLID_ITEMNAME, node.ItemName);
      myTree.Items.set_CellCaption(current, COLID_ISMTOPLANNING, node.IsMTOPlanning ? BxPPSLocalization.L.Yes : "");
      foreach (BusinessServiceFramework.MRP.BxPPSBoMUsageNode nd in node.Nodes)
      {
        DisplayNode(current, nd);
      }
    }

    /// <summary>
    /// Expands every ancestor of item, stopping when get_ItemParent returns 0, so item ends up
    /// visible.
    /// </summary>
    private void myTree_AddItem(int item)
    {
      int parent = myTree.Items.get_ItemParent(item);
      while (parent != 0)
      {
        myTree.Items.set_ExpandItem(parent, true);
        parent = myTree.Items.get_ItemParent(parent);
      }
    }
    #endregion
  }
}
