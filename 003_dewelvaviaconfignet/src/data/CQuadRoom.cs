/*
 * Models one node of a building structure that is either a floor or a room, chosen by a single
 * flag, and ties it to a property grid, a tree view context menu, XML storage, drag-and-drop,
 * cloning and pasting. The flag is set from the creation tag in AfterInit or from the XML element
 * name in LoadFromXml. Most methods branch on it: rooms hold room devices and show extra fields,
 * while floors hold either rooms or further floors. Tree nodes and the model are kept in step by
 * hand: a drop updates parent IDs or child lists first, then rebuilds the TreeNode with its tag,
 * icon, menu and tooltip. The GIPC flag is read from, and pushed down to, the room devices found
 * under the node.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml;

using de.welvavia.config_lib;

using de.welvavia.config_net.ui.grid;
using de.welvavia.config_net.ui.dialog;

using VisualHint.SmartPropertyGrid;

namespace de.welvavia.config_net.data
{
    /// <summary>
    /// Child objects are limited to CQuadRoomDevice by the AddChild and RemoveChild overrides, so
    /// nesting of floors and rooms is expressed through parent IDs and tree nodes, not through
    /// Childs.
    /// </summary>
    public class CQuadRoom : CQuadUseGIPC
    {
        public const int DataType = 999006;

        /// <summary>
        /// True for a room, false for a floor. A new object is a floor until AfterInit or
        /// LoadFromXml sets the flag; MyClone copies it.
        /// </summary>
        private bool _IsRoom;
        /// <summary>
        /// Caption for the next clone. BeforeClone fills it and MyClone reads it, so BeforeClone
        /// must run first, or the clone gets an empty or stale caption.
        /// </summary>
        private string _CloneText = "";

        public CQuadRoom()
        {

        }

        /// <summary>
        /// Rebuilds the grid for one object and does nothing when the grid is null. Each property
        /// is bound by name to _obj and registered for multi-selection across _col, so an edit
        /// applies to every selected object. Short text and background image are added only for a
        /// room, so a floor shows caption, type, groups and GIPC.
        /// </summary>
        public static void CreateGrid(CQuadRoom _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            if (_grid == null)
                return;

            _grid.ClearGrid();

            PropertyEnumerator grp = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

            PropertyEnumerator pe = _grid.AppendProperty(grp, 10, CTranslate.Lng.Translate("#qroom.caption"), _obj, "Caption", CTranslate.Help.Translate("#qroom.caption"));
            _grid.InitField(pe);
            _grid.InitMultiselect(pe, _col, "Caption");

            pe = _grid.AppendProperty(grp, 15, CTranslate.Lng.Translate("#qroom.roomtype"), _obj, "RoomType", CTranslate.Help.Translate("#qroom.roomtype"));
            _grid.InitField(pe, false);
            _grid.InitMultiselect(pe, _col, "RoomType");

            if (_obj._IsRoom)
            {
                pe = _grid.AppendProperty(grp, 13, CTranslate.Lng.Translate("#qroom.ftext"), _obj, "ShortText", CTranslate.Help.Translate("#qroom.ftext"));
                _grid.InitField(pe);
                _grid.InitMultiselect(pe, _col, "ShortText");

                pe = _grid.AppendProperty(grp, 14, CTranslate.Lng.Translate("#qroom.bgimage"), _obj, "BgImage", CTranslate.Help.Translate("#qroom.bgimage"));
                _grid.InitField(pe);
                _grid.InitMultiselect(pe, _col, "BgImage");
            }

            pe = _grid.AppendProperty(grp, 12, CTranslate.Lng.Translate("#qroom.usergrp"), _obj, "Groups", CTranslate.Help.Translate("#qroom.usergrp"));
            _grid.InitButton(pe);            
            _grid.InitMultiselect(pe, _col, "Groups");

            // The GIPC row uses a checkbox editor with two empty display strings. Its
            // multi-selection set comes from GetGIPCCollection on the object's node instead of
            // _col.
            pe = _grid.AppendProperty(grp, 18, CTranslate.Lng.Translate("#qdevice.gipc"), _obj, "GIPC", CTranslate.Help.Translate("#qdevice.gipc"), new PropertyValueDisplayedAsAttribute(new string[] { "", "" }));
            _grid.InitCheckbox(pe);
            CMetaObjectCollection col = _obj.GetGIPCCollection(_obj.Node);
            _grid.InitMultiselect(pe, col, "GIPC");
        }

        /// <summary>
        /// Starts from the base popup and then adapts the New entries. miNew1 adds a floor on a
        /// floor or the tree root, and miNew2 adds a room on a floor only. Each is hidden when the
        /// node's first child is of the other kind, so one floor's children stay all floors or all
        /// rooms. miNew3 and miNew4 add devices and appear only on rooms. Always returns true.
        /// </summary>
        public static bool CreatePopup(TreeNode _node, object _obj, ContextMenuStrip _cms, CCopyStructure _copy)
        {
            if (_obj is CQuadRoomDevice)
            {
                CMetaObject.CreateBasePopup(_node, _obj, _cms, false, _copy); 
            }
            else
            {
                CMetaObject.CreateBasePopup(_node, _obj, _cms, false, _copy);
            }

            // Both flags are true only for a floor; a room or any other object gets neither.
            bool newFloor = (_obj is CQuadRoom) && (!(_obj as CQuadRoom).IsRoom);
            bool newRoom = (_obj is CQuadRoom) && (!(_obj as CQuadRoom).IsRoom);
            // The tree root may also receive a new floor.
            bool newFolder = (newRoom) || (_obj is CTreeRoot);

            // Copy and duplicate are switched off for floors.
            if (newFloor)
            {
                _cms.Items["miCopy"].Enabled = false;
                _cms.Items["miDuplicate"].Enabled = false;
            }

            if (_cms.Items.ContainsKey("miNew1"))
            {
                _cms.Items["miNew1"].Text = CTranslate.Lng.Translate("#qroom.miFloor");
                // A floor whose first child is a room may not receive a floor; the first child is
                // taken to stand for all children.
                if ((_node != null) && (_node.FirstNode != null) && (_node.FirstNode.Tag != null) && (_node.FirstNode.Tag is CQuadRoom))
                {
                    CQuadRoom room = (CQuadRoom)_node.FirstNode.Tag;
                    if (room != null && room.IsRoom)
                        newFolder = false;
                }
                _cms.Items["miNew1"].Enabled = newFolder;
                _cms.Items["miNew1"].Visible = newFolder;
                _cms.Items["miNew1"].Tag = "floor";
            }
            if (_cms.Items.ContainsKey("miNew2"))
            {
                _cms.Items["miNew2"].Text = CTranslate.Lng.Translate("#qroom.miRoom");
                // Mirror check: a floor that already holds floors may not receive a room.
                if ((_node != null) && (_node.FirstNode != null) && (_node.FirstNode.Tag != null) && (_node.FirstNode.Tag is CQuadRoom))
                {
                    CQuadRoom room = (CQuadRoom)_node.FirstNode.Tag;
                    if (room != null && !room.IsRoom)
                        newRoom = false;     
                }
                _cms.Items["miNew2"].Enabled = newRoom;
                _cms.Items["miNew2"].Visible = newRoom;
                _cms.Items["miNew2"].Tag = "room";
            }
            // The generic new-folder entry is always hidden for these items.
            if (_cms.Items.ContainsKey("miNewFolder"))
            {
                _cms.Items["miNewFolder"].Visible = false;
            }
            if (_cms.Items.ContainsKey("miNew3"))
            {
                _cms.Items["miNew3"].Text = CTranslate.Lng.Translate("#qroom.miAddDevice");
                _cms.Items["miNew3"].Enabled = (_obj is CQuadRoom) && ((_obj as CQuadRoom).IsRoom);
                _cms.Items["miNew3"].Visible = (_obj is CQuadRoom) && ((_obj as CQuadRoom).IsRoom);
                _cms.Items["miNew3"].Tag = "device";
            }
            if (_cms.Items.ContainsKey("miNew4"))
            {
                _cms.Items["miNew4"].Text = CTranslate.Lng.Translate("#qroom.miAddDeviceTpl");
                _cms.Items["miNew4"].Enabled = (_obj is CQuadRoom) && ((_obj as CQuadRoom).IsRoom);
                _cms.Items["miNew4"].Visible = (_obj is CQuadRoom) && ((_obj as CQuadRoom).IsRoom);
                _cms.Items["miNew4"].Tag = "devicetpl";
            }

            // Move up and move down are always visible and are enabled only when a sibling exists
            // in that direction. For an object without a node, Enabled keeps whatever the base
            // popup set.
            _cms.Items["miMoveUp"].Visible = true;
            if (_obj is CQuadRoom && (_obj as CQuadRoom).Node != null)
            {
                _cms.Items["miMoveUp"].Enabled = ((_obj as CQuadRoom).Node.PrevNode != null);
            }
            else if (_obj is CQuadRoomDevice && (_obj as CQuadRoomDevice).Node != null)
            {
                _cms.Items["miMoveUp"].Enabled = ((_obj as CQuadRoomDevice).Node.PrevNode != null);
            }

            _cms.Items["miMoveDown"].Visible = true;
            if (_obj is CQuadRoom && (_obj as CQuadRoom).Node != null)
            {
                _cms.Items["miMoveDown"].Enabled = ((_obj as CQuadRoom).Node.NextNode != null);
            }
            else if (_obj is CQuadRoomDevice && (_obj as CQuadRoomDevice).Node != null)
            {
                _cms.Items["miMoveDown"].Enabled = ((_obj as CQuadRoomDevice).Node.NextNode != null);
            }

            return true;
        }

        /// <summary>
        /// Read-only translated label derived from the flag. It has no setter, so the grid can only
        /// display it.
        /// </summary>
        public string RoomType
        {
            get { return (_IsRoom) ? CTranslate.Lng.Translate("#qroom.type_room") : CTranslate.Lng.Translate("#qroom.type_floor"); }
        }

        public bool IsRoom
        {
            get { return _IsRoom; }
        }

        private string _BgImage = String.Empty;
        public string BgImage
        {
            get { return _BgImage; }
            set { _BgImage = value; }
        }

        /// <summary>
        /// User group selection kept as a mask. LoadFromXml, LearnFromParent and MyClone set it
        /// through SetMask.
        /// </summary>
        private CQuadUserGroupSelector _Groups = new CQuadUserGroupSelector();
        public CQuadUserGroupSelector Groups
        { 
            get { return _Groups; }
            set { _Groups = value; }
        }

        /// <summary>
        /// Empty by default. Changed fills it from the caption on rooms while it is still empty.
        /// </summary>
        private String _ShortText = String.Empty;
        public String ShortText
        {
            get { return _ShortText; }
            set { _ShortText = value; }
        }

        /// <summary>
        /// Accepts only room devices and silently ignores anything else, so moving rooms or floors
        /// never changes Childs.
        /// </summary>
        public override void AddChild(CMetaObject _obj)
        {
            if (_obj is CQuadRoomDevice)
                base.AddChild(_obj);            
        }

        /// <summary>
        /// Same filter as AddChild: only room devices are removed.
        /// </summary>
        public override void RemoveChild(CMetaObject _obj)
        {
            if (_obj is CQuadRoomDevice)
                base.RemoveChild(_obj);            
        }

        /// <summary>
        /// Computed by scanning every room device below the node: bit 1 marks an unchecked device
        /// and bit 2 a checked one. A result of 0 (no devices), 2 (all checked) or 3 (mixed) reads
        /// as true. Only 1, where every device is unchecked, reads as false. Example: devices set
        /// to true and false give 1|2 = 3, so true. Without a node the value is false.
        /// </summary>
        public bool GIPC
        {
            get
            {
                if (Node != null)
                {
                    int check = 0;
                    GetGIPC(this.Node.FirstNode, ref check);

                    if ((check == 0) || (check == 2) || (check == 3))
                        return true;
                }
                return false;
            }
            // Stores the value in the inherited field and pushes it to every room device under the
            // node. It relies on Node being assigned, since the walk starts at Node.FirstNode.
            set 
            { 
                _GIPC = value;
                SetGIPC(this.Node.FirstNode, value);
            }
        }
        /// <summary>
        /// Depth-first walk: follows the sibling chain through NextNode and recurses into each
        /// node's children, setting GIPC on every room device. Nodes with other tags are skipped,
        /// but their children are still visited. A null start ends the walk.
        /// </summary>
        protected void SetGIPC(TreeNode _tn, bool _checked)
        {
            if (_tn == null)
                return;

            for (TreeNode _node = _tn; _node != null; _node = _node.NextNode)
            {
                if (_node.Tag is CQuadRoomDevice)
                {
                    CQuadRoomDevice _rmDev = (CQuadRoomDevice)_node.Tag;
                    _rmDev.GIPC = _checked;
                }
                if (_node.FirstNode != null)
                    SetGIPC(_node.FirstNode, _checked);
            }
        }
        /// <summary>
        /// Same walk as SetGIPC, OR-ing 1 or 2 into _check for each device, so the caller learns
        /// which states occur. The answer travels in _check, which the caller starts at 0.
        /// </summary>
        protected int GetGIPC(TreeNode _tn, ref int _check)           
        {
            if (_tn == null)
                return 0;

            int nCountGipc = 0;
            
            for (TreeNode _node = _tn; _node != null; _node = _node.NextNode)
            {
                if (_node.Tag is CQuadRoomDevice)
                {
                    CQuadRoomDevice _rmDev = (CQuadRoomDevice)_node.Tag;
                    if (_rmDev.GIPC)
                    {
                        _check |= 2;
                    }
                    else
                    {
                        _check |= 1;
                    }
                }
                if (_node.FirstNode != null)
                    GetGIPC(_node.FirstNode, ref _check);
            }
            return nCountGipc;
        }

        #region Xml-Serialisierung

        /// <summary>
        /// Reads the attributes shared by both kinds; floorid becomes the parent ID. The element
        /// name decides the kind: "room" switches the flag on and reads ftext and bg, while any
        /// other name leaves the flag as it is. XmlReader.GetAttribute yields null for a missing
        /// attribute, so ShortText and BgImage can end up null.
        /// </summary>
        public override void LoadFromXml(XmlReader _xml)
        {
            _ID = parseInt(_xml.GetAttribute("id"));
            _PID = parseInt(_xml.GetAttribute("floorid"));
            SetFullPath(null, _xml.GetAttribute("caption"));
            _Groups.SetMask(parseInt64(_xml.GetAttribute("usergrps")));

            if (_xml.Name.CompareTo("room") == 0)
            {
                _IsRoom = true;
                _ShortText = _xml.GetAttribute("ftext");
                _BgImage = _xml.GetAttribute("bg");
            }
        }

        /// <summary>
        /// A room whose parent ID is set but not found in the project is not written at all, so it
        /// drops out of the saved structure; the case is logged when CQCSystem.DEBUG is on.
        /// Otherwise a room or floor element is written with id, floorid, caption and group mask.
        /// Rooms add ftext and bg and nest each child room device. Floors write no nested elements;
        /// a room points to its floor through floorid.
        /// </summary>
        public override void SaveToXml(XmlWriter _xml)
        {
            if (_IsRoom && this.PID > 0)
            {                
                CMetaObject _mo = _Project.GetItemByID(this.PID, false);
                if (_mo == null)
                {
                    if (CQCSystem.DEBUG)
                        CLog.Error.Log("DEBUG!!! Raumstruktur aufgeräumt. Das Element 'ID:" + this.ID + "; PID:" + this.PID + "' hat kein Eltern-Objekt!");
                    return;
                }
            }

            string type = "";
            if (_IsRoom)
                type = "room";
            else
                type = "floor";

            _xml.WriteStartElement(type);
            _xml.WriteAttributeString("id", this.ID.ToString());
            _xml.WriteAttributeString("floorid", this.PID.ToString());
            _xml.WriteAttributeString("caption", _Caption);
            _xml.WriteAttributeString("usergrps", _Groups.GetMask().ToString());
            
            if (_IsRoom)
            {               
                _xml.WriteAttributeString("ftext", _ShortText);
                _xml.WriteAttributeString("bg", _BgImage);
                for (int i = 0; i < this.Childs.Count; i++)
                {
                    if (this.Childs[i] is CQuadRoomDevice)
                        this.Childs[i].SaveToXml(_xml);
                }
            }
            _xml.WriteEndElement();
        }

        /// <summary>
        /// Sets the kind from a string tag: "room" makes a room and any other string a floor. A
        /// null or non-string tag leaves the flag unchanged. Always returns true.
        /// </summary>
        public override bool AfterInit(object _tag)
        {
            if (_tag != null && _tag is string)
            {
                string typ = _tag as string;
                if (typ.CompareTo("room") == 0)
                {
                    _IsRoom = true;
                }
                else
                {
                    _IsRoom = false;
                }
            }

            return true;
        }

        public override string GetIconKey()
        {
            if (IsRoom)
                return "room.ico";
            else
                return "floor.ico";
        }

        /// <summary>
        /// A new child copies the group mask of a parent room or floor; other parents leave the
        /// groups unchanged.
        /// </summary>
        public override void LearnFromParent(CMetaObject _parent)
        {
            if (_parent is CQuadRoom)
                _Groups.SetMask((_parent as CQuadRoom).Groups.GetMask());
        }

        /// <summary>
        /// A room accepts devices, device templates and room devices. A floor accepts a room or a
        /// floor for which IsLoop is false, provided the floor is empty or its first child is of
        /// the same kind as the dropped item, so one floor never mixes rooms and sub-floors.
        /// Everything else is refused, including drops outside the tree.
        /// </summary>
        public override bool CanDrop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            if (_dest == DropDestination.Tree && _obj is CQuadDevice && _IsRoom)
                return true;

            if (_dest == DropDestination.Tree && _obj is CQuadDeviceTemplate && _IsRoom)
                return true;

            if (_dest == DropDestination.Tree && _obj is CQuadRoomDevice && _IsRoom)
                return true;

            //DropDestination.Tree && Klassenwechsel von Room <-> Floor
            if (_dest == DropDestination.Tree && _obj is CQuadRoom && !_IsRoom && (_obj as CQuadRoom).IsRoom && !IsLoop(_obj))
            {
                //Room kann auf ein Floor verschoben werden, wenn noch keines Kind vorhanden ist oder das Kind vom Typ Room ist!
                if (Node != null && Node.FirstNode != null && Node.FirstNode.Tag != null && Node.FirstNode.Tag is CQuadRoom)
                {
                    if ((Node.FirstNode.Tag as CQuadRoom).IsRoom)
                        return true;
                    else
                        return false;                    
                }
                else
                {
                    return true;
                }                
            }

            //DropDestination.Tree && Klassenwechsel von Room <-> Floor
            if (_dest == DropDestination.Tree && _obj is CQuadRoom && !_IsRoom && !(_obj as CQuadRoom).IsRoom && !IsLoop(_obj))
            {
                //Floor kann auf ein Floor verschoben werden, wenn noch keines Kind vorhanden ist oder das Kind vom Typ Floor ist!
                if (Node != null && Node.FirstNode != null && Node.FirstNode.Tag != null && Node.FirstNode.Tag is CQuadRoom)
                {
                    if (!(Node.FirstNode.Tag as CQuadRoom).IsRoom)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return true;
                }                
            }

            return false;
        }

        /// <summary>
        /// Branches are tried in order and the first match wins. Returns "changefocus" after
        /// creating a room device, true after a move, and null when no branch applies.
        /// </summary>
        public override object Drop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            if (_dest == DropDestination.Tree && _obj is CQuadDevice && _IsRoom)
            {
                // A dropped device is referenced, not moved. A new room device is created, pointed
                // at the device through Device.Resolve, given this room's groups and this room as
                // parent, registered with the project, and then shown as a new selected child
                // node.
                CQuadRoomDevice _new = (CQuadRoomDevice)_Project.CreateItem(CQuadRoomDevice.DataType, true);
                _new.AfterInit(null);
  
                _new.Device.Resolve(_obj);
                _new.LearnFromParent(this);
                _new.SetAsParent(this, -1);

                _new.Update();
                _Project.AddNewItem(_new);

                TreeNode _node = Node.Nodes.Add(_new.ToNodeString());
                _node.Tag = _new;
                _node.ImageKey = _new.GetIconKey();
                _node.SelectedImageKey = _node.ImageKey;
                _node.ContextMenuStrip = Node.ContextMenuStrip;
                _node.ToolTipText = _new.GetToolTipText();
                _new.ClearNode();
                _new.SetNode(_node);
                _new.AfterCreate();
                _node.EnsureVisible();
                Node.TreeView.SelectedNode = _node;
                return "changefocus";
            }

            // Moves an existing room device. The model is updated first (the old parent's
            // RemoveChild, then AddChild here), then the tree node is recreated under this room.
            // The tree is touched only when this node belongs to a tree view and has a parent
            // node.
            if (_dest == DropDestination.Tree && _obj is CQuadRoomDevice && _IsRoom)
            {
                CQuadRoomDevice _drop = (_obj as CQuadRoomDevice);

                _drop.Parent.RemoveChild(_drop);
                this.AddChild(_drop);
                
                if (this.Node.TreeView != null && this.Node.Parent != null)
                {
                    // Repainting is suspended during the move, and the finally block keeps
                    // EndUpdate paired with BeginUpdate even if a step throws.
                    this.Node.TreeView.BeginUpdate();
                    try
                    {
                        _drop.Node.Parent.Nodes.Remove(_drop.Node);
                        _drop.ClearNode();
                        TreeNode _node = this.Node.Nodes.Add(_drop.ToNodeString());
                        _node.Tag = _drop;
                        _node.ImageKey = _drop.GetIconKey();
                        _node.SelectedImageKey = _node.ImageKey;
                        _node.ContextMenuStrip = this.Node.ContextMenuStrip;
                        _node.ToolTipText = _drop.GetToolTipText();

                        _drop.SetNode(_node);
                        _node.EnsureVisible();
                        this.Node.TreeView.SelectedNode = _node;
                    }
                    finally
                    {
                        this.Node.TreeView.EndUpdate();
                    }
                }

                return true;
            }

            // A template yields two new items: a device built from the template with an empty
            // path, and a room device that references it. Both are registered with the project and
            // the windows for the device type are refreshed. Only the room device becomes a child
            // of this room and gets a tree node.
            if (_dest == DropDestination.Tree && _obj is CQuadDeviceTemplate && _IsRoom)
            {
                CQuadDeviceTemplate _tpl = (_obj as CQuadDeviceTemplate);
                
                CQuadDevice _new1 = (CQuadDevice)CHsProject.Project.CreateItem(CQuadDevice.DataType, true);
                _new1.AfterInit(_tpl);
                _new1.SetFullPath("", "");
                _new1.AfterCreate();
                CHsProject.Project.AddNewItem(_new1);

                CQuadRoomDevice _new2 = (CQuadRoomDevice)CHsProject.Project.CreateItem(CQuadRoomDevice.DataType, true);
                _new2.AfterInit(null);
                _new2.SetFullPath(null, null);
                _new2.Device.Resolve(_new1);
                _new2.AfterCreate();
                CHsProject.Project.AddNewItem(_new2);

                FDock.RefreshWindow(CQuadDevice.DataType);
                this.AddChild(_new2);

                if (this.Node != null && this.Node.TreeView != null)
                {
                    this.Node.TreeView.BeginUpdate();
                    try
                    {                        
                        TreeNode _node = this.Node.Nodes.Add(_new2.ToNodeString());
                        _node.Tag = _new2;
                        _node.ImageKey = _new2.GetIconKey();
                        _node.SelectedImageKey = _node.ImageKey;
                        _node.ContextMenuStrip = this.Node.ContextMenuStrip;
                        _node.ToolTipText = _new2.GetToolTipText();

                        _new2.SetNode(_node);
                        _node.EnsureVisible();
                        this.Node.TreeView.SelectedNode = _node;
                    }
                    finally
                    {
                        this.Node.TreeView.EndUpdate();
                    }
                }

                return "changefocus";
            }

            // Any room or floor dropped on a floor is re-parented by setting its parent ID to this
            // floor's ID, and its tree node is replaced by a new one under this node. Childs is
            // left alone, since AddChild takes only room devices.
            if (_dest == DropDestination.Tree && _obj is CQuadRoom && !_IsRoom)
            {
                CQuadRoom _drop = (_obj as CQuadRoom);

                _drop.SetPID(this.ID);                

                this.Node.TreeView.BeginUpdate();
                try
                {
                    _drop.Node.Parent.Nodes.Remove(_drop.Node);
                    TreeNode _node = this.Node.Nodes.Add(_drop.ToNodeString());
                    _node.Tag = _drop;
                    _node.ImageKey = _drop.GetIconKey();
                    _node.SelectedImageKey = _node.ImageKey;
                    _node.ContextMenuStrip = this.Node.ContextMenuStrip;
                    _node.ToolTipText = _drop.GetToolTipText();

                    for (int i = 0; i < _drop.Node.Nodes.Count; i++)
                        _node.Nodes.Add(_drop.Node.Nodes[i]);

                    // Keeps the expansion state of the moved node.
                    if (_drop.Node.IsExpanded)
                        _node.Expand();

                    _drop.ClearNode();
                    _drop.SetNode(_node);
                    _node.EnsureVisible();
                    this.Node.TreeView.SelectedNode = _node;
                }
                finally
                {
                    this.Node.TreeView.EndUpdate();
                }
       
                return true;
            }

            //DropDestination.Tree && Klassenwechsel von Room <-> Floor
            if (_dest == DropDestination.Tree && _obj is CQuadRoom && !_IsRoom && !(_obj as CQuadRoom).IsRoom)
            {
                CQuadRoom _drop = (_obj as CQuadRoom);

                _drop.SetPID(this.ID);
                return true;
            }

            return null;
        }

        /// <summary>
        /// Matches by substring: a filter containing "isRoom" accepts rooms, one containing
        /// "isFloor" accepts floors, and a null or empty filter accepts both. Example:
        /// "isRoom|isFloor" accepts every item, while "devices" accepts none.
        /// </summary>
        public override bool SelectionFilter(String _filter)
        {
            if (_filter != null && _filter.Length > 0 && _filter.Contains("isRoom") && _IsRoom)
                return true;
            else if (_filter != null && _filter.Length > 0 && _filter.Contains("isFloor") && !_IsRoom)
                return true;
            else if (_filter == null || _filter.Length == 0)
                return true;
            else
                return false;
        }

        public override bool CanHaveSubElements()
        {
            return false;
        }

        /// <summary>
        /// After the base handling, a room with a caption and an empty short text takes the caption
        /// as its short text. A null short text, which LoadFromXml can leave, is not filled.
        /// Example: caption "Kitchen" with ShortText "" gives ShortText "Kitchen"; once set, the
        /// short text no longer follows later caption changes.
        /// </summary>
        protected override void Changed()
        {
            base.Changed();
            if(_Caption != null && _Caption.Length > 0 && _IsRoom && _ShortText != null && _ShortText.Length == 0)
                _ShortText = _Caption;
        }

        /// <summary>
        /// Asks for the clone's caption, offering the current caption as the default. OK stores the
        /// typed text for MyClone and returns true; any other dialog result returns false.
        /// </summary>
        public override bool BeforeClone(CCopyStructure _copy)
        {
            _CloneText = _Caption;
            FTextInputBox _inBox = new FTextInputBox();
            _inBox.Init(CTranslate.Lng.Translate("#msg.duplicate.title"), CTranslate.Lng.Translate("#msg.duplicate.text"), this.Caption);
            if (_inBox.ShowDialog() == DialogResult.OK)
            {
                _CloneText = _inBox.GetText();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the copy from the base data under _newID, with the caption chosen in BeforeClone
        /// and the same group mask, kind, background image and short text. ClearChilds leaves the
        /// clone without the source's room devices.
        /// </summary>
        public override CMetaObject MyClone(int _newID, object _tag)
        {
            CQuadRoom _clon = new CQuadRoom();
            _clon.ImportBaseFrom(this, _newID);            
            _clon.SetFullPath(null, _CloneText);
            _clon.Groups.SetMask(this.Groups.GetMask());
            _clon._IsRoom = this._IsRoom;
            _clon._BgImage = this._BgImage;
            _clon._ShortText = this._ShortText;

            _clon.ClearChilds();

            return _clon;
        }

        /// <summary>
        /// Once the clone sits in the tree, its parent ID comes from the parent node: a room or
        /// floor gives its ID, the tree root gives 0, and any other parent leaves the ID unchanged.
        /// The node text is then refreshed.
        /// </summary>
        public override void AfterClone(CCopyStructure _copy, object _tag)
        {
            if (this.Node != null && this.Node.TreeView != null)
            {
                if (this.Node.Parent != null && this.Node.Parent.Tag is CQuadRoom)
                {
                    CQuadRoom _qroom = this.Node.Parent.Tag as CQuadRoom;
                    this.SetPID(_qroom.ID);
                }
                else if (this.Node.Parent != null && this.Node.Parent.Tag is CTreeRoot)
                {
                    this.SetPID(0);                    
                }
                this.Node.Text = this.ToNodeString();
            }                                      
        }

        /// <summary>
        /// A room may be pasted onto a floor unless that floor's first child is a floor. A floor
        /// may go to the tree root only when cut or dragged, not when copied. Every other pairing
        /// is refused, including room onto room and floor onto floor.
        /// </summary>
        public override bool CanPaste(object _dest, CCopyStructure _copy)
        {
            if (_dest != null && _dest is CQuadRoom)
            {
                CQuadRoom _room = _dest as CQuadRoom;
                if (IsRoom && !_room.IsRoom)
                {
                    //Room kann auf ein Floor verschoben werden, wenn noch keines Kind vorhanden ist oder das Kind vom Typ Room ist!
                    if (_room.Node != null && _room.Node.FirstNode != null && _room.Node.FirstNode.Tag != null && _room.Node.FirstNode.Tag is CQuadRoom && !(_room.Node.FirstNode.Tag as CQuadRoom).IsRoom)
                        return false;
                    return true;                        
                }
            }
            else if (_dest != null && _dest is CTreeRoot && !IsRoom)
            {
                if (_copy.Mode == CopyMode.Cut || _copy.Mode == CopyMode.DragDrop)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Items are inserted directly under this object's own node.
        /// </summary>
        public override TreeNode GetInsertNode(object _tag)
        {
            return Node;
        }

        public override bool HasPreview()
        {
            return true;
        }

        /// <summary>
        /// Shows a fixed picture for the kind, taken from the folder subdirectory of the configured
        /// images path and loaded in the background through LoadAsync. A missing file clears the
        /// picture box, and anything other than a PictureBox is ignored.
        /// </summary>
        public override void ShowPreview(Object o)
        {
            if (o is PictureBox)
            {
                PictureBox _pb = (o as PictureBox);
                string _imgPath = "";

                if (IsRoom)
                    _imgPath = System.IO.Path.Combine(CConfig.ImagesPath, "folder" + System.IO.Path.DirectorySeparatorChar + "qroom_room.png");
                else
                    _imgPath = System.IO.Path.Combine(CConfig.ImagesPath, "folder" + System.IO.Path.DirectorySeparatorChar + "qroom_floor.png");

                if (_imgPath != null && _imgPath.Length > 0 && System.IO.File.Exists(_imgPath))
                    _pb.LoadAsync(_imgPath);                
                else
                    _pb.Image = null;
            }
        }

        #endregion
    }
}
