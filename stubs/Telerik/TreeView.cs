// Stand-in for Telerik UI for WinForms (not served by any registry here): a tree view with
// three-state check boxes and bound mode, on the Windows Forms TreeView.
namespace Telerik.WinControls.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Telerik.WinControls.Data;
    using Telerik.WinControls.Enumerations;

    public class RadTreeViewCancelEventArgs : CancelEventArgs
    {
        public RadTreeViewCancelEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; private set; }
    }

    public class TreeNodeCheckedEventArgs : EventArgs
    {
        public TreeNodeCheckedEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; private set; }
    }

    /// <summary>The checked nodes of a tree, in depth-first order.</summary>
    public class CheckedTreeNodeCollection : List<RadTreeNode> { }

    public class RadTreeNodeCollection : IEnumerable<RadTreeNode>
    {
        private readonly TreeNodeCollection inner;

        internal RadTreeNodeCollection(TreeNodeCollection inner) { this.inner = inner; }

        public int Count { get { return inner.Count; } }
        public RadTreeNode this[int index] { get { return (RadTreeNode)inner[index]; } }
        public void Add(RadTreeNode node) { inner.Add(node); }
        public void AddRange(RadTreeNode[] nodes) { inner.AddRange(nodes); }
        public void Clear() { inner.Clear(); }
        public void CopyTo(RadTreeNode[] array, int index) { inner.CopyTo(array, index); }

        public IEnumerator<RadTreeNode> GetEnumerator()
        {
            foreach (TreeNode node in inner) yield return (RadTreeNode)node;
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class RadTreeNode : TreeNode
    {
        private ToggleState checkState;
        private bool enabled = true;
        private object value;

        public RadTreeNode() { }
        public RadTreeNode(string text) : base(text) { Name = text; }

        public object Value
        {
            get { return value ?? Text; }
            set { this.value = value; }
        }

        public new RadTreeNodeCollection Nodes { get { return new RadTreeNodeCollection(base.Nodes); } }
        public new RadTreeNode Parent { get { return (RadTreeNode)base.Parent; } }
        public new RadTreeNode FirstNode { get { return (RadTreeNode)base.FirstNode; } }

        public bool Selected
        {
            get { return IsSelected; }
            set { if (value && TreeView != null) TreeView.SelectedNode = this; }
        }

        /// <summary>A disabled node can't be toggled by the user, only by code.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; ForeColor = value ? Color.Empty : SystemColors.GrayText; }
        }

        /// <summary>True when On; setting it to the value it already has changes nothing.</summary>
        public new bool Checked
        {
            get { return checkState == ToggleState.On; }
            set { if (value != Checked) CheckState = value ? ToggleState.On : ToggleState.Off; }
        }

        /// <summary>
        /// On or Off is passed to every node below; each node above becomes On when all its
        /// children are On, Off when all are Off, else Indeterminate.
        /// </summary>
        public ToggleState CheckState
        {
            get { return checkState; }
            set
            {
                // Each change spreads down to the children and up through the ancestors in this
                // stub, while Telerik's RadTreeView does this only when its TriStateMode is set.
                List<RadTreeNode> changed = new List<RadTreeNode>();
                Apply(value, changed);
                if (value != ToggleState.Indeterminate)
                    foreach (RadTreeNode child in Nodes) child.SetSubtree(value, changed);
                for (RadTreeNode parent = Parent; parent != null; parent = parent.Parent)
                    parent.Apply(parent.StateOfChildren(), changed);
                RadTreeView tree = TreeView as RadTreeView;
                if (tree != null)
                    foreach (RadTreeNode node in changed) tree.OnNodeCheckedChanged(node);
            }
        }

        private void SetSubtree(ToggleState state, List<RadTreeNode> changed)
        {
            Apply(state, changed);
            foreach (RadTreeNode child in Nodes) child.SetSubtree(state, changed);
        }

        private ToggleState StateOfChildren()
        {
            bool allOn = true, allOff = true;
            foreach (RadTreeNode child in Nodes)
            {
                allOn &= child.checkState == ToggleState.On;
                allOff &= child.checkState == ToggleState.Off;
            }
            return allOn ? ToggleState.On : allOff ? ToggleState.Off : ToggleState.Indeterminate;
        }

        private void Apply(ToggleState state, List<RadTreeNode> changed)
        {
            if (state == checkState) return;
            checkState = state;
            changed.Add(this);
            RadTreeView tree = TreeView as RadTreeView;
            if (tree != null) tree.ShowState(this);
        }

        internal void ShowState()
        {
            base.Checked = checkState == ToggleState.On;
            BackColor = checkState == ToggleState.Indeterminate ? SystemColors.ControlLight : Color.Empty;
        }
    }

    public class RadTreeView : TreeView
    {
        private object dataSource;
        private bool showingState;

        /// <summary>
        /// Check boxes are on from construction in this stub, while Telerik's RadTreeView starts
        /// with CheckBoxes false.
        /// </summary>
        public RadTreeView() { CheckBoxes = true; }

        public event EventHandler<RadTreeViewCancelEventArgs> SelectedNodeChanging;
        public event EventHandler<TreeNodeCheckedEventArgs> NodeCheckedChanged;

        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public string ChildMember { get; set; }
        public string ParentMember { get; set; }

        /// <summary>A DataTable whose rows become the nodes; setting it replaces all nodes.</summary>
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                BeginUpdate();
                base.Nodes.Clear();
                // Only a DataTable can be bound in this stub, and any other non-null source fails
                // the cast, while Telerik's RadTreeView also binds lists and other data sources.
                if (value != null)
                    foreach (RadTreeNode root in TreeBinder.Build((System.Data.DataTable)value, DisplayMember, ValueMember, ChildMember, ParentMember))
                        base.Nodes.Add(root);
                EndUpdate();
            }
        }

        public new RadTreeNodeCollection Nodes { get { return new RadTreeNodeCollection(base.Nodes); } }

        public new RadTreeNode SelectedNode
        {
            get { return (RadTreeNode)base.SelectedNode; }
            set { base.SelectedNode = value; }
        }

        public CheckedTreeNodeCollection CheckedNodes
        {
            get
            {
                CheckedTreeNodeCollection result = new CheckedTreeNodeCollection();
                foreach (RadTreeNode node in All(Nodes))
                    if (node.CheckState == ToggleState.On) result.Add(node);
                return result;
            }
        }

        /// <summary>The first node of the whole tree with this text, or null.</summary>
        public RadTreeNode Find(string text)
        {
            foreach (RadTreeNode node in All(Nodes))
                if (node.Text == text) return node;
            return null;
        }

        /// <summary>The first node below node (the whole tree when node is null) with this Name, or null.</summary>
        public RadTreeNode GetNodeByName(string name, RadTreeNode node)
        {
            foreach (RadTreeNode found in All(node == null ? Nodes : node.Nodes))
                if (found.Name == name) return found;
            return null;
        }

        private static IEnumerable<RadTreeNode> All(RadTreeNodeCollection nodes)
        {
            foreach (RadTreeNode node in nodes)
            {
                yield return node;
                foreach (RadTreeNode below in All(node.Nodes)) yield return below;
            }
        }

        internal void ShowState(RadTreeNode node)
        {
            showingState = true;
            try { node.ShowState(); }
            finally { showingState = false; }
        }

        internal void OnNodeCheckedChanged(RadTreeNode node)
        {
            if (NodeCheckedChanged != null) NodeCheckedChanged(this, new TreeNodeCheckedEventArgs(node));
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            RadTreeViewCancelEventArgs args = new RadTreeViewCancelEventArgs((RadTreeNode)e.Node);
            if (!e.Cancel && SelectedNodeChanging != null) SelectedNodeChanging(this, args);
            e.Cancel |= args.Cancel;
        }

        /// <summary>
        /// A user's click on a check box selects the node first, then toggles it: On becomes
        /// Off, Off and Indeterminate become On.
        /// </summary>
        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            if (showingState) return;
            e.Cancel = true;
            RadTreeNode node = (RadTreeNode)e.Node;
            if (!node.Enabled) return;
            SelectedNode = node;
            node.CheckState = node.CheckState == ToggleState.On ? ToggleState.Off : ToggleState.On;
        }
    }
}

namespace Telerik.WinControls.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Telerik.WinControls.UI;

    /// <summary>
    /// Bound mode: a row whose parent is DBNull is a root, every other row a child of the row
    /// whose id equals its parent id.
    /// </summary>
    public static class TreeBinder
    {
        public static List<RadTreeNode> Build(DataTable table, string display, string value, string child, string parent)
        {
            List<RadTreeNode> roots = new List<RadTreeNode>();
            Dictionary<object, RadTreeNode> byId = new Dictionary<object, RadTreeNode>();
            List<RadTreeNode> nodes = new List<RadTreeNode>();
            foreach (DataRow row in table.Rows)
            {
                RadTreeNode node = new RadTreeNode(Convert.ToString(row[display]));
                node.Value = row[value];
                nodes.Add(node);
                if (!byId.ContainsKey(row[child])) byId.Add(row[child], node);
            }
            for (int i = 0; i < nodes.Count; i++)
            {
                object parentId = table.Rows[i][parent];
                RadTreeNode parentNode;
                if (parentId is DBNull) roots.Add(nodes[i]);
                else if (byId.TryGetValue(parentId, out parentNode)) parentNode.Nodes.Add(nodes[i]);
            }
            return roots;
        }
    }
}
