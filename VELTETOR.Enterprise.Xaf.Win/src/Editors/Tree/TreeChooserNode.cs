/*
 * Holds one node of the chooser tree, with its loading flags and its links to a parent and to
 * children. SetParent is the way to move a node, because it keeps Parent and the parent's Children
 * dictionary, keyed by Guid, consistent with each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Tree
{
    public class TreeChooserNode
    {
        public Guid Guid { get; set; }

        public Guid? ParentGuid { get; set; }

        public string HierarchicalGuid { get; set; }

        public string Name { get; set; }

        public bool IsValid { get; set; } = true;

        public int RootSortingIndex { get; set; }

        public bool HasChildren { get; set; }

        public bool ChildrenFullyLoaded { get; set; }

        public bool AllChildrenRecursiveFullyLoaded { get; set; }

        public bool IsPathToCurrentNode { get; set; }

        private readonly Dictionary<Guid, TreeChooserNode> children =
            new Dictionary<Guid, TreeChooserNode>(5);

        public Dictionary<Guid, TreeChooserNode> Children
        {
            get { return children; }
        }

        public TreeChooserNode Parent { get; private set; }

        /// <summary>
        /// Detaches the node from its old parent before attaching it to the new one, and passing
        /// null only detaches. An existing child with the same Guid under the new parent is
        /// replaced.
        /// </summary>
        public void SetParent(TreeChooserNode parent)
        {
            // remove node from parent's children
            if (Parent != null)
            {
                Parent.Children.Remove(this.Guid);
            }

            Parent = parent;

            if (parent != null)
            {
                parent.Children[this.Guid] = this;
            }
        }

        public bool IsVirtialRoot { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Object[] Fields { get; set; }
    }
}
