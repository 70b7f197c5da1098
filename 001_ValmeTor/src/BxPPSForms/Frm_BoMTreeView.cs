/*
 * Shows one item's bill-of-materials structure as a read-only tree. The constructor unpacks an
 * item code and a hide-operations flag. FillTree loads the node hierarchy and adds a root row, and
 * DisplayNode adds one row per child node, with an icon chosen from the node's type and
 * procurement method. During the fill the form is frozen, tree updates are batched and application
 * events are off; all three are restored in a finally block. When myHideOperations is set,
 * operation nodes and everything below them are left out at every depth.
 */
using System;

namespace ValmeTor.BxPPSForms
{
  public class Frm_BoMTreeView : UISupport.BxPPSFormDA
  {
    #region Constants
    public const string FORM_TYPE_CODE = "BXPPSBoMTV";
    #endregion

    #region Private/Protected Variables
    /// <summary>
    /// Tree control taken from myTreeActiveXItem in InitializeComponent; FillTree and DisplayNode
    /// write every row and cell through it.
    /// </summary>
    protected EXTREELib.Tree myTree;
    protected EXPRINTLib.Print myPrint;
    protected UISupport.ExTree myTreeActiveXItem;
    protected UISupport.ExPrint myPrintActiveXItem;
    /// <summary>
    /// Root of the loaded BoM hierarchy; its own base quantity, quantity and unit fill the root
    /// row, and its Nodes become the first level below it.
    /// </summary>
    protected BusinessServiceFramework.MRP.BxPPSBoMTreeViewNode myTreeStructure;
    /// <summary>
    /// Set once from the constructor's second instance parameter; when true, operation nodes are
    /// skipped at every depth of the tree.
    /// </summary>
    protected bool myHideOperations;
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
    /// <summary>
    /// Cells and columns are addressed by these localized caption strings, so the keys change with
    /// the current localization.
    /// </summary>
    public string COLID_ITEMCODE = BxPPSLocalization.L.ItemCode;
    public string COLID_ITEMNAME = BxPPSLocalization.L.ItemName;
    public string COLID_QUANTITY = BxPPSLocalization.L.Quantity;
    public string COLID_BASEQUANTITY = BxPPSLocalization.L.BaseQuantity;
    public string COLID_ISMTOPLANNING = BxPPSLocalization.L.IsMTO;
    public string COLID_UOM = BxPPSLocalization.L.UoM;
    #endregion
    
    #region Constructor
    public Frm_BoMTreeView(BxLib.BxApplication app, object instanceParam):
      base(app, BxLib.BxFormBorderStyle.fbs_Floating, FORM_TYPE_CODE, BxPPSLocalization.L.BOMTreeView,
      app.CalculateFormWidth(400, 500), app.CalculateFormHeight(600), BxLib.BxFormMode.fm_View,
      null, instanceParam)
    {
      // instanceParam must be an object array with the item code at index 0 and the hide flag at
      // index 1; any other shape fails here with a cast or index exception, before the tree is
      // filled.
      object[] instanceParams = (object[]) instanceParam;
      string itemCode = (string) instanceParams[0];
      myHideOperations = (bool) instanceParams[1];
      // FillTree writes to myTree, so the tree control must already exist when this constructor
      // body runs.
      FillTree(itemCode);
    }
    #endregion

    #region Fill Tree
    protected void FillTree(string itemCode)
    {
      // The progress bar has a maximum of 2 and is advanced once before loading; the finally block
      // stops it whether or not loading succeeds.
      App.StartSBOProgressBar(BxPPSLocalization.L.BoMTree, 2, false);
      Freeze();
      try
      {
        // Events stay off while rows are added and are turned back on in finally, so an exception
        // cannot leave them disabled.
        App.EnableEvents = false;
        App.IncrementSBOProgressBar(1);
        myTreeStructure = new BusinessServiceFramework.MRP.BxPPSBoMTreeViewNode(App.BxPPSDIApplication, itemCode);
        myTree.BeginUpdate();
        // The root row carries a formatted caption instead of an icon and code. Its name comes
        // from master data, while its quantities and unit come from the loaded structure.
        int rootItem = myTree.Items.AddItem(BxPPSLocalization.L.BoMOfItemCodeFormat(itemCode));
        BxPPSDataSets.BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
        myTree.Items.set_CellCaption(rootItem, COLID_ITEMNAME, item.ItemNameSBO);
        myTree.Items.set_CellCaption(rootItem, COLID_BASEQUANTITY, myTreeStructure.BaseQuantity);
        myTree.Items.set_CellCaption(rootItem, COLID_QUANTITY, myTreeStructure.Quantity);
        myTree.Items.set_CellCaption(rootItem, COLID_UOM, myTreeStructure.UoM);
        foreach (BusinessServiceFramework.MRP.BxPPSBoMTreeViewNode node in myTreeStructure.Nodes)
        {
          // Operations are filtered here and again inside DisplayNode, so a direct DisplayNode
          // call also honours the flag.
          if (myHideOperations &&
            node.Type == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_BOMOperation)
            continue;
          DisplayNode(rootItem, node);
        }
        // The item name column is fitted to its content after all rows exist; the two quantity
        // columns get a fixed width of 50.
        myTree.Columns[COLID_ITEMNAME].Width = myTree.Columns[COLID_ITEMNAME].AutoWidth;
        myTree.Columns[COLID_QUANTITY].Width = 50;
        myTree.Columns[COLID_BASEQUANTITY].Width = 50;
      }
      catch (Exception exception)
      {
        try
        {
          // Thread aborts are not reported, and an exception thrown by the handler itself is
          // swallowed, so the finally block still restores the form.
          if (! (exception is System.Threading.ThreadAbortException))
            App.HandleException(exception);
        }
        catch (Exception) { }
      }
      finally
      {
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
      myPrintActiveXItem = new UISupport.ExPrint(App, this, new BxLib.BxLayoutConditions(1, true, 5, false), "TXPRNT", 1);
      myPrint = myPrintActiveXItem.Print;
      myPrintActiveXItem.ActiveXItem.Visible = false;
      SupportedModes = (int)BxLib.BxFormMode.fm_View;
      AddOKButton();
    }
    #endregion

    #region tree
    /// <summary>
    /// Registers the picture file under pictureName, resolving its full path from the company's
    /// image location, so captions can refer to it by that name.
    /// </summary>
    protected void AddPictureToList(string pictureName)
    {
      string imageFullPath = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, pictureName);
      myTree.set_HTMLPicture(pictureName, imageFullPath);
    }

    /// <summary>
    /// Inserts node under the parent row, then recurses into its children, so the whole subtree
    /// below node is added depth-first.
    /// </summary>
    protected void DisplayNode(int parent, BusinessServiceFramework.MRP.BxPPSBoMTreeViewNode node)
    {
      if (myHideOperations && node.Type == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_BOMOperation)
        return;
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
      // A Make-procured node that landed on the plain material icon (type Material or an unlisted
      // type) gets the make icon instead; for example, a Make-procured Phantom keeps the phantom
      // icon.
      if (node.ProcurementMethod == BxPPSDataSets.BxPPSDataSet.VVProcurementMethodEnum.VVProcurementMethod_Make &&
          picturePath == App.BLLModulesManager.GetBLLModule().PICPATH_MaterialIconGif)
      {
        picturePath = App.BLLModulesManager.GetBLLModule().PICPATH_MaterialMakeIcon;
      }
      // The caption puts the icon key in an <img> tag before the item code. The handle returned by
      // InsertItem addresses this row's cells and becomes the parent for the node's children.
      int current = myTree.Items.InsertItem(parent, null, "<img>" + picturePath + "</img> " + node.ItemCode);
      myTree.Items.set_CellCaption(current, COLID_ITEMNAME, node.ItemName);
      myTree.Items.set_CellCaption(current, COLID_BASEQUANTITY, node.BaseQuantity);
      myTree.Items.set_CellCaption(current, COLID_QUANTITY, node.Quantity);
      myTree.Items.set_CellCaption(current, COLID_UOM, node.UoM);
      // The MTO column shows the localized Yes or stays blank.
      myTree.Items.set_CellCaption(current, COLID_ISMTOPLANNING, node.IsMTOPlanning ? BxPPSLocalization.L.Yes : "");
      foreach (BusinessServiceFramework.MRP.BxPPSBoMTreeViewNode nd in node.Nodes)
      {
        if (myHideOperations && 
          nd.Type == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VVbref_BOMOperation)
          continue;
        DisplayNode(current, nd);
      }
    }

    /// <summary>
    /// Walks up from item's parent, expanding each ancestor until get_ItemParent returns 0. For
    /// example, a grandchild of the root expands its parent and then the root.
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
