/*
 * Collects tree list nodes in visit order: Execute is called for each visible node the operation
 * walks, and Nodes returns the list. The list is never cleared, so reusing one instance appends to
 * earlier results.
 */
using System.Collections;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public class TreeListOperationAccumulateNode : TreeListVisibleNodeOperation
    {
        private ArrayList al = new ArrayList();

        public override void Execute(TreeListNode node)
        {
            al.Add(node);
        }

        public ArrayList Nodes
        {
            get
            {
                return al;
            }
        }
    }
}
