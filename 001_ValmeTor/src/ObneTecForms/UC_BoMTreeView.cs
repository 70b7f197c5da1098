/*
 * Shows a bill of materials as a multi-column tree for one item, with optional custom item
 * columns. Initialize receives the item code and a hide-operations flag, then calls FillTree.
 * InitializeControls builds the fixed columns and appends one column per configured custom column
 * that has a description. FillTree builds an ObneTecBoMTreeViewNode structure for the item, adds a
 * root row for it, and recurses through DisplayNode for every child. DisplayNode picks each row's
 * image and tooltip from a per-row-type table. Each row's text array must match the column order:
 * the six fixed columns first, then the custom columns in the order they were added.
 */
namespace ValmeTor.ObneTecForms {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using BxLib;
    using BxLib.CustomControls;

    using static BxPPSDataSets.BxPPSDataSet;
    using global::ValmeTor.BusinessServiceFramework.MRP;
    using global::ValmeTor.BusinessServiceFramework;
    using ObneTecLocalization;
    using BxLibCore;

    public class UC_BoMTreeView : TxUserControl
    {
        public new ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        public const string FORMTYPECODE = "BXPBOMTVEx";

        #region ----- CONSTANTS -----
        /// <summary>
        /// Column positions match the order of the AddColumn calls in InitializeControls, and so
        /// the order of each row's text array.
        /// </summary>
        public const int COLID_ItemCode = 0;
        public const int COLID_ItemName = 1;
        public const int COLID_BaseQuantity = 2;
        public const int COLID_Quantity = 3;
        public const int COLID_UoM = 4;
        public const int COLID_IsMTOPlanning = 5;

        /// <summary>
        /// Indexes into the Images list, whose entries InitializeComponent names in this same
        /// order.
        /// </summary>
        public const int IMAGEIDX_Product = 0;
        public const int IMAGEIDX_Material = 1;
        public const int IMAGEIDX_Operation = 2;
        public const int IMAGEIDX_Cost = 3;
        public const int IMAGEIDX_UnfinishedMaterial = 4;
        public const int IMAGEIDX_UnfinishedProduct = 5;
        public const int IMAGEIDX_PhantomItem = 6;
        public const int IMAGEIDX_MaterialMake = 7;
        public const int IMAGEIDX_SupplierMaterial = 8;
        public const int IMAGEIDX_ByProduct = 9;
        public const int IMAGEIDX_Check = 10;
        #endregion

        /// <summary>
        /// Holds the BoM structure built by FillTree. The root's Quantity and UoM fill the root
        /// row.
        /// </summary>
        protected ObneTecBoMTreeViewNode myTreeStructure;
        /// <summary>
        /// Formats every quantity cell. It is opened in InitializeControls, so it must exist before
        /// FillTree runs.
        /// </summary>
        protected BxSBOValueFormaterService myFormatterService;

        protected string myItemCode;
        /// <summary>
        /// When true, operation rows and everything below them are left out of the tree.
        /// </summary>
        protected bool myHideOperations;

        /// <summary>
        /// Maps each configured column name to its non-empty description. Its enumeration order
        /// decides which value goes into which custom column.
        /// </summary>
        private BxDictionary<string, object> myCustomColumnDescriptions = new BxDictionary<string, object>();

        /// <summary>
        /// Image and tooltip pair for one BoM row type, used by DisplayNode.
        /// </summary>
        public struct NodeTypeSpecificProperties
        {
            private string myToolTip;
            public string ToolTip { get { return myToolTip; } }
            
            private int myImageIndex;
            public int ImageIndex { get { return myImageIndex; } }

            public NodeTypeSpecificProperties(string toolTip, int imageIndex)
            {
                myToolTip = toolTip;
                myImageIndex = imageIndex;
            }
        }

        /// <summary>
        /// Row types missing from this table are shown as plain material.
        /// </summary>
        BxDictionary<VVBOMRowTypeEnum, NodeTypeSpecificProperties> myNodeTypeSpecProps = new BxDictionary<VVBOMRowTypeEnum, NodeTypeSpecificProperties>();

        /// <summary>
        /// Constructor
        /// </summary>
        public UC_BoMTreeView()
        {
            InitNodeTypeSpecificProperties();
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public UC_BoMTreeView(BxApplication app, BxFormUI parentForm) : base(app, parentForm)
        {
            InitNodeTypeSpecificProperties();
        }

        /// <summary>
        /// Both constructors fill the table, so it is ready before any row is displayed.
        /// </summary>
        private void InitNodeTypeSpecificProperties()
        {
            myNodeTypeSpecProps.Add(VVBOMRowTypeEnum.ByProduct, new NodeTypeSpecificProperties(L.ByProduct, IMAGEIDX_ByProduct));
            myNodeTypeSpecProps.Add(VVBOMRowTypeEnum.Cost, new NodeTypeSpecificProperties(L.Cost, IMAGEIDX_Cost));
            myNodeTypeSpecProps.Add(VVBOMRowTypeEnum.Operation, new NodeTypeSpecificProperties(L.Operation, IMAGEIDX_Operation));
            myNodeTypeSpecProps.Add(VVBOMRowTypeEnum.PhantomItem, new NodeTypeSpecificProperties(L.PhantomItem, IMAGEIDX_PhantomItem));
            myNodeTypeSpecProps.Add(VVBOMRowTypeEnum.SupplierMaterial, new NodeTypeSpecificProperties(L.SupplierMaterial, IMAGEIDX_SupplierMaterial));
            myNodeTypeSpecProps.Add(VVBOMRowTypeEnum.UnfinishedMaterial, new NodeTypeSpecificProperties(L.UnfinishedMaterial, IMAGEIDX_UnfinishedMaterial));
            myNodeTypeSpecProps.Add(VVBOMRowTypeEnum.UnfinishedProduct, new NodeTypeSpecificProperties(L.UnfinishedProduct, IMAGEIDX_UnfinishedProduct));
        }

        public override void Initialize(object param)
        {
            // The parameter is an object array holding the item code at index 0 and the
            // hide-operations flag at index 1. A null parameter gives an empty code and shows
            // operations.
            myItemCode = param == null ? "" : (string)((object[])param)[0];
            myHideOperations = param == null ? false : (bool)((object[])param)[1];
           
            Tree.ShowCheckboxes = false;
            FillTree();
        }

        /// <summary>
        /// initializes the controls added to the user control
        /// </summary>
        protected override void InitializeControls()
        {
            InitializeComponent();
            myFormatterService = App.ServiceManager.OpenBxSBOValueFormater();

            Tree.CanSelectNode = true;
            Tree.ShowCheckboxes = true;

            Tree.AddColumn(L.ItemCode, L.ItemCode, StringAlignment.Near, 100, SAPbouiCOM.BoLinkedObject.lf_Items);
            Tree.AddColumn(L.ItemName, L.ItemName, StringAlignment.Near, 150, SAPbouiCOM.BoLinkedObject.lf_None);
            Tree.AddColumn(L.BaseQuantity, L.BaseQuantity, StringAlignment.Far, 100, SAPbouiCOM.BoLinkedObject.lf_None);
            Tree.AddColumn(L.Quantity, L.Quantity, StringAlignment.Far, 100, SAPbouiCOM.BoLinkedObject.lf_None);
            Tree.AddColumn(L.UoM, L.UoM, StringAlignment.Near, 50, SAPbouiCOM.BoLinkedObject.lf_None);
            Tree.AddColumn(L.IsMTO, L.IsMTO, StringAlignment.Near, 50, SAPbouiCOM.BoLinkedObject.lf_None, BxLib.CustomControls.TxTreeControlColumnType.Image);

            AddCustomColumns();

            this.BtnOk.ButtonText = L.Ok;
        }

        private void AddCustomColumns()
        { 
            // The configured list may be separated by commas, semicolons or spaces. For example,
            // "A, B" splits into "A", "" and "B", and each entry is trimmed. Only names whose
            // description lookup returns a non-empty value get a column.
            string customCols = App.ServiceManager.ConfigService.BoMTreeViewCustomColumns;
            if (!BxCoreUtility.IsEmpty(customCols))
            {
                string[] colNames = customCols.Split(new char[] { ',', ';', ' ' });
                if (colNames.Length > 0)
                {
                    for (int i = 0; i < colNames.Length; i++) { colNames[i] = colNames[i].Trim(); }
                    foreach(string colName in colNames)
                    {
                        string colDescription = App.BLLModulesManager.GetBLLModule().ItemsGetColumnDescription(App.DBConnectionParams, colName);
                        if (!BxCoreUtility.IsEmpty(colDescription))
                        {
                            myCustomColumnDescriptions.Add(colName, colDescription);
                            Tree.AddColumn(colDescription, colDescription, StringAlignment.Near, 100, SAPbouiCOM.BoLinkedObject.lf_None);
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Fills the tree structure.
        /// </summary>
        protected void FillTree()
        {
            // The progress bar is sized for two steps. The form is frozen while rows are added,
            // and the finally block stops the bar and unfreezes the form even when building fails.
            this.App.StartProgressBar(L.BoMTree, 2);
            base.BxParentForm.Freeze();
            try
            {
                this.App.IncrementProgressBar();
                myTreeStructure = new ObneTecBoMTreeViewNode((BxPPSIDICore)App.DIApplication, myItemCode);
                ItemsRow oItemMaster = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(
                    App.DBConnectionParams, myItemCode);

                //Display the Root Node
                List<string> nodeText = new List<string>(new string[]{
                        myItemCode, oItemMaster.ItemNameSBO, myFormatterService.DecimalToString(1), 
                        myFormatterService.DecimalToString(myTreeStructure.Quantity), myTreeStructure.UoM, "-1" });

                foreach (KeyValuePair<string, object> customColumn in myCustomColumnDescriptions)
                {
                    nodeText.Add(App.BLLModulesManager.GetBLLModule().ItemsFieldValueGetByColumnNameAndItemCode(
                        App.DBConnectionParams, customColumn.Key, myItemCode));
                }

                TxTreeControlNode rootNode = Tree.Nodes.AddNode(IMAGEIDX_Product, L.BoMOfItemCodeFormat(myItemCode), -1, nodeText.ToArray());
                rootNode.Expanded = true;

                //Display the Tree below the Root Node
                foreach(var node in myTreeStructure.Nodes) {
                    // Hidden operations are filtered at the top level here, and again inside
                    // DisplayNode for deeper levels.
                    if (myHideOperations && node.Type == VVBOMRowTypeEnum.Operation) {} 
                    else
                    DisplayNode(rootNode, node);
                }
            }
            catch (Exception ex) {try { if (!(ex is System.Threading.ThreadAbortException)) App.HandleException(ex); } catch (Exception) { } }
            finally 
            {
                this.App.EnableEvents = true;
                this.App.StopProgressBar();
                base.BxParentForm.UnFreeze();
            }
        }

        private void DisplayNode(TxTreeControlNode parentTreeNode, ObneTecBoMTreeViewNode node)
        {
            if (myHideOperations && node.Type == VVBOMRowTypeEnum.Operation) return;

            NodeTypeSpecificProperties nodeSpecProps;
            // The image and tooltip are written onto the BoM node itself before the tree row is
            // created from them.
            if (!myNodeTypeSpecProps.TryGetValue(node.Type, out nodeSpecProps))
            {
                node.ImageIndex = IMAGEIDX_Material;
                node.ToolTip = L.Material;
            }
            else
            {
                node.ImageIndex = nodeSpecProps.ImageIndex;
                node.ToolTip = nodeSpecProps.ToolTip;
            }
            // Only rows that ended up with the material image switch to the make image. For
            // example, an unmapped type with procurement Make gets MaterialMake, but a PhantomItem
            // with Make keeps its phantom image.
            if (node.ProcurementMethod == VVProcurementMethodEnum.Make && node.ImageIndex == IMAGEIDX_Material)
            {
                node.ImageIndex = IMAGEIDX_MaterialMake;
                node.ToolTip = L.MaterialMake;
            }

            // The last fixed cell holds an image index as text: the check image for MTO-planned
            // rows, or -1 otherwise.
            List<string> nodeText = new List<string>(new string[]{
                        node.ItemCode, node.ItemName, myFormatterService.DecimalToString(node.BaseQuantity), 
                        myFormatterService.DecimalToString(node.Quantity), node.UoM, node.IsMTOPlanning 
                        ? 
                        IMAGEIDX_Check.ToString() :  "-1" });

            // Operation rows get no custom column values, so their text array holds only the six
            // fixed cells.
            if (node.Type != VVBOMRowTypeEnum.Operation)
            {
                foreach (KeyValuePair<string, object> customColumn in myCustomColumnDescriptions)
                {
                    nodeText.Add(App.BLLModulesManager.GetBLLModule().ItemsFieldValueGetByColumnNameAndItemCode(
                        App.DBConnectionParams, customColumn.Key, node.ItemCode));
                }
            }

            TxTreeControlNode treeNodeToDisplay = parentTreeNode.Nodes.AddNode(node.ImageIndex, node.ToolTip, -1, nodeText.ToArray());
            // Rows with children start expanded, so the whole BoM is visible at once.
            if (node.Nodes.Count > 0) treeNodeToDisplay.Expanded = true;
            foreach (ObneTecBoMTreeViewNode childNode in node.Nodes)  {
                if (myHideOperations && node.Type == VVBOMRowTypeEnum.Operation) { }
                else
                DisplayNode(treeNodeToDisplay, childNode);
            }
        }

        private void Tree_YellowArrowClick(object sender, TxTreeControlEventArgs e)
        {
            // The clicked cell's text is stored in the post office before the menu item is
            // activated, so it is already set when the menu action runs.
            App.ServiceManager.PostOffice.IMD_ItemToDisplayWhenIMDFormOpened = e.Node.GetText(e.ColumnID);
            App.ActivateMenuItem("3073");
        }

        #region Dispose & InitializeComponent

        private void BtnOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        public TxTreeControl Tree;
        public TxWinButton BtnOk;
        private System.Windows.Forms.ImageList Images;

        /// <summary>
        /// The ImageList key names are set in the same order as the IMAGEIDX constants, from 0 to
        /// IMAGEIDX_Check. Changing that order breaks every image lookup.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UC_BoMTreeView));
            this.Tree = new TxTreeControl();
            this.Images = new System.Windows.Forms.ImageList(this.components);
            this.BtnOk = new BxLib.TxWinButton();
            this.SuspendLayout();
            // 
            // Tree
            // 
            this.Tree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Tree.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Tree.CanSelectNode = false;
            this.Tree.DoubleClickExpandOrCollapse = true;
            this.Tree.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Tree.ImageList = this.Images;
            this.Tree.Location = new System.Drawing.Point(3, 3);
            this.Tree.Name = "Tree";
            this.Tree.SelectedNode = null;
            this.Tree.ShowCheckboxes = false;
            this.Tree.Size = new System.Drawing.Size(828, 368);
            this.Tree.TabIndex = 0;
            this.Tree.YellowArrowClick += new TxTreeControl.BxTreeControlEvent(this.Tree_YellowArrowClick);
            // 
            // Images
            // 
            this.Images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Images.ImageStream")));
            this.Images.TransparentColor = System.Drawing.Color.Transparent;
            this.Images.Images.SetKeyName(0, "Product.png");
            this.Images.Images.SetKeyName(1, "Material.png");
            this.Images.Images.SetKeyName(2, "Operation.png");
            this.Images.Images.SetKeyName(3, "Cost.png");
            this.Images.Images.SetKeyName(4, "UnfinishedMaterial.png");
            this.Images.Images.SetKeyName(5, "UnfinishedProduct.png");
            this.Images.Images.SetKeyName(6, "PhantomItem.png");
            this.Images.Images.SetKeyName(7, "MaterialMake.png");
            this.Images.Images.SetKeyName(8, "SupplierMaterial.png");
            this.Images.Images.SetKeyName(9, "ByProduct.png");
            this.Images.Images.SetKeyName(IMAGEIDX_Check, "Check.png");
            // 
            // BtnOk
            // 
            this.BtnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.BtnOk.ButtonText = null;
            this.BtnOk.Location = new System.Drawing.Point(3, 377);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new System.Drawing.Size(64, 19);
            this.BtnOk.TabIndex = 1;
            this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // UC_BoMTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.BtnOk);
            this.Controls.Add(this.Tree);
            this.Name = "UC_BoMTreeView";
            this.Size = new System.Drawing.Size(834, 399);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
