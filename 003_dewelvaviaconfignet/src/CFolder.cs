using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_lib;
using de.welvavia.config_net.data;
using de.welvavia.config_net.ui.grid;

namespace de.welvavia.config_net
{
    /// <summary>
    /// Tag of a folder node of an object tree. The folder exists only as the path of its objects
    /// (ShortPath), so renaming it renames the node and rewrites the paths of all objects below.
    /// The node's Name is the caption, the key the tree handlers look folders up by.
    /// </summary>
    public class CFolder
    {
        /// <summary>
        /// Free for the tree handler, e.g. the quad number of a plug-in folder.
        /// </summary>
        public object Tag = null;
        public bool ReadOnly = false;

        private int _ItemType = 0;
        private string _Caption = string.Empty;
        private TreeNode _Node = null;

        public CFolder(int _itemType, string _caption, TreeNode _node)
        {
            _ItemType = _itemType;
            _Caption = _caption;
            _Node = _node;
        }

        public static void CreateGrid(CFolder _obj, CMyGrid _grid)
        {
            if (_grid == null) return;

            _grid.ClearGrid();
            PropertyEnumerator category = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
            PropertyEnumerator pe = _grid.AppendProperty(category, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(pe, !_obj.ReadOnly);
        }

        /// <summary>
        /// Kind of the objects the folder holds.
        /// </summary>
        public int ItemType
        {
            get { return _ItemType; }
        }

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }

        public TreeNode Node
        {
            get { return _Node; }
        }

        /// <summary>
        /// The help topic of the kind of objects the folder holds.
        /// </summary>
        public string HelpTopic
        {
            get
            {
                CStructureItem si = (CHsProject.Project != null) ? CHsProject.Project.TreeStructure.GetObject(_ItemType) : null;
                return (si != null) ? si.HelpTopic : string.Empty;
            }
        }

        /// <summary>
        /// Shows the caption in the node.
        /// </summary>
        public void UpdateNode()
        {
            if (_Node != null)
            {
                _Node.Text = _Caption;
                _Node.Name = _Caption;
            }
        }

        /// <summary>
        /// Takes the node's place in the tree into the paths of the objects in this folder and its
        /// sub folders.
        /// </summary>
        public void UpdateAllChildren()
        {
            if (_Node != null)
            {
                UpdateChildren(_Node);
            }
        }

        private void UpdateChildren(TreeNode _parent)
        {
            foreach (TreeNode tn in _parent.Nodes)
            {
                if (tn.Tag is CMetaObject)
                {
                    (tn.Tag as CMetaObject).UpdatePathFromNode();
                }
                else if (tn.Tag is CFolder)
                {
                    UpdateChildren(tn);
                }
            }
        }

        public override string ToString()
        {
            return _Caption;
        }
    }
}
