/*
 * Holds one entry under a function: a link to a device plus allowed user groups and a GIPC flag.
 * It builds the property grid for one or more selected entries and reads and writes itself as a
 * "functiondevice" XML element. Most getters forward to the linked CQuadDevice or its template and
 * fall back to empty values while no device is linked. Drag and drop, cloning and init dialogs
 * create, link or move devices and keep the tree nodes in step with the project data.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using de.welvavia.config_lib;
using de.welvavia.config_net.ui;
using de.welvavia.config_net.ui.dialog;
using de.welvavia.config_net.ui.grid;
using VisualHint.SmartPropertyGrid;

namespace de.welvavia.config_net.data
{
    #region CQuadFunctionDevice
    public class CQuadFunctionDevice : CQuadUseGIPC
    {
        #region Member

        /// <summary>
        /// Type code passed to CreateItem when new entries of this class are created during drops.
        /// </summary>
        public const int DataType = 999010;

        // -------------------------------------------------------------

        /// <summary>Mapping Funktion- Gerät-Typ/Aussehen im Baum</summary>
        private CObjectLink _Device = null;
        /// <summary>Text für Clonen (Eingabe)</summary>
        private string _CloneText;
        /// <summary>Erlaubte Benutzergruppen für das Gerät</summary>
        private CQuadUserGroupSelector _Groups = new CQuadUserGroupSelector();

        #endregion
        #region Property

        /// <summary>Verlinktes Device</summary>
        public CObjectLink Device
        {
            // Creates the link on first read, so callers never get null. The other properties read
            // _Device directly and return their empty defaults until this getter has run at least
            // once.
            get
            {
                // The link is created with CQuadDevice.DataType as its target type and this object
                // as its owner.
                if (_Device == null) _Device = new CObjectLink(this, CQuadDevice.DataType);
                return _Device;
            }
            // Assigning null is allowed; the next read creates a fresh, unresolved link.
            set { _Device = value; }
        }
        /// <summary>Bezeichnung des Gerätes (aus Gerät)</summary>
        public string DeviceCaption
        {
            // Returns an empty string rather than null when no device is resolved, so the grid
            // cell shows blank.
            get
            {
                if (_Device != null && _Device.Destination != null)
                {
                    return _Device.Destination.Caption;
                }
                return "";
            }
            // Writes straight through to the linked device, so renaming here renames the shared
            // device object.
            set
            {
                if (_Device != null && _Device.Destination != null)
                {
                    _Device.Destination.Caption = value;
                }
            }
        }
        /// <summary>Bezeichnung des Templates</summary>
        public string DeviceTemplate
        {
            // Each step of the chain is checked, so a missing device or template yields "" instead
            // of an exception.
            get
            {
                if (_Device != null && _Device.Destination != null && _Device.Destination is CQuadDevice &&
                    (_Device.Destination as CQuadDevice).Template != null)
                {
                    return (_Device.Destination as CQuadDevice).Template.ToString();
                }
                return "";
            }
        }
        /// <summary>Interne Bezeichnung des Templates</summary>
        public string DeviceInternalID
        {
            // Gives the internal ID of the template's plug-in. CreateGrid compares this value
            // across a multi-selection to decide whether sub-templates can be edited together.
            get
            {
                if (_Device != null && _Device.Destination != null && _Device.Destination is CQuadDevice &&
                    (_Device.Destination as CQuadDevice).Template != null)
                {
                    return (_Device.Destination as CQuadDevice).Template.External.InternalID;
                }
                return "";
            }
        }
        /// <summary>Timer ID</summary>
        public string DeviceTimerID
        {
            // Non-empty only when the linked device has a timer ID. CreateGrid counts these to
            // decide whether to show the timer checkbox.
            get
            {
                if (_Device != null && _Device.Destination != null && _Device.Destination is CQuadDevice &&
                    (_Device.Destination as CQuadDevice).TimerID.Length > 0)
                {
                    return (_Device.Destination as CQuadDevice).TimerID;
                }
                return "";
            }
        }
        /// <summary>Timer verwenden</summary>
        public bool DeviceUseTimer
        {
            // Reads the timer flag from the linked device; false when nothing is linked.
            get
            {
                if (_Device != null && _Device.Destination != null)
                {
                    return (_Device.Destination as CQuadDevice).UseTimer;
                }
                return false;
            }
            // Without a resolved device the value is dropped silently.
            set
            {
                if (_Device != null && _Device.Destination != null)
                {
                    (_Device.Destination as CQuadDevice).UseTimer = value;
                }
            }
        }
        /// <summary>Darstellung mit Unterkategorie</summary>
        public CGridComboBoxItem DeviceSubTemplate
        {
            // Returns the device's current sub-template, or null when no device is linked.
            // CreateGrid treats null as "no sub-template row".
            get
            {
                if (_Device != null && _Device.Destination != null)
                {
                    return (_Device.Destination as CQuadDevice).SubTemplate;
                }
                return null;
            }
            // The value coming back from the grid list is matched by Type against the device's own
            // SubTemplates array, and that array's item is stored. If several share the Type, the
            // last match wins. If none match, the old sub-template stays.
            set
            {
                if (_Device != null && _Device.Destination != null)
                {
                    CGridComboBoxItem[] tl = (_Device.Destination as CQuadDevice).SubTemplates;

                    if (tl != null && tl.Length > 0)
                    {
                        for (int n = 0; n < tl.Length; n++)
                        {
                            if (tl[n].Type == value.Type)
                            {
                                (_Device.Destination as CQuadDevice).SubTemplate = tl[n];
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Supplies the choices for the sub-template list in the grid.
        /// </summary>
        public CGridComboBoxItem[] DeviceSubTemplates
        {
            get
            {
                if (_Device != null && _Device.Destination != null)
                {
                    return (_Device.Destination as CQuadDevice).SubTemplates;
                }
                return null;
            }
        }
        /// <summary>Erlaubte Benutzergruppen für das Gerät</summary>
        public CQuadUserGroupSelector Groups
        {
            // Exposed to the grid under the name "Groups"; the mask is stored in XML as
            // "usergrps".
            get { return _Groups; }
            set { _Groups = value; }
        }
        #endregion
        #region Function

        /// <summary>Grid aufbauen</summary>
        public static void CreateGrid(
            CQuadFunctionDevice _obj,
            CMyGrid _grid,
            CMetaObjectCollection _col)
        {
            // Returns before touching the grid when there is no grid. _obj supplies the displayed
            // values and _col holds every selected object for multi-select editing.
            if (_grid == null) return;

            // Grid initialisieren
            _grid.ClearGrid();

            // Allgemeine Daten
            PropertyEnumerator pe = _grid.AppendRootCategory(
                (int)GridGroupID.General,
                CTranslate.Lng.Translate("#grid.maingroup"));

            // Each row is bound by property name, so the strings "Caption", "Groups" and so on
            // must match the property names of this class.
            PropertyEnumerator ce = _grid.AppendProperty(pe,
                (int)QuadFunctionDeviceGridID.Caption,
                CTranslate.Lng.Translate("#qfctdev.caption"),
                _obj, "Caption",
                CTranslate.Help.Translate("#grid.caption"));
            // Every row is registered with InitMultiselect under the same property name, so an
            // edit applies across all objects in _col.
            _grid.InitField(ce);
            _grid.InitMultiselect(ce, _col, "Caption");

            // Gruppenzuordnung
            ce = _grid.AppendProperty(pe,
                (int)QuadFunctionDeviceGridID.Groups,
                CTranslate.Lng.Translate("#qfctdev.usergrp"),
                _obj, "Groups",
                CTranslate.Help.Translate("#qroomdev.usergrp"));
            // Groups is edited through a button, not typed inline.
            _grid.InitButton(ce);
            _grid.InitMultiselect(ce, _col, "Groups");

            // The GIPC row shows a checkbox; the display attribute gives empty labels for both
            // states.
            ce = _grid.AppendProperty(pe,
                (int)QuadFunctionDeviceGridID.GIPC,
                CTranslate.Lng.Translate("#qdevice.gipc"),
                _obj, "GIPC",
                CTranslate.Help.Translate("#qdevice.gipc"), new Attribute[]
                        {
	                        new PropertyValueDisplayedAsAttribute(new string[] { "", "" }),
                        });
            // Same checkbox setup as the timer row below.
            _grid.InitCheckbox(ce);
            _grid.InitMultiselect(ce, _col, "GIPC");

            // Clears the general category so pe can take the device category next.
            pe = null;

            // Device
            pe = _grid.AppendRootCategory(
                (int)GridGroupID.Name,
                CTranslate.Lng.Translate("#qdevice.name"));

            // Device Caption
            ce = _grid.AppendProperty(pe,
                (int)QuadFunctionDeviceGridID.DeviceCaption,
                CTranslate.Lng.Translate("#grid.caption"),
                _obj, "DeviceCaption",
                CTranslate.Help.Translate("#grid.caption"));
            // Caption of the linked device, edited in place through DeviceCaption.
            _grid.InitField(ce);
            _grid.InitMultiselect(ce, _col, "DeviceCaption");

            // Template (Darstellung)
            ce = _grid.AppendProperty(pe,
                (int)QuadFunctionDeviceGridID.DeviceTemplate,
                CTranslate.Lng.Translate("#qdevice.tpl"),
                _obj, "DeviceTemplate",
                CTranslate.Help.Translate("#qdevice.tpl"));
            // Template is shown as a button row; DeviceTemplate has no setter, so the value is not
            // typed in here.
            _grid.InitButton(ce, false);
            _grid.InitMultiselect(ce, _col, "DeviceTemplate");

            // Timervariable
            int iUsed = 0;
            // iSubT stays 0 only while every selected entry reports the same DeviceInternalID.
            // Example: IDs "A","A" keep 0; "A","B" set it to -1 and hide the sub-template row.
            int iSubT = 0;
            // Holds the first entry's internal ID as the reference for the comparison.
            string sTpl = null;
            // Every element of _col is cast with as, so the selection is expected to hold only
            // objects of this class.
            CQuadFunctionDevice fd = null;
            // iUsed counts how many selected entries have a timer ID.
            for (int n = 0; n < _col.Count; n++)
            {
                fd = _col[n] as CQuadFunctionDevice;
                // Example: three selected, one with a timer ID, gives iUsed 1, which is enough to
                // show the checkbox.
                if (fd.DeviceTimerID.Length > 0) iUsed++;
                // The first entry sets the reference ID; every later one is compared against it.
                if (sTpl == null) sTpl = fd.DeviceInternalID;
                else
                {
                    // An exact string compare, so a case difference counts as a different
                    // template.
                    if (sTpl.CompareTo(fd.DeviceInternalID) != 0)
                        iSubT = -1;
                }
            }

            // The timer row appears if at least one selected device has a timer ID.
            if (iUsed > 0)
            {
                // Bound to DeviceUseTimer, which reads and writes the flag on each linked device.
                ce = _grid.AppendProperty(pe,
                    (int)QuadFunctionDeviceGridID.DeviceUseTimer,
                    CTranslate.Lng.Translate("#qdevice.usetimer"),
                    _obj, "DeviceUseTimer",
                    CTranslate.Help.Translate("#qdevice.usetimer"),
                    new Attribute[]
                        {
	                        new PropertyValueDisplayedAsAttribute(new string[] { "", "" }),
                        });
                // A checkbox again, with empty labels for both states.
                _grid.InitCheckbox(ce);
                // Registered for multi-select so one click sets the flag on every selected entry.
                _grid.InitMultiselect(ce, _col, "DeviceUseTimer");
            }

            // Subtemplate (Taster)
            if (iSubT == 0 && _obj.DeviceSubTemplate != null)
            {
                // The choices are DeviceSubTemplates of _obj only; the row is shown only when
                // every selected entry shares one template, so the list fits all of them.
                ce = _grid.AppendProperty(pe,
                    (int)QuadFunctionDeviceGridID.DeviceSubTemplate,
                    CTranslate.Lng.Translate("#qdevice.subtpl"),
                    _obj, "DeviceSubTemplate",
                    CTranslate.Help.Translate("#qdevice.subtpl"),
                    new PropertyValueDisplayedAsAttribute(
                        false, _obj.DeviceSubTemplates)
                        );
                // Shown as a drop-down list, not a free-text field.
                _grid.InitList(ce);
                // A choice is written back through the DeviceSubTemplate setter, which matches it
                // by Type on each device.
                _grid.InitMultiselect(ce, _col, "DeviceSubTemplate");
            }

            // Slot link rows are added only for a single selection, since each device has its own
            // slots.
            if (_col.Count == 1)
            {

                // Nothing is added when no device is resolved.
                if (_obj.Device != null && _obj.Device.Destination != null)
                {
                    // Only a CQuadDevice has slots, so other link targets are skipped.
                    if (_obj.Device.Destination is CQuadDevice)
                    {
                        // Cast once and reused in the slot loop.
                        CQuadDevice qd = (_obj.Device.Destination as CQuadDevice);
                        // One row per slot, bound to the slot's "Link" property and identified by
                        // the slot's own GridID.
                        for (int n = 0; n < qd.Slots.Count; n++)
                        {
                            // The slot object itself, not this entry, is the data source of the
                            // row.
                            CQuadDeviceSlot slot = qd.Slots[n];

                            // The slot's Slot.Text is used as the row label.
                            ce = _grid.AppendProperty(pe,
                                slot.GridID,
                                slot.Slot.Text,
                                slot,
                                "Link");
                            // Slot rows are button rows; drops onto them reach CanDrop and Drop
                            // through their field ID.
                            _grid.InitButton(ce, true);
                        }
                    }
                }
            }
        }

        /// <summary>Hilfedatei zurückgeben</summary>
        public string GetHelpFile()
        {
            // Walks device, template and plug-in in turn; the help file comes from the template's
            // plug-in.
            if (_Device != null && _Device.Destination != null)
            {
                // A destination of another type has no template, so "" is returned.
                if (_Device.Destination is CQuadDevice)
                {
                    // The same cast as in the is check above.
                    CQuadDevice qd = (_Device.Destination as CQuadDevice);
                    // Always true after the is check.
                    if (qd != null)
                    {
                        // Without a template there is no plug-in to ask.
                        CQuadDeviceTemplate td = qd.Template;
                        // A missing template gives "".
                        if (td != null)
                        {
                            // The template's External is the plug-in object.
                            CBasePlugIn bp = qd.Template.External;
                            // A missing plug-in gives "" as well.
                            if (bp != null)
                            {
                                // The plug-in decides which help file is returned.
                                return bp.GetHelpFile();
                            }
                        }
                    }
                }
            }
            // Any missing link in the chain gives an empty string, not null.
            return "";
        }

        /// <summary>Laden von XML</summary>
        public override void LoadFromXml(XmlReader _xml)
        {
            // Reads the attributes that SaveToXml writes. Missing numeric attributes are handed as
            // null to the parse helpers.
            _ID = parseInt(_xml.GetAttribute("id"));
            // Null if the caption attribute is absent; Update later fills an empty caption from
            // the device.
            _Caption = _xml.GetAttribute("caption");
            // Going through the Device property creates the link first. Only the ID is stored
            // here; RefreshLinks calls Resolve on the link.
            this.Device.SetID(parseInt(_xml.GetAttribute("deviceid")));
            // User groups are stored as a 64-bit mask.
            _Groups.SetMask(parseInt64(_xml.GetAttribute("usergrps")));
            // gipc is optional; when it is absent, the current _GIPC value stays.
            if (_xml.GetAttribute("gipc") != null)
                _GIPC = parseBool(_xml.GetAttribute("gipc"));
        }

        /// <summary>Speichern nach XML</summary>
        public override void SaveToXml(XmlWriter _xml)
        {
            // The element name and attribute names must match those read in LoadFromXml.
            _xml.WriteStartElement("functiondevice");

            // The ID is written from base.ID.
            _xml.WriteAttributeString("id", base.ID.ToString());
            // The caption is written as it is.
            _xml.WriteAttributeString("caption", _Caption);
            // The device is written as its string ID, which LoadFromXml reads back as "deviceid".
            _xml.WriteAttributeString("deviceid", this.Device.GetStringID());
            // The mask is written as a number and read back with parseInt64.
            _xml.WriteAttributeString("usergrps", _Groups.GetMask().ToString());
            // Written as bool.ToString(), which gives "True" or "False".
            _xml.WriteAttributeString("gipc", _GIPC.ToString());

            // Closes the "functiondevice" element.
            _xml.WriteEndElement();
        }

        /// <summary>Änderungsevent</summary>
        protected override void Changed()
        {
            // Base handling runs first, then an empty device caption is filled.
            base.Changed();

            // Bezeichnung ggf. aktualisieren
            if (this.Device != null && this.Device.Destination != null)
            {
                // Needs a node inside a tree view, since the caption is taken from the node's
                // FullPath.
                if (this.Device.Destination is CQuadDevice && this.Node != null && this.Node.TreeView != null)
                {
                    // A direct cast, safe here because of the is check.
                    CQuadDevice dev = (CQuadDevice)this.Device.Destination;
                    // Only an empty, non-null caption is replaced, so a name already given to the
                    // device is kept.
                    if (dev.Caption != null && dev.Caption.Length == 0)
                    {
                        // Example: node path "House\Ground\Light" becomes the device caption.
                        dev.Caption = this.Node.FullPath;
                    }
                }
            }
        }

        /// <summary>Elemente neu laden</summary>
        public override void RefreshLinks()
        {
            // Resolves the stored device ID into the device object.
            this.Device.Resolve();
        }

        /// <summary>Speicher freigeben</summary>
        public override void Free(bool _followLinks)
        {
            // Base cleanup runs before the device link is freed.
            base.Free(_followLinks);

            // Going through Device creates a link if none existed, then frees it.
            this.Device.Free();
        }

        /// <summary>Liste der verlinken Objekte</summary>
        public override void GetLinks(ref List<CObjectLink> _lst)
        {
            // The single link of this object; the Device getter ensures it is not null.
            _lst.Add(Device);
        }

        /// <summary>Darf Objekt hier reingezogen werden</summary>
        public override bool CanDrop(CMetaObject _obj,
            DropDestination _dest, int _fieldID)
        {
            // A drop on the Device row accepts only a CQuadDevice.
            if (_dest == DropDestination.Grid &&
                _fieldID == (int)QuadFunctionDeviceGridID.Device)
            {
                // Any other object on the Device row gives false.
                if (_obj is CQuadDevice) return true;
            }
            else if (_dest == DropDestination.Grid && _fieldID >= (int)QuadFunctionDeviceGridID.Link)
            {
                // Field IDs at or above Link are forwarded to the linked device's own CanDrop.
                if (_obj != null)
                {
                    // Without a resolved device, such drops are refused.
                    if (this.Device != null && this.Device.Destination != null)
                    {
                        // The linked device decides whether the drop is accepted.
                        return (this.Device.Destination.CanDrop(_obj, _dest, _fieldID));
                    }
                }
            }
            else if (_dest == DropDestination.Tree)
            {
                // In the tree, devices, other entries of this class and device templates are
                // accepted; every other case returns false.
                if (_obj is CQuadDevice)
                {
                    // Dropping a device onto this entry is allowed.
                    return true;
                }
                else if (_obj is CQuadFunctionDevice)
                {
                    // Dropping another entry of this class onto this one is allowed.
                    return true;
                }
                else if (_obj is CQuadDeviceTemplate)
                {
                    // Dropping a device template onto this entry is allowed.
                    return true;
                }
            }
            // Every case not handled above refuses the drop.
            return false;
        }

        /// <summary>Objekt reingezogen</summary>
        public override object Drop(CMetaObject _obj,
            DropDestination _dest, int _fieldID)
        {
            // The return value depends on the branch: true, the new entry, the device's result, or
            // null when nothing was done.
            if (_dest == DropDestination.Grid &&
                _fieldID == (int)QuadFunctionDeviceGridID.Device)
            {
                // A device dropped on the Device row replaces the link.
                if (_obj is CQuadDevice)
                {
                    // The link is re-resolved to the dropped device.
                    this.Device.Resolve(_obj);
                    // Update then fills an empty caption from the new device.
                    this.Update();
                    // Signals that the drop was handled.
                    return true;
                }
            }
            else if (_dest == DropDestination.Grid && _fieldID >= (int)QuadFunctionDeviceGridID.Link)
            {
                // Slot rows are forwarded to the device's own Drop.
                if (_obj != null && this.Device.Destination != null)
                {
                    // The device's Drop result is returned as it is.
                    return this.Device.Destination.Drop(_obj, _dest, _fieldID);
                }
            }
            else if (_dest == DropDestination.Tree)
            {
                // A device dropped in the tree makes a new entry for it. The entry is inserted at
                // this node's index, so it appears just before this one in the same function.
                if (_obj is CQuadDevice)
                {
                    // Ist auf CQuadDevice gelegt worden
                	CQuadFunctionDevice cp = (CQuadFunctionDevice)_Project.CreateItem(DataType, true);
                    // The caption comes from the dropped device's node text.
                    cp.SetFullPath(null, _obj.ToNodeString());
                    // The new entry is linked to the dropped device.
                    cp.Device.Resolve(_obj);
                    // LearnFromParent is overridden to do nothing in this class.
                    cp.LearnFromParent(this.Parent);
                    // Inserted at this node's index in the same parent function.
                    cp.SetAsParent(this.Parent, this.Node.Index);
                    // The entry is registered in the project before its tree node is built.
                    _Project.AddNewItem(cp);

                    // Knoten
                    TreeNode n = new TreeNode(cp.ToNodeString());
                    // The new node reuses this node's context menu.
                    CMyTreeNodes.InitNewTreeNode(n, cp, this.Node.ContextMenuStrip, false);
                    // Placed at the same index in the tree as in the data model, keeping both
                    // orders in step.
                    CMyTreeNodes.InsertNode(this.Node.Parent, n, this.Node.Index);
                    // Post-create handling runs last, once the entry is in the project and the
                    // tree.
                    cp.AfterCreate();

                    // The new entry itself is returned.
                    return cp;
                }
                else if (_obj is CQuadFunctionDevice)
                {
                    // Dropping another entry of this class moves it to this entry's position.
                    CQuadFunctionDevice fd = (_obj as CQuadFunctionDevice);

                    // Item verschieben
                    if (this.Parent is CQuadFunction)
                    {
                        // Removed from its old parent before insertion, so it is never a child of
                        // both.
                        fd.Parent.RemoveChild(fd);
                        // Inserted at this node's index, so it lands before this entry.
                        this.Parent.InsertChild(fd, this.Node.Index);

                        // Verschieben auch im GUI
                        if (Node.TreeView != null && Node.Parent != null)
                        {
                            // The node move is batched between BeginUpdate and EndUpdate; the
                            // finally ensures EndUpdate runs even if the move throws.
                            Node.TreeView.BeginUpdate();
                            try
                            {
                                // The tree node is moved the same way as the data object.
                                fd.Node.Parent.Nodes.Remove(fd.Node);
                                // The same index as in the data model keeps tree and model in the
                                // same order.
                                Node.Parent.Nodes.Insert(this.Node.Index, fd.Node);
                                // The moved entry is scrolled into view.
                                fd.Node.EnsureVisible();
                                // The moved entry is then selected.
                                Node.TreeView.SelectedNode = fd.Node;
                            }
                            finally
                            {
                                // Always re-enables drawing of the tree.
                                Node.TreeView.EndUpdate();
                            }
                        }
                    }
                    // Returns true even when the parent is not a CQuadFunction and nothing moved.
                    return true;
                }
                else if (_obj is CQuadDeviceTemplate)
                {
                    // Ist auf CQuadDeviceTemplate gelegt worden
                    CQuadDeviceTemplate dt = (_obj as CQuadDeviceTemplate);
                    // A template dropped here creates a new device from it and a new entry linking
                    // to that device.
                    if (this.Parent is CQuadFunction)
                    {
                        // The device is created and initialised from the template before it is
                        // registered in the project.
                        CQuadDevice qd = (CQuadDevice)CHsProject.Project.CreateItem(CQuadDevice.DataType, true);
                        // AfterInit takes the dropped template.
                        qd.AfterInit(dt);
                        // An empty path and name are given to the new device.
                        qd.SetFullPath("", "");
                        // Post-create handling runs for the device before it is registered.
                        qd.AfterCreate();
                        // The device is added to the project before the entry that links to it.
                        CHsProject.Project.AddNewItem(qd);

                        // Fkt hinter mich schalten
                        CQuadFunctionDevice cp = (CQuadFunctionDevice)CHsProject.Project.CreateItem(DataType, true);
                        // A null tag skips both selection dialogs in AfterInit.
                        cp.AfterInit(null);
                        // A null path and name are given to the new entry.
                        cp.SetFullPath(null, null);
                        // The new entry is linked to the device just created.
                        cp.Device.Resolve(qd);
                        // Post-create handling runs before the entry is placed.
                        cp.AfterCreate();
                        // Placed at this node's index in the parent function.
                        cp.SetAsParent(this.Parent, this.Node.Index);
                        // The entry is added to the project after it has a parent.
                        CHsProject.Project.AddNewItem(cp);

                        // Datafenster aktualisieren
                        FDock.RefreshWindow(CQuadDevice.DataType);

                        // GUI
                        if (Node != null && Node.TreeView != null)
                        {
                            // The node is added inside a batched update; finally ensures EndUpdate
                            // runs.
                            Node.TreeView.BeginUpdate();
                            try
                            {
                                // The node text comes from the new entry.
                                TreeNode n = new TreeNode(cp.ToNodeString());
                                // The node reuses this node's context menu.
                                CMyTreeNodes.InitNewTreeNode(n, cp,
                                    this.Node.ContextMenuStrip, false);
                                // Inserted at this node's index in the parent node.
                                CMyTreeNodes.InsertNode(this.Node.Parent, n, this.Node.Index);
                            }
                            finally
                            {
                                // Always re-enables drawing of the tree.
                                Node.TreeView.EndUpdate();
                            }
                        }
                    }
                    // Returns true even when the parent is not a CQuadFunction and nothing was
                    // created.
                    return true;
                }
            }
            // Null means the drop was not handled.
            return null;
        }

        /// <summary>Aktualisieren</summary>
        public override void Update()
        {
            // Fills an empty or null caption from the device's ToString; a caption already set is
            // kept.
            base.Update();

            // Bezeichnung
            if (_Caption == null || _Caption.Length == 0)
            {
                // Without a resolved device the caption stays empty.
                if (this.Device.Destination != null)
                {
                    // The device's ToString supplies the default caption.
                    _Caption = this.Device.Destination.ToString();
                }
            }
        }

        /// <summary>Vor Clonen kurz anfassen und austauschen</summary>
        public override bool BeforeClone(CCopyStructure _copy)
        {
            // Reset first so a name typed for an earlier clone is not reused.
            _CloneText = null;
            // Only Copy and Duplicate ask for a new name; every other mode goes ahead without a
            // dialog.
            if (_copy.Mode == CopyMode.Copy || _copy.Mode == CopyMode.Duplicate)
            {
                // The dialog is pre-filled with the current caption.
                FTextInputBox f = new FTextInputBox();
                f.Init(CTranslate.Lng.Translate("#msg.duplicate.title"),
                    CTranslate.Lng.Translate("#msg.duplicate.text"), this.Caption);
                // Cancel returns false, which stops the clone.
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // MyClone uses this text as the caption of the copy.
                    _CloneText = f.GetText();
                    // A name was entered, so the clone goes ahead.
                    return true;
                }
                else return false;
            }
            else
            {
                // Modes other than Copy and Duplicate need no new name.
                return true;
            }
        }

        /// <summary>Objekt kopieren</summary>
        public override CMetaObject MyClone(int _newID, object _tag)
        {
            // Base data is copied under the new ID, then caption, groups and device are set below.
            CQuadFunctionDevice prog = new CQuadFunctionDevice();
            // ImportBaseFrom copies the base data from this object.
            prog.ImportBaseFrom(this, _newID);

            // Without a name from BeforeClone, the copy keeps the original caption.
            if (_CloneText == null)
            {
                // The original caption is reused.
                prog._Caption = this._Caption;
            }
            else
            {
                // The name typed in BeforeClone becomes the caption.
                prog._Caption = _CloneText;
            }
            // The group mask is copied as a number.
            prog._Groups.SetMask(this.Groups.GetMask());

            // A tag string that contains "no_device" leaves the copy without a device.
            if (_tag is string && (_tag as string).Contains("no_device"))
            {
                // The field is cleared, then the Device getter builds a new empty link, which is
                // cleared.
                prog._Device = null;
                // Clear empties the newly built link.
                prog.Device.Clear();
            }
            else
            {
                // Otherwise the device is cloned too, so original and copy never share one device.
                if (this.Device != null && this.Device.Destination != null)
                {
                    // Cast to CQuadDevice.
                    CQuadDevice qd = (CQuadDevice)this.Device.Destination;

                    // Gerät clonen
                    CQuadDevice dev1 = (CQuadDevice)this.Device.Destination.MyClone(CHsProject.Project.GetNewID(), null);
                    // The device copy is added to the project.
                    CHsProject.Project.AddNewItem(dev1);

                    // The copy is linked to the new device.
                    prog.Device.Resolve(dev1);
                    // The device window is refreshed to show the new device.
                    FDock.RefreshWindow(CQuadDevice.DataType);
                }
            }
            // The finished copy is returned.
            return prog;
        }

        /// <summary>AfterClone z.B. neu einsortieren</summary>
        public override void AfterClone(CCopyStructure _copy, object _tag)
        {
            // Runs only when the node has a parent node whose Tag is a CMetaObject.
            if (Node != null && Node.TreeView != null && Node.Parent != null &&
                Node.Parent.Tag != null && Node.Parent.Tag is CMetaObject)
            {
                // DragDrop and every mode other than Duplicate append at the end; Duplicate
                // inserts at this node's index.
                if (_copy.Mode == CopyMode.DragDrop)
                {
                    // An index of -1 appends at the end.
                    this.SetAsParent(Node.Parent.Tag as CMetaObject, -1);
                }
                else if (_copy.Mode == CopyMode.Duplicate)
                {
                    // Duplicate inserts at this node's index.
                    this.SetAsParent(Node.Parent.Tag as CMetaObject, Node.Index);
                }
                else
                {
                    // Every other mode appends at the end.
                    this.SetAsParent(Node.Parent.Tag as CMetaObject, -1);
                }

                // Es wurde ein neues Gerät angelegt. Hänge auch hier mit den gleichen Pfad
                // an, damit man sieht, wo es klemmt
                if (this.Device != null && this.Device.Destination != null)
                {
                    // The cloned device is renamed to the parent path plus separator plus caption.
                    // Example: parent path "House\Ground" with separator "\" and caption "Light"
                    // gives "House\Ground\Light".
                    string tag = Node.Parent.FullPath + Node.TreeView.PathSeparator;
                    // The device caption is set from the path and this entry's caption.
                    this.Device.Destination.Caption = tag + _Caption;
                }
            }
        }

        /// <summary>Vorfahren anhand einer anderen Kopie einstellen</summary>
        public override void LearnFromParent(CMetaObject _parent)
        {
            // nichts tun
        }

        /// <summary>Als Kind setzen ohne Port o.ä.</summary>
        public override void SetAsParent(CMetaObject _parent, int _index)
        {
            // Only a CQuadFunction is accepted as parent; any other parent leaves this object
            // unattached.
            if (_parent is CQuadFunction)
            {
                // An index of 0 or more inserts at that position; -1 appends.
                if (_index > -1) _parent.InsertChild(this, _index);
                else _parent.AddChild(this);
            }
        }

        /// <summary>Objekt nach dem Anlegen initialisieren</summary>
        public override bool AfterInit(object _tag)
        {
            // The tag picks the dialog: "device" selects an existing device, "devicetpl" selects a
            // template and creates a new device from it. Any other tag returns false.
            if (_tag != null && _tag is string)
            {
                // An exact string compare is used.
                if ((_tag as string).CompareTo("device") == 0)
                {
                    // The dialog is cleared in finally, even on cancel or error.
                    FSelectObject f = new FSelectObject();
                    try
                    {
                        // The tree lists objects of CQuadDevice.DataType.
                        f.InitTree(CQuadDevice.DataType, 0);
                        // Cancel returns false.
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            // The link is resolved to the chosen device.
                            this.Device.Resolve(f.GetResult());
                            // A device was chosen.
                            return true;
                        }
                    }
                    finally
                    {
                        // Always clears the dialog.
                        f.Clear();
                    }
                }
                else if ((_tag as string).CompareTo("devicetpl") == 0)
                {
                    // The dialog is cleared in finally as well.
                    FSelectObject f = new FSelectObject();
                    try
                    {
                        // The tree lists objects of CQuadDeviceTemplate.DataType.
                        f.InitTree(CQuadDeviceTemplate.DataType, 0);
                        // Cancel returns false.
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            // The chosen object is cast to a template.
                            CQuadDeviceTemplate ct = (CQuadDeviceTemplate)f.GetResult();

                            // Without a template, no device is created, but OK still returns true.
                            if (ct != null)
                            {
                                // A new device is built from the template and added to the project
                                // before it is linked.
                                CQuadDevice qd = (CQuadDevice)CHsProject.Project.CreateItem(CQuadDevice.DataType, true);
                                // The device is initialised from the template.
                                qd.AfterInit(ct);
                                // An empty path and name are given to the device.
                                qd.SetFullPath("", "");
                                // The device is added to the project.
                                CHsProject.Project.AddNewItem(qd);
                                // The link is resolved to the new device.
                                this.Device.Resolve(qd);
                                // The device window is refreshed.
                                FDock.RefreshWindow(CQuadDevice.DataType);
                            }
                            // OK returns true whether or not a template was picked.
                            return true;
                        }
                    }
                    finally
                    {
                        // Always clears the dialog.
                        f.Clear();
                    }
                }
            }
            // Unknown tags and cancelled dialogs return false.
            return false;
        }

        /// <summary>Vorschau?</summary>
        public override bool HasPreview()
        {
            // Preview support comes from the linked device; false without one.
            return (this.Device != null && this.Device.Destination != null &&
                    (this.Device.Destination as CQuadDevice).HasPreview());
        }

        /// <summary>Vorschau darstellen</summary>
        public override void ShowPreview(object o)
        {
            // Shows the preview only when the device reports one.
            if (this.Device != null && this.Device.Destination != null &&
                    (this.Device.Destination as CQuadDevice).HasPreview())
            {
                (this.Device.Destination as CQuadDevice).ShowPreview(o);
            }
        }

        /// <summary>Icon-Schlüssel liefern</summary>
        public override string GetIconKey()
        {
            // The linked device's icon is used so the tree shows the device type; without a device
            // the base icon is used.
            if (this.Device != null && this.Device.Destination != null)
            {
                // The icon key comes from the linked device.
                return this.Device.Destination.GetIconKey();
            }
            // Without a device, the base icon key is used.
            return base.GetIconKey();
        }

        /// <summary>Kann an entsprechender Position gepaste werden (zum Kopieren)?</summary>
        public override bool CanPaste(object _dest, CCopyStructure _copy)
        {
            // Pasting is allowed only into a function.
            if (_dest is CQuadFunction) return true;
            else return false;
        }

        /// <summary>Einfügeknoten (Elternknoten) zurückliefern</summary>
        public override TreeNode GetInsertNode(object _tag)
        {
            // Pastes go to the parent node, so a copy lands beside this entry, not under it.
            return Node.Parent;
        }

        /// <summary>Tooltip</summary>
        public override string GetToolTipText()
        {
            // Uses the translated tooltip text with this entry, the device and its template;
            // without a template the base tooltip is used.
            if (this._Device != null && this._Device.Destination != null &&
                (this._Device.Destination as CQuadDevice).Template != null)
            {
                // The translated format takes three values: this entry, the device and the
                // template.
                return String.Format(
                    CTranslate.Lng.Translate("#tooltips.fctdevice"),
                    this.ToString(),
                    this._Device.Destination.ToString(),
                    (this._Device.Destination as CQuadDevice).Template.ToString());
            }
            // Without a device or template the base tooltip is used.
            return base.GetToolTipText();
        }

        /// <summary>Vor dem Verschieben</summary>
        public override void BeforeMove(object _dest, CCopyStructure _copy)
        {
            // Moving into a function detaches from the current parent first, then appends, so the
            // entry has only one parent. Other targets use the base handling.
            if (_dest is CMetaObject && _dest is CQuadFunction)
            {
                // An entry without a parent is simply appended.
                if (this.Parent != null)
                {
                    // The old parent drops this child before the new parent adds it.
                    this.Parent.RemoveChild(this);
                }
                (_dest as CQuadFunction).AddChild(this);
            }
            else base.BeforeMove(_dest, _copy);
        }

        #endregion
    }
    #endregion
}
