/*
 * Collects TreeList nodes around a given node: its ancestors by following ParentNode links, and
 * its descendants by recursing through Nodes.
 */
using DevExpress.XtraTreeList.Nodes;
using System.Collections.Generic;

namespace VELTETOR.Enterprise
{
    public static class TreeNodeExtension
    {
        /// <summary>
        /// Returns the nearest parent first and the root last, preceded by the start node when
        /// includeStartTreeNode is true; a null start node gives an empty list.
        /// </summary>
        public static List<TreeListNode> GetAllParents(this TreeListNode startTreeNode, bool includeStartTreeNode)
        {
            List<TreeListNode> treeListNodes = new List<TreeListNode>();
            TreeListNode currentNode = startTreeNode;
            if (includeStartTreeNode && startTreeNode != null)
            {
                treeListNodes.Add(startTreeNode);
            }
            while (currentNode != null && currentNode.ParentNode != null)
            {
                treeListNodes.Add(currentNode.ParentNode);
                currentNode = currentNode.ParentNode;
            }
            return treeListNodes;
        }

        /// <summary>
        /// Lists descendants depth-first in pre-order, each child followed by its own subtree; a
        /// leaf gives an empty list.
        /// </summary>
        public static List<TreeListNode> GetAllChildren(this TreeListNode treeNode)
        {
            List<TreeListNode> treeListNodes = new List<TreeListNode>();
            foreach (TreeListNode childNote in treeNode.Nodes)
            {
                treeListNodes.Add(childNote);
                treeListNodes.AddRange(childNote.GetAllChildren());
            }
            return treeListNodes;
        }
    }
}
