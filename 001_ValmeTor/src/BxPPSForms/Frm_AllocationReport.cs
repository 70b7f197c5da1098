/*
 * Builds a tree of MRP allocation log entries in a fixed dialog, showing either every production
 * order or only the one whose number is passed in (zero means all). The constructor's arguments
 * travel through instanceParam to PreInitialize. The constructor body relies on the tree that
 * InitializeComponent creates, and then calls LoadData. LoadData nests each entry under the
 * nearest earlier entry of the same order that has a lower log level, and marks errors on the
 * entry's node and its two nearest ancestors.
 */
using System;
using System.Collections.Generic;
using BxLib;
using BxLib.Extensions;
using BxLibCore;
using BxLibCore.Extensions;
using BxPPSLocalization;
using BxLibCore.Collections;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSDataSets;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// This form is for the displaying of the allocation calculation results
    /// </summary>
    public class Frm_AllocationReport : BxFormUI
    {
        #region Constants
        public const string FORM_TYPE_CODE = "BXPPSAlR";

        public const string UID_TreeView = "CLCR";

        private const string UID_ExpandButton = "EXPBTN";

        #endregion

        #region UI Items
        private BxTreeViewPane myTreeView;
        #endregion

        protected List<BxPPSMRPLogItem> myLogEntries;
        
        // producing document number to filter the log accordingly
        protected int myProdOrderDocNumber = 0;

        // Zero equals all levels
        protected int myDetailLevel = 1;

        #region Constructor
        public Frm_AllocationReport(BxApplication app, List<BxPPSMRPLogItem> logEntries, int prodOrderDocNumber)
            : base(app, BxFormBorderStyle.FixedDialog, FORM_TYPE_CODE, L.AllocationCalculationResults, 740, 520, instanceParam: new object[] { logEntries, prodOrderDocNumber })
        {
            myTreeView.RootNode.Text = L.AllocationResults;
            LoadData();
        }

        protected override void PreInitialize(object instanceParam)
        {
            // The array order matches the instanceParam built in the constructor: index 0 holds
            // the log list and index 1 holds the boxed order number.
            object[] myInstanceParam = instanceParam as object[];
            myLogEntries = myInstanceParam[0] as List<BxPPSMRPLogItem>;
            myProdOrderDocNumber = (int)myInstanceParam[1];
        }
        #endregion

        #region Initialization
        public override void InitializeComponent()
        {
            myTreeView = new BxTreeViewPane(App, this, new BxLayoutConditions(1, true, 1, false), UID_TreeView, SBOForm.ClientHeight - 10 - 26);
            AddButton(L.Close, OKButtonID);

            base.InitializeComponent();
        }
        #endregion

        #region Data Managment

        protected void LoadData()
        {
            int index = 0;
            int maxNodes = 100; //initial array length
            BxTreeViewPane_Node[] lastChildAtLevels = new BxTreeViewPane_Node[maxNodes];
            // Keyed by an entry's position in myLogEntries, so the backward scan below can turn a
            // found index into its node.
            BxDictionary<int, BxTreeViewPane_Node> childRegistry = new BxDictionary<int, BxTreeViewPane_Node>(); //helper to find the parent nodes

            foreach (var entry in myLogEntries)
            {
                //skip not selected production order entry
                if (myProdOrderDocNumber != 0 && entry.AllocationProdOrderNumber != myProdOrderDocNumber)
                {
                    // Index still advances for skipped entries, so it always equals the entry's
                    // position in myLogEntries.
                    index++;
                    continue;
                }

                BxTreeViewPane_Node parent = myTreeView.RootNode;

                // Scans backwards for the closest lower level within the same order. Example:
                // levels 0,1,2,1 give the fourth entry a scan past level 2 and level 1, stopping
                // at level 0, so it becomes a sibling of the second entry.
                for (int i = index - 1; i >= 0; i--)
                {
                    if (myLogEntries[i].AllocationProdOrderNumber != entry.AllocationProdOrderNumber)
                    {
                        break;
                    }

                    if (myLogEntries[i].AllocationLogLevel < entry.AllocationLogLevel)
                    {
                        // The entry at i has the same order number, so it passed the filter as
                        // well and is already registered.
                        parent = childRegistry[i];
                        break;
                    }
                }

                string text = "";

                //main production order (level 0)
                if (entry.AllocationLogLevel == 0)
                {
                    text = "#" + BxCoreUtility.IntToString(entry.AllocationProdOrderNumber) + " ";
                }

                //root operations (level 1)
                if (entry.AllocationLogLevel == 1 && entry.AllocationProdOrderLine != 0)
                {
                    // Level 1 entries get a line-number prefix only when the line is non-zero;
                    // otherwise the text stays empty.
                    text = BxCoreUtility.IntToString(entry.AllocationProdOrderLine) + ". ";
                }
                
                // The index string serves as the node key, and line breaks are flattened to spaces
                // so each entry stays on a single line.
                BxTreeViewPane_Node nd = parent.AddChild(index.ToString(), text + entry.Log.Replace("\r\n", " ").Replace("\n", " "));

                    if (entry.Type == BxPPSDataSet.VVMRPErrorEntryTypeEnum.BxMRPEntryTypeError)
                    {
                        // Error icons spread up at most two levels, to the parent and grandparent;
                        // higher ancestors keep their normal image.
                        string errorImage = "[IMGDIR]/operationerror.bmp";
                        nd.ImageOpen = nd.Image = errorImage;

                        if (parent != null)
                        {
                            parent.ImageOpen = parent.Image = errorImage;
                            if (parent.Parent != null)
                            {
                                parent.Parent.ImageOpen = parent.Parent.Image = errorImage;
                            }
                        }
                    }

                childRegistry.Add(index, nd);
                index++;

            }

            // The tree is rendered only once, after all of its nodes have been added.
            myTreeView.Render();
        }

        #endregion
    }
}
