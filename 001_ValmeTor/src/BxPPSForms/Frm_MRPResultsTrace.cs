/*
 * Shows, in a tree control, the chain of MRP resource-plan rows that trace back from the receipt
 * rows of one results-grid cell, and mirrors the tree's selection as highlights on the parent
 * results form. The constructor hands the cell data, parent form and statistics to PreInitialize
 * in an object array. After loading, the form sets up the tree and calls Show, which runs
 * DrawTree. DrawTree builds one dependency subtree per receipt row under a root with a null value,
 * then DrawTreeNode inserts them recursively and fills two maps between rows and tree item ids.
 * Those maps let selection changes and the Highlight All button pass rows back to the parent form,
 * which is told when this form closes.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using BxLib.UI;
using BxPPSLocalization;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxLibCore;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;
using BxLib;
using SAPbobsCOM;
using ValmeTor.BusinessServiceFramework.MRP;
using EXTREELib;
using MRPResourcePlanRow = BxPPSDataSets.BxPPSDataSet.MRPResourcePlanRow;


namespace ValmeTor.BxPPSForms
{
	public partial class Frm_MRPResultsTrace : BxFormUI
	{
		public new const string FORM_TYPE_CODE = "BXPPSMRP3";

		#region UI

		protected Tree myTree;
		protected ExTree myTreeActiveXItem;
		protected const string UID_HighlightAll = "HGLTH";

		public const string COLID_ITEMCODE = "Item Code";
		public const string COLID_TYPE = "Type";
		public const string COLID_DOCNUMBER = "DocNum";
		public const string COLID_DOCLINE = "DocLine";
		public const string COLID_DUEDATE = "Due";
		public const string COLID_QUANTITY = "Qty";
		public const string COLID_WAREHOUSE = "Whse";

		#endregion

		#region Data

		protected MRPResultsGridUIBase.CellUserData myCellData;
		protected MRPResultsGridUIBase myParentResultsForm;
		protected BxPPSMRPStatistics myMRPStatistics;
		/// <summary>
		/// Root of the built trace; its own value is null and each child is the subtree of one
		/// receipt row, so traversals must skip the root's null value.
		/// </summary>
		private TreeNode<MRPResourcePlanRow> myTraceTree;
		/// <summary>
		/// While set, Tree_SelectionChanged returns at once, so it cannot clear the highlights
		/// OnHighlightAll is building.
		/// </summary>
		protected bool myIsHighlightingInProgress = false;

		/// <summary>
		/// Both maps are replaced on every DrawTree. The forward map is written by indexer, so a
		/// row inserted twice keeps its last item id; the reverse map gets one entry per inserted
		/// item.
		/// </summary>
		private BxDictionary<MRPResourcePlanRow, int> myRPRowToTreeMap;
		private BxDictionary<int, MRPResourcePlanRow> myRPRowToTreeRevMap;

		#endregion

		#region PostInit

		/// <summary>
		/// The array order (cell data, parent form, statistics) must match the indices 0, 1 and 2
		/// that PreInitialize reads back.
		/// </summary>
		public Frm_MRPResultsTrace(BxApplication app, MRPResultsGridUIBase parentResultsForm, MRPResultsGridUIBase.CellUserData cellData, BxPPSMRPStatistics mrpStatistics)
			: base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, L.Trace, 600, 350, 1, null, new object[] { cellData, parentResultsForm, mrpStatistics })
		{ }

		public override void InitializeComponent()
		{
			//Create tree ActiveX object
			myTreeActiveXItem = new ExTree(App, this, new BxLayoutConditions(1, true, 5, false), "TXTREE", SBOForm.ClientHeight - 40);
			myTree = myTreeActiveXItem.Tree;

			//Buttons
			base.AddOKButton();
			base.AddButton(L.HighlightAll, UID_HighlightAll);

			base.InitializeComponent();
		}

		protected override void PreInitialize(object instanceParam)
		{
			base.PreInitialize(instanceParam);

			object[] instanceParamArray = (object[])instanceParam;
			myCellData = (MRPResultsGridUIBase.CellUserData)instanceParamArray[0];
			myParentResultsForm = (MRPResultsGridUIBase)instanceParamArray[1];
			myMRPStatistics = (BxPPSMRPStatistics)instanceParamArray[2];
		}

		public void DrawTreeNode(int parent, TreeNode<MRPResourcePlanRow> node)
		{
			// InsertItem returns the id of the new item, captioned with the row's resource code;
			// both maps record it so later selection events can be turned back into rows.
			int insertedControlId = myTree.Items.InsertItem(parent, node, node.Value.ResourceCode);
			myRPRowToTreeMap[node.Value] = insertedControlId;
			myRPRowToTreeRevMap.Add(insertedControlId, node.Value);

			// The whole tree node, not just its row, is stored as the cell data of the item-code
			// column.
			myTree.Items.set_CellData(insertedControlId, L.ItemCode, node);
			myTree.Items.set_CellCaption(insertedControlId, L.Qty, node.Value.DeltaQuantity.ToString());
			myTree.Items.set_CellCaption(insertedControlId, L.Type, node.Value.MRPResourceType.ToString());
			myTree.Items.set_CellCaption(insertedControlId, L.DueDate, node.Value.DueDate.ToShortDateString());

			myTree.Items.set_CellCaption(insertedControlId, L.DocNum, node.Value.DocNumber.ToString());
			myTree.Items.set_CellCaption(insertedControlId, L.DocLine, node.Value.DocLine.ToString());
			myTree.Items.set_CellCaption(insertedControlId, L.Whse, node.Value.WarehouseCode.ToString());

			// Only items with a nonzero id are expanded; 0 is also the parent value DrawTree
			// passes for top-level nodes.
			if (insertedControlId != 0)
				myTree.Items.set_ExpandItem(insertedControlId, true);

			// Depth-first recursion: each child is inserted under the id just returned, so the
			// control's nesting matches the dependency tree.
			foreach (TreeNode<MRPResourcePlanRow> child in node.Children)
				DrawTreeNode(insertedControlId, child);
		}

		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);

			if (!eventData.BeforeAction && eventData.ItemUID == UID_HighlightAll)
			{
				try
				{
					myIsHighlightingInProgress = true;
					OnHighlightAll();
				}
				finally
				{
					this.myIsHighlightingInProgress = false;
				}
			}
		}

		private void OnHighlightAll()
		{
			// Breadth-first from the top, so the root with its null value comes first and is
			// skipped by the check below.
			IEnumerator<TreeNode<MRPResourcePlanRow>> e = myTraceTree.GetEnumerator(TreeTraversalType.BreadthFirst, TreeTraversalDirection.TopDown);

			myParentResultsForm.ClearHighlights();

			while (e.MoveNext())
			{
				if (e.Current.Value != null)
				{
					myParentResultsForm.FocusOnItem(e.Current.Value, true);
					// The lookup expects every non-root row to have been recorded by DrawTreeNode
					// during the last DrawTree.
					myTree.Items.set_SelectItem(myRPRowToTreeMap[e.Current.Value], true);
				}
			}
		}

		private void Tree_SelectionChanged()
		{
			if (myIsHighlightingInProgress)
				return;

			// Highlights are rebuilt from scratch: cleared, then set again for every currently
			// selected item.
			myParentResultsForm.ClearHighlights();

			for (int i = 0; i < myTree.Items.SelectCount; ++i)
			{
				int selectedControlId = myTree.Items.get_SelectedItem(i);
				// Ids with no row in the reverse map are ignored rather than raising a lookup
				// error.
				if (myRPRowToTreeRevMap.ContainsKey(selectedControlId))
				{
					myParentResultsForm.FocusOnItem(myRPRowToTreeRevMap[selectedControlId], true);
				}
			}
		}

		public void DrawTree(MRPResultsGridUIBase.CellUserData cellData)
		{
			// Old items are removed before the maps are replaced, so no stale item id survives a
			// redraw.
			myTree.Items.RemoveAllItems();

			//Build the tree
			BxPPSBSMRP mrpBS = ((ValmeTor)App).ServiceManager.OpenBxPPSBSMRP();
			myRPRowToTreeMap = new BxDictionary<MRPResourcePlanRow, int>();
			myRPRowToTreeRevMap = new BxDictionary<int, MRPResourcePlanRow>();
			myTraceTree = new TreeNode<MRPResourcePlanRow>(null);

			foreach (MRPResourcePlanRow initialReceiptRow in cellData.Period.ReceiptDataRows)
			{
				// One subtree per receipt row of the cell's period; with no receipt rows the tree
				// stays empty.
				TreeNode<MRPResourcePlanRow> subtree = mrpBS.RP_BuildDependencyTree(initialReceiptRow, myMRPStatistics.ResPlanDataTable);
				myTraceTree.Children.Add(subtree);
			}

			// Top-level subtrees are inserted with parent id 0.
			foreach (TreeNode<MRPResourcePlanRow> node in myTraceTree.Children)
				DrawTreeNode(0, node);

			//Column widths
			myTree.Columns[BxPPSLocalization.L.ItemCode].Width = 200;
			myTree.Columns[BxPPSLocalization.L.Type].Width = 120;
			myTree.Columns[BxPPSLocalization.L.DueDate].Width = 70;
			myTree.Columns[BxPPSLocalization.L.DocNum].Width = 50;
			myTree.Columns[BxPPSLocalization.L.DocLine].Width = 40;
			myTree.Columns[BxPPSLocalization.L.Qty].Width = 40;
		}

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			// The tree is set up before Show draws into it.
			SetupTree();
			this.Show(this.myCellData);
		}

		public void Show(MRPResultsGridUIBase.CellUserData cdata)
		{
			// Show can be called again on an open form; it replaces the stored cell data and
			// redraws the whole tree.
			this.myCellData = cdata;
			DrawTree(this.myCellData);
		}

		public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// The parent is notified before the base close handling runs.
			myParentResultsForm.OnTraceFormClosed();
			base.FormEvent_FormClose(eventData, bubbleEvent);
		}

		#endregion

	}

}
