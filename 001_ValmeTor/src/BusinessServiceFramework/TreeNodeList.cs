/*
 * Child list of a tree node that sets each added node's Parent to the owning node.
 */
using System.Collections.Generic;

namespace ValmeTor.BusinessServiceFramework
{
	public class TreeNodeList<T> : List<TreeNode<T>>
	{
		public TreeNode<T> Parent;
		public TreeNodeList(TreeNode<T> Parent)
		{
			this.Parent = Parent;
		}

		/// <summary>
		/// Hides List.Add rather than overriding it; calls through a List reference skip the Parent
		/// assignment.
		/// </summary>
		public TreeNode<T> Add(TreeNode<T> Node)
		{
			base.Add(Node);
			Node.Parent = Parent;
			return Node;
		}
		public TreeNode<T> Add(T Value)
		{
			return Add(new TreeNode<T>(Value));
		}

		public override string ToString()
		{
			return "Count=" + this.Count;
		}
	}
}
