using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	/// <summary>The rest of the trace form: the tree's columns, which DrawTree and DrawTreeNode fill by caption.</summary>
	public partial class Frm_MRPResultsTrace
	{
		protected void SetupTree()
		{
			myTree.BeginUpdate();
			myTree.Columns.Clear();
			foreach (string caption in new string[] { L.ItemCode, L.Type, L.DueDate, L.DocNum, L.DocLine, L.Qty, L.Whse })
				myTree.Columns.Add(caption);
			myTree.EndUpdate();
		}
	}
}
