/*
 * Orders string-identified nodes so that each node is handed out before the nodes it depends on.
 * Nodes live in a dictionary keyed by identifier, and each edge from a parent to a dependency adds
 * one to the dependency's ParentCount. StartWalk copies those counts into TmpParentCount and fills
 * the walk list. Each GetNextNodeID call then takes a node whose working count is zero and lowers
 * the counts of its dependencies. StartWalk must run before GetNextNodeID, because the walk list
 * starts out null.
 */
using System;
using System.Collections.Generic;
using BxDALInterfaces;
using BxLibCore;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    public class DependencyGraph
    {
        #region internal classes
        public class Node
        {
            public string Identifier;
            /// <summary>
            /// ParentCount is the number of nodes that list this one in DependsOnNodes.
            /// TmpParentCount is the copy that a walk counts down, so a walk leaves ParentCount
            /// unchanged.
            /// </summary>
            public int ParentCount = 0;
            public int TmpParentCount = 0;
            public List<Node> DependsOnNodes = new List<Node>();

            public Node(string id)
            {
                Identifier = id;
            }
        }
        #endregion internal classes

        // members
        private List<Node> myNodesToWalk = null;
        private BxDictionary<string, Node> myNodesByIdentifier = new BxDictionary<string, Node>(BxCoreUtility.DictionaryEqualityComparer);

        // functions
        public bool Contains(string id)
        {
            return NodeExists(id);
        }

        public bool NodeExists(string id)
        {
            return GetNode(id) != null;
        }

        public Node AddNode(string id)
        {
            return AddNode(new Node(id));
        }

        public Node AddNode(Node node)
        {
            // A duplicate identifier throws instead of replacing the stored node.
            if (NodeExists(node.Identifier))
                throw new Exception(BxPPSLocalization.L.NodeWithSameIdentifierAlreadyExists);
            myNodesByIdentifier.Add(node.Identifier, node);
            return node;
        }

        public Node GetNode(string id)
        {
            Node result;
            myNodesByIdentifier.TryGetValue(id, out result);
            return result;
        }

        protected bool DoesNodeDependOnInner(Node node, string idToFind)
        {
            // Depth-first search through dependencies at every depth. For example, with A→B→C,
            // searching A for "C" fails on B, recurses into B and finds C.
            foreach (Node curNode in node.DependsOnNodes)
            {
                if (curNode.Identifier == idToFind)
                    return true;

                if (DoesNodeDependOnInner(curNode, idToFind))
                    return true;                
            }
            return false;
        }

        public bool DoesNodeDependOn(string parentID, string dependID)
        {
            var p = GetNode(parentID);
            var i = GetNode(dependID);
            // An unknown identifier on either side gives false rather than throwing.
            if (p == null || i == null)
                return false;

            return DoesNodeDependOnInner(p, dependID);            
        }

        public void AddNodeDependency(string parentID, string dependsOnID)
        {
            AddNodeDependency(parentID, dependsOnID, true); 
        }

        public void AddNodeDependency(string parentID, string dependsOnID, bool createChildIfNeeded)
        {
            Node par = GetNode(parentID);
            Node dep = GetNode(dependsOnID);

            // A missing dependency node is created only when createChildIfNeeded is set and the
            // parent exists; a missing parent makes the call do nothing.
            if (dep == null && createChildIfNeeded && par != null)
                dep = AddNode(dependsOnID);

            if (par != null && dep != null)
            {
                // The Contains check keeps a repeated edge from raising ParentCount twice.
                if (!par.DependsOnNodes.Contains(dep))
                {
                    par.DependsOnNodes.Add(dep);
                    dep.ParentCount++;
                }
            }
        }

        public void StartWalk()
        {
            // Each StartWalk rebuilds the list and resets the counts, so the graph can be walked
            // again.
            myNodesToWalk = new List<Node>(myNodesByIdentifier.Values);
            foreach (Node node in myNodesToWalk)
                node.TmpParentCount = node.ParentCount;
        }

        public string GetNextNodeID()
        {
            // Example: A depends on B, so B.ParentCount is 1. The first call returns A and lowers
            // B to 0, the second returns B, and the third returns null. Nodes whose count never
            // reaches zero, such as two nodes that depend on each other, are never returned.
            foreach (Node node in myNodesToWalk)
            {
                if (node.TmpParentCount == 0)
                {
                    foreach (Node dep in node.DependsOnNodes)
                    {
                        dep.TmpParentCount--;
                    }
                    // Removing inside the foreach is safe here only because the method returns
                    // immediately afterwards, before the enumeration moves on.
                    myNodesToWalk.Remove(node);
                    return node.Identifier;
                }
            }

            return null;
        }
    }

}
