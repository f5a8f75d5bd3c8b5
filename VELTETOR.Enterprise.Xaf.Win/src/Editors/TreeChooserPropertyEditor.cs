/*
 * Shows a hierarchical property value as a lazily loaded tree in which only the path from the root
 * to the current node and that node's children are displayed, and lets the user navigate, focus,
 * select and (in multi-select mode) check nodes. ReadValueCore takes the ITreeDataSource from the
 * edited object, LoadRootPath or LoadNodeToExpand fills the shared `_dictionary`, `_visibleNodes`,
 * `_rootNode` and `_currentNode` state from database queries, and RedrawTree rebuilds the control
 * from that state. Rows are fetched through LoadDictionary, which projects only the needed columns
 * into TreeChooserNode objects. Setup must run before any loading, because every query path throws
 * when `_objectSpace` is null.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Editors.Tree;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using DevExpress.Data.Filtering;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using System.Windows.Forms;
using DevExpress.Data.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
namespace VELTETOR.Enterprise.Xaf.Win.Editors;

[PropertyEditor(typeof(ITreeDataSource), true)]
public class TreeChooserPropertyEditor : PropertyEditor, IComplexViewItem
{
	/// <summary>
	/// Static, so it applies to every instance of this editor. When true, a data source with no
	/// Record shows all top-level records under a virtual root, and the root node's button goes
	/// back to that list.
	/// </summary>
	public static bool RootListEnabled { get; set; } = true;

	public TreeChooserPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
	{
	}

	/// <summary>
	/// TryUpdateUnderlyingType runs before InitColumns because the columns come from
	/// `_treeConrfiguration`, which it resolves.
	/// </summary>
	protected override object CreateControlCore()
	{
		TreeList = new ElrivioTreeList
		{
			Dock = DockStyle.Fill,
			Size = new Size(100, 100)
		};

		TreeList.MouseClick += TreeList_MouseClick;
		TreeList.CustomDrawNodeButton += TreeList_CustomDrawNodeButton;
		TreeList.BeforeCollapse += TreeList_BeforeCollapse;
		TreeList.NodeCellStyle += TreeList_NodeCellStyle;
		TreeList.StyleChanged += TreeList_StyleChanged;
		TreeList.FocusedNodeChanged += TreeList_FocusedNodeChanged;
		TreeList.MouseDoubleClick += TreeList_MouseDoubleClick;
		TreeList.SelectionChanged += TreeList_SelectionChanged;
		TreeList.AfterCheckNode += TreeList_AfterCheckNode;
		TreeList.BeforeCheckNode += TreeList_BeforeCheckNode;
		TreeList.PopupMenuShowing += TreeList_PopupMenuShowing;

		TryUpdateUnderlyingType();
		TreeList.InitColumns(_treeConrfiguration);

		// State images are added in the order that UpdateStateIndex relies on: index 0 has
		// children, 1 has none, 2 and 3 are the same two states for invalid nodes.
		SvgImageCollection imageCollection = new SvgImageCollection();
		imageCollection.ImageSize = new Size(14, 14);
		ImageInfo imageInfo;

		imageInfo = ImageLoader.Instance.GetImageInfo("Tree_State_HasChildren");
		if (!imageInfo.IsEmpty)
		{
			imageCollection.Add(imageInfo.CreateSvgImage());
		}
		imageInfo = ImageLoader.Instance.GetImageInfo("Tree_State_NoChildren");
		if (!imageInfo.IsEmpty)
		{
			imageCollection.Add(imageInfo.CreateSvgImage());
		}

		imageInfo = ImageLoader.Instance.GetImageInfo("Tree_State_HasChildren_Unavailable");
		if (!imageInfo.IsEmpty)
		{
			imageCollection.Add(imageInfo.CreateSvgImage());
		}

		imageInfo = ImageLoader.Instance.GetImageInfo("Tree_State_NoChildren_Unavailable");
		if (!imageInfo.IsEmpty)
		{
			imageCollection.Add(imageInfo.CreateSvgImage());
		}

		TreeList.StateImageList = imageCollection;

		UpdateTreeBackColorBySkin(TreeList);
		return TreeList;
	}

	private void TreeList_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
	{
		if (e.Menu != null)
		{
			// For these hit kinds the default menu is emptied, so it stays empty outside
			// multi-select mode.
			if (e.HitInfo.HitTest.HitInfoType == HitInfoType.Column || e.HitInfo.HitTest.HitInfoType == HitInfoType.SelectImage ||
			   e.HitInfo.HitTest.HitInfoType == HitInfoType.Empty || e.HitInfo.HitTest.HitInfoType == HitInfoType.Row ||
			   e.HitInfo.HitTest.HitInfoType == HitInfoType.RowIndicator || e.HitInfo.HitTest.HitInfoType == HitInfoType.StateImage ||
			   e.HitInfo.HitTest.HitInfoType == HitInfoType.NodeCheckBox || e.HitInfo.HitTest.HitInfoType == HitInfoType.Cell ||
			   e.HitInfo.HitTest.HitInfoType == HitInfoType.RowIndent)
			{
				e.Menu.Items.Clear();
				if (DataSource?.TreeMode == TreeMode.MultiNodeSelect)
				{
					if (e.HitInfo.Node != null)
					{
						// Focusing the clicked node first updates FocusedNode through
						// TreeList_FocusedNodeChanged, so the Tag below refers to the node under
						// the cursor.
						TreeList.FocusedNode = e.HitInfo.Node;
					}

					var selectSubTreeItem = new DXMenuItem("Přidat včetně podřízených");
					selectSubTreeItem.ImageOptions.AssignSmallImage("Tree_Menu_CheckAll");
					selectSubTreeItem.Tag = FocusedNode;
					selectSubTreeItem.Click += SelectItem_Click;
					selectSubTreeItem.Enabled = e.HitInfo.Node != null;

					var unselectSubTreeItem = new DXMenuItem("Odebrat včetně podřízených");
					unselectSubTreeItem.ImageOptions.AssignSmallImage("Tree_Menu_UncheckAll");
					unselectSubTreeItem.Tag = FocusedNode;
					unselectSubTreeItem.Click += UnselectItem_Click;
					unselectSubTreeItem.Enabled = e.HitInfo.Node != null;

					e.Menu.Items.Add(selectSubTreeItem);
					e.Menu.Items.Add(unselectSubTreeItem);
				}
			}
		}
	}

	/// <summary>
	/// Visits the node and its loaded descendants breadth-first and removes each one from
	/// CheckedNodes. Descendants that were never loaded are not visited. The change event is raised
	/// once at the end, not once per node.
	/// </summary>
	private void UnselectItem_Click(object sender, EventArgs e)
	{
		var node = (sender as DXMenuItem).Tag as TreeChooserNode;
		var queue = new Queue<TreeChooserNode>(30);
		queue.Enqueue(node);
		while (queue.Count > 0)
		{
			var n = queue.Dequeue();
			CheckNode(n, false);

			if (n.Children.Count > 0)
			{

				foreach (var child in n.Children.Values)
				{
					queue.Enqueue(child);
				}
			}
		}
		TriggetCheckedNodesChangedEvent();
		RedrawTree();
	}

	private void SelectItem_Click(object sender, EventArgs e)
	{
		var node = (sender as DXMenuItem).Tag as TreeChooserNode;
		// The whole subtree is loaded first so that the breadth-first walk over the in-memory
		// Children reaches every descendant, not only the expanded ones. CheckNode skips invalid
		// nodes.
		LoadAllChildrenRecursive(node);
		var queue = new Queue<TreeChooserNode>(30);
		queue.Enqueue(node);
		while (queue.Count > 0)
		{
			var n = queue.Dequeue();
			CheckNode(n, true);

			if (n.Children.Count > 0)
			{

				foreach (var child in n.Children.Values)
				{
					queue.Enqueue(child);
				}
			}
		}
		TriggetCheckedNodesChangedEvent();
		RedrawTree();
	}

	public ElrivioTreeList TreeList { get; private set; }

	public ITreeDataSource DataSource { get; private set; }
	/// <summary>
	/// Compares by Guid, so assigning a different node instance for the same record raises no
	/// FocusedNodeChanged.
	/// </summary>
	public TreeChooserNode FocusedNode
	{
		get => _focusedNode;
		set
		{
			if (_focusedNode?.Guid != value?.Guid)
			{
				_focusedNode = value;
				FocusedNodeChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Every loaded node keyed by Guid, so each record is represented by one shared instance across
	/// path, expansion and recursive loads.
	/// </summary>
	private readonly Dictionary<Guid, TreeChooserNode> _dictionary = new(50);
	/// <summary>
	/// Guids of the nodes that RedrawTree appends; it is rebuilt on each navigation so that
	/// siblings off the current path are hidden.
	/// </summary>
	private readonly HashSet<Guid> _visibleNodes = new(50);

	private readonly CriteriaOperator _trueOperator = CriteriaOperator.Parse("True");

	private void TreeList_BeforeCheckNode(object sender, CheckNodeEventArgs e)
	{
		if (e.Node?.Tag is TreeChooserNode node)
		{
			// Invalid nodes cannot be checked through the control.
			e.CanCheck = node.IsValid;
		}
	}

	private void TreeList_AfterCheckNode(object sender, NodeEventArgs e)
	{
		if (e.Node?.Tag is TreeChooserNode node)
		{
			var isChecked = e.Node.Checked;
			CheckNode(node, isChecked);
			// When several rows are selected, checking one applies the same state to the rest.
			// Setting Checked on them can re-enter this handler, so
			// `_multiSelecteNodeCheckingCore` stops that nested call from spreading again. The
			// selection is copied with ToArray before the loop.
			if (!_multiSelecteNodeCheckingCore && TreeList.Selection.Count > 1)
			{
				try
				{
					_multiSelecteNodeCheckingCore = true;
					foreach (var otherNode in TreeList.Selection.Where(x => x != e.Node).ToArray()) // block naive endless loop
					{
						if (otherNode.Checked != isChecked)
						{
							otherNode.Checked = isChecked;
							if (otherNode.Tag is TreeChooserNode otherTreeNode)
							{
								CheckNode(otherTreeNode, isChecked);
							}
						}
					}
				}
				finally
				{
					_multiSelecteNodeCheckingCore = false;
				}
			}
			TriggetCheckedNodesChangedEvent();
		}
	}

	/// <summary>
	/// Suppressed while `_isLoading` is set, so RedrawTree can restore the check boxes without
	/// reporting a change.
	/// </summary>
	private void TriggetCheckedNodesChangedEvent()
	{
		if (!_isLoading)
		{
			CheckedNodesChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	private void CheckNode(TreeChooserNode node, bool value)
	{
		// Only valid nodes are kept in CheckedNodes; passing true for an invalid node removes it
		// instead.
		if (value && node.IsValid)
		{
			CheckedNodes[node.Guid] = node;
		}
		else
		{
			CheckedNodes.Remove(node.Guid);
		}
	}

	public List<TreeChooserNode> SelectedNodes { get; } = new(10);
	/// <summary>
	/// Rebuilds SelectedNodes from the control's selection, skipping rows whose Tag is not a
	/// TreeChooserNode, then raises SelectedNodesChanged even when the list is empty.
	/// </summary>
	private void TreeList_SelectionChanged(object sender, EventArgs e)
	{
		SelectedNodes.Clear();
		if (TreeList.Selection.Count > 0)
		{
			foreach (TreeListNode item in TreeList.Selection)
			{
				if (item.Tag is TreeChooserNode node)
				{
					SelectedNodes.Add(node);
				}
			}
		}
		SelectedNodesChanged?.Invoke(this, new EventArgs());
	}
	public Dictionary<Guid, TreeChooserNode> CheckedNodes { get; } = new(10);

	private void TreeList_MouseDoubleClick(object sender, MouseEventArgs e)
	{
		if (FocusedNode != null)
		{
			var hitInfo = TreeList.CalcHitInfo(e.Location);
			// Clicks on the expand button, images or the check box do not count as a double-click
			// on the node.
			if (hitInfo.Node?.Tag is TreeChooserNode &&
				hitInfo.HitInfoType != HitInfoType.Button &&
				hitInfo.HitInfoType != HitInfoType.SelectImage &&
				hitInfo.HitInfoType != HitInfoType.StateImage &&
				hitInfo.HitInfoType != HitInfoType.NodeCheckBox)
			{
				FocusedNodeMouseDoubleClick?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	private void TreeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
	{
		FocusedNode = e.Node?.Tag as TreeChooserNode;
	}

	private void TreeList_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
	{
		if (e.Node?.Tag is TreeChooserNode node)
		{
			if (node.IsPathToCurrentNode)
			{
				e.Appearance.FontStyleDelta |= FontStyle.Italic;
			}

			// Bold marks the data source's own record; italic marks ancestors on its path; grey
			// italic marks invalid nodes.
			if (node.Guid == DataSource?.Record?.Guid)
			{
				e.Appearance.FontStyleDelta |= FontStyle.Bold;
			}
			if (!node.IsValid)
			{
				e.Appearance.ForeColor = Color.DarkGray;
				e.Appearance.FontStyleDelta |= FontStyle.Italic;
			}
		}
	}

	private void TreeList_MouseClick(object sender, MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left)
		{
			var hitInfo = TreeList.CalcHitInfo(e.Location);
			if (hitInfo.Node?.Tag is TreeChooserNode node)
			{
				// The expand button drives navigation, because the control's own collapsing is
				// blocked. Clicks are ignored while a redraw is in progress.
				if (hitInfo.HitInfoType == HitInfoType.Button && !_isLoading)
				{
					if (node.Guid != _currentNode?.Guid)
					{
						// For a node that is not current: under a real parent, the node itself
						// becomes current and shows its children. Under the virtual root, the
						// choice is handed to TreeChooser.Record instead.
						if (node.Parent?.IsVirtialRoot != true)
						{
							LoadNodeToExpand(node);
							RedrawTree();
						}
						else
						{
							DataSource.TreeChooser.Record = _objectSpace.GetObjectByIdentifier(_underlyingType, node.Guid) as IHierarchySupported;
						}
					}
					else
					{
						// For the current node, the button moves one level up by making the parent
						// current. A top-level node under the virtual root is passed to
						// TreeChooser.Record.
						if (node.Parent != null)
						{
							if (!node.Parent.IsVirtialRoot)
							{
								LoadNodeToExpand(node.Parent);
								RedrawTree();
							}
							else
							{
								DataSource.TreeChooser.Record = _objectSpace.GetObjectByIdentifier(_underlyingType, node.Guid) as IHierarchySupported;
							}
						}
						else
						{
							if (node.Parent == null)
							{
								if (RootListEnabled)
								{
									DataSource.TreeChooser.Record = null;
								}
								else
								{
									// Toggles the root: if the root is the only visible node and
									// has children, its children are shown again; otherwise,
									// passing false leaves only the root visible.
									var keepChildrenVisibleAfterRootToggle = node.Children.Count > 0 && _visibleNodes.Count == 1 && _visibleNodes.ElementAt(0) == node.Guid;
									LoadNodeToExpand(node, keepChildrenVisibleAfterRootToggle);
									RedrawTree();
								}
							}
						}
					}
				}
			}
		}
	}

	private void TreeList_BeforeCollapse(object sender, BeforeCollapseEventArgs e)
	{
		// Collapsing is always refused; the visible part of the tree is controlled only by
		// `_visibleNodes` and rebuilt by RedrawTree.
		e.CanCollapse = false;
	}

	private void TreeList_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e)
	{
		if (e.Node?.Tag is TreeChooserNode node)
		{
			var drawing = e.Info;
			// Only the current node's button is drawn open, since that is the node whose children
			// are shown.
			drawing.Opened = node.Guid == _currentNode?.Guid;

			if (node.Parent == null)
			{
				// This is the state left by the root toggle at 363, where only the root is
				// visible.
				if (node.Guid == _currentNode?.Guid && node.Children.Count > 0 && _visibleNodes.Count == 1 && _visibleNodes.ElementAt(0) == node.Guid)
				{
					// the root node is expanded, but it is not toggled yet so draw its button as not opened
					e.Info.Opened = false;
				}
			}
		}
	}

	TreeChooserNode _rootNode;
	TreeChooserNode _currentNode;
	protected override void OnControlCreated()
	{
		base.OnControlCreated();
		ReadValue();
	}

	protected override object GetControlValueCore()
	{
		if (MemberInfo == null || CurrentObject == null)
		{
			return null;
		}
		return MemberInfo.GetValue(CurrentObject);
	}

	/// <summary>
	/// Unsubscribes from the previous data source before subscribing to the new one, so that a
	/// re-read does not leave duplicate or stale PropertyChanged handlers.
	/// </summary>
	protected override void ReadValueCore()
	{
		if (DataSource != null)
		{
			DataSource.PropertyChanged -= DataSource_PropertyChanged;
		}

		DataSource = GetControlValueCore() as ITreeDataSource;

		if (DataSource != null)
		{
			DataSource.PropertyChanged += DataSource_PropertyChanged;
		}
		LoadRootPath();
		RedrawTree();
	}

	private void DataSource_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// A new Record reloads the path from scratch. Loaded state, visible nodes and the root are
		// discarded by LoadRootPath.
		if (e.PropertyName == nameof(ITreeDataSource.Record))
		{
			LoadRootPath();
			RedrawTree();
		}
	}


	private void UpdateStateIndex(TreeListNode treeNode, TreeChooserNode assetNode)
	{
		// Example: a valid node with children gets 0, and an invalid leaf gets 3.
		var stateIndex = assetNode.HasChildren ? (assetNode.IsValid ? 0 : 2) : (assetNode.IsValid ? 1 : 3);
		treeNode.StateImageIndex = stateIndex;
	}

	private bool _isLoading;
	private XafTreeTypeConfiguration _treeConrfiguration;
	private Type _underlyingType;
	private TreeChooserNode _focusedNode;
	private bool _multiSelecteNodeCheckingCore;

	private void RedrawTree()
	{
		TreeListNode selectedTreeNode = null;
		try
		{
			// `_isLoading` stays set until EndUnboundLoad, so check events raised while rows are
			// rebuilt do not reach CheckedNodesChanged. The button click handler also ignores
			// clicks during this time.
			_isLoading = true;
			// Check state is held by Guid in CheckedNodes, outside the control, because all rows
			// are recreated on every redraw.
			HashSet<Guid> checkedGuids = new(CheckedNodes.Count);
			checkedGuids.AddRange(CheckedNodes.Values.Select(x => x.Guid));
			if (DataSource?.TreeMode == TreeMode.MultiNodeSelect)
			{
				TreeList.OptionsSelection.MultiSelect = true;
				TreeList.OptionsView.CheckBoxStyle = DefaultNodeCheckBoxStyle.Check;
			}
			else
			{
				TreeList.OptionsSelection.MultiSelect = false;
				TreeList.OptionsView.CheckBoxStyle = DefaultNodeCheckBoxStyle.Default;
			}
			TreeList.BeginUnboundLoad();
			TreeList.Nodes.Clear();
			// Passes whether the root is virtual, which is the case where LoadDictionary assigned
			// RootSortingIndex values.
			TreeList.SetSortingColumns(_rootNode?.IsVirtialRoot ?? false);
			if (_rootNode != null)
			{
				TreeListNode newNode = null;
				// A virtual root gets no row of its own. `newNode` stays null, so its children are
				// appended with a null parent and appear at the top level.
				if (!_rootNode.IsVirtialRoot)
				{
					newNode = TreeList.AppendNode(_rootNode.Fields, null, _rootNode);
					newNode.HasChildren = _rootNode.HasChildren;
					newNode.Expanded = true;
					UpdateStateIndex(newNode, _rootNode);
				}

				if (_rootNode.Children.Count > 0)
				{
					// Breadth-first walk that pairs each control row with its node. Only children
					// listed in `_visibleNodes` get rows, and only rows whose node has children
					// are queued.
					Queue<(TreeListNode ListNode, TreeChooserNode)> nodesQueue = new(10);
					nodesQueue.Enqueue((newNode, _rootNode));
					while (nodesQueue.Count > 0)
					{
						(var listNode, var node) = nodesQueue.Dequeue();

						if (node.Guid == _currentNode?.Guid)
						{
							selectedTreeNode = listNode;
						}

						if (listNode != null)
						{
							listNode.Checked = node.IsValid && checkedGuids.Contains(node.Guid);
						}
						foreach (var child in node.Children.Values)
						{
							if (_visibleNodes.Contains(child.Guid))
							{
								newNode = TreeList.AppendNode(child.Fields, listNode, child);
								newNode.HasChildren = child.HasChildren;
								newNode.Expanded = true;
								UpdateStateIndex(newNode, child);
								if (child.Guid == _currentNode?.Guid)
								{
									selectedTreeNode = newNode;
								}
								newNode.Checked = child.IsValid && checkedGuids.Contains(child.Guid);
								if (child.Children.Count > 0)
								{
									nodesQueue.Enqueue((newNode, child));
								}
							}
						}
					}
				}
			}
		}
		finally
		{
			TreeList.EndUnboundLoad();
			_isLoading = false;
		}

		// Focus is set after the `finally` block, so FocusedNodeChanged fires with `_isLoading`
		// cleared and the tree complete.
		if (selectedTreeNode != null)
		{
			TreeList.FocusedNode = selectedTreeNode;
		}
	}
	/// <summary>
	/// Splits a slash-separated path into Guids from the root downwards. For example, "A/B/C"
	/// yields [A, B, C], and a string without a slash yields a single Guid. Guid.Parse throws on
	/// any malformed segment.
	/// </summary>
	private static List<Guid> ParseHierarchicalGuid(string hierarchicalGuid)
	{
		bool hasNextGuid;
		int index = 0;
		var guids = new List<Guid>(3);
		do
		{
			hasNextGuid = false;
			int newIndex = hierarchicalGuid.IndexOf('/', index);
			if (newIndex < 0)
			{
				var guid = Guid.Parse(hierarchicalGuid[index..]);
				guids.Add(guid);
			}
			else if (newIndex > 0)
			{
				var guid = Guid.Parse(hierarchicalGuid[index..newIndex]);
				guids.Add(guid);
				index = newIndex + 1;
				hasNextGuid = true;
			}

		} while (hasNextGuid);

		return guids;
	}

	protected override void OnCurrentObjectChanged()
	{
		base.OnCurrentObjectChanged();
		TryUpdateUnderlyingType();
	}

	/// <summary>
	/// Does nothing while there is no current object. Otherwise it resolves the record type from
	/// the data source and requires a tree configuration for it, throwing if none is registered.
	/// </summary>
	private void TryUpdateUnderlyingType()
	{
		if (CurrentObject != null)
		{
			var treeDataSource = MemberInfo.GetValue(CurrentObject) as ITreeDataSource;
			_underlyingType = treeDataSource.GetUnderlyingType();
			_treeConrfiguration = _application.XafTreeConfiguration.FindTypeConfiguration(_underlyingType);
			if (_treeConrfiguration == null)
			{
				throw new InvalidOperationException($"XafTreeConfiguration for type '{_underlyingType.Name}' was not found! Register it in the WinApplcation override CreateXafTreeConfiguration!");
			}
		}
	}

	private IElrivioObjectSpace _objectSpace;
	private BaseWinApplication _application;
	/// <summary>
	/// Called by the framework for IComplexViewItem. It stores the object space used by every query
	/// here and requires it to implement IElrivioObjectSpace.
	/// </summary>
	public void Setup(IObjectSpace objectSpace, XafApplication application)
	{
		_objectSpace = ElrivioArgumentException.ThrowIfNotType<IElrivioObjectSpace>(objectSpace, nameof(objectSpace));
		_application = application.ToElrivioXafWinApplication();
	}



	/// <summary>
	/// Resets all loaded state and returns with an empty tree when there is no data source.
	/// </summary>
	private void LoadRootPath()
	{
		_dictionary.Clear();
		_visibleNodes.Clear();
		_rootNode = null;
		ElrivioInvalidOperationException.ThrowIfNull(_objectSpace, nameof(_objectSpace));
		if (DataSource == null)
		{
			return;
		}

		if (DataSource.Record != null)
		{
			TreeChooserNode lastNode = null;

			// For example, for a record whose path is "R/P/X", one query loads R, P and X plus all
			// direct children of X.
			var parsedHierarchicalGuids = ParseHierarchicalGuid(DataSource.Record.HierarchicalGuid);

			InOperator rangeCriteria = new(nameof(IGuidIdentifiedObject.Guid), parsedHierarchicalGuids); // Povinný prvek se vypisuje první, protože se načítají i všichni rodiče kvůli cestě. A pak se větve rozdělují na první úrovni. 
			BinaryOperator siblingCriteria = new(_treeConrfiguration.ParentPropertyName + ".Guid", DataSource.Record.Guid);
			var nodes = LoadDictionary(new GroupOperator(GroupOperatorType.Or, siblingCriteria, rangeCriteria));

			// Path nodes are chained in the parsed order, so the first Guid becomes `_rootNode`
			// and each next one a child of the previous. A path Guid missing from the result
			// throws.
			foreach (var guid in parsedHierarchicalGuids)
			{
				if (nodes.TryGetValue(guid, out TreeChooserNode node))
				{
					node.IsPathToCurrentNode = true;
					if (_rootNode == null)
					{
						_rootNode = node; // the root node should be the first.
					}
					if (lastNode != null)
					{
						node.SetParent(lastNode);
					}
					lastNode = node;
					_dictionary[node.Guid] = node;
					if (node.Guid == DataSource.Record.Guid)
					{
						_currentNode = node;
					}
					_visibleNodes.Add(node.Guid);
				}
				else
				{
					throw new InvalidOperationException($"{_underlyingType.Name} with Guid '{guid}' was not found in the database! Hierarhical guid of the current {_underlyingType.Name} to show: {DataSource.Record.HierarchicalGuid}");
				}
			}
			if (_currentNode != null)
			{
				// The current record's children were all fetched by the sibling criterion, so
				// expanding it later needs no query.
				_currentNode.ChildrenFullyLoaded = true;
			}

			// These are the current record's children. They hang under the last path node, which
			// is the record itself when the record's Guid ends its path.
			foreach (var node in nodes.Values.Where(x => x.ParentGuid == DataSource.Record.Guid))
			{
				node.IsPathToCurrentNode = false;
				node.SetParent(lastNode);
				_dictionary[node.Guid] = node;
				_visibleNodes.Add(node.Guid);
			}
		}
		else
		{
			// With no Record and RootListEnabled false, `_rootNode` stays null and the tree is
			// empty.
			if (RootListEnabled)
			{
				_currentNode = null;
				var siblingCriteria = CriteriaOperator.Parse(_treeConrfiguration.ParentPropertyName + " IS NULL");
				// At most 50,000 top-level records, ordered with parents first and then by name,
				// with RootSortingIndex assigned in that order.
				var nodes = LoadDictionary(siblingCriteria, 50_000, true);
				_rootNode = new TreeChooserNode()
				{
					IsVirtialRoot = true
				};
				foreach (var node in nodes.Values)
				{
					node.SetParent(_rootNode); // = newly created root node
					_dictionary[node.Guid] = node;
					_visibleNodes.Add(node.Guid);
				}
			}
		}
	}

	/// <summary>
	/// Makes `expandedNode` the current node. Only the chain from it up to the topmost ancestor
	/// and, when `expandChildren` is true, its direct children become visible. The topmost ancestor
	/// becomes `_rootNode`.
	/// </summary>
	private void LoadNodeToExpand(TreeChooserNode expandedNode, bool expandChildren = true)
	{
		// The dictionary instance wins over the passed one, so that Children and loaded flags
		// accumulate on a single object per Guid.
		if (!_dictionary.TryGetValue(expandedNode.Guid, out TreeChooserNode actualExpandedNode))
		{
			actualExpandedNode = expandedNode;
			_dictionary[expandedNode.Guid] = actualExpandedNode;
		}
		expandedNode = actualExpandedNode;
		ElrivioInvalidOperationException.ThrowIfNull(_objectSpace, nameof(_objectSpace));
		_visibleNodes.Clear();
		if (!expandedNode.ChildrenFullyLoaded)
		{
			CriteriaOperator parentCriteria = new BinaryOperator(_treeConrfiguration.ParentPropertyName + ".Guid", expandedNode.Guid);


			// Children already attached are excluded from the query. One child uses an inequality;
			// several use NOT IN. For example, children {A, B} give Parent.Guid = X AND NOT Guid
			// IN (A, B).
			if (expandedNode.Children.Count == 1)
			{
				CriteriaOperator excludeAlreadyLoadedNodesCriteria = new BinaryOperator(nameof(IGuidIdentifiedObject.Guid), expandedNode.Children.Keys.First(), BinaryOperatorType.NotEqual);
				parentCriteria &= excludeAlreadyLoadedNodesCriteria;
			}
			else if (expandedNode.Children.Count > 1)
			{
				CriteriaOperator excludeAlreadyLoadedNodesCriteria = new UnaryOperator(UnaryOperatorType.Not, new InOperator(nameof(IGuidIdentifiedObject.Guid), expandedNode.Children.Keys));
				parentCriteria &= excludeAlreadyLoadedNodesCriteria;
			}
			var newNodes = LoadDictionary(parentCriteria);

			foreach (var newNode in newNodes.Values)
			{
				if (!_dictionary.TryGetValue(newNode.Guid, out TreeChooserNode actualNewNode))
				{
					actualNewNode = newNode;
					_dictionary[newNode.Guid] = actualNewNode;
				}
				actualNewNode.IsPathToCurrentNode = false;
				actualNewNode.SetParent(expandedNode);
			}
			expandedNode.ChildrenFullyLoaded = true;
		}
		if (expandChildren)
		{
			foreach (var node in expandedNode.Children.Values)
			{
				_visibleNodes.Add(node.Guid);
			}
		}
		for (TreeChooserNode node = expandedNode; node != null; node = node.Parent)
		{
			_rootNode = node;
			_visibleNodes.Add(node.Guid);
		}
		_currentNode = expandedNode;
	}

	/// <summary>
	/// Loads every descendant of `assetNode` in one query, merges them into `_dictionary`, and
	/// marks them all as fully loaded.
	/// </summary>
	private void LoadAllChildrenRecursive(TreeChooserNode assetNode)
	{
		ElrivioInvalidOperationException.ThrowIfNull(_objectSpace, nameof(_objectSpace));
		if (!assetNode.AllChildrenRecursiveFullyLoaded)
		{
			CriteriaOperator filter = IHierarchySupportedExtension.CreateCriteriaToLoadAllChildren(assetNode.HierarchicalGuid);
			var newNodes = LoadDictionary(filter);

			foreach (var newNode in newNodes.Values)
			{
				if (!_dictionary.TryGetValue(newNode.Guid, out TreeChooserNode actualNewNode))
				{
					actualNewNode = newNode;
					_dictionary[newNode.Guid] = actualNewNode;
				}
				actualNewNode.ChildrenFullyLoaded = true;
				actualNewNode.AllChildrenRecursiveFullyLoaded = true;
			}

			// update temporary root node
			foreach (var node in _dictionary.Values)
			{
				if (node.ParentGuid != node.Parent?.Guid && !(node.ParentGuid == null && node.Parent?.IsVirtialRoot == true))
				{
					if (node.ParentGuid == null)
					{
						node.SetParent(null);
					}
					else
					{
						TreeChooserNode parentNode = _dictionary[node.ParentGuid.Value];
						node.SetParent(parentNode);
					}
				}
			}
			// End update root node
			assetNode.ChildrenFullyLoaded = true;
			assetNode.AllChildrenRecursiveFullyLoaded = true;
		}
	}

	/// <summary>
	/// Uses the grid skin's empty-area color, or Color.Empty when that color is empty. White is
	/// used only when the skin or that element is missing.
	/// </summary>
	private void UpdateTreeBackColorBySkin(TreeList treeList)
	{
		var skin = GridSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel);
		if (skin != null && skin[GridSkins.SkinGridEmptyArea] != null)
		{
			treeList.BackColor = !skin[GridSkins.SkinGridEmptyArea].Color.GetBackColor().IsEmpty ? skin[GridSkins.SkinGridEmptyArea].Color.GetBackColor() : Color.Empty;
		}
		else
		{
			treeList.BackColor = Color.White;
		}
	}

	private void TreeList_StyleChanged(object sender, EventArgs e)
	{
		UpdateTreeBackColorBySkin(TreeList);
	}


	/// <summary>
	/// Projects only the columns that LoadDictionary reads, plus the configured extra columns.
	/// IsValid is computed by the database from GetIsValidCriteria.
	/// </summary>
	private ElrivioXPView CreateXPView(CriteriaOperator criteria, bool useSortingByChildrenThenByName)
	{
		ElrivioInvalidOperationException.ThrowIfNull(_objectSpace, nameof(_objectSpace));
		ElrivioXPView xpView = new(_objectSpace, _underlyingType);

		xpView.AddProperty(nameof(IGuidIdentifiedObject.Guid), nameof(IGuidIdentifiedObject.Guid));
		xpView.AddProperty("ParentGuid", $"{_treeConrfiguration.ParentPropertyName}.{nameof(IGuidIdentifiedObject.Guid)}");
		xpView.AddProperty("HierarchicalGuid", "HierarchicalGuid");
		xpView.AddProperty("HasChildren", "HasChildren");
		xpView.AddProperty(nameof(TreeChooserNode.IsValid), GetIsValidCriteria());
		xpView.AddProperty(nameof(IHierarchySupported.Name), nameof(IHierarchySupported.Name));

		foreach (var additionalColumn in _treeConrfiguration.AdditionalColumns)
		{
			xpView.AddProperty(additionalColumn.Name, additionalColumn.Expression);
		}

		xpView.Criteria = criteria;
		if (useSortingByChildrenThenByName)
		{
			// Used only for the root list, where there is no loaded parent to give an order.
			xpView.Sorting = new SortingCollection(new SortProperty(nameof(TreeChooserNode.HasChildren), SortingDirection.Descending), new SortProperty(nameof(TreeChooserNode.Name), SortingDirection.Ascending));
		}
		return xpView;
	}

	private Dictionary<Guid, TreeChooserNode> LoadDictionary(CriteriaOperator criteria, int maxCount = 0, bool isRootList = false)
	{
		Dictionary<Guid, TreeChooserNode> nodeDictionary;
		using (ElrivioXPView xpView = CreateXPView(criteria, isRootList))
		{
			// A `maxCount` of 0 returns all matching rows.
			xpView.TopReturnedRecords = maxCount;
			if (xpView.Count != 0)
			{
				nodeDictionary = new Dictionary<Guid, TreeChooserNode>(xpView.Count);
				int rootSortingIndex = 0;
				foreach (ViewRecord viewRecord in xpView)
				{
					TreeChooserNode node = new()
					{Name = (string)viewRecord[nameof(IHierarchySupported.Name)],
					Guid = (Guid)viewRecord[nameof(IGuidIdentifiedObject.Guid)],
					ParentGuid = (Guid?)viewRecord["ParentGuid"],
					HierarchicalGuid = (string)viewRecord["HierarchicalGuid"],
					HasChildren = (bool)viewRecord["HasChildren"],
					IsValid = (bool)viewRecord[nameof(TreeChooserNode.IsValid)]
				};
					if (isRootList)
					{
						node.RootSortingIndex = rootSortingIndex++;
					}

					// Fields holds the row's cell values: RootSortingIndex, then Name, then the
					// extra columns in configured order. For example, two extra columns give an
					// array of four.
					if (_treeConrfiguration.AdditionalColumns.Count > 0)
					{
						node.Fields = new object[_treeConrfiguration.AdditionalColumns.Count + 2];
						node.Fields[0] = node.RootSortingIndex;
						node.Fields[1] = node.Name;
						for (int i = 0; i < _treeConrfiguration.AdditionalColumns.Count; i++)
						{
							var additionalColumn = _treeConrfiguration.AdditionalColumns[i];
							var additionalFIeldValue = viewRecord[additionalColumn.Name];
							node.Fields[i + 2] = additionalFIeldValue;
						}
					}
					else
					{
						node.Fields = new object[] { node.RootSortingIndex, node.Name };
					}
					nodeDictionary[node.Guid] = node;
				}


			}
			else
			{
				nodeDictionary = new Dictionary<Guid, TreeChooserNode>();
			}
		}

		return nodeDictionary;
	}

	/// <summary>
	/// Combines the data source's criteria, the static validity criteria and, for ISafeDeleting
	/// records, a not-deleted condition. None gives the constant True; one is used as is; more are
	/// joined with AND.
	/// </summary>
	private CriteriaOperator GetIsValidCriteria()
	{
		var criteriaOperators = new List<CriteriaOperator>(3);

		if (DataSource?.Criteria is not null)
		{
			criteriaOperators.Add(DataSource.Criteria);
		}

		if (DataSource?.TreeChooser?.StaticIsValidCriteria is not null)
		{
			criteriaOperators.Add(DataSource.TreeChooser.StaticIsValidCriteria);
		}

		var recordType = DataSource?.TreeChooser?.GetRecordType();
		if (recordType != null && typeof(ISafeDeleting).IsAssignableFrom(recordType))
		{
			criteriaOperators.Add(CriteriaOperator.Parse("DateSafelyDeleted IS NULL"));
		}

		return criteriaOperators.Count switch
		{
			0 => _trueOperator,
			1 => criteriaOperators[0],
			_ => CriteriaOperator.And(criteriaOperators),
		};
	}

	public event EventHandler FocusedNodeChanged;
	public event EventHandler FocusedNodeMouseDoubleClick;
	public event EventHandler CheckedNodesChanged;
	public event EventHandler SelectedNodesChanged;
}
