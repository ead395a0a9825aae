/*
 * Links a room entry to a device object and lets the property grid edit that device through this
 * entry. Most of the Device* properties read the linked device through _Device and fall back to
 * empty values while no destination is resolved. XML load and save handle only this entry's id,
 * caption, device id, user-group bitmask and GIPC flag; the device itself is referenced by id.
 * Drop, AfterInit and MyClone create or clone devices, register them with the project through
 * AddNewItem and then bind them with Device.Resolve. BeforeClone stores the caption typed for a
 * copy in _CloneText, and MyClone reads it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using de.welvavia.config_lib;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_net.ui.dialog;
using VisualHint.SmartPropertyGrid;

namespace de.welvavia.config_net.data
{
    /// <summary>
    /// Room-level entry that points at one device through an object link and inherits the GIPC flag
    /// from CQuadUseGIPC.
    /// </summary>
    public class CQuadRoomDevice : CQuadUseGIPC
    {
        /// <summary>
        /// Created lazily by the Device getter. Several properties below read this field directly,
        /// so they see null until something has touched Device, for example LoadFromXml or a drop.
        /// </summary>
        private CObjectLink _Device;
        /// <summary>
        /// Set by BeforeClone from the input dialog. It is null when no dialog was shown, and
        /// MyClone uses it as the copy's caption whenever it is not null.
        /// </summary>
        private string _CloneText;
        /// <summary>
        /// Type code passed to CreateItem to create instances of this class.
        /// </summary>
        public const int DataType = 999007;
        /// <summary>
        /// Holds the user groups as a bitmask. It is read from and written to the usergrps
        /// attribute, and LearnFromParent copies a room's mask into it.
        /// </summary>
        private CQuadUserGroupSelector _Groups = new CQuadUserGroupSelector();

        #region extended grid

        /// <summary>
        /// Clears the grid, then rebuilds two root categories, main properties and device
        /// properties, for _obj. Every entry of _col is read as a CQuadRoomDevice, and
        /// InitMultiselect binds each row to the same property on all selected entries. Nothing is
        /// built when _grid is null.
        /// </summary>
        public static void CreateGrid(CQuadRoomDevice _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            if (_grid == null)
            {
                return;
            }

            _grid.ClearGrid();

            PropertyEnumerator p;
            // The integer after the category is the field id. CanDrop and Drop test these ids: 11
            // for the device field, and 20 and above forwarded to the linked device.
            PropertyEnumerator category = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
            p = _grid.AppendProperty(category, 10, CTranslate.Lng.Translate("#qroomdev.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(p);
            _grid.InitMultiselect(p, _col, "Caption");

            p = _grid.AppendProperty(category, 12, CTranslate.Lng.Translate("#qroomdev.usergrp"), _obj, "Groups", CTranslate.Help.Translate("#qroomdev.usergrp"));
            _grid.InitButton(p);
			_grid.InitMultiselect(p, _col, "Groups");
			
			p = _grid.AppendProperty(category, 17, CTranslate.Lng.Translate("#qdevice.gipc"), _obj, "GIPC", CTranslate.Help.Translate("#qdevice.gipc"),
				new PropertyValueDisplayedAsAttribute(new string[] { "", "" }));
			_grid.InitCheckbox(p);
			_grid.InitMultiselect(p, _col, "GIPC");

            #region device properties

            PropertyEnumerator device_cat = null;

            device_cat = _grid.AppendRootCategory(2, CTranslate.Lng.Translate("#qdevice.name"));

            p = _grid.AppendProperty(device_cat, 13, CTranslate.Lng.Translate("#grid.caption"), _obj, "DeviceCaption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(p);
            _grid.InitMultiselect(p, _col, "DeviceCaption");

            p = _grid.AppendProperty(device_cat, 14, CTranslate.Lng.Translate("#qdevice.tpl"), _obj, "DeviceTemplate", CTranslate.Help.Translate("#qdevice.tpl"));
            // The template row is built with InitField(p, false), unlike the caption rows.
            _grid.InitField(p, false);
            _grid.InitMultiselect(p, _col, "DeviceTemplate");

            // timerCount counts selected entries whose device has a timer id. counter stays 0 only
            // while every entry has the same DeviceInternalID and becomes -1 otherwise. Example:
            // ids "a","a" keep 0, while "a","b" give -1. An entry without a template compares as
            // "".
            int timerCount = 0;
            int counter = 0;

            string myID = null;
            CQuadRoomDevice rd = null;
            for(int n=0; n<_col.Count; n++)
            {
                rd = _col[n] as CQuadRoomDevice;
                if (rd.DeviceTimerID.Length > 0)
                {
                    timerCount++;
                }
                if (myID == null)
                {
                    myID = rd.DeviceInternalID;
                }
                else if (myID.CompareTo(rd.DeviceInternalID) != 0)
                {
                    counter = -1; // unterschiedliche devices
                }
            }

            // The timer checkbox appears as soon as at least one selected entry's device has a
            // timer id.
            if (timerCount > 0)
            {
                p = _grid.AppendProperty(device_cat, 15, CTranslate.Lng.Translate("#qdevice.usetimer"), _obj, "DeviceUseTimer", CTranslate.Help.Translate("#qdevice.usetimer"),
                    new PropertyValueDisplayedAsAttribute(new string[] { "", "" }));
                _grid.InitCheckbox(p);
                _grid.InitMultiselect(p, _col, "DeviceUseTimer");
            }

            // The sub-template list is offered only when all selected entries share one internal
            // id, because its choices come from _obj's own device. It also needs _obj's current
            // sub-template to be non-null.
            if (counter == 0 && _obj.DeviceSubTemplate != null)
            {
                p = _grid.AppendProperty(device_cat, 16, CTranslate.Lng.Translate("#qdevice.subtpl"), _obj, "DeviceSubTemplate", CTranslate.Help.Translate("#qdevice.subtpl"),
                    new PropertyValueDisplayedAsAttribute(false, _obj.DeviceSubTemplates));
                _grid.InitList(p);
                _grid.InitMultiselect(p, _col, "DeviceSubTemplate");
            }

            // Slot rows are built only for a single selection. Each slot of the linked device gets
            // a button row bound to the slot's Link property, using the slot's GridID as the field
            // id.
            if (_col.Count == 1)
            {
                if (_obj.Device != null && _obj.Device.Destination != null && _obj.Device.Destination is CQuadDevice)
                {
                    CQuadDevice device = (CQuadDevice) _obj.Device.Destination;
                    for (int n = 0; n < device.Slots.Count; n++)
                    {
                        CQuadDeviceSlot slot = device.Slots[n];

                        p = _grid.AppendProperty(device_cat, slot.GridID, slot.Slot.Text, slot, "Link", "");
                        _grid.InitButton(p, true);
                    }
                }
            }
            #endregion
	    }
        #endregion

        /// <summary>
        /// The getter never returns null: on first access it creates an empty link typed for
        /// CQuadDevice. Code that reads _Device directly can still see null.
        /// </summary>
        public CObjectLink Device
        {
            get
            {
                if (_Device == null)
                {
                    _Device = new CObjectLink(this, CQuadDevice.DataType);
                }
                return _Device;
            }
            set
            {
                _Device = value;
            }
        }

        public CQuadUserGroupSelector Groups
        {
            get
            {
                return _Groups;
            }
            set
            {
                _Groups = value;
            }
        }

        #region grid property
        /// <summary>
        /// Edits the linked object's caption itself, not this entry's caption. Writes are dropped
        /// while the link is unresolved.
        /// </summary>
        public string DeviceCaption
        {
            get
            {
                if (_Device != null && _Device.Destination != null)
                {
                    return _Device.Destination.Caption;
                }
                return "";
            }
            set
            {
                if (_Device != null && _Device.Destination != null)
                {
                    _Device.Destination.Caption = value;
                }
            }
        }

        /// <summary>
        /// Returns the template's text, or "" when there is no destination, no template, or the
        /// destination is not a CQuadDevice.
        /// </summary>
        public string DeviceTemplate
        {
            get
            {
                if (_Device != null && _Device.Destination != null && _Device.Destination is CQuadDevice && ((CQuadDevice)_Device.Destination).Template != null)
                {
                    return ((CQuadDevice)_Device.Destination).Template.ToString();
                }
                return "";
            }
        }

        /// <summary>
        /// Reads the template plugin's InternalID. CreateGrid compares this value across the
        /// selection to decide whether all entries share one device kind.
        /// </summary>
        public string DeviceInternalID
        {
            get
            {
                if (_Device != null && _Device.Destination != null && _Device.Destination is CQuadDevice && ((CQuadDevice)_Device.Destination).Template != null)
                {
                    return ((CQuadDevice)_Device.Destination).Template.External.InternalID;
                }
                return "";
            }
        }

		/// <summary>
		/// Returns "" unless the linked device has a non-empty TimerID. CreateGrid uses this to
		/// decide whether to show the timer checkbox.
		/// </summary>
		public string DeviceTimerID
        {
            get
            {
                if (_Device != null && _Device.Destination != null && _Device.Destination is CQuadDevice && ((CQuadDevice)_Device.Destination).TimerID.Length > 0)
                {
					return ((CQuadDevice)_Device.Destination).TimerID;
                }
                return "";
            }
        }
		
		/// <summary>
		/// Treats the destination as a CQuadDevice without a type test. The getter returns false
		/// and the setter does nothing while the link is unresolved.
		/// </summary>
		public bool DeviceUseTimer
		{
		    get
		    {
				return _Device != null && _Device.Destination != null && ((CQuadDevice)_Device.Destination).UseTimer;
			}
			set
			{
				if (_Device != null && _Device.Destination != null)
				{
					((CQuadDevice)_Device.Destination).UseTimer = value;
				}
			}
		}
		
		/// <summary>
		/// Walks from the device to its template and then to the template's plugin, and returns the
		/// plugin's help file. It returns "" if any step is missing.
		/// </summary>
		public string GetHelpFile()
		{
			if (_Device != null && _Device.Destination != null && _Device.Destination is CQuadDevice)
			{
				CQuadDevice quadDevice = _Device.Destination as CQuadDevice;
				if (quadDevice != null)
				{
					 CQuadDeviceTemplate quadDeviceTemplate = quadDevice.Template;
					 if (quadDeviceTemplate != null)
					 {
						CBasePlugIn basePlugIn = quadDevice.Template.External;
						if (basePlugIn != null)
						{
							return basePlugIn.GetHelpFile();
						}
					 }
				}
			}
			
			return "";
		}
		
		/// <summary>
		/// The setter stores the device's own array element whose Type equals the given item's
		/// Type, not the passed object. If several elements match, the last one wins; if none
		/// match, the current value stays.
		/// </summary>
		public CGridComboBoxItem DeviceSubTemplate
        {
            get
            {
                if (_Device != null && _Device.Destination != null)
                {
                    return ((CQuadDevice)_Device.Destination).SubTemplate;
                }
                return null;
            }
            set
            {
                if (_Device != null && _Device.Destination != null)
                {
					CGridComboBoxItem[] subTemplates = ((CQuadDevice)_Device.Destination).SubTemplates;
					if (subTemplates != null && subTemplates.Length > 0)
					{
						for (int n = 0; n < subTemplates.Length; n++)
						{
							if (subTemplates[n].Type == value.Type)
							{
								((CQuadDevice)_Device.Destination).SubTemplate = subTemplates[n];
							}
						}
					}
                }
            }
        }
		
		/// <summary>
		/// Supplies the choices for the sub-template list in CreateGrid, or null while unresolved.
		/// </summary>
		public CGridComboBoxItem[] DeviceSubTemplates
        {
            get
            {
                if (_Device != null && _Device.Destination != null)
                {
                    return ((CQuadDevice)_Device.Destination).SubTemplates;
                }
                return null;
            }
        }        
        #endregion

	    #region xml load save
        /// <summary>
        /// Reads the attributes of the current element. Device receives only an id here;
        /// RefreshLinks calls Device.Resolve() to bind it to an object.
        /// </summary>
        public override void LoadFromXml(XmlReader _xml)
        {
            _ID = parseInt(_xml.GetAttribute("id"));
            _Caption = _xml.GetAttribute("caption");

            Device.SetID(parseInt(_xml.GetAttribute("deviceid")));
            _Groups.SetMask(parseInt64(_xml.GetAttribute("usergrps"))); // bitmask

			// The gipc attribute is optional. When it is missing, _GIPC keeps its default of true
			// from CQuadUseGIPC.
			if (_xml.GetAttribute("gipc") != null)
			{
				_GIPC = parseBool(_xml.GetAttribute("gipc"));
			}
        }

        /// <summary>
        /// Writes one roomdevice element. The gipc attribute is written with bool.ToString and read
        /// back by LoadFromXml through parseBool.
        /// </summary>
        public override void SaveToXml(XmlWriter _xml)
        {
            _xml.WriteStartElement("roomdevice");
            _xml.WriteAttributeString("id", ID.ToString());
            _xml.WriteAttributeString("caption", _Caption);
            _xml.WriteAttributeString("deviceid", Device.GetStringID());
            _xml.WriteAttributeString("usergrps", _Groups.GetMask().ToString());  //bitmask
			_xml.WriteAttributeString("gipc", _GIPC.ToString());

	    	_xml.WriteEndElement();
        }
    	#endregion		
    
        /// <summary>
        /// After the base handling, and only when this entry has a caption and its device has a
        /// node in a tree, fills blank captions. The device gets the node's full path, and linked
        /// function devices and room devices get this entry's caption.
        /// </summary>
        protected override void Changed()
        {
            base.Changed();

            if (_Caption != null && _Caption.Length > 0)
            {
                if (Device != null && Device.Destination != null && Device.Destination is CQuadDevice && Node != null && Node.TreeView != null)
                {
                    CQuadDevice device = (CQuadDevice) Device.Destination;
                    // Only an empty string is replaced; a null caption stays null.
                    if (device.Caption != null && device.Caption.Length == 0)
                    {
                        device.Caption = Node.FullPath;
            }

					// linked  devices
                    List<CMetaObject> linked = device.GetLinkedList();
                    if (linked != null)
               {
                        for (int n = 0; n < linked.Count; n++)
                        {
                            if (linked[n] is CQuadFunctionDevice || linked[n] is CQuadRoomDevice)
                            {
                                if (linked[n].Caption != null && linked[n].Caption.Length == 0)
                        {
                                    linked[n].Caption = _Caption;
                        }
                    }
                    }
                    }
                    }
            }
        }
        #region general overrides

        /// <summary>
        /// Binds the stored device id to its object.
        /// </summary>
        public override void RefreshLinks()
        {
            Device.Resolve();
        }

        public override void Free(bool _followLinks)
        {
            base.Free(_followLinks);

            Device.Free();
        }

        /// <summary>
        /// Reports the device link so the project can see what this entry references.
        /// </summary>
        public override void GetLinks(ref List<CObjectLink> _lst)
        {
            _lst.Add(Device);
        }

        /// <summary>
        /// Grid field 11 accepts a device. Fields 20 and above ask the linked device. On the tree,
        /// devices, room devices and device templates are accepted.
        /// </summary>
        public override bool CanDrop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            if (_dest == DropDestination.Grid && _fieldID == 11 && _obj is CQuadDevice) // Device
            {
                return true;
            }
            if (_dest == DropDestination.Grid && _fieldID >= 20 && _obj != null && Device != null && Device.Destination != null)
            {
				return Device.Destination.CanDrop(_obj, _dest, _fieldID);
            }
            if (_dest == DropDestination.Tree && _obj is CQuadDevice)
            {
                return true;
            }
            if (_dest == DropDestination.Tree && _obj is CQuadRoomDevice)
            {
                return true;
            }
            if (_dest == DropDestination.Tree && _obj is CQuadDeviceTemplate)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true or the new instance when a case applies, and null otherwise.
        /// </summary>
        public override object Drop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            if (_dest == DropDestination.Grid && _fieldID == 11 && _obj is CQuadDevice) // Device
            {
                // Rebinds the link to the dropped device. Update then fills an empty caption from
                // that device.
                Device.Resolve(_obj);
                Update();

                return true;
            }
            if (_dest == DropDestination.Tree && _obj is CQuadDevice)
            {
                // Creates a room device named after the dropped device's node string, takes the
                // groups of this entry's parent, and inserts it at this entry's index so it lands
                // directly before this one.
                CQuadRoomDevice instance = (CQuadRoomDevice)_Project.CreateItem(DataType, true);
                instance.SetFullPath(null, _obj.ToNodeString());
                instance.Device.Resolve(_obj);

                instance.LearnFromParent(Parent);
                instance.SetAsParent(Parent, Node.Index);

                _Project.AddNewItem(instance);

                // tree update
                TreeNode node_add = new TreeNode(instance.ToNodeString());
                CMyTreeNodes.InitNewTreeNode(node_add, instance, Node.ContextMenuStrip, false);
                // The tree node is inserted at the same index as the model insertion, which keeps
                // the tree and the children list in step.
                Node.Parent.Nodes.Insert(Node.Index, node_add);
                Node.TreeView.SelectedNode = node_add;

                return instance;
            }
            // Reorders inside a room. Removing the moved entry shifts later indices down by one.
            // Example: moving index 1 onto a target at index 4 gives index 3, the target's
            // position after the removal.
            if (_dest == DropDestination.Tree && _obj is CQuadRoomDevice)
            {
                CQuadRoomDevice instance = _obj as CQuadRoomDevice;
                if (Parent is CQuadRoom)
                {
                    int index = Node.Index;
                    if (instance.Node != null && instance.Node.Parent == Node.Parent && instance.Node.Index < index)
                    {
                        index--;
                    }
                    instance.Parent.RemoveChild(instance);
                    Parent.InsertChild(instance, index);

                    if (Node.TreeView != null && Node.Parent != null) // tree update
                    {
                        Node.TreeView.BeginUpdate();
                        try
                        {
                            instance.Node.Parent.Nodes.Remove(instance.Node);
                            instance.ClearNode();

                            TreeNode node_add = new TreeNode(instance.ToNodeString());
                            CMyTreeNodes.InitNewTreeNode(node_add, instance, Node.ContextMenuStrip, false);
                            // Node.Index already reflects the removal of the moved node, so the
                            // new node lands directly before the target.
                            Node.Parent.Nodes.Insert(Node.Index, node_add);
                            Node.TreeView.SelectedNode = node_add;
                        }
                        finally
                        {
                            Node.TreeView.EndUpdate();
                        }
                    }
                }
                return true;
            }
            // Creates a new device from the template, registers it, then creates a room device
            // linked to it and inserts that before this entry. The device window is refreshed so
            // it lists the new device.
            if (_dest == DropDestination.Tree && _obj is CQuadDeviceTemplate)
            {
                CQuadDeviceTemplate tmp = _obj as CQuadDeviceTemplate;
                if (Parent is CQuadRoom)
                {
                    // dev
                    CQuadDevice new_device = (CQuadDevice)CHsProject.Project.CreateItem(CQuadDevice.DataType, true);
                    new_device.AfterInit(tmp);
                    new_device.SetFullPath("", "");
                    new_device.AfterCreate();

                    CHsProject.Project.AddNewItem(new_device);

                    // inst
                    CQuadRoomDevice instance = (CQuadRoomDevice)CHsProject.Project.CreateItem(DataType, true);
                    instance.AfterInit(null);
                    instance.SetFullPath(null, null);
                    instance.Device.Resolve(new_device);
                    instance.AfterCreate();
                    instance.SetAsParent(Parent, Node.Index);

                    CHsProject.Project.AddNewItem(instance);
                    FDock.RefreshWindow(CQuadDevice.DataType);

                    // tree update
                    if (Node != null && Node.TreeView != null)
                    {
                        Node.TreeView.BeginUpdate();
                        try
                        {
                            // This branch builds the node by hand instead of calling
                            // InitNewTreeNode; SetNode binds the instance to it.
                            TreeNode node_add = Node.Parent.Nodes.Insert(Node.Index, instance.ToNodeString());
                            node_add.Tag = instance;
                            node_add.ImageKey = instance.GetIconKey();
                            node_add.SelectedImageKey = node_add.ImageKey;
                            node_add.ContextMenuStrip = Node.ContextMenuStrip;
                            node_add.ToolTipText = instance.GetToolTipText();
                            instance.SetNode(node_add);
                            node_add.EnsureVisible();
                            Node.TreeView.SelectedNode = node_add;
                        }
                        finally
                        {
                            Node.TreeView.EndUpdate();
                        }
                    }
                }

                return true;
            }
            return null;
        }

        /// <summary>
        /// Fills an empty caption from the device's text, for example after a device is dropped
        /// onto field 11.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (_Caption == null || _Caption.Length == 0) // vorbelegung beim drag&drop
            {
                if (Device.Destination != null)
                {
                    _Caption = Device.Destination.ToString();
                }
            }
        }

        /// <summary>
        /// Clones the linked device with a new id as well, so the copy does not share the
        /// original's device. Each function device linked to the old device is cloned, rebound to
        /// the new device and appended to the same parent.
        /// </summary>
        public override CMetaObject MyClone(int _newID, object _tag)
        {
            CQuadRoomDevice instance = new CQuadRoomDevice();
            instance.ImportBaseFrom(this, _newID);

            // A caption entered in BeforeClone replaces the original caption.
            if (_CloneText != null)
            {
                instance._Caption = _CloneText;
            }
            else
            {
                instance._Caption = _Caption;
            }

            // Copies the mask instead of sharing the selector object.
            instance._Groups.SetMask(Groups.GetMask());

            // Device
            if (Device != null && Device.Destination != null)
            {
                CQuadDevice dev = (CQuadDevice)Device.Destination;
                CQuadDevice new_dev = (CQuadDevice)Device.Destination.MyClone(CHsProject.Project.GetNewID(), null);

                CHsProject.Project.AddNewItem(new_dev);

                // Funktionen des Device
				List<CMetaObject> list = dev.GetLinkedList();
				if (list != null)
				{
					for (int n = 0; n < list.Count; n++)
					{
                        if (list[n] is CQuadFunctionDevice)
                        {
                            CQuadFunctionDevice func = (CQuadFunctionDevice)list[n].MyClone(CHsProject.Project.GetNewID(), "no_device");
                            func.Device.Resolve(new_dev);
                            func.SetAsParent(list[n].Parent, -1);

                            CHsProject.Project.AddNewItem(func);
                        }
                    }
                }

                instance.Device.Resolve(new_dev);

                FDock.RefreshWindow(CQuadDevice.DataType);
                FDock.RefreshWindow(CQuadFunction.DataType);
            }

            return instance;
        }

        /// <summary>
        /// Attaches this entry to the object behind its tree parent at its node index. The device
        /// caption becomes the parent path plus separator plus caption: parent "House\Floor",
        /// separator "\" and caption "Lamp" give "House\Floor\Lamp".
        /// </summary>
        public override void AfterClone(CCopyStructure _copy, object _tag)
        {
            if (Node != null && Node.TreeView != null && Node.Parent != null && Node.Parent.Tag != null && Node.Parent.Tag is CMetaObject)
            {
                SetAsParent((CMetaObject)Node.Parent.Tag, Node.Index);

                if (Device != null && Device.Destination != null && Device.Destination is CQuadDevice)
                {
                    CQuadDevice device = (CQuadDevice)Device.Destination;
                    string parentPath = (Node.Parent.FullPath + Node.TreeView.PathSeparator);
                    device.Caption = parentPath + _Caption;

                    List<CMetaObject> list = device.GetLinkedList();
                    if (list != null)
                    {
                        for (int n = 0; n < list.Count; n++)
                        {
                            if (list[n] is CQuadFunctionDevice && list[n].Node != null && list[n].Node.TreeView != null)
                            {
                                // Tooltips of linked function devices that have a tree node are
                                // rebuilt after the caption change.
                                list[n].Node.ToolTipText = list[n].GetToolTipText();
        }
        }
    }
                }
            }
        }

        /// <summary>
        /// For Copy and Duplicate, asks for the copy's caption. Cancelling returns false and clears
        /// _CloneText. Other modes return true without a dialog.
        /// </summary>
        public override bool BeforeClone(CCopyStructure _copy)
        {
            _CloneText = null;

            if (_copy.Mode == CopyMode.Copy || _copy.Mode == CopyMode.Duplicate)
            {
                FTextInputBox dlg = new FTextInputBox();
                dlg.Init(CTranslate.Lng.Translate("#msg.duplicate.title"), CTranslate.Lng.Translate("#msg.duplicate.text"), Caption);
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _CloneText = dlg.GetText();
                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only a room passes on its group mask; any other parent is ignored.
        /// </summary>
        public override void LearnFromParent(CMetaObject _parent)
        {
            if (_parent is CQuadRoom)
            {
                _Groups.SetMask(((CQuadRoom)_parent).Groups.GetMask());
            }
        }

        /// <summary>
        /// Attaches only to a CQuadRoom. An index of -1 or below appends; any other parent leaves
        /// this entry unattached.
        /// </summary>
        public override void SetAsParent(CMetaObject _parent, int _index)
        {
            if (_parent is CQuadRoom)
            {
                if (_index > -1)
                {
                    _parent.InsertChild(this, _index);
                }
                else
                {
                    _parent.AddChild(this);
                }
            }
        }
		
		/// <summary>
		/// The tag "device" picks an existing device. The tag "devicetpl" picks a template and
		/// creates a new device from it. Returns true when the dialog ends with OK, even if no
		/// template was returned, and false on cancel or for any other tag.
		/// </summary>
		public override bool AfterInit(object _tag)
		{
			if (_tag != null && _tag is String)
			{
				if ((_tag as String).CompareTo("device") == 0) // auswahl des devices über dialog
				{
					FSelectObject dlgSelect = new FSelectObject();
					try
					{					
						dlgSelect.InitTree(CQuadDevice.DataType, 0);
						if(dlgSelect.ShowDialog() == DialogResult.OK)
						{
							Device.Resolve(dlgSelect.GetResult());

							return true;
						}
					}
					finally
					{
						// The dialog is cleared on every path, including when the method returns
						// true.
						dlgSelect.Clear();
					}
				}
				else if ((_tag as String).CompareTo("devicetpl") == 0) // auswahl des gerätetemplates
				{
					FSelectObject dlgSelect = new FSelectObject();
					try
					{					
						dlgSelect.InitTree(CQuadDeviceTemplate.DataType, 0);
						if(dlgSelect.ShowDialog() == DialogResult.OK)
						{
							CQuadDeviceTemplate selected = (CQuadDeviceTemplate) dlgSelect.GetResult();
							if (selected != null)
							{
								// create a new device
								CQuadDevice new_device = (CQuadDevice)CHsProject.Project.CreateItem(CQuadDevice.DataType, true);
								new_device.AfterInit(selected);
								new_device.SetFullPath("", "");
								new_device.AfterCreate();

								CHsProject.Project.AddNewItem(new_device);

								Device.Resolve(new_device);

								FDock.RefreshWindow(CQuadDevice.DataType);
							}							

							return true;
						}
					}
					finally
					{
						dlgSelect.Clear();
					}
				}	
			}
			return false;
		}
		
		/// <summary>
		/// Preview support is delegated to the linked device and treats the destination as a
		/// CQuadDevice.
		/// </summary>
		public override bool HasPreview()
		{	
			return Device != null && Device.Destination != null && ((CQuadDevice) Device.Destination).HasPreview();
		}
		
		public override void ShowPreview(object o)
		{
			if (Device != null && Device.Destination != null && ((CQuadDevice) Device.Destination).HasPreview())
			{
				((CQuadDevice) Device.Destination).ShowPreview(o);
			}
		}
		
		/// <summary>
		/// Shows the linked object's icon and falls back to the base icon while unresolved.
		/// </summary>
		public override String GetIconKey()
		{
			if (Device != null && Device.Destination != null)
			{
				return Device.Destination.GetIconKey();
			}
			
			return base.GetIconKey();
		}
		
		/// <summary>
		/// Pasting is allowed only into a CQuadRoom whose IsRoom is true.
		/// </summary>
		public override bool CanPaste(object _dest, CCopyStructure _copy)
        {
            if (_dest is CQuadRoom && (_dest as CQuadRoom).IsRoom)
            {
	           	return true;
	        }
			return false;
        }
        
		/// <summary>
		/// Moving into a room detaches this entry from its current parent and appends it to the
		/// room. Any other destination goes to the base handling.
		/// </summary>
		public override void BeforeMove(object _dest, CCopyStructure _copy)
		{
			if (_dest is CMetaObject && _dest is CQuadRoom && (_dest as CQuadRoom).IsRoom)
			{
                // aus dem parent löschen
				if (Parent != null)
				{
					Parent.RemoveChild(this);
				}

				// dem raum hinzufügen
                (_dest as CQuadRoom).AddChild(this);
			}
			else
			{
                base.BeforeMove(_dest, _copy);
		}
		}
		
		/// <summary>
		/// Formats the translated tooltip with this entry, the device and the template. The base
		/// text is used when the device or template is missing.
		/// </summary>
		public override String GetToolTipText()
		{
			if (_Device != null && _Device.Destination != null && ((CQuadDevice) _Device.Destination).Template != null)
			{
				return string.Format(CTranslate.Lng.Translate("#tooltips.roomdevice"), ToString(), _Device.Destination.ToString(), ((CQuadDevice) _Device.Destination).Template.ToString());
			}	
			return base.GetToolTipText();
		}
		#endregion
    }
}
