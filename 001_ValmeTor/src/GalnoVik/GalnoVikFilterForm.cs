/*
 * Lets the user choose which work centers, employees and tools the Gantt shows, and which
 * production orders it highlights. InitilizeForm must be called before the dialog is shown: it
 * stores the application and Gantt, drops the Employee and Tool tabs for a non multi-dimensional
 * model, and runs PouplateData. PouplateData loads saved preference lists into the Gantt
 * parameters, then builds three trees of feature, then resource, nodes. Tree_AfterCheck pushes
 * each check down the tree, keeps duplicate resource nodes in step and recomputes parent states,
 * with myIgnoreCheckedEvent blocking re-entry. BtnOk_Click writes the checked codes back to both
 * the preferences and the parameters.
 */
using BxLibCore;
using ValmeTor;
using BxPPSDataSets;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GalnoVik
{
    /// <summary>
    /// Filter Gantt Dialog form class.
    /// </summary>
    public partial class GalnoVikFilterForm : Form
    {
        #region private fields

        /// <summary>
        /// Source of the BLL module and DB connection parameters used to query features and
        /// resources.
        /// </summary>
        private ValmeTor.ValmeTor myApplication;
        /// <summary>
        /// Its Data.Parameters hold the live filters and highlights, and its BxParentForm stores
        /// the preference lists that persist the selection.
        /// </summary>
        private GalnoVikContainer myGantt;
        /// <summary>
        /// True while code itself changes node Checked values, so Tree_AfterCheck does not cascade
        /// again for each of those changes.
        /// </summary>
        private bool myIgnoreCheckedEvent;
        /// <summary>
        /// For each resource type, maps a resource code to every node showing that code; a resource
        /// with several features sits under each feature node, so a list can hold more than one
        /// node. BtnOk_Click reads only the first node, which is enough because
        /// DoRecursiveCheckChangeIfNeeded keeps all nodes of one code in the same state.
        /// </summary>
        private BxDictionary<GalnoVikResourceType, BxDictionary<string, List<TreeNode>>> myNodesByTypeAndFeatureCode;
        /// <summary>
        /// Production order text as shown at load; BtnOk_Click compares against it to tell whether
        /// the user edited the highlights.
        /// </summary>
        private string myFilterString;

        #endregion

        #region public consts

        /// <summary>
        /// Preference keys under which the parent form stores the checked resource codes for each
        /// type.
        /// </summary>
        public const string FILTER_WORKCENTERS = "GanttFilterWorkCenters";
        public const string FILTER_EMPLOYEES = "GanttFilterEmployees";
        public const string FILTER_TOOLS = "GanttFilterTools";

        #endregion

        #region init form

        public GalnoVikFilterForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it writes to the controls created there; data
            // is loaded later by InitilizeForm.
            TranslateControls();
        }

        /// <summary>
        /// Replaces the designer's fixed English captions with localized strings.
        /// </summary>
        private void TranslateControls()
        {
            Text = BxPPSLocalization.L.Filters;
            PageWorkCenters. Text = BxPPSLocalization.L.WorkCenters;
            PageEmployees.Text = BxPPSLocalization.L.Employees;
            PageTools.Text = BxPPSLocalization.L.Tools;
            PageProductionOrder.Text = BxPPSLocalization.L.ProductionOrder;
            
            BtnOk.Text = BxPPSLocalization.L.Ok;
            BtnCancel.Text = BxPPSLocalization.L.Cancel;
            
            ChkWorkCenters.Text = BxPPSLocalization.L.EnableWorkCenterFilters;
            ChkEmployees.Text = BxPPSLocalization.L.EnableEmployeeFilters;
            ChkTools.Text = BxPPSLocalization.L.EnableToolFilters;
            
            LblProductionOrder.Text = BxPPSLocalization.L.EnableProductionOrderHighlights;
            BoxBehavior.Text = BxPPSLocalization.L.BehaviorOfFilters;
            RbtUnion.Text = BxPPSLocalization.L.UnionOfProductionOrderAndResourceFilters;
            RbtIntersect.Text = BxPPSLocalization.L.IntersectOfProductionOrderAndResourceFilters;        
        }

        private void PouplateData()
        {
            // Rebuilt on each call; PopulateTree adds one entry per resource type.
            myNodesByTypeAndFeatureCode = new BxDictionary<GalnoVikResourceType, BxDictionary<string, List<TreeNode>>>();

            List<string> idListWC = myGantt.BxParentForm.GetFormPreferenceList(FILTER_WORKCENTERS);
            List<string> idListEMP = myGantt.BxParentForm.GetFormPreferenceList(FILTER_EMPLOYEES);
            List<string> idListTOOL = myGantt.BxParentForm.GetFormPreferenceList(FILTER_TOOLS);

            // Saved lists are applied only when non-empty, so with no saved selection the filters
            // already in the parameters stay as they are.
            if (idListWC.Count > 0)
            {
                myGantt.Data.Parameters.SetFiltersForResourceType(GalnoVikResourceType.WorkCenter, idListWC);
            }
            if (idListEMP.Count > 0)
            {
                myGantt.Data.Parameters.SetFiltersForResourceType(GalnoVikResourceType.Employee, idListEMP);
            }
            if (idListTOOL.Count > 0)
            {
                myGantt.Data.Parameters.SetFiltersForResourceType(GalnoVikResourceType.Tools, idListTOOL);
            }

            ChkWorkCenters.Checked = myGantt.Data.Parameters.IsResourceTypeFiltered(GalnoVikResourceType.WorkCenter);
            // The checkbox starts unchecked, so assigning false raises no CheckedChanged and the
            // tree must be disabled here by hand; assigning true raises the event, which enables
            // the tree.
            if (!ChkWorkCenters.Checked) TreeWorkCenters.Enabled = false;

            ChkTools.Checked = myGantt.Data.Parameters.IsResourceTypeFiltered(GalnoVikResourceType.Tools);
            if (!ChkTools.Checked) TreeTools.Enabled = false;

            ChkEmployees.Checked = myGantt.Data.Parameters.IsResourceTypeFiltered(GalnoVikResourceType.Employee);
            if (!ChkEmployees.Checked) TreeEmployees.Enabled = false;

            // The last argument is the feature icon index in ImageList; PopulateTree uses the next
            // index for the resource icon, for example 1 and 2 for work centers.
            PopulateTree(TreeWorkCenters, BxPPSLocalization.L.WorkCenterFeatures,
                BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenterResourceType, 1);

            PopulateTree(TreeEmployees, BxPPSLocalization.L.EmployeeFeatures,
                BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResourceType, 3);

            PopulateTree(TreeTools, BxPPSLocalization.L.ToolFeatures,
                BxPPSDataSet.VVOperationResourceTypeEnum.ToolResourceType, 5);

            myFilterString = "";
            // Joins the numbers with ", ": for 101 then 205 the string becomes "101" and then
            // "101, 205".
            foreach (int x in myGantt.Data.Parameters.HighlightedProductionOrderDocNums)
            {
                myFilterString = myFilterString + (myFilterString == "" ? "" : ", ") + x;
            }
            TxtProductionOrder.Text = myFilterString;
            RbtUnion.Checked = myGantt.Data.Parameters.ProductionOrderAndResourceFilterBehavior
                == GalnoVikParameters.ProductionOrderAndResourceFilterBehaviors.Union;
            // Set as the complement so exactly one of the two radio buttons is checked.
            RbtIntersect.Checked = !RbtUnion.Checked;
        }

        /// <summary>
        /// Builds three levels: a top node tagged with the resource type, one node per feature, and
        /// one node per resource tagged with its code. Any resource type other than employee or
        /// tool is treated as a work center.
        /// </summary>
        private void PopulateTree(TreeView tree, string topNodeText, BxPPSDataSet.VVOperationResourceTypeEnum resourceTypeBX, int imageIndexBase)
        {
            // Assigning Checked below raises AfterCheck; the flag keeps those events from
            // cascading, and the finally block resets it even if a query throws.
            myIgnoreCheckedEvent = true;
            try
            {
                GalnoVikResourceType resourceType = GalnoVikResourceType.WorkCenter;
                switch (resourceTypeBX)
                {
                    case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResourceType:
                        resourceType = GalnoVikResourceType.Employee;
                        break;
                    case BxPPSDataSet.VVOperationResourceTypeEnum.ToolResourceType:
                        resourceType = GalnoVikResourceType.Tools;
                        break;
                }

                TreeNode nodeTop = tree.Nodes.Add(topNodeText);
                // DoRecursiveCheckChangeIfNeeded reads the resource type back from this tag on the
                // first root node.
                nodeTop.Tag = resourceType;
                nodeTop.ImageIndex = 0;

                myNodesByTypeAndFeatureCode.Add(resourceType, new BxDictionary<string, List<TreeNode>>(BxCoreUtility.DictionaryEqualityComparer));

                BxPPSDataSet.ResourceFeatureDataTable featuresTable = myApplication.BLLModulesManager.GetBLLModule()
                    .ResourceFeaturesQuery(myApplication.DBConnectionParams,
                        BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ResourceFeature.ResourceTypeColumn, BxPPSDataSet.VVOperationResourceType.ToInt(resourceTypeBX)),
                        BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ResourceFeature.CodeColumn), -1);
                
                foreach (BxPPSDataSet.ResourceFeatureRow featureRow in featuresTable)
                {
                    // Feature nodes carry no Tag, and their check state is derived afterwards from
                    // their children.
                    TreeNode nodeParent = nodeTop.Nodes.Add(String.Format("{0} ({1})", featureRow.Code, featureRow.Name));
                    nodeParent.ImageIndex = imageIndexBase;

                    switch (resourceType)
                    {
                        case GalnoVikResourceType.Employee:
                            BxPPSDataSet.EmpResourceDataTable empTable = myApplication.BLLModulesManager.GetBLLModule()
                                .EmpResourcesQueryForFeature(myApplication.DBConnectionParams, featureRow.Code, false);
                            foreach (BxPPSDataSet.EmpResourceRow empRow in empTable)
                            {
                                // The list is created the first time a code appears, so a resource
                                // found under a second feature adds a second node to the same
                                // list.
                                if (!myNodesByTypeAndFeatureCode[GalnoVikResourceType.Employee].ContainsKey(empRow.Code))
                                    myNodesByTypeAndFeatureCode[GalnoVikResourceType.Employee].Add(empRow.Code, new List<TreeNode>());
                                TreeNode nodeChild = nodeParent.Nodes.Add(String.Format("{0} - {1}", empRow.Code, empRow.Name));
                                nodeChild.ImageIndex = imageIndexBase + 1;
                                nodeChild.Tag = empRow.Code;

                                // A resource starts checked when the Gantt currently shows it.
                                if (myGantt.Data.IsResourceVisible(GalnoVikResourceType.Employee, empRow.Code))
                                {
                                    nodeChild.Checked = true;
                                }
                                myNodesByTypeAndFeatureCode[GalnoVikResourceType.Employee][empRow.Code].Add(nodeChild);
                            }
                            break;
                        case GalnoVikResourceType.Tools:
                            BxPPSDataSet.ToolDataTable toolTable = myApplication.BLLModulesManager.GetBLLModule()
                                .ToolsQueryForFeature(myApplication.DBConnectionParams, featureRow.Code, false);
                            foreach (BxPPSDataSet.ToolRow toolRow in toolTable)
                            {
                                if (!myNodesByTypeAndFeatureCode[GalnoVikResourceType.Tools].ContainsKey(toolRow.Code))
                                    myNodesByTypeAndFeatureCode[GalnoVikResourceType.Tools].Add(toolRow.Code, new List<TreeNode>());
                                TreeNode nodeChild = nodeParent.Nodes.Add(String.Format("{0} - {1}", toolRow.Code, toolRow.Name));
                                nodeChild.ImageIndex = imageIndexBase + 1;
                                nodeChild.Tag = toolRow.Code;

                                if (myGantt.Data.IsResourceVisible(GalnoVikResourceType.Tools, toolRow.Code))
                                {
                                    nodeChild.Checked = true;
                                }
                                myNodesByTypeAndFeatureCode[GalnoVikResourceType.Tools][toolRow.Code].Add(nodeChild);
                            }
                            break;
                        case GalnoVikResourceType.WorkCenter:
                            BxPPSDataSet.WorkCenterDataTable wcTable = myApplication.BLLModulesManager.GetBLLModule()
                                .WorkCentersQueryForFeature(myApplication.DBConnectionParams, featureRow.Code, false);
                            foreach (BxPPSDataSet.WorkCenterRow wcRow in wcTable)
                            {
                                if (!myNodesByTypeAndFeatureCode[GalnoVikResourceType.WorkCenter].ContainsKey(wcRow.Code))
                                    myNodesByTypeAndFeatureCode[GalnoVikResourceType.WorkCenter].Add(wcRow.Code, new List<TreeNode>());

                                TreeNode nodeChild = nodeParent.Nodes.Add(String.Format("{0} - {1}", wcRow.Code, wcRow.Name));
                                nodeChild.ImageIndex = imageIndexBase + 1;
                                nodeChild.Tag = wcRow.Code;

                                if (myGantt.Data.Parameters.IsResourceVisible(GalnoVikResourceType.WorkCenter, wcRow.Code))
                                {
                                    nodeChild.Checked = true;
                                }

                                myNodesByTypeAndFeatureCode[GalnoVikResourceType.WorkCenter][wcRow.Code].Add(nodeChild);
                            }
                            break;
                    }
                }

                // With the leaves set, derives the feature and top node states: a parent is
                // checked when any child is checked.
                UpdateTreeCheckStates(tree);
            }
            finally
            {
                myIgnoreCheckedEvent = false;
            }
        }

        #endregion

        #region event handlers

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // All three lists are cleared first, so a type whose filter is disabled keeps no saved
            // list from an earlier run.
            myGantt.BxParentForm.SetFormPreferenceList(FILTER_WORKCENTERS, null);
            myGantt.BxParentForm.SetFormPreferenceList(FILTER_EMPLOYEES, null);
            myGantt.BxParentForm.SetFormPreferenceList(FILTER_TOOLS, null);

            if (ChkWorkCenters.Checked)
            {
                List<string> idList = new List<string>();

                foreach (string code in myNodesByTypeAndFeatureCode[GalnoVikResourceType.WorkCenter].Keys)
                {
                    // Any node of a code will do, since all nodes of one code share a state; if
                    // none is checked, an empty list is still saved and applied.
                    if (myNodesByTypeAndFeatureCode[GalnoVikResourceType.WorkCenter][code][0].Checked)
                    {
                        idList.Add(code);
                    }
                }

                myGantt.BxParentForm.SetFormPreferenceList(FILTER_WORKCENTERS, idList);

                myGantt.Data.Parameters.SetFiltersForResourceType(GalnoVikResourceType.WorkCenter, idList);
            }
            else
                myGantt.Data.Parameters.ResetFiltersForResourceType(GalnoVikResourceType.WorkCenter);

            if (ChkEmployees.Checked)
            {
                List<string> idList = new List<string>();

                foreach (string code in myNodesByTypeAndFeatureCode[GalnoVikResourceType.Employee].Keys)
                {
                    if (myNodesByTypeAndFeatureCode[GalnoVikResourceType.Employee][code][0].Checked)
                    {
                        idList.Add(code);
                    }
                }

                myGantt.BxParentForm.SetFormPreferenceList(FILTER_EMPLOYEES, idList);

                myGantt.Data.Parameters.SetFiltersForResourceType(GalnoVikResourceType.Employee, idList);
            }
            else
                myGantt.Data.Parameters.ResetFiltersForResourceType(GalnoVikResourceType.Employee);

            if (ChkTools.Checked)
            {
                List<string> idList = new List<string>();

                foreach (string code in myNodesByTypeAndFeatureCode[GalnoVikResourceType.Tools].Keys)
                {
                    if (myNodesByTypeAndFeatureCode[GalnoVikResourceType.Tools][code][0].Checked)
                    {
                        idList.Add(code);
                    }
                }

                myGantt.BxParentForm.SetFormPreferenceList(FILTER_TOOLS, idList);

                myGantt.Data.Parameters.SetFiltersForResourceType(GalnoVikResourceType.Tools, idList);
            }
            else
                myGantt.Data.Parameters.ResetFiltersForResourceType(GalnoVikResourceType.Tools);

            string newFilter = TxtProductionOrder.Text;
            // Highlights are reparsed only when the text changed, so an untouched field keeps the
            // existing list and refresh state.
            if (myFilterString != newFilter)
            {
                myGantt.Data.Parameters.HighlightedProductionOrderDocNums.Clear();
                // Parts that are not integers are skipped: "101, 20x, 205" gives 101 and 205,
                // since Int32.TryParse accepts the space left after each comma.
                string[] pos = newFilter.Split(',');
                foreach (string po in pos)
                {
                    int num;
                    if (Int32.TryParse(po, out num))
                    {
                        myGantt.Data.Parameters.HighlightedProductionOrderDocNums.Add(num);
                    }
                }
                myGantt.Data.Parameters.NeedRefresh = true;
            }
            // Written on every OK, whether or not the highlight text changed.
            myGantt.Data.Parameters.ProductionOrderAndResourceFilterBehavior
                = RbtUnion.Checked ? GalnoVikParameters.ProductionOrderAndResourceFilterBehaviors.Union : GalnoVikParameters.ProductionOrderAndResourceFilterBehaviors.Intersect;
        }

        private void ChkWorkCenters_CheckedChanged(object sender, EventArgs e)
        {
            // A tree is editable only while its filter type is enabled; its check states stay as
            // they are when disabled.
            TreeWorkCenters.Enabled = ChkWorkCenters.Checked;
        }

        private void ChkEmployees_CheckedChanged(object sender, EventArgs e)
        {
            TreeEmployees.Enabled = ChkEmployees.Checked;
        }

        private void ChkTools_CheckedChanged(object sender, EventArgs e)
        {
            TreeTools.Enabled = ChkTools.Checked;
        }

        #endregion

        #region publics

        /// <summary>
        /// Must run before the dialog is shown, since every other method depends on the fields set
        /// here.
        /// </summary>
        public void InitilizeForm(ValmeTor.ValmeTor app, GalnoVikContainer gantt)
        {
            myApplication = app;
            myGantt = gantt;

            if (!myGantt.Data.IsMultiDimensionalModel)
            {
                // The Employees and Tools trees are still built and filled even when their tabs
                // are removed.
                TabPages.TabPages.Remove(PageEmployees);
                TabPages.TabPages.Remove(PageTools);
            }

            // Runs after the tabs are adjusted and both fields are set.
            PouplateData();
        }

        #endregion

        #region tree utils

        /// <summary>
        /// Walks the tree post-order: each child that has children is first recomputed from them,
        /// then the parent's result is the OR of its children's states. Leaves and childless
        /// feature nodes keep their own state. Example: a feature with A checked and B unchecked
        /// becomes checked, and so does the top node.
        /// </summary>
        private bool UpdateNodeCheckStates(TreeNode parentNode)
        {
            bool useState = false;

            foreach (TreeNode childNode in parentNode.Nodes)
            {
                if (childNode.Nodes.Count > 0)
                {
                    childNode.Checked = UpdateNodeCheckStates(childNode);
                }
                useState |= childNode.Checked;
            }

            return useState;
        }

        private void UpdateTreeCheckStates(TreeView tree)
        {
            // Assumes the tree's first root is the top node that PopulateTree adds.
            tree.Nodes[0].Checked = UpdateNodeCheckStates(tree.Nodes[0]);
        }

        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (!myIgnoreCheckedEvent)
            {
                // Set before the changes below, because each Checked assignment raises AfterCheck
                // again on the same tree.
                myIgnoreCheckedEvent = true;
                try
                {
                    DoRecursiveCheckChangeIfNeeded(e.Node);
                    UpdateTreeCheckStates(sender as TreeView);
                }
                finally
                {
                    myIgnoreCheckedEvent = false;
                }
            }
        }

        /// <summary>
        /// Top and feature nodes (levels 0 and 1) copy their state down to every child and recurse.
        /// A resource node (level 2) instead copies its state to every node with the same code,
        /// including those under other features. Checking the top node therefore checks every
        /// feature and resource node.
        /// </summary>
        private void DoRecursiveCheckChangeIfNeeded(TreeNode parentNode)
        {
            if (parentNode.Level < 2)
            {
                foreach (TreeNode childNode in parentNode.Nodes)
                {
                    childNode.Checked = parentNode.Checked;
                    DoRecursiveCheckChangeIfNeeded(childNode);
                }
            }
            else
            {
                // The resource type comes from the tag PopulateTree put on the first root node.
                GalnoVikResourceType resourceType = (GalnoVikResourceType) parentNode.TreeView.Nodes[0].Tag;

                foreach (TreeNode childNode in myNodesByTypeAndFeatureCode[resourceType][parentNode.Tag.ToString()])
                {
                    childNode.Checked = parentNode.Checked;
                }
            }
        }

        #endregion

        private void TxtProductionOrder_TextChanged(object sender, EventArgs e)
        {
            // The union or intersect choice only applies when production orders are entered, so
            // the group is disabled while the text is empty.
            BoxBehavior.Enabled = !BxCoreUtility.IsEmpty(TxtProductionOrder.Text);
        }
    }
}
