/*
 * Shows recipes in a read-only grid on an SAP Business One form, with user-defined fields, and
 * lets the user open a chosen recipe in the recipe editor. The constructor and OnLoadCompleted
 * both compute column mappings for the Recipe table. InitializeComponent adds one grid column per
 * Recipe column, links the item code to the item master, hides bookkeeping columns and makes every
 * column read-only. FillGrid loads a recipe table and then the user-defined field values from the
 * database. A double-click or a link press on a row takes its item code and version and opens that
 * recipe, either in the editor that launched this form or in a new editor.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using BxLib;
using BxPPSDataSets;
using ValmeTor.UISupport;
using DataTable = System.Data.DataTable;
using SAPbouiCOM;
using BxLibCore;
using DataColumn = System.Data.DataColumn;

namespace ValmeTor.BxPPSForms
{
    public class Grd_RecipeMassRelease : BxPPSGridDA
    {
        public const string GRID_UID = "BXGREMRE";

        #region Grd_RecipeMassRelease 初始化

        /// <summary>
        /// Together with UDFDataTable and UDFPrimaryKeyDataColumn, this tells the base grid to
        /// handle user-defined fields for the Recipe table, keyed by its Code column.
        /// </summary>
        protected override bool UseUDF
        {
            get { return true; } 
        }

        protected override DataTable UDFDataTable
        {
            get { return BxPPSDataSet.Me.Recipe; }
        }

        protected override DataColumn UDFPrimaryKeyDataColumn
        {
            get { return BxPPSDataSet.Me.Recipe.CodeColumn; }
        }
        #endregion

        //单据将隐藏的列
        List<DataColumn> myHiddenColumns = new List<DataColumn>();
        //单据将禁用（不可编辑）的列
        List<DataColumn> myDisabledColumns = new List<DataColumn>();
        public Grd_RecipeMassRelease(ValmeTor app, BxUIComponent parent, BxLayoutConditions layoutConditions,
            int rows)
            : base(app, parent, layoutConditions, GRID_UID, rows, false)
        {
            CalculateDataColumnMappings(BxPPSDataSet.Me.Recipe);
        }
        
        /// <summary>
        /// Columns must exist before HideColumns and DisableColumns run, because both look them up
        /// with Column(col). The combo description flag is set on ordinary columns before
        /// base.InitializeComponent and on UDF columns after it.
        /// </summary>
        public override void InitializeComponent()
        {
            //初始化Grid Columns
            BxPPSDataSet.RecipeDataTable table = BxPPSDataSet.Me.Recipe;
            foreach (DataColumn column in table.Columns)
                AddColumnForDataColumn(column);

            Column(BxPPSDataSet.Me.Recipe.ItemCodeColumn).LinkedObject = BoLinkedObject.lf_Items;

            InitHiddenColumnsList();
            HideColumns(myHiddenColumns);
            InitDisabledColumnsList();
            DisableColumns(myDisabledColumns);
            SelectionMode = BoMatrixSelect.ms_Single;

            foreach (BxGridColumn bxGridColumn in myColumnList)
            {
                if (bxGridColumn.UIType == BoGridColumnType.gct_ComboBox)
                    bxGridColumn.ComboDisplayDescription = true;
            }

            base.InitializeComponent();

            foreach (BxGridColumn column in myUDFColumns)
                column.Editable = false;
            
            //在gct_ComboBox类型的列中listbox显示内容和下拉栏显示内容一致
            foreach (var c in myUDFColumns)
            {
                if (c.UIType == BoGridColumnType.gct_ComboBox)
                    c.ComboDisplayDescription = true;
            }
        }

        /// <summary>
        /// 初始化单据将隐藏的列
        /// </summary>
        private void InitHiddenColumnsList()
        {
            BxPPSDataSet.RecipeDataTable table = BxPPSDataSet.Me.Recipe;
            myHiddenColumns.Add(table.CodeColumn);
            myHiddenColumns.Add(table.NameColumn);
            myHiddenColumns.Add(table.CancelledColumn);
            myHiddenColumns.Add(table.CreatedDateColumn);
            myHiddenColumns.Add(table.CreatedTimeColumn);
            myHiddenColumns.Add(table.ModifiedDateColumn);
            myHiddenColumns.Add(table.ModifiedTimeColumn);
            myHiddenColumns.Add(table.UserSignColumn);
            // This row-version column has no typed accessor, so it is fetched by name.
            myHiddenColumns.Add(table.Columns["U_BXPRowVr"]);
        }

        /// <summary>
        /// 初始化单据将禁用的列
        /// </summary>
        private void InitDisabledColumnsList()
        {
            BxPPSDataSet.RecipeDataTable table = BxPPSDataSet.Me.Recipe;
            // Every Recipe column is added, including hidden ones, so no grid cell can be edited.
            foreach (DataColumn column in table.Columns)
                myDisabledColumns.Add(column);
        }


        /// <summary>
        /// 隐藏指定的列
        /// </summary>
        /// <param name="columns"></param>
        public void HideColumns(List<DataColumn> columns)
        {
            try
            {
                // Freeze pauses redrawing while many columns change. The finally block unfreezes
                // even if a column lookup throws, so the form is never left frozen.
                ContainerForm.Freeze();
                foreach (var col in columns)
                    Column(col).Visible = false;
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }

        /// <summary>
        /// 使指定的列不可编辑
        /// </summary>
        /// <param name="columns"></param>
        public void DisableColumns(List<DataColumn> columns)
        {
            try
            {
                ContainerForm.Freeze();
                foreach (var col in columns)
                    Column(col).Editable = false;
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }

        /// <summary>
        /// 以配方数据显示在单据中
        /// </summary>
        /// <param name="table"></param>
        public void FillGrid(BxPPSDataSet.RecipeDataTable table)
        {
            // Rows are loaded first and the user-defined field values second, so those values land
            // on rows that already exist.
            LoadFromDataTableNew(table, true);
            
            LoadUDFDataFromDB();
        }



        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
            {
                // Only the link arrow in the item code column is handled; links in other columns
                // keep their default behaviour.
                if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Recipe.ItemCodeColumn))
                {
                    if (eventData.Row >= 0)
                    {
                        string itemCode = GetValueString(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Recipe.ItemCodeColumn),
                            eventData.Row);
                        int version = GetValueInt(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Recipe.VersionColumn),
                            eventData.Row);

                        // The editor opens only if a recipe exists for the item code. The version
                        // read above is passed on but not checked here.
                        BxPPSDataSet.RecipeRow row = App.BLLModulesManager.GetBLLModule().Recipe_QueryByItemCode(itemCode);
                        if (row != null)
                            App.ServiceManager.UIFactory.NewFrm_RecipeEditor(itemCode, version);
                    }

                    // This is set for every press in the item code column, even when no editor
                    // opens, so the default jump to the item master never runs.
                    bubbleEvent.Value = false;
                }
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
            {
                // A press with a negative row, such as on a header, is cancelled before the
                // default action runs.
                if (eventData.Row < 0)
                    bubbleEvent.Value = false;
            }
        }

        public override void OnLoadCompleted(BxFormUI form)
        {
            //确保在LoadUDF后调用
            CalculateDataColumnMappings(BxPPSDataSet.Me.Recipe);
        }

        #region 双击进入配方编辑器

        /// <summary>
        /// 双击进入配方编辑器
        /// </summary>
        /// <param name="eventData"></param>
        /// <param name="bubbleEvent"></param>
        public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
            {
                if (eventData.Row >= 0)
                {
                    string itemCode = GetValueString(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Recipe.ItemCodeColumn),
                        eventData.Row);
                    int version = GetValueInt(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Recipe.VersionColumn),
                        eventData.Row);

                    // This assumes the container is a Frm_RecipeMassRelease. When ParentRecipe is
                    // set, the recipe loads into that editor and this form closes; otherwise a new
                    // editor opens.
                    Frm_RecipeEditor parent = ((Frm_RecipeMassRelease)ContainerForm).ParentRecipe;
                    if (parent != null)
                    {
                        parent.LoadRecipe(itemCode, version);
                        ContainerForm.Close();
                    }
                    else
                        App.ServiceManager.UIFactory.NewFrm_RecipeEditor(itemCode, version);
                }

                // This is cancelled for every double-click, including those on a negative row
                // where nothing opens.
                bubbleEvent.Value = false;
            }
        } 
        #endregion

    }
}
