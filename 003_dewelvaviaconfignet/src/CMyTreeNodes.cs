/*
 * Static helpers that put a TreeNode into a tree and bind it to a CMetaObject. The node takes the
 * object as its Tag, along with the object's icon, its tooltip and a context menu. The object is
 * then linked back to the node through ClearNode followed by SetNode. Most paths also scroll the
 * node into view and make it the tree's selected node.
 */
using System.Windows.Forms;
using de.welvavia.config_net.data;

namespace de.welvavia.config_net
{
    public class CMainTreeItem
    {
        public int ItemType = 0;

        public CMainTreeItem(int _type)
        {
            ItemType = _type;
        }
    }


    public class CMyTreeNodes
    {
        public CMyTreeNodes()
        {
        }

        /// <summary>
        /// Inserts at _index when it is 0 or more and appends when it is negative, so -1 asks for
        /// an append. A null parent or node makes the call do nothing. The parent must already
        /// belong to a TreeView, because its TreeView is read to select the new node.
        /// </summary>
        static public void InsertNode(TreeNode _parent, TreeNode _node, int _index)
        {
            if (_parent != null && _node != null)
            {
                if (_index > -1)
                {
                    _parent.Nodes.Insert(_index, _node);
                }
                else
                {
                    _parent.Nodes.Add(_node);
                }
                _node.EnsureVisible();
                _parent.TreeView.SelectedNode = _node;
            }
        }

        /// <summary>
        /// The node must already sit in a TreeView, since it is always made visible and selected
        /// here.
        /// </summary>
        static public void InitNewTreeNode(TreeNode _node, CMetaObject _tag, ContextMenuStrip _cms)
        {
            _node.Tag = _tag;
            _node.ImageKey = _tag.GetIconKey();
            _node.SelectedImageKey = _tag.GetIconKey();
            _node.ToolTipText = _tag.GetToolTipText();
            _node.ContextMenuStrip = _cms;

            _node.EnsureVisible();
            _node.TreeView.SelectedNode = _node;

            _tag.ClearNode();
            _tag.SetNode(_node);
        }

        /// <summary>
        /// With _select false the TreeView is never touched, so the node may still be outside any
        /// tree.
        /// </summary>
        static public void InitNewTreeNode(TreeNode _node, CMetaObject _tag, ContextMenuStrip _cms, bool _select)
        {
            _node.Tag = _tag;
            _node.ImageKey = _tag.GetIconKey();
            _node.SelectedImageKey = _tag.GetIconKey();
            _node.ToolTipText = _tag.GetToolTipText();
            _node.ContextMenuStrip = _cms;

            if (_select)
            {
                _node.EnsureVisible();
                _node.TreeView.SelectedNode = _node;
            }

            _tag.ClearNode();
            _tag.SetNode(_node);
        }
    }
}
