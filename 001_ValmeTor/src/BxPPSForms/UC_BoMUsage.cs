/*
 * Displays a bill-of-materials tree rooted at one item code. Initialize(param) stores the code,
 * prepares a value formatter and calls FillTree. FillTree builds a BxPPSBoMUsageNode structure and
 * reads the item's master data, adds a root row, and hands each first-level node to DisplayNode,
 * which adds rows recursively. InitializeControls defines the columns once, and every row's cells
 * must follow that column order. The image constants must match the designer's image list indices.
 * Clicking a linked arrow passes the clicked cell's text to the application's post office and
 * activates a menu item, and the OK button closes the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using BxLib;
using BxLib.CustomControls;
using BxLib.BxCFL;
using BxLib.BxDBDataProc;
using BxDALInterfaces;
using BxLib.BxSAPDISAPI;
using SAPbouiCOM;
using ValmeTor;
using ValmeTor.BxPPSForms;
using ValmeTor.BusinessServiceFramework.MRP;
using static BxPPSDataSets.BxPPSDataSet;


namespace ValmeTor.BxPPSForms
{
    public partial class UC_BoMUsage : TxUserControl
    {
        public const string FORMTYPECODE = "BXPBOMUEx";

        // ---------------------------------------------------------------------- 
        // Constructors
        // ---------------------------------------------------------------------- 
        public UC_BoMUsage() : base()
        {
            // The parameterless Initialize() is empty, so neither constructor does any work beyond
            // the base constructor.
            this.Initialize();
        }

        public UC_BoMUsage(BxApplication app, BxFormUI parentForm)
            : base(app, parentForm)
        {
            this.Initialize();
        }


        // ---------------------------------------------------------------------- 
        // Load
        // ---------------------------------------------------------------------- 
        public override void Initialize(object param)
        {
            // A null parameter becomes the empty string, so FillTree still runs and looks up
            // master data for "". Any other object is converted with ToString, so its text is what
            // gets used as the item code.
            this.myItemCode = param == null ? "" :  param.ToString();

            // Hides checkboxes whatever value InitializeControls gave this property.
            Tree.ShowCheckboxes = false;
            // The formatter must be set before FillTree, which uses it for every quantity cell.
            this.myFormatter = App.ServiceManager.OpenBxSBOValueFormater();
            FillTree();
        }


        //////////////////////////////////////////////////////////////////////
        // Form Controls
        //////////////////////////////////////////////////////////////////////

        // Form Controls ------------------------------------------------------
        new public ValmeTor App { get { return (ValmeTor)(base.App); } }


        // Image Index
        public const int
            IMAGEIDX_Product = 0
            , IMAGEIDX_Material = 1
            , IMAGEIDX_Operation = 2
            , IMAGEIDX_Cost = 3
            , IMAGEIDX_UnfinishedMaterial = 4
            , IMAGEIDX_UnfinishedProduct = 5
            , IMAGEIDX_PhantomItem = 6
            , IMAGEIDX_MaterialMake = 7 //image
            , IMAGEIDX_SupplierMaterial = 8 //image
            , IMAGEIDX_ByProduct = 9 //image
            , IMAGEIDX_Check = 10
            ;

        // Column ID
        public const int
            COLID_ItemCode = 0
            , COLID_ItemName = 1
            , COLID_IsMTOPlanning = 5;



        /// <summary>
        /// The columns are added in a fixed order: item code, name, base quantity, quantity, UoM,
        /// MTO image, on hand, on order, committed. Both AddNode calls pass their cell values in
        /// this same order, and COLID_IsMTOPlanning = 5 relies on the MTO column being the sixth.
        /// </summary>
        protected override void InitializeControls()
        {
            this.InitializeComponent();

            // These override the designer values set just above (CanSelectNode and ShowCheckboxes
            // both false), so InitializeComponent must run first.
            Tree.CanSelectNode = true;
            Tree.ShowCheckboxes = true;
            // This is the only column given a linked-object type (lf_Items).
            Tree.AddColumn(
                    BxPPSLocalization.L.ItemCode,
                    BxPPSLocalization.L.ItemCode,
                    StringAlignment.Near,
                    150,
                    BoLinkedObject.lf_Items
                );
            Tree.AddColumn(
                    BxPPSLocalization.L.ItemName,
                    BxPPSLocalization.L.ItemName,
                    StringAlignment.Near,
                    150
                );
            Tree.AddColumn(
                    BxPPSLocalization.L.BaseQuantity,
                    BxPPSLocalization.L.BaseQuantity,
                    StringAlignment.Far,
                    80
                );
            Tree.AddColumn(
                    BxPPSLocalization.L.Quantity,
                    BxPPSLocalization.L.Quantity,
                    StringAlignment.Far,
                    80
                );
            Tree.AddColumn(
                    BxPPSLocalization.L.UoM,
                    BxPPSLocalization.L.UoM,
                    StringAlignment.Near,
                    40
                );
            // This is an image column: each cell holds an image-list index as text. "10"
            // (IMAGEIDX_Check) shows the check image and "-1" is written when no check applies.
            Tree.AddColumn(
                BxPPSLocalization.L.IsMTO,
                BxPPSLocalization.L.IsMTO,
                StringAlignment.Near,
                40,
                BoLinkedObject.lf_None,
                TxTreeControlColumnType.Image
            );
            Tree.AddColumn(
                    BxPPSLocalization.L.OnHand,
                    BxPPSLocalization.L.OnHand,
                    StringAlignment.Far,
                    60
                );
            Tree.AddColumn(
                    BxPPSLocalization.L.OnOrder,
                    BxPPSLocalization.L.OnOrder,
                    StringAlignment.Far,
                    60
                );
            Tree.AddColumn(
                    BxPPSLocalization.L.IsCommitted,
                    BxPPSLocalization.L.IsCommitted,
                    StringAlignment.Far,
                    60
                );
            // The designer leaves ButtonText null, so the localized text is assigned here.
            BtnOk.ButtonText = BxPPSLocalization.L.Ok;
        }

        private void Initialize()
        {
        }








        /// <summary>
        /// This is the root item code, set only by Initialize(param).
        /// </summary>
        protected string myItemCode;
        /// <summary>
        /// It is replaced with a new structure on each FillTree call.
        /// </summary>
        protected BxPPSBoMUsageNode myTreeStructure;
        protected BxSBOValueFormaterService myFormatter;
        protected void FillTree()
        {
            // The progress bar and the form freeze are both undone in the finally block, so the
            // form is not left frozen when loading throws.
            App.StartProgressBar(BxPPSLocalization.L.BoMTree, 2);
            this.BxParentForm.Freeze();
            try
            {
                App.IncrementProgressBar();
                // Only the structure's child nodes become tree rows. The root row for the item
                // itself is built separately from the master data row read next.
                myTreeStructure = new BxPPSBoMUsageNode(App, myItemCode);
                var itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myItemCode);
                // In the root row, base quantity and quantity are both fixed at 1 and formatted as
                // quantities. The MTO cell is "-1", so no check image is shown, and the stock
                // figures come from the item row.
                var rootNode = Tree.Nodes.AddNode(
                    UC_BoMUsage.IMAGEIDX_Material,
                    -1,
                    myItemCode,
                    itemRow.ItemNameSBO,
                    myFormatter.DecimalToString(Decimal.One, BxNumberType.Quantity),
                    myFormatter.DecimalToString(Decimal.One, BxNumberType.Quantity),
                    itemRow.InventoryUOMSBO,
                    "-1",
                    myFormatter.DecimalToString(itemRow.QuantityOnStockSBO, BxNumberType.Quantity),
                    myFormatter.DecimalToString(itemRow.QuantityOrderedFromVendorsSBO, BxNumberType.Quantity),
                    myFormatter.DecimalToString(itemRow.QuantityOrderedByCustomersSBO, BxNumberType.Quantity)
                );
                rootNode.ToolTip = BxPPSLocalization.L.BoMUsingItemCodeFormat(myItemCode);
                // The root is expanded so the first level is visible right away.
                rootNode.Expanded = true;
                foreach (var childNode in this.myTreeStructure.Nodes)
                {
                    DisplayNode(rootNode, childNode);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // Every exception except ThreadAbortException is passed to HandleException.
                    // Anything thrown by the handler itself is swallowed, so the finally block
                    // still runs and no exception leaves FillTree.
                    if ( !(ex is ThreadAbortException) ) App.HandleException(ex);
                }
                catch
                {}
            }
            finally
            {
                // Events are left enabled after every fill, whether it succeeded or failed.
                App.EnableEvents = true;
                App.StopProgressBar();
                this.BxParentForm.UnFreeze();
            }
        }
        /// <summary>
        /// Adds one row under parentTreeNode, then recurses depth first over the node's children in
        /// their stored order. The recursion depth therefore equals the depth of the structure.
        /// </summary>
        private void DisplayNode(
            TxTreeControlNode parentTreeNode,
            BxPPSBoMUsageNode node
        )
        {
            int imageIndex;
            string toolTip;
            // Each listed row type picks its own image and tooltip. Any type not listed here falls
            // to the default and is shown as Material.
            switch (node.Type)
            {
                case VVBOMRowTypeEnum.ByProduct:
                    imageIndex = UC_BoMUsage.IMAGEIDX_ByProduct;
                    toolTip = BxPPSLocalization.L.ByProduct;
                    break;
                case VVBOMRowTypeEnum.Cost:
                    imageIndex = UC_BoMUsage.IMAGEIDX_Cost;
                    toolTip = BxPPSLocalization.L.Cost;
                    break;
                case VVBOMRowTypeEnum.Operation:
                    imageIndex = UC_BoMUsage.IMAGEIDX_Operation;
                    toolTip = BxPPSLocalization.L.Operation;
                    break;
                case VVBOMRowTypeEnum.PhantomItem:
                    imageIndex = UC_BoMUsage.IMAGEIDX_PhantomItem;
                    toolTip = BxPPSLocalization.L.PhantomItem;
                    break;
                case VVBOMRowTypeEnum.SupplierMaterial:
                    imageIndex = UC_BoMUsage.IMAGEIDX_SupplierMaterial;
                    toolTip = BxPPSLocalization.L.SupplierMaterial;
                    break;
                case VVBOMRowTypeEnum.UnfinishedMaterial:
                    imageIndex = UC_BoMUsage.IMAGEIDX_UnfinishedMaterial;
                    toolTip = BxPPSLocalization.L.UnfinishedMaterial;
                    break;
                case VVBOMRowTypeEnum.UnfinishedProduct:
                    imageIndex = UC_BoMUsage.IMAGEIDX_UnfinishedProduct;
                    toolTip = BxPPSLocalization.L.UnfinishedProduct;
                    break;
                default:
                    imageIndex = UC_BoMUsage.IMAGEIDX_Material;
                    toolTip = BxPPSLocalization.L.Material;
                    break;
            }
                // Only rows that ended up with the Material image are changed. For example, a
                // default-type node with ProcurementMethod Manufacture becomes image 7 with the
                // MaterialMake tooltip, while a PhantomItem with Manufacture keeps image 6.
                if (node.ProcurementMethod == VVProcurementMethodEnum.Manufacture
                    && imageIndex == UC_BoMUsage.IMAGEIDX_Material)
                {
                    imageIndex = UC_BoMUsage.IMAGEIDX_MaterialMake;
                    toolTip = BxPPSLocalization.L.MaterialMake;
                }
            // The cells follow the AddColumn order. IsMTOPlanning true writes "10" into the image
            // column, and false writes "-1".
            var item = parentTreeNode.Nodes.AddNode(
                imageIndex,
                -1,
                node.ItemCode,
                node.ItemName,
                myFormatter.DecimalToString(node.BaseQuantity, BxNumberType.Quantity),
                myFormatter.DecimalToString(node.Quantity, BxNumberType.Quantity),
                node.UoM,
                node.IsMTOPlanning ? UC_BoMUsage.IMAGEIDX_Check.ToString() : "-1",
                myFormatter.DecimalToString(node.OnHand, BxNumberType.Quantity),
                myFormatter.DecimalToString(node.OnOrder, BxNumberType.Quantity),
                myFormatter.DecimalToString(node.IsCommitted, BxNumberType.Quantity)
            );
            item.ToolTip = toolTip;
            // Only nodes that have children are expanded, and since the recursion visits every
            // level, the whole tree opens fully.
            if (node.Nodes.Count > 0) item.Expanded = true;
            foreach (var childNode in node.Nodes)
            {
                this.DisplayNode(
                    item,
                    childNode
                );
            }
        }
    
        private void Tree_YellowArrowClick(object sender, TxTreeControlEventArgs e)
        {
            // The clicked cell's text is written to the post office before the menu item is
            // activated, so the value is already in place when that menu item runs.
            App.ServiceManager.PostOffice.IMD_ItemToDisplayWhenIMDFormOpened = e.Node.GetText(e.ColumnID);
            App.ActivateMenuItem("3073");
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // Closes the control without passing any data back.
            this.Close();
        }
    }
}
