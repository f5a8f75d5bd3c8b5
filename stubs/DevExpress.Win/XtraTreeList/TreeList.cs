// Stands in for DevExpress.XtraTreeList (a tree of nodes with columns), written from this project's callers: the tree
// keeps its nodes, columns, focus and selection and raises its events; no drawing engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class TreeList : Control, ISupportInitialize
    {
        object dataSource;
        TreeListNode focusedNode;

        public TreeList() { Nodes = new TreeListNodes(this, null); Columns = new TreeListColumnCollection(this); }
        public TreeListNodes Nodes { get; }
        public TreeListColumnCollection Columns { get; }
        /// <summary>
        /// Setting only stores the value and raises DataSourceChanged; no nodes are built from it,
        /// unlike DevExpress, which creates nodes from the bound data.
        /// </summary>
        public object DataSource { get => dataSource; set { dataSource = value; DataSourceChanged?.Invoke(this, EventArgs.Empty); } }
        public object StateImageList { get; set; }
        /// <summary>
        /// Nothing in this stub adds to it or raises SelectionChanged; in DevExpress, focusing or
        /// clicking a node selects it.
        /// </summary>
        public TreeListMultiSelection Selection { get; } = new TreeListMultiSelection();
        public DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();
        public DevExpress.XtraEditors.Customization.CustomizationFormBase CustomizationForm { get; private set; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();
        public TreeListOptionsFind OptionsFind { get; } = new TreeListOptionsFind();
        public TreeListOptionsPrint OptionsPrint { get; } = new TreeListOptionsPrint();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();

        public TreeListNode FocusedNode
        {
            get => focusedNode;
            set { if (focusedNode == value) return; var old = focusedNode; focusedNode = value; FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, value)); }
        }

        /// <summary>Adds a node holding the given cell values (and tag) under a parent node, or at the root.</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            var nodes = parentNode?.Nodes ?? Nodes;
            var node = new TreeListNode(this, parentNode) { Tag = tag, Data = nodeData };
            nodes.Add(node);
            return node;
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) => AppendNode(nodeData, parentNode, null);

        /// <summary>
        /// Ignores the point and reports the focused node with HitInfoType None and no column,
        /// unlike DevExpress, which finds the node, column and part under the point.
        /// </summary>
        public DevExpress.XtraTreeList.TreeListHitInfo CalcHitInfo(Point point) => new TreeListHitInfo { Node = FocusedNode };
        public void BeginUnboundLoad() { }
        public void EndUnboundLoad() { }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void ExportToText(Stream stream) => Export(stream, false);
        public void ExportToHtml(Stream stream) => Export(stream, true);
        /// <summary>
        /// Writes the same tab-separated text as ExportToText, not a PDF document.
        /// </summary>
        public void ExportToPdf(Stream stream) => Export(stream, false);

        void Export(Stream stream, bool html)
        {
            var writer = new StreamWriter(stream);
            void Write(TreeListNodes nodes, int level)
            {
                foreach (var node in nodes)
                {
                    var text = new string(' ', level * 2) + string.Join("\t", Columns.Select(c => node.GetValue(c)));
                    writer.WriteLine(html ? "<div>" + System.Net.WebUtility.HtmlEncode(text) + "</div>" : text);
                    Write(node.Nodes, level + 1);
                }
            }
            Write(Nodes, 0);
            writer.Flush();
        }

        internal bool RaiseBeforeCheckNode(TreeListNode node)
        {
            var args = new CheckNodeEventArgs(node);
            BeforeCheckNode?.Invoke(this, args);
            return args.CanCheck;
        }

        internal void RaiseAfterCheckNode(TreeListNode node) => AfterCheckNode?.Invoke(this, new NodeEventArgs(node));
        internal bool RaiseBeforeCollapse(TreeListNode node) { var args = new BeforeCollapseEventArgs(node); BeforeCollapse?.Invoke(this, args); return args.CanCollapse; }
        protected virtual void OnFilterEditorCreated(DevExpress.XtraEditors.FilterControlEventArgs e) => FilterEditorCreated?.Invoke(this, e);

        public void BeginInit() { }
        public void EndInit() { }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event CheckNodeEventHandler BeforeCheckNode;
        public event NodeEventHandler AfterCheckNode;
        public event BeforeCollapseEventHandler BeforeCollapse;
        /// <summary>
        /// Nothing in this stub raises this event or the four after it, since it does no drawing or
        /// editing; in DevExpress they fire as cells are drawn and as nodes are validated.
        /// </summary>
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event CustomDrawNodeButtonEventHandler CustomDrawNodeButton;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event CustomDrawNodeCheckBoxEventHandler CustomDrawNodeCheckBox;
        public event ValidateNodeEventHandler ValidateNode;
        public event EventHandler DataSourceChanged;
        public event EventHandler SelectionChanged;
        public event DevExpress.XtraEditors.FilterControlEventHandler FilterEditorCreated;
        /// <summary>
        /// Never raised here, since this stub shows no context menu.
        /// </summary>
        public event PopupMenuShowingEventHandler PopupMenuShowing;
    }

    public class TreeListMultiSelection : Collection<TreeListNode> { }

    public class TreeListHitInfo
    {
        public TreeListNode Node { get; set; }
        public TreeListColumn Column { get; set; }
        public HitInfoType HitInfoType { get; set; }
        public TreeListHitInfo HitTest => this;
    }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool AllowIndeterminateCheckState { get; set; }
        public bool AllowRecursiveNodeChecking { get; set; }
        public bool EnableFiltering { get; set; }
    }

    public class TreeListOptionsFilter
    {
        public bool AllowFilterEditor { get; set; } = true;
    }

    public class TreeListOptionsFind
    {
        public bool AllowFindPanel { get; set; }
    }

    public class TreeListOptionsPrint
    {
        public bool ShowPrintExportProgress { get; set; }
    }

    public class TreeListOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public TreeListMultiSelectMode MultiSelectMode { get; set; }
    }

    public class TreeListOptionsView
    {
        public bool ShowIndicator { get; set; } = true;
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowFirstLines { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public DefaultNodeCheckBoxStyle CheckBoxStyle { get; set; }
        public RowImagesShowMode RowImagesShowMode { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }

    public class CheckNodeEventArgs : NodeEventArgs
    {
        public CheckNodeEventArgs(TreeListNode node) : base(node) { }
        public bool CanCheck { get; set; } = true;
    }

    public class BeforeCollapseEventArgs : NodeEventArgs
    {
        public BeforeCollapseEventArgs(TreeListNode node) : base(node) { }
        public bool CanCollapse { get; set; } = true;
    }

    public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column) : base(node) { Column = column; }
        public TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class CustomDrawNodeButtonEventArgs : NodeEventArgs
    {
        public CustomDrawNodeButtonEventArgs(TreeListNode node) : base(node) { }
        public OpenCloseButtonInfoArgs Info { get; } = new OpenCloseButtonInfoArgs();
        public bool Handled { get; set; }
    }

    public class OpenCloseButtonInfoArgs : DevExpress.Utils.Drawing.ObjectInfoArgs
    {
        public bool Opened { get; set; }
    }

    public class CustomDrawNodeCellEventArgs : NodeEventArgs
    {
        public CustomDrawNodeCellEventArgs(TreeListNode node) : base(node) { }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class CustomDrawNodeCheckBoxEventArgs : NodeEventArgs
    {
        public CustomDrawNodeCheckBoxEventArgs(TreeListNode node) : base(node) { }
        public DevExpress.Utils.Drawing.ObjectInfoArgs ObjectArgs { get; } = new DevExpress.Utils.Drawing.ObjectInfoArgs();
    }

    public class ValidateNodeEventArgs : NodeEventArgs
    {
        public ValidateNodeEventArgs(TreeListNode node) : base(node) { }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public DevExpress.Utils.Menu.DXPopupMenu Menu { get; set; }
        public TreeListHitInfo HitInfo { get; set; }
        public bool Allow { get; set; } = true;
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
    public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);
    public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);
    public delegate void CustomDrawNodeButtonEventHandler(object sender, CustomDrawNodeButtonEventArgs e);
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
    public delegate void CustomDrawNodeCheckBoxEventHandler(object sender, CustomDrawNodeCheckBoxEventArgs e);
    public delegate void ValidateNodeEventHandler(object sender, ValidateNodeEventArgs e);
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public enum HitInfoType { None, Empty, Column, Row, Cell, SelectImage, StateImage, Button, NodeCheckBox, RowIndent, RowIndicator }
    public enum TreeListMultiSelectMode { RowSelect }
    public enum DrawFocusRectStyle { None, RowFullFocus }
    public enum RowImagesShowMode { Default, InCell }
    public enum DefaultNodeCheckBoxStyle { Default, Check }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn : Component
    {
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; }
        public int SortIndex { get; set; } = -1;
        public SortOrder SortOrder { get; set; }
        public int AbsoluteIndex { get; internal set; }
        public DevExpress.XtraEditors.Repository.RepositoryItem ColumnEdit { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
    }

    public class TreeListOptionsColumn
    {
        public bool AllowSort { get; set; } = true;
        public bool AllowEdit { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        readonly TreeList treeList;
        public TreeListColumnCollection(TreeList treeList) { this.treeList = treeList; }
        /// <summary>
        /// Only inserts renumber AbsoluteIndex; removing a column leaves the later columns with
        /// their old numbers, while DevExpress keeps the indexes consecutive.
        /// </summary>
        protected override void InsertItem(int index, TreeListColumn item) { base.InsertItem(index, item); for (int i = 0; i < Count; i++) this[i].AbsoluteIndex = i; }
        public TreeListColumn AddField(string fieldName) { var c = new TreeListColumn { FieldName = fieldName, Caption = fieldName }; Add(c); return c; }
        public TreeListColumn AddVisible(string fieldName) { var c = AddField(fieldName); c.Visible = true; c.VisibleIndex = this.Count(x => x.Visible) - 1; return c; }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        bool isChecked;
        public TreeListNode(TreeList treeList, TreeListNode parent) { TreeList = treeList; ParentNode = parent; Nodes = new TreeListNodes(treeList, this); }
        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        public TreeListNodes Nodes { get; }
        public object Tag { get; set; }
        internal object Data { get; set; }
        public bool Expanded { get; set; }
        public bool HasChildren { get; set; }
        public int StateImageIndex { get; set; } = -1;

        public bool Checked
        {
            get => isChecked;
            set
            {
                // AllowRecursiveNodeChecking and AllowIndeterminateCheckState are ignored here, so
                // checking a node never changes its children or its parent, unlike DevExpress with
                // recursive checking on.
                if (isChecked == value || TreeList?.RaiseBeforeCheckNode(this) == false) return;
                isChecked = value;
                TreeList?.RaiseAfterCheckNode(this);
            }
        }

        public void Expand(bool recursive) { Expanded = true; if (recursive) foreach (var n in Nodes) n.Expand(true); }
        public void Collapse(bool recursive) { if (TreeList?.RaiseBeforeCollapse(this) == false) return; Expanded = false; if (recursive) foreach (var n in Nodes) n.Collapse(true); }

        /// <summary>The node's value in a column: from the values it was appended with, by column position.</summary>
        public object GetValue(TreeListColumn column)
        {
            if (Data is object[] values) return column.AbsoluteIndex < values.Length ? values[column.AbsoluteIndex] : null;
            if (Data is IList list) return column.AbsoluteIndex < list.Count ? list[column.AbsoluteIndex] : null;
            return Data != null && column.FieldName != null ? TypeDescriptor.GetProperties(Data)[column.FieldName]?.GetValue(Data) : null;
        }
    }

    public class TreeListNodes : Collection<TreeListNode>
    {
        readonly TreeList treeList;
        readonly TreeListNode parent;
        public TreeListNodes(TreeList treeList, TreeListNode parent) { this.treeList = treeList; this.parent = parent; }
        public TreeListNode ParentNode => parent;
        public TreeList TreeList => treeList;
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);
    }

    public abstract class TreeListVisibleNodeOperation : TreeListOperation { }
}
