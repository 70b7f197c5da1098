using System.Collections.Generic;

namespace ValmeTor.BusinessServiceFramework
{
	/// <summary>
	/// A node of a tree of values. Its children are held in a TreeNodeList, whose Add sets the
	/// child's Parent; a value that is ITreeNodeAware is given its node when the node is made.
	/// </summary>
	public class TreeNode<T>
	{
		public T Value;
		public TreeNode<T> Parent;
		public TreeNodeList<T> Children;

		public TreeNode(T Value)
		{
			this.Value = Value;
			Children = new TreeNodeList<T>(this);
			ITreeNodeAware<T> aware = (object)Value as ITreeNodeAware<T>;
			if (aware != null)
				aware.Node = this;
		}

		/// <summary>
		/// Walks this node and all below it. DepthFirst goes down each branch before the next one,
		/// BreadthFirst level by level; TopDown returns a parent before its children, BottomUp
		/// after them (BreadthFirst BottomUp: deepest level first).
		/// </summary>
		public IEnumerator<TreeNode<T>> GetEnumerator(TreeTraversalType TraversalType, TreeTraversalDirection TraversalDirection)
		{
			List<TreeNode<T>> order = new List<TreeNode<T>>();
			if (TraversalType == TreeTraversalType.DepthFirst)
				AddDepthFirst(this, TraversalDirection, order);
			else
			{
				List<TreeNode<T>> level = new List<TreeNode<T>> { this };
				List<List<TreeNode<T>>> levels = new List<List<TreeNode<T>>>();
				while (level.Count > 0)
				{
					levels.Add(level);
					List<TreeNode<T>> next = new List<TreeNode<T>>();
					foreach (TreeNode<T> node in level)
						next.AddRange(node.Children);
					level = next;
				}
				if (TraversalDirection == TreeTraversalDirection.BottomUp)
					levels.Reverse();
				foreach (List<TreeNode<T>> l in levels)
					order.AddRange(l);
			}
			return order.GetEnumerator();
		}

		private static void AddDepthFirst(TreeNode<T> node, TreeTraversalDirection direction, List<TreeNode<T>> order)
		{
			if (direction == TreeTraversalDirection.TopDown)
				order.Add(node);
			foreach (TreeNode<T> child in node.Children)
				AddDepthFirst(child, direction, order);
			if (direction == TreeTraversalDirection.BottomUp)
				order.Add(node);
		}

		public override string ToString()
		{
			return "Value=" + Value + ", Children=" + Children.Count;
		}
	}
}
