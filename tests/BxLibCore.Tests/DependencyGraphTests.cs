/*
 * Checks the walk order of DependencyGraph: a node is handed out only after every node that
 * depends on it, ids compare without regard to case, and nodes on a cycle are never handed out.
 */
using System;
using System.Collections.Generic;
using ValmeTor.BusinessServiceFramework.MRP;
using Xunit;

namespace BxLibCore.Tests
{
    public class DependencyGraphTests
    {
        private static List<string> Walk(DependencyGraph graph)
        {
            List<string> ids = new List<string>();
            graph.StartWalk();
            // StartWalk restarts the walk, and GetNextNodeID gives null once no node is left.
            for (string id = graph.GetNextNodeID(); id != null; id = graph.GetNextNodeID())
                ids.Add(id);
            return ids;
        }

        [Fact]
        public void WalkReturnsANodeOnlyAfterAllNodesDependingOnIt()
        {
            DependencyGraph graph = new DependencyGraph();
            graph.AddNode("C");
            graph.AddNode("A");
            graph.AddNodeDependency("A", "B");
            // B is never added with AddNode, yet it appears in the walk, so adding a dependency
            // adds a missing node.
            graph.AddNodeDependency("B", "C");

            Assert.Equal(new[] { "A", "B", "C" }, Walk(graph));
            Assert.True(graph.DoesNodeDependOn("A", "C"));
            Assert.True(graph.Contains("b"));
            Exception duplicate = Assert.Throws<Exception>(() => graph.AddNode("a"));
            Assert.Equal("A node with the same identifier already exists", duplicate.Message);
        }

        [Fact]
        public void NodesOnACycleAreNeverReturned()
        {
            DependencyGraph graph = new DependencyGraph();
            graph.AddNode("Top");
            graph.AddNode("X");
            graph.AddNodeDependency("Top", "X");
            graph.AddNodeDependency("X", "Y");
            graph.AddNodeDependency("Y", "X");

            Assert.Equal(new[] { "Top" }, Walk(graph));
        }
    }
}
