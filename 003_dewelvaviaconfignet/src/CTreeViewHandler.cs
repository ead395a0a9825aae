/*
 * Builds a tree under a given root node from a flat list of CMetaObject items, with one handler
 * subclass per layout. The layouts are folders taken from each object's path, a parent-ID
 * hierarchy, path folders with plug-in icons, and two fixed plug-in groups. The handlers create no
 * nodes themselves. They call the EventAddFolder and EventAddObject delegates, which the owner
 * sets before CreateTree, and use the returned nodes as parents for later items. Each CreateTree
 * that passes its null checks expands the root at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using de.welvavia.config_lib;
using de.welvavia.config_net.data;

namespace de.welvavia.config_net
{
    /// <summary>
    /// Returns the node made for the object; the room layout uses it as the parent of that object's
    /// children.
    /// </summary>
    public delegate TreeNode dOnAddObject(CMetaObject _obj, TreeNode _parent);
    /// <summary>
    /// Returns a CFolder whose Node becomes the parent for the next path segment.
    /// </summary>
    public delegate CFolder dOnAddFolder(TreeNode _parent, string _text, string _iconKey, string _preview);

    public class CTreeViewHandler
    {
        public dOnAddObject EventAddObject = null;
        public dOnAddFolder EventAddFolder = null;

        public virtual void CreateTree(TreeNode _root, List<CMetaObject> _data)
        {
        }
        public virtual void SelectID(TreeNode _root, long _id)
        {
        }

        private bool FindID(TreeNode _node, long _id)
        {
            TreeNode action = null;
            for (action = _node; action != null; action = action.NextNode)
            {

                if (action.Tag != null && action.Tag is CMetaObject && (action.Tag as CMetaObject).ID == _id)
                {
                    action.TreeView.SelectedNode = action;
                    action.EnsureVisible();

                    return true;
                }
                if (action.FirstNode != null)
                {
                    if (FindID(action.FirstNode, _id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public class CTreeViewStandardHandler : CTreeViewHandler
    {
        public override void CreateTree(TreeNode _root, List<CMetaObject> _data)
        {
            if (_root == null || _data == null || EventAddFolder == null || EventAddObject == null)
            {
                return;
            }

            CMetaObject tpl = null;
            string preview = "";
            string path = "";
            for (int i = 0; i < _data.Count; i++)
            {
                tpl = _data[i];
                path = tpl.ShortPath;
                // A trailing separator is forced so that Split always ends with an empty element.
                // For example, A\B becomes A\B\ and splits into A, B and an empty string, so the
                // loop below walks only A and B. An empty path splits into one element, which puts
                // the object straight under the root.
                if (path.Length > 0 && !path.EndsWith("\\"))
                {
                    path += "\\";
                }

                string[] dirs = path.Split(new char[] { '\\' });
                preview = "";
                // This preview goes to every folder this object creates, so a shared folder keeps
                // the preview of the first object that created it.
                if (tpl.Structure != null)
                {
                    preview = tpl.Structure.FolderPreview;
                }

                if (dirs.Length == 1)
                {
                    EventAddObject.Invoke(tpl, _root);
                }
                else
                {
                    TreeNode action = _root;
                    for (int j = 0; j < dirs.Length - 1; j++)
                    {
                        // Folders are looked up by node key, so one is reused only if the delegate
                        // gave it a Name equal to the segment text.
                        int index = action.Nodes.IndexOfKey(dirs[j]);
                        if (index < 0)
                        {
                            CFolder action2 = EventAddFolder.Invoke(action, dirs[j], "folder.ico", preview);
                            action = action2.Node;
                        }
                        else
                        {
                            action = action.Nodes[index];
                        }
                    }
                    EventAddObject.Invoke(tpl, action);
                }
            }
            _root.Expand();
        }
    }

    public class CTreeViewRoomHandler : CTreeViewHandler
    {
        /// <summary>
        /// Adds every object whose PID equals _pid under _root, then recurses with that object's ID
        /// to add its children. Each level scans the whole list, and starting from PID 0, an object
        /// whose parent chain never reaches 0 is never shown. Example: ID 5 with PID 0 goes under
        /// the root, and PID 5 items go under its node.
        /// </summary>
        private void CreateTreeByID(TreeNode _root, List<CMetaObject> _data, int _pid)
        {
            TreeNode item = null;
            for (int i = 0; i < _data.Count; i++)
            {
                if (_data[i].PID == _pid)
                {
                    item = EventAddObject.Invoke(_data[i], _root);
                    // When the delegate returns null, none of that object's descendants are added.
                    if (item != null)
                    {
                        CreateTreeByID(item, _data, _data[i].ID);
                    }
                }
            }
        }

        public override void CreateTree(TreeNode _root, List<CMetaObject> _data)
        {
            if (_root == null || _data == null)
            {
                return;
            }
            if (EventAddObject == null)
            {
                return;
            }

            CreateTreeByID(_root, _data, 0);
            _root.Expand();
        }
    }

    public class CTreeViewDeviceTplHandler : CTreeViewHandler
    {
        private void CreateFolder(string _name)
        {
        }

        public override void CreateTree(TreeNode _root, List<CMetaObject> _data)
        {
            if (_root == null || _data == null)
            {
                return;
            }

            string path = "";
            for (int i = 0; i < _data.Count; i++)
            {
                path = _data[i].ShortPath;
                // Splits on the tree's own PathSeparator, so _root must already be in a TreeView.
                // The trailing separator is added as in the standard handler.
                if (path.Length > 0 && !path.EndsWith(_root.TreeView.PathSeparator))
                {
                    path += _root.TreeView.PathSeparator;
                }

                string[] dirs = path.Split(new string[] { _root.TreeView.PathSeparator }, StringSplitOptions.None);
                if (dirs.Length == 1)
                {
                    if (EventAddObject != null)
                    {
                        EventAddObject.Invoke(_data[i], _root);
                    }
                }
                else
                {
                    // Only a CQuadDeviceTemplate with an External part gets its folder icon from
                    // the device plug-in folder; others use folder.ico. The icon reaches only
                    // folders this object creates.
                    string nodeicon = "folder.ico";
                    string preview = "";
                    if (_data[i] is CQuadDeviceTemplate)
                    {
                        if ((_data[i] as CQuadDeviceTemplate).External != null)
                        {
                            nodeicon = CPlugInFolder.Devices.GetFolderIcon(((_data[i] as CQuadDeviceTemplate).External as CDeviceTemplate).FolderKey, "folder.ico");
                        }
                    }

                    if (_data[i].Structure != null)
                    {
                        preview = _data[i].Structure.FolderPreview;
                    }

                    TreeNode action = _root;
                    for (int j = 0; j < dirs.Length - 1; j++)
                    {
                        int index = action.Nodes.IndexOfKey(dirs[j]);
                        if (index < 0)
                        {
                            // Without EventAddFolder, action stays at the last existing folder,
                            // and the object is added there.
                            if (EventAddFolder != null)
                            {
                                CFolder action2 = EventAddFolder.Invoke(action, dirs[j], nodeicon, preview);
                                action = action2.Node;
                            }
                        }
                        else
                        {
                            action = action.Nodes[index];
                        }
                    }
                    if (EventAddObject != null)
                    {
                        EventAddObject.Invoke(_data[i], action);
                    }
                }
            }
            _root.Expand();
        }
    }

    
    public class CTreeViewQuadPluginHandler : CTreeViewHandler
    {
        public override void CreateTree(TreeNode _root, List<CMetaObject> _data)
        {
            string text = "";
            // Always makes exactly two folders, 1 and 2, whose caption key, icon and preview names
            // are built from that number.
            for (int i = 1; i <= 2; i++)
            {
                CFolder folder = null;
                text = CTranslate.Lng.Translate("#qplugin.node.quad" + i);
                if (EventAddFolder != null)
                {
                    folder = EventAddFolder(_root, text, "qplugin_quad_" + i + ".ico", "qplugin_quad_" + i + ".png");
                }
                if (folder != null && folder.Node != null)
                {
                    // Each folder is read-only and tagged with its number. It receives only
                    // CQuadPlugin items whose Quad2 equals that number, so any other Quad2 value
                    // or item type appears in neither folder.
                    folder.ReadOnly = true;
                    folder.Tag = i;

                    if (_data != null)
                    {
                        for (int j = 0; j < _data.Count; j++)
                        {
                            if (_data[j] is CQuadPlugin)
                            {
                                CQuadPlugin data = _data[j] as CQuadPlugin;
                                if (data.Quad2 == i && EventAddObject != null)
                                {
                                    EventAddObject.Invoke(data, folder.Node);
                                }
                            }
                        }
                        folder.Node.Expand();
                    }
                }
            }
            _root.Expand();
        }
    }
}
