/*
 * Reads every product-tree line once, when the object is constructed, and indexes the rows two
 * ways: a flat list of parent-child pairs for reverse lookup, and one family per parent holding
 * its children. The query sorts by father and then by child number, so each family's Children list
 * is in child-number order. All lookups use this in-memory snapshot; the database is not read
 * again.
 */
using System.Collections.Generic;
using System.Data;

using BxLib;
using BxLibCore;

using BxPPSDataSets;

namespace ValmeTor.BusinessServiceFramework
{
    public class BxPPSBSBoMTrees
    {
        public class ParentChild
        {
            public string Parent;
            public string Child;
            public ParentChild(string p, string c) { Parent = p; Child = c; }
        }

        /// <summary>
        /// Parent-child pairs, one per row and in load order; GetBoMFamiliesForChild scans this
        /// list linearly.
        /// </summary>
        List<ParentChild> myTable = new List<ParentChild>();

        private const string COL_Father = "Father";
        private const string COL_ChildNum = "ChildNum";
        private const string COL_Code = "Code";
        private BxDictionary<string, BxPPSBSBoMFamily> myAllBoMs = new BxDictionary<string, BxPPSBSBoMFamily>();

        public BxPPSBSBoMTrees(BxIDIApplication app)
        {
            BxSQLRecordset iCmd = new BxSQLRecordset(app, "select " + COL_Father + ", " + COL_ChildNum + ", " + COL_Code + " from " + BxCoreUtility.TableName(BxPPSDataSet.Me.ProductTrees_Lines) + " order by 1,2");
            while (!iCmd.EoF)
            {
                string parent = iCmd.GetFieldValue(COL_Father).ToString();
                string child = iCmd.GetFieldValue(COL_Code).ToString();
                Add(parent, child);
                // The first row for a parent creates its family, so the lookup on the next line
                // always finds it.
                if (!myAllBoMs.ContainsKey(parent)) myAllBoMs.Add(parent, new BxPPSBSBoMFamily(parent));
                GetBoMFamilyForParent(parent).AddChild(child);

                iCmd.MoveNext();
            }
            iCmd.Close();
        }

        public void Add(string parent, string child)
        {
            myTable.Add(new ParentChild(parent, child));
        }

        public BxPPSBSBoMFamily GetBoMFamilyForParent(string parent)
        {
            if (myAllBoMs.ContainsKey(parent)) return myAllBoMs[parent];
            else return null;
        }

        /// <summary>
        /// Returns null rather than an empty array when no pair has this child. A parent listed
        /// twice for the same child appears twice, and a pair added only through Add has no family,
        /// so its slot is null.
        /// </summary>
        public BxPPSBSBoMFamily[] GetBoMFamiliesForChild(string child)
        {
            List<string> lst = new List<string>();
            foreach (ParentChild pc in myTable)
            {
                if (pc.Child == child) lst.Add(pc.Parent);
            }
            if (lst.Count > 0)
            {
                BxPPSBSBoMFamily[] ret = new BxPPSBSBoMFamily[lst.Count];
                for (int i = 0; i < lst.Count; i++)
                {
                    ret[i] = GetBoMFamilyForParent(lst[i]);
                }
                return ret;
            }
            else return null;
        }
    }

    public class BxPPSBSBoMFamily
    {
        public string Parent;
        public List<string> Children = new List<string>();
        public BxPPSBSBoMFamily(string p) { Parent = p; }
        public void AddChild(string c) { Children.Add(c); }
    }
}
