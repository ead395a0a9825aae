using System;
using System.Drawing;
using System.Windows.Forms;
using de.welvavia.config_lib;
using de.welvavia.config_net.data;
using de.welvavia.config_net.ui;
using de.welvavia.config_net.ui.dialog;

namespace de.welvavia.config_net
{
    /// <summary>
    /// Picks one object of the project. InitTree shows the objects of the given types as their
    /// tree handler arranges them (folders, rooms in floors, ...), with the filter "isChild" also
    /// their sub elements, and preselects the object with the given id. InitList is the fast select
    /// of FFastSelect: the objects of the types whose text contains the typed one. SetFilter keeps
    /// both to the objects that pass SelectionFilter; GetResult (SelectedObject) is the chosen one.
    /// </summary>
    public partial class FSelectObject : FFastSelect
    {
        private bool _TreeMode = false;
        private CMetaObject _Result = null;
        /// <summary>
        /// Kind of the tree being built, given to the folders.
        /// </summary>
        private int _BuildType = 0;

        public FSelectObject()
            : base()
        {
            InitializeComponent();
            tvObjects.ImageList = CUiTools.Icons;
            CTranslate.Lng.TranslateForm(this, "selectobject");
        }

        /// <summary>
        /// The chosen object, null until the dialog was closed with OK.
        /// </summary>
        public CMetaObject GetResult()
        {
            return (_TreeMode) ? _Result : Selected;
        }

        public CMetaObject SelectedObject
        {
            get { return GetResult(); }
        }

        /// <summary>
        /// Fast select: the list of FFastSelect, started with _start.
        /// </summary>
        public void InitList(string _start, int[] _types)
        {
            _TreeMode = false;
            Init(_start, _types);
        }

        public void InitTree(int _type, int _id)
        {
            InitTree(new int[] { _type }, _id);
        }

        public void InitTree(CObjectLink _link)
        {
            InitTree(_link.GetItemTypes(), _link.GetID());
        }

        /// <summary>
        /// One root per type, each with the tree its structure's handler builds. Branches without
        /// a selectable object are left out.
        /// </summary>
        public void InitTree(int[] _types, int _id)
        {
            _TreeMode = true;
            textBox1.Visible = false;
            lvItems.Visible = false;
            tvObjects.Visible = true;
            ClientSize = new Size(420, 400);

            tvObjects.BeginUpdate();
            try
            {
                tvObjects.Nodes.Clear();
                for (int i = 0; i < _types.Length; i++)
                {
                    AddRoot(_types[i]);
                }
                if (tvObjects.Nodes.Count == 1)
                {
                    tvObjects.Nodes[0].Expand();
                }
                if (_id > 0)
                {
                    SelectID(tvObjects.Nodes, _id);
                }
            }
            finally
            {
                tvObjects.EndUpdate();
            }
            ActiveControl = tvObjects;
        }

        public new void Clear()
        {
            base.Clear();
            tvObjects.Nodes.Clear();
            _Result = null;
        }

        private void AddRoot(int _type)
        {
            CStructureItem si = CHsProject.Project.TreeStructure.GetObject(_type);
            if (si == null)
            {
                return;
            }

            TreeNode root = tvObjects.Nodes.Add(si.ItemTitle);
            root.ImageKey = si.RootIconKey;
            root.SelectedImageKey = si.RootIconKey;
            root.Tag = new CTreeRoot(si);

            // The handler belongs to the structure and so is shared with the main tree; its events
            // are lent to this dialog only while the tree is built.
            CTreeViewHandler handler = si.TreeViewHandler;
            dOnAddObject oldAddObject = handler.EventAddObject;
            dOnAddFolder oldAddFolder = handler.EventAddFolder;
            _BuildType = _type;
            handler.EventAddObject = AddObject;
            handler.EventAddFolder = AddFolder;
            try
            {
                handler.CreateTree(root, CHsProject.Project.GetData(_type));
            }
            finally
            {
                handler.EventAddObject = oldAddObject;
                handler.EventAddFolder = oldAddFolder;
            }

            for (int i = root.Nodes.Count - 1; i >= 0; i--)
            {
                if (!Prune(root.Nodes[i]))
                {
                    root.Nodes.RemoveAt(i);
                }
            }

            if (tvObjects.TreeViewNodeSorter == null && si.MyTreeSorter != null)
            {
                tvObjects.TreeViewNodeSorter = si.MyTreeSorter;
            }
        }

        private TreeNode AddObject(CMetaObject _obj, TreeNode _parent)
        {
            TreeNode tn = AddNode(_obj, _parent);
            if (_filter.Contains("isChild"))
            {
                foreach (CMetaObject child in _obj.GetChilds())
                {
                    AddNode(child, tn);
                }
            }
            return tn;
        }

        private TreeNode AddNode(CMetaObject _obj, TreeNode _parent)
        {
            TreeNode tn = _parent.Nodes.Add(_obj.ToNodeString());
            tn.ImageKey = _obj.GetIconKey();
            tn.SelectedImageKey = tn.ImageKey;
            tn.Tag = _obj;
            if (!IsSelectable(tn))
            {
                tn.ForeColor = SystemColors.GrayText;
            }
            return tn;
        }

        /// <summary>
        /// The node's Name is the folder's text, the key the handlers find folders by.
        /// </summary>
        private CFolder AddFolder(TreeNode _parent, string _text, string _iconKey, string _preview)
        {
            TreeNode tn = _parent.Nodes.Add(_text, _text, _iconKey, _iconKey);
            CFolder folder = new CFolder(_BuildType, _text, tn);
            tn.Tag = folder;
            return folder;
        }

        private bool IsSelectable(TreeNode _tn)
        {
            return (_tn != null) && (_tn.Tag is CMetaObject) && (_tn.Tag as CMetaObject).SelectionFilter(_filter);
        }

        /// <summary>
        /// Removes the branches below _tn without a selectable object; true when _tn keeps one.
        /// </summary>
        private bool Prune(TreeNode _tn)
        {
            bool keep = IsSelectable(_tn);
            for (int i = _tn.Nodes.Count - 1; i >= 0; i--)
            {
                if (Prune(_tn.Nodes[i]))
                {
                    keep = true;
                }
                else
                {
                    _tn.Nodes.RemoveAt(i);
                }
            }
            return keep;
        }

        private bool SelectID(TreeNodeCollection _nodes, int _id)
        {
            foreach (TreeNode tn in _nodes)
            {
                if (IsSelectable(tn) && (tn.Tag as CMetaObject).ID == _id)
                {
                    tvObjects.SelectedNode = tn;
                    tn.EnsureVisible();
                    return true;
                }
                if (SelectID(tn.Nodes, _id))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void btnSelect_Click(object sender, EventArgs e)
        {
            if (!_TreeMode)
            {
                base.btnSelect_Click(sender, e);
                return;
            }
            if (IsSelectable(tvObjects.SelectedNode))
            {
                _Result = tvObjects.SelectedNode.Tag as CMetaObject;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void tvObjects_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            tvObjects.SelectedNode = e.Node;
            btnSelect_Click(sender, e);
        }
    }
}
