/*
 * Checks TreeNode: adding a child returns the new node with its parent set, and the enumeration
 * order follows the traversal type and direction.
 */
using System.Collections.Generic;
using ValmeTor.BusinessServiceFramework;
using Xunit;

namespace BxLibCore.Tests
{
    public class TreeNodeTests
    {
        private static List<string> Walk(TreeNode<string> root, TreeTraversalType type, TreeTraversalDirection direction)
        {
            List<string> values = new List<string>();
            IEnumerator<TreeNode<string>> e = root.GetEnumerator(type, direction);
            while (e.MoveNext()) values.Add(e.Current.Value);
            return values;
        }

        [Fact]
        public void ChildrenAddSetsParentAndWalksFollowTypeAndDirection()
        {
            TreeNode<string> root = new TreeNode<string>("r");
            TreeNode<string> a = root.Children.Add("a");
            a.Children.Add("a1");
            root.Children.Add("b");

            Assert.Same(root, a.Parent);
            // Breadth-first top-down goes level by level: r, then a and b, then a1.
            Assert.Equal(new[] { "r", "a", "b", "a1" }, Walk(root, TreeTraversalType.BreadthFirst, TreeTraversalDirection.TopDown));
            // Depth-first bottom-up gives each child before its parent: a1 comes before a, and r
            // comes last.
            Assert.Equal(new[] { "a1", "a", "b", "r" }, Walk(root, TreeTraversalType.DepthFirst, TreeTraversalDirection.BottomUp));
        }
    }
}
