// Stand-in for DevExpress.XtraTreeList (DevExpress WinForms tree list): a tree of nodes with column values and
// check boxes, shown through a WinForms TreeView; nodes announced with HasChildren are loaded on expanding.
namespace DevExpress.XtraTreeList
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using DevExpress.Utils;
	using DevExpress.XtraTreeList.Columns;
	using DevExpress.XtraTreeList.Nodes;
	using DevExpress.XtraTreeList.Nodes.Operations;

	/// <summary>
	/// Only stored in this stub, where they change nothing; in DevExpress these flags govern how
	/// nodes are edited, filtered and moved to other parents.
	/// </summary>
	public class TreeListOptionsBehavior
	{
		public bool AutoChangeParent { get; set; }
		public bool Editable { get; set; }
		public bool EnableFiltering { get; set; }
		public bool ImmediateEditor { get; set; }
	}

	/// <summary>
	/// Only stored in this stub, which shows no column or footer menus; DevExpress shows these
	/// menus when the flags are set.
	/// </summary>
	public class TreeListOptionsMenu
	{
		public bool EnableColumnMenu { get; set; }
		public bool EnableFooterMenu { get; set; }
	}

	public class TreeListOptionsSelection
	{
		public bool EnableAppearanceFocusedCell { get; set; }
		public bool MultiSelect { get; set; }
	}

	public class TreeListOptionsView
	{
		private readonly TreeList _treeList;

		internal TreeListOptionsView(TreeList treeList) {
			_treeList = treeList;
		}

		public bool ShowCheckBoxes {
			get { return _treeList.View.CheckBoxes; }
			set { _treeList.View.CheckBoxes = value; }
		}

		/// <summary>
		/// Only stored in this stub, which draws no indicator column; DevExpress draws one when
		/// this is true.
		/// </summary>
		public bool ShowIndicator { get; set; }
	}

	public class NodeEventArgs : EventArgs
	{
		public NodeEventArgs(TreeListNode node) {
			Node = node;
		}

		public TreeListNode Node { get; private set; }
	}

	public class BeforeExpandEventArgs : NodeEventArgs
	{
		public BeforeExpandEventArgs(TreeListNode node) : base(node) {
			CanExpand = true;
		}

		public bool CanExpand { get; set; }
	}

	public class CheckNodeEventArgs : NodeEventArgs
	{
		public CheckNodeEventArgs(TreeListNode node, CheckState prevState, CheckState state) : base(node) {
			PrevState = prevState;
			State = state;
			CanCheck = true;
		}

		public CheckState PrevState { get; private set; }
		public CheckState State { get; set; }
		public bool CanCheck { get; set; }
	}

	public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

	public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);

	/// <summary>
	/// Walks every node of a tree list, each parent before its children.
	/// </summary>
	public class TreeListNodesIterator
	{
		private readonly TreeList _treeList;

		internal TreeListNodesIterator(TreeList treeList) {
			_treeList = treeList;
		}

		public void DoOperation(TreeListOperation operation) {
			DoOperation(_treeList.Nodes, operation);
		}

		public void DoOperation(TreeListOperationDelegate operation) {
			DoOperation(new TreeListOperationDelegateWrapper(operation));
		}

		private static void DoOperation(TreeListNodes nodes, TreeListOperation operation) {
			foreach (TreeListNode node in nodes.ToArray()) {
				operation.Execute(node);
				if (operation.NeedsVisitChildren(node)) {
					DoOperation(node.Nodes, operation);
				}
			}
		}

		private class TreeListOperationDelegateWrapper : TreeListOperation
		{
			private readonly TreeListOperationDelegate _operation;

			public TreeListOperationDelegateWrapper(TreeListOperationDelegate operation) {
				_operation = operation;
			}

			public override void Execute(TreeListNode node) {
				_operation(node);
			}
		}
	}

	/// <summary>
	/// A tree whose nodes hold one value per column and a check state.
	/// </summary>
	public class TreeList : UserControl, ISupportInitialize
	{
		private readonly TreeView _view;
		private readonly TreeListNodes _nodes;
		private readonly TreeListColumnCollection _columns;
		private readonly TreeListNodesIterator _nodesIterator;
		private ImageCollection _selectImageList;
		private bool _updatingView;

		public TreeList() {
			_view = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
			_view.BeforeExpand += ViewBeforeExpand;
			_view.BeforeCheck += ViewBeforeCheck;
			_view.AfterSelect += (sender, e) => OnSelectionChanged(EventArgs.Empty);
			Controls.Add(_view);
			_nodes = new TreeListNodes(this, null);
			_columns = new TreeListColumnCollection(this);
			_nodesIterator = new TreeListNodesIterator(this);
			OptionsBehavior = new TreeListOptionsBehavior();
			OptionsMenu = new TreeListOptionsMenu();
			OptionsSelection = new TreeListOptionsSelection();
			OptionsView = new TreeListOptionsView(this);
		}

		internal TreeView View {
			get { return _view; }
		}

		public TreeListNodes Nodes {
			get { return _nodes; }
		}

		public TreeListColumnCollection Columns {
			get { return _columns; }
		}

		public TreeListNodesIterator NodesIterator {
			get { return _nodesIterator; }
		}

		public TreeListOptionsBehavior OptionsBehavior { get; private set; }
		public TreeListOptionsMenu OptionsMenu { get; private set; }
		public TreeListOptionsSelection OptionsSelection { get; private set; }
		public TreeListOptionsView OptionsView { get; private set; }

		/// <summary>
		/// This stub uses only an ImageCollection, so any other value leaves the view with no
		/// images; DevExpress also accepts a WinForms ImageList here.
		/// </summary>
		public object SelectImageList {
			get { return _selectImageList; }
			set {
				_selectImageList = value as ImageCollection;
				_view.ImageList = null;
				if (_selectImageList == null) {
					return;
				}
				var imageList = new ImageList();
				for (int i = 0; i < _selectImageList.Images.Count; i++) {
					imageList.Images.Add(_selectImageList.Images[i] ?? new Bitmap(16, 16));
				}
				_view.ImageList = imageList;
			}
		}

		/// <summary>
		/// The selected nodes.
		/// </summary>
		public List<TreeListNode> Selection {
			// This stub gives at most the one node selected in the view, whatever MultiSelect
			// says; DevExpress can hold several selected nodes.
			get {
				var selection = new List<TreeListNode>();
				if (_view.SelectedNode != null && _view.SelectedNode.Tag is TreeListNode) {
					selection.Add((TreeListNode)_view.SelectedNode.Tag);
				}
				return selection;
			}
		}

		public event BeforeExpandEventHandler BeforeExpand;

		public event CheckNodeEventHandler BeforeCheckNode;

		public event EventHandler SelectionChanged;

		/// <summary>
		/// Adds a node holding the data under the parent, or at the root when the parent is null.
		/// </summary>
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) {
			var node = new TreeListNode(this);
			var values = nodeData as object[];
			if (values != null) {
				for (int i = 0; i < values.Length; i++) {
					node.SetValue(i, values[i]);
				}
			}
			if (parentNode == null) {
				_nodes.Add(node);
			} else {
				parentNode.Nodes.Add(node);
			}
			return node;
		}

		public void DeleteSelectedNodes() {
			foreach (TreeListNode node in Selection) {
				node.Owner.Remove(node);
			}
			OnSelectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Raises BeforeExpand as expanding the node in the view would.
		/// </summary>
		internal bool RaiseBeforeExpand(TreeListNode node) {
			var args = new BeforeExpandEventArgs(node);
			if (BeforeExpand != null) {
				BeforeExpand(this, args);
			}
			return args.CanExpand;
		}

		protected virtual void OnSelectionChanged(EventArgs e) {
			if (SelectionChanged != null) {
				SelectionChanged(this, e);
			}
		}

		/// <summary>
		/// This stub joins the visible columns' values into one line of text, while DevExpress
		/// draws each column in its own cell.
		/// </summary>
		internal string GetDisplayText(TreeListNode node) {
			var texts = new List<string>();
			foreach (TreeListColumn column in _columns.VisibleColumns) {
				object value = node.GetValue(column.AbsoluteIndex);
				if (value != null && value.ToString().Length > 0) {
					texts.Add(value.ToString());
				}
			}
			return string.Join(" | ", texts);
		}

		internal void UpdateViewNode(TreeListNode node) {
			if (_updatingView) {
				return;
			}
			_updatingView = true;
			try {
				TreeNode viewNode = node.ViewNode;
				viewNode.Text = GetDisplayText(node);
				viewNode.ImageIndex = node.ImageIndex;
				viewNode.SelectedImageIndex = node.SelectImageIndex;
				// A WinForms TreeView check box has two states, so this stub shows Indeterminate
				// as unchecked; DevExpress draws it as a third state.
				viewNode.Checked = node.CheckState == CheckState.Checked;
				bool needsPlaceholder = node.HasChildren && node.Nodes.Count == 0;
				TreeNode placeholder = null;
				foreach (TreeNode child in viewNode.Nodes) {
					if (child.Tag == null) {
						placeholder = child;
					}
				}
				if (needsPlaceholder && placeholder == null) {
					viewNode.Nodes.Add(new TreeNode(string.Empty));
				} else if (!needsPlaceholder && placeholder != null) {
					viewNode.Nodes.Remove(placeholder);
				}
				if (node.Expanded && !viewNode.IsExpanded) {
					viewNode.Expand();
				} else if (!node.Expanded && viewNode.IsExpanded) {
					viewNode.Collapse();
				}
			} finally {
				_updatingView = false;
			}
		}

		private void ViewBeforeExpand(object sender, TreeViewCancelEventArgs e) {
			var node = e.Node.Tag as TreeListNode;
			if (node == null || _updatingView) {
				return;
			}
			if (!RaiseBeforeExpand(node)) {
				e.Cancel = true;
				return;
			}
			node.SetExpandedFromView(true);
		}

		private void ViewBeforeCheck(object sender, TreeViewCancelEventArgs e) {
			var node = e.Node.Tag as TreeListNode;
			if (node == null || _updatingView) {
				return;
			}
			CheckState newState = e.Node.Checked ? CheckState.Unchecked : CheckState.Checked;
			var args = new CheckNodeEventArgs(node, node.CheckState, newState);
			if (BeforeCheckNode != null) {
				BeforeCheckNode(this, args);
			}
			if (!args.CanCheck) {
				e.Cancel = true;
				return;
			}
			node.SetCheckStateFromView(args.State);
		}

		/// <summary>
		/// Empty in this stub, so changes made between BeginInit and EndInit reach the view at
		/// once; DevExpress holds these updates until EndInit.
		/// </summary>
		public void BeginInit() {
		}

		public void EndInit() {
		}
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;

	/// <summary>
	/// The child nodes of a node, or the root nodes of a tree list.
	/// </summary>
	public class TreeListNodes : IEnumerable
	{
		private readonly List<TreeListNode> _nodes = new List<TreeListNode>();
		private readonly TreeList _treeList;
		private readonly TreeListNode _parentNode;

		internal TreeListNodes(TreeList treeList, TreeListNode parentNode) {
			_treeList = treeList;
			_parentNode = parentNode;
		}

		public int Count {
			get { return _nodes.Count; }
		}

		public TreeListNode this[int index] {
			get { return _nodes[index]; }
		}

		public TreeListNode ParentNode {
			get { return _parentNode; }
		}

		internal TreeNodeCollection ViewNodes {
			get { return _parentNode == null ? _treeList.View.Nodes : _parentNode.ViewNode.Nodes; }
		}

		internal void Add(TreeListNode node) {
			node.Owner = this;
			_nodes.Add(node);
			ViewNodes.Add(node.ViewNode);
			if (_parentNode != null) {
				_treeList.UpdateViewNode(_parentNode);
			}
		}

		public void Remove(TreeListNode node) {
			if (!_nodes.Remove(node)) {
				return;
			}
			node.ViewNode.Remove();
		}

		internal TreeListNode[] ToArray() {
			return _nodes.ToArray();
		}

		public IEnumerator GetEnumerator() {
			return _nodes.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// A node of a tree list: its column values, check state, data tag and children.
	/// </summary>
	public class TreeListNode
	{
		private readonly TreeList _treeList;
		private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
		private readonly TreeListNodes _nodes;
		private readonly TreeNode _viewNode;
		private CheckState _checkState = CheckState.Unchecked;
		private bool _hasChildren;
		private bool _expanded;
		private int _imageIndex = -1;
		private int _selectImageIndex = -1;

		internal TreeListNode(TreeList treeList) {
			_treeList = treeList;
			_viewNode = new TreeNode { Tag = this };
			_nodes = new TreeListNodes(treeList, this);
		}

		internal TreeNode ViewNode {
			get { return _viewNode; }
		}

		internal TreeListNodes Owner { get; set; }

		public TreeList TreeList {
			get { return _treeList; }
		}

		public TreeListNodes Nodes {
			get { return _nodes; }
		}

		public TreeListNode ParentNode {
			get { return Owner == null ? null : Owner.ParentNode; }
		}

		public object Tag { get; set; }

		public CheckState CheckState {
			get { return _checkState; }
			set {
				_checkState = value;
				_treeList.UpdateViewNode(this);
			}
		}

		public bool Checked {
			get { return _checkState == CheckState.Checked; }
			set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		}

		/// <summary>
		/// Shows an expand button before any child is loaded.
		/// </summary>
		public bool HasChildren {
			get { return _hasChildren || _nodes.Count > 0; }
			set {
				_hasChildren = value;
				_treeList.UpdateViewNode(this);
			}
		}

		/// <summary>
		/// Expanding a node with no loaded children raises the tree list's BeforeExpand first.
		/// </summary>
		public bool Expanded {
			get { return _expanded; }
			set {
				// When set from code, this stub raises BeforeExpand only for a node marked
				// HasChildren that has no loaded children; DevExpress raises it for every
				// expansion.
				if (value && !_expanded && _nodes.Count == 0 && _hasChildren && !_treeList.RaiseBeforeExpand(this)) {
					return;
				}
				_expanded = value;
				_treeList.UpdateViewNode(this);
			}
		}

		public int ImageIndex {
			get { return _imageIndex; }
			set {
				_imageIndex = value;
				_treeList.UpdateViewNode(this);
			}
		}

		public int SelectImageIndex {
			get { return _selectImageIndex; }
			set {
				_selectImageIndex = value;
				_treeList.UpdateViewNode(this);
			}
		}

		public object GetValue(int columnIndex) {
			object value;
			return _values.TryGetValue(columnIndex, out value) ? value : null;
		}

		public void SetValue(int columnIndex, object value) {
			_values[columnIndex] = value;
			_treeList.UpdateViewNode(this);
		}

		/// <summary>
		/// True when the given node is this node's parent, grandparent or further up.
		/// </summary>
		public bool HasAsParent(TreeListNode node) {
			for (TreeListNode parent = ParentNode; parent != null; parent = parent.ParentNode) {
				if (parent == node) {
					return true;
				}
			}
			return false;
		}

		internal void SetExpandedFromView(bool expanded) {
			_expanded = expanded;
			_treeList.UpdateViewNode(this);
		}

		internal void SetCheckStateFromView(CheckState state) {
			_checkState = state;
		}
	}
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
	using DevExpress.XtraTreeList.Nodes;

	/// <summary>
	/// An action run on every node by <see cref="TreeListNodesIterator"/>.
	/// </summary>
	public abstract class TreeListOperation
	{
		public abstract void Execute(TreeListNode node);

		public virtual bool NeedsVisitChildren(TreeListNode node) {
			return true;
		}
	}

	public delegate void TreeListOperationDelegate(TreeListNode node);
}

namespace DevExpress.XtraTreeList.Columns
{
	using System.Collections.Generic;
	using DevExpress.XtraTreeList.Data;

	public class TreeListOptionsColumn
	{
		public bool AllowEdit { get; set; }
		public bool ReadOnly { get; set; }
	}

	/// <summary>
	/// A tree list column; nodes keep its value at <see cref="AbsoluteIndex"/>.
	/// </summary>
	public class TreeListColumn
	{
		public TreeListColumn() {
			OptionsColumn = new TreeListOptionsColumn();
			AbsoluteIndex = -1;
			VisibleIndex = -1;
		}

		public string Caption { get; set; }
		public string FieldName { get; set; }
		public string Name { get; set; }
		public int MinWidth { get; set; }
		public int Width { get; set; }
		public bool Visible { get; set; }
		public int VisibleIndex { get; set; }
		public UnboundColumnType UnboundType { get; set; }
		public TreeListOptionsColumn OptionsColumn { get; private set; }
		public int AbsoluteIndex { get; internal set; }
	}

	/// <summary>
	/// The columns of a tree list, found by field name.
	/// </summary>
	public class TreeListColumnCollection : List<TreeListColumn>
	{
		private readonly TreeList _treeList;

		internal TreeListColumnCollection(TreeList treeList) {
			_treeList = treeList;
		}

		public TreeListColumn this[string fieldName] {
			get { return Find(column => column.FieldName == fieldName); }
		}

		internal IEnumerable<TreeListColumn> VisibleColumns {
			get {
				List<TreeListColumn> columns = FindAll(column => column.Visible);
				columns.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));
				return columns;
			}
		}

		public new void AddRange(IEnumerable<TreeListColumn> columns) {
			foreach (TreeListColumn column in columns) {
				column.AbsoluteIndex = Count;
				Add(column);
			}
		}
	}
}

namespace DevExpress.XtraTreeList.Data
{
	/// <summary>
	/// The value type of an unbound column.
	/// </summary>
	public enum UnboundColumnType
	{
		Bound,
		Integer,
		Decimal,
		DateTime,
		String,
		Boolean,
		Object
	}
}

namespace DevExpress.XtraTreeList.StyleFormatConditions
{
	/// <summary>
	/// A conditional appearance rule of a tree list (named by the tools' usings only).
	/// </summary>
	public class StyleFormatCondition
	{
	}
}
