/*
 * Models a device instance built from a device template. CopySlots turns each template slot into a
 * CQuadDeviceSlot whose link accepts only the data types matching the slot type, and gives it grid
 * ID 20 plus its index; it also sets the timer ID and sub-template choices. LoadFromXml finds the
 * template by its external internal ID, rebuilds the slots, then restores each link from a
 * "tpl_<slotID>" attribute, which SaveToXml writes back. Grid field IDs of 20 and above route
 * drag-and-drop to the slot with that GridID. AfterInit picks the template from the tag or a
 * selection dialog, and AfterCreate may attach the device to a matching function group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using System.Xml;
using de.welvavia.config_net.data;
using de.welvavia.config_lib;
using de.welvavia.config_net.ui.dialog;
using de.welvavia.config_net.ui.grid;

namespace de.welvavia.config_net.data
{
    public class CQuadDevice : CMetaObject 
    {
        public const int DataType = 999005;
        /// <summary>
        /// Empty when the template has no timer; UseTimer can only change while this is non-empty.
        /// </summary>
        private string _TimerID = string.Empty;
        /// <summary>
        /// Rebuilt from the template by CopySlots, which clears it first; slot i has GridID 20 + i.
        /// </summary>
        private List<CQuadDeviceSlot> _Slots = new List<CQuadDeviceSlot>();
        private CQuadDeviceTemplate _Template;
        private bool _UseTimer;
        /// <summary>
        /// SubTemplates holds one combo item per template sub-template, numbered from 1;
        /// SubTemplate is the chosen item, or null when the template has none.
        /// </summary>
        protected CGridComboBoxItem _SubTemplate;
        private CGridComboBoxItem[] _SubTemplates;

        #region Init ***************************************************************
        public static void CreateGrid(CQuadDevice _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            if (_grid == null) return;

            _grid.ClearGrid();

            PropertyEnumerator _prop;
            PropertyEnumerator rootCat = null;
            rootCat = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
            _prop = _grid.AppendProperty(rootCat, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(_prop);
            _grid.InitMultiselect(_prop, _col, "Caption");

            _prop = _grid.AppendProperty(rootCat, 11, CTranslate.Lng.Translate("#qdevice.tpl"), _obj, "Template", CTranslate.Help.Translate("#qdevice.tpl"));
            _grid.InitButton(_prop, false);	// no delete-button
            _grid.InitMultiselect(_prop, _col, "Template");

            // Scans the whole selection: _cnt counts devices with a timer ID, and _subTmp becomes
            // -1 as soon as two devices' templates differ in external internal ID; devices without
            // a template or external part take no part in that comparison.
            int _cnt = 0;
            int _subTmp = 0;
            string _first = null;
            CQuadDevice _device = null;
            for (int i = 0; i < _col.Count; i++)
            {
                _device = _col[i] as CQuadDevice;
                if (_device._TimerID.Length > 0)
                {
                    _cnt++;
                }
                if (_device._Template != null && _device._Template.External != null)
                {
                    if (_first == null)
                    {
                        _first = _device._Template.External.InternalID;
                    }
                    else
                    {
                        if (_first.CompareTo(_device._Template.External.InternalID) != 0)
                        {
                            _subTmp = -1;
                        }
                    }
                }
            }

            // The timer checkbox is shown if at least one selected device has a timer, even when
            // others lack one.
            if (_cnt > 0)
            {
                _prop = _grid.AppendProperty(rootCat, 12, CTranslate.Lng.Translate("#qdevice.usetimer"), _obj, "UseTimer", CTranslate.Help.Translate("#qdevice.usetimer"), new Attribute[1] { new PropertyValueDisplayedAsAttribute(new string[] { "", "" }) });

                _grid.InitCheckbox(_prop);
                _grid.InitMultiselect(_prop, _col, "UseTimer");
            }

            // The sub-template list appears only when all compared devices share one template and
            // the primary object has a selected sub-template; the choices are taken from _obj
            // alone.
            if (_subTmp == 0 && _obj.SubTemplate != null)
            {
                _prop = _grid.AppendProperty(rootCat, 13, CTranslate.Lng.Translate("#qdevice.subtpl"), _obj, "SubTemplate", CTranslate.Help.Translate("#qdevice.subtpl"), new Attribute[1] { new PropertyValueDisplayedAsAttribute(false, _obj._SubTemplates) });
                _grid.InitList(_prop);
                _grid.InitMultiselect(_prop, _col, "SubTemplate");
            }

            // Slot rows are shown only for a single selection, and each uses the slot's GridID as
            // field ID, so e.g. the second slot is field 21, which CanDrop and Drop look up.
            if (_col.Count == 1)
            {
                for (int i = 0; i < _obj._Slots.Count; i++)
                {
                    CQuadDeviceSlot _slot = _obj._Slots[i];
                    _prop = _grid.AppendProperty(rootCat, _slot.GridID, _slot.Slot.Text, _slot, "Link", _slot.Slot.ShortHelp);
                    _grid.InitButton(_prop, true); // slot-link can be deleted
                }
            }
        }

        /// <summary>
        /// Starts from the base popup and relabels "miNew1" as the new-device entry, enabled and
        /// visible only when the clicked object is a folder or the tree root.
        /// </summary>
        public static bool CreatePopup(TreeNode _node, object _obj, ContextMenuStrip _cms, CCopyStructure _copy)
        {
            CreateBasePopup(_node, _obj, _cms,false, _copy);
            _cms.Items["miNew1"].Text = CTranslate.Lng.Translate("#qdevice.miDevice");
            _cms.Items["miNew1"].Enabled = ((_obj is CFolder) || (_obj is CTreeRoot));
            _cms.Items["miNew1"].Visible = ((_obj is CFolder) || (_obj is CTreeRoot));
            return (true);
        }
        #endregion Init
        #region Properties *********************************************************
        public CQuadDeviceTemplate Template
        {
            get
            {
                return _Template;
            }
        }

        public bool UseTimer
        {
            get
            {
                return _UseTimer;
            }
            // Writes are dropped when there is no timer ID, so a device whose template has no
            // timer keeps UseTimer unchanged.
            set
            {
                if (_TimerID.Length > 0)
                {
                    _UseTimer = value;
                }
            }
        }

        public CGridComboBoxItem SubTemplate
        {
            get
            {
                return _SubTemplate;
            }
            set
            {
                _SubTemplate = value;
            }
        }

        public CGridComboBoxItem[] SubTemplates
        {
            get
            {
                return _SubTemplates;
            }
        }

        public string TimerID
        {
            get
            {
                return _TimerID;
            }
        }

        public List<CQuadDeviceSlot> Slots
        {
            get
            {
                return _Slots;
            }
        }
        #endregion Properties
        #region Load and Save ******************************************************
        public override void LoadFromXml(XmlReader _xml)
        {
            base.LoadFromXml(_xml);
            _ID = parseInt(_xml.GetAttribute("id"));
            SetFullPath(_xml.GetAttribute("path"), _xml.GetAttribute("caption"));

            // The template is found by comparing each project template's External.InternalID with
            // the "tpl" attribute, and the first match wins.
            string _id = _xml.GetAttribute("tpl");
            List<CMetaObject> _list = _Project.GetData(CQuadDeviceTemplate.DataType);
            if (_list != null)
            {
                for (int i = 0; i < _list.Count; i++)
                {
                    CMetaObject _obj = _list[i];
                    if (_obj is CQuadDeviceTemplate)
                    {
                        CQuadDeviceTemplate _tmp = (CQuadDeviceTemplate)_obj;
                        if (_tmp.External != null && _tmp.External.InternalID.CompareTo(_id) == 0)
                        {
                            _Template = _tmp;
                            break;
                        }
                    }
                }
                // Slots are rebuilt without init and without a new timer ID, so caption and timer
                // ID stay as read from the XML; with no matching template CopySlots leaves the
                // slot list empty.
                CopySlots(false,false);
            }

            // A missing template is only logged and loading continues, leaving a device with no
            // slots.
            if (_Template == null)
            {
                CLog.Msg.Log(String.Format(CTranslate.Lng.Translate("#msg.tpl.notfound"), _Caption));
            }
					
            // Each slot's link ID comes from "tpl_" plus the template slot ID; a missing, empty or
            // non-positive value leaves the link unset. GridID is reassigned as 20 + i, matching
            // CopySlots.
            for (int i = 0; i < _Slots.Count; i++)
            {
                int _num = 0;
                string _tplid = _xml.GetAttribute("tpl_" + _Slots[i].Slot.ID);
                if (_tplid != null && _tplid.Length > 0)
                {
                    _num = parseInt(_tplid);
                }
                _Slots[i].GridID = 20 + i;
                if (_num > 0)
                {
                    _Slots[i].Link.SetID(_num);
                }
            }

            _UseTimer = parseBool(_xml.GetAttribute("usetimer"));
            _TimerID = _xml.GetAttribute("timerid");
            // subtpl is read as a 1-based index into SubTemplates, so subtpl=2 selects
            // _SubTemplates[1]; 0 or an out-of-range value keeps the default item CopySlots chose.
            int _subTmp = parseInt(_xml.GetAttribute("subtpl"));
            if (_subTmp > 0 && _SubTemplates != null && _subTmp <= _SubTemplates.Length)
            {
                _SubTemplate = _SubTemplates[_subTmp - 1];
            }
        }

        public override void SaveToXml(XmlWriter _xml)
        {
            _xml.WriteStartElement("device");
            _xml.WriteAttributeString("id", base.ID.ToString());
            _xml.WriteAttributeString("caption", Caption);
            _xml.WriteAttributeString("path", ShortPath);
            // A device without a template or external part is saved with an empty "tpl" attribute.
            if (_Template != null && _Template.External != null)
            {
                _xml.WriteAttributeString("tpl", _Template.External.InternalID.ToString());
            }
            else
            {
                _xml.WriteAttributeString("tpl", ""); // no template!
            }
            // A slot whose write throws is logged and skipped, so the remaining attributes and the
            // end element are still written.
            for (int j = 0; j < _Slots.Count; j++)
            {
                try
                {
                    _xml.WriteAttributeString("tpl_" + _Slots[j].Slot.ID.ToString(), _Slots[j].Link.GetStringID());
                }
                catch (Exception _e)
                {
                    CLog.Error.Log(_e);
                }
            }
            _xml.WriteAttributeString("usetimer", _UseTimer.ToString());
            _xml.WriteAttributeString("timerid", _TimerID);
            // The selected item's Type is saved, and LoadFromXml reads it back as the 1-based
            // index; "0" means no selection.
            if (_SubTemplate != null)
            {
                _xml.WriteAttributeString("subtpl", _SubTemplate.Type.ToString());
            }
            else
            {
                _xml.WriteAttributeString("subtpl", "0");
            }
            _xml.WriteEndElement();
        }
        #endregion Load and Save
        #region Data-links *********************************************************
        /// <summary>
        /// Re-resolves every slot link; slots whose type produced no link are skipped.
        /// </summary>
        public override void RefreshLinks()
        {
            for (int i = 0; i < _Slots.Count; i++)
            {
				if (_Slots[i].Link != null) _Slots[i].Link.Resolve();
                    
            }
        }

        public override void Free(bool _followLinks)
        {
            // With _followLinks, each object from GetLinkedList has its tree node detached (tag
            // cleared, node removed, node reference cleared) when it is still in a tree view, and
            // is then deleted from the project, all before the base free.
            if (_followLinks)
            {
                List<CMetaObject> _list = GetLinkedList();
                if (_list != null)
                {
                    for (int i = 0; i < _list.Count; i++)
                    {
                        TreeNode _fsubNode = _list[i].Node;
                        if (_fsubNode != null)
                        {
							if (_fsubNode.TreeView != null)
							{
								_fsubNode.Tag = null;
								_fsubNode.TreeView.Nodes.Remove(_fsubNode);
								_list[i].ClearNode();
							}
                        }
                        CHsProject.Project.Delete(_list[i], false);
                    }
                }
            }
            base.Free(_followLinks);
            // Slot links are released after the base free, for each non-null slot with a link.
            if (_Slots != null && _Slots.Count > 0)
            {
                for (int i = 0; i < _Slots.Count; i++)
                {
                    if (_Slots[i] != null && _Slots[i].Link != null)
                    {
                        _Slots[i].Link.Free();
                    }
                }
            }
        }

        /// <summary>
        /// Adds each slot's link field directly, including null for slot types that got no link.
        /// </summary>
        public override void GetLinks(ref List<CObjectLink> _lst)
        {
            for (int i = 0; i < _Slots.Count; i++)
            {
                _lst.Add(_Slots[i]._Link);
            }
		}
        #endregion Data-links
        #region Copy / Clone *******************************************************
        public override CMetaObject MyClone(int _newID, object _tag)
        {
            CQuadDevice _newDevice = new CQuadDevice();
            _newDevice.ImportBaseFrom(this, _newID);
            _newDevice.SetFullPath(ShortPath, _Caption);
            _newDevice._Template = _Template;
            // CopySlots(false, true) keeps the caption just set but gives the clone a fresh timer
            // ID when the template has a timer, so the copy does not share the original's timer.
            _newDevice.CopySlots(false, true);
            _newDevice._UseTimer = _UseTimer;

            // Link clones are copied by index only when both slot lists have the same length;
            // otherwise the clone keeps the empty links from CopySlots.
            if (_newDevice._Slots.Count == _Slots.Count)
            {
                for (int i = 0; i < _Slots.Count; i++)
                {
                    if (_Slots[i].Link != null)
                    {
                        _newDevice._Slots[i]._Link = _Slots[i].Link.MyClone();
                    }
                }
            }
            // The sub-template is matched by Type against the clone's own new items, so the clone
            // selects one of its own combo items.
            if (_SubTemplate != null && _newDevice._SubTemplates != null)
            {
                for (int i = 0; i < _newDevice._SubTemplates.Length; i++)
                {
                    if (_SubTemplate.Type == _newDevice._SubTemplates[i].Type)
                    {
                        _newDevice.SubTemplate = _newDevice._SubTemplates[i];
                        break;
                    }
                }
            }
            return (_newDevice);
        }
        #endregion Copy / Clone

        #region Tree *****************************************************************

        public override bool AfterInit(object _tag)
        {
            // A template passed as tag is used directly; a null tag opens the template selection
            // dialog; any other tag returns true without setting a template. False means the
            // dialog was cancelled or a non-template was chosen.
            if (_tag != null && _tag is CQuadDeviceTemplate)
            {
                _Template = _tag as CQuadDeviceTemplate;
                // Init mode sets the caption to the template name, turns UseTimer off and creates
                // a new timer ID if the template has a timer.
                CopySlots(true, true);
                return (true);
            }
            else if (_tag == null)
            {
                FSelectObject _f = new FSelectObject();
                try
                {
                    _f.InitTree(CQuadDeviceTemplate.DataType, 0);
                    if (_f.ShowDialog() == DialogResult.OK)
                    {
                        CMetaObject _obj = _f.GetResult();
                        if (_obj is CQuadDeviceTemplate)
                        {
                            _Template = _obj as CQuadDeviceTemplate;
                            CopySlots(true, true);
                            return (true);
                        }
                        return (false);
                    }
                    return (false);
                }
                finally
                {
                    // The dialog's Clear runs in every outcome, including cancel and exceptions.
                    _f.Clear();
                }
            }
            return (true);
        }

        /// <summary>
        /// When the template has an ExtFunctionKey, looks for the first CQuadFunction whose
        /// GroupKey equals it. If that function has no CQuadFunctionDevice pointing to this
        /// device's ID, a new one is created under it, linked to this device and added to the
        /// project, and the function window is refreshed. The search ends at the first match in
        /// both cases, via break or return.
        /// </summary>
        public override void AfterCreate()
        {
            if (_Template != null)
            {
                string _ext = _Template.ExtFunctionKey;
                if (_ext != null && _ext.Length > 0)
                {
                    List<CMetaObject> _list = CHsProject.Project.GetData(CQuadFunction.DataType);
                    if (_list != null)
                    {
                        for (int i = 0; i < _list.Count; i++)
                        {
                            if (_list[i] is CQuadFunction)
                            {
                                if (((_list[i] as CQuadFunction).GroupKey != null) && ((_list[i] as CQuadFunction).GroupKey.CompareTo(_ext) == 0))
                                {
                                    CQuadFunctionDevice _dev = null;
                                    CQuadFunction _fnc = _list[i] as CQuadFunction;
                                    bool _ok = true;
                                    foreach (CMetaObject _obj in _fnc.Childs)
                                    {
                                        if (_obj is CQuadFunctionDevice)
                                        {
                                            _dev = _obj as CQuadFunctionDevice;
                                            if (_dev.Device.GetID() == this.ID)
                                            {
                                                _ok = false;
                                                break;
                                            }
                                        }
                                    }
                                    _dev = null;
                                    if (!_ok) break;
                                    // The new function device is initialised with this device,
                                    // placed under the function, has its device link resolved to
                                    // this object, and only then is added to the project.
                                    _dev = (CQuadFunctionDevice)CHsProject.Project.CreateItem(CQuadFunctionDevice.DataType, true);
                                    _dev.AfterInit(this);
                                    _dev.SetFullPath(null, "");
                                    _dev.SetAsParent(_list[i], -1);
                                    _dev.Device.Resolve(this);
                                    _dev.AfterCreate();
                                    CHsProject.Project.AddNewItem(_dev);
                                    FDock.RefreshWindow(CQuadFunction.DataType);
                                    return;
                                }
                            }
                        }
                    }
                }
            }

        }
        #endregion Tree

        #region Device Stuff *******************************************************
        private string CreateTimerID()
        {
            // Offsets the project's next timer number by 1000000000, so 42 becomes "1000000042".
            return ((1000000000 + _Project.GetNewTimerID()).ToString());
        }

        private void CopySlots(bool _init, bool _createTimerID)
        {
            // Without a template or external part the device ends with no slots, while timer ID
            // and sub-template fields keep their old values.
            _Slots.Clear();
            if (_Template != null && _Template.External != null)
            {
                CDeviceTemplate _tpl = _Template.External as CDeviceTemplate;
                if (_init)
                {
                    _Caption = _tpl.TplName;
                    _UseTimer = false;
                }
                if (_createTimerID)
                {
                    if (_tpl.HasTimer)
                    {
                        _TimerID = CreateTimerID();
                    }
                    else
                    {
                        _TimerID = "";
                    }
                }
                if (_tpl.HasSubTpl)
                {
                    // Items are numbered 1 to Count, matching the 1-based "subtpl" attribute, and
                    // the first item is preselected.
                    _SubTemplates = new CGridComboBoxItem[_tpl.SubTemplates.Count];
                    for (int i = 0; i < _tpl.SubTemplates.Count; i++)
                    {
                        _SubTemplates[i] = new CGridComboBoxItem(i + 1, _tpl.SubTemplates[i]);
                    }
                    _SubTemplate = _SubTemplates[0];
                }
                else
                {
                    _SubTemplate = null;
                }
                for (int i = 0; i < _tpl.Slots.Count; i++)
                {
                    CQuadDeviceSlot _slot = new CQuadDeviceSlot();
                    _slot.Slot = _tpl.Slots[i];
                    _slot.GridID = 20 + i;
                    string _subcls = "";
                    // Slot types are compared in upper case: any "KO_" prefix links to
                    // CHsCobjectEIB or CHsCobjectInternal items, with "KO_NUM" adding the "isNum"
                    // filter and "KO_ALPHA" adding "isAlpha"; "SEQ" links to sequences, "SCENE" to
                    // scenes, and any other type leaves Link null.
                    if (_slot.Slot.SlotType.ToUpper().StartsWith("KO_"))
                    {
                        if (_slot.Slot.SlotType.ToUpper().CompareTo("KO_NUM") == 0)
                        {
                            _subcls = "isNum";
                        }
                        else if (_slot.Slot.SlotType.ToUpper().CompareTo("KO_ALPHA") == 0)
                        {
                            _subcls = "isAlpha";
                        }
                        _slot.Link = new CObjectLink(this, new int[] { CHsCobjectEIB.DataType, CHsCobjectInternal.DataType }, _subcls);
                    }
                    else if (_slot.Slot.SlotType.ToUpper().CompareTo("SEQ") == 0)
                    {
                        _slot.Link = new CObjectLink(this, CHsSequence.DataType);
                    }
                    else if (_slot.Slot.SlotType.ToUpper().CompareTo("SCENE") == 0)
                    {
                        _slot.Link = new CObjectLink(this, CHsScene.DataType);
                    }
                    _Slots.Add(_slot);
                }
            }
        }

        public override bool CanDrop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            // Only grid drops on slot fields (ID 20 or more) are considered; the slot with that
            // GridID must have a link that accepts the object.
            if (_dest == DropDestination.Grid && _fieldID >= 20 && _obj != null)
            {
                for (int i = 0; i < _Slots.Count; i++)
                {
                    if (_Slots[i].GridID == _fieldID && _Slots[i].Link != null && _Slots[i].Link.CanDrop(_obj))
                    {
                        return (true);
                    }
                }
                return (false);
            }
            return (false);
        }

        public override object Drop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            // Repeats the CanDrop test and resolves the matching link; it returns boxed true on
            // success and null when nothing took the object.
            if (_dest == DropDestination.Grid && _fieldID >= 20)
            {
                for (int i = 0; i < _Slots.Count; i++)
                {
                    if (_Slots[i].GridID == _fieldID && _Slots[i].Link != null && _Slots[i].Link.CanDrop(_obj))
                    {
                        _Slots[i].Link.Resolve(_obj);
                        return (true);
                    }
                }
                return (null);
            }
            return (null);
        }
        #endregion Device Stuff

        #region Preview - ToolTip ******************************************
        public override string GetToolTipText()
        {
            if (Template != null)
            {
                return (String.Format(CTranslate.Lng.Translate("#tooltips.device"), ToString(), Template.ToString()));
            }
            return (base.GetToolTipText());
        }

        public override bool HasPreview()
        {
            // True only with a template whose external part has a non-empty file path and whose
            // preview file exists on disk.
            return (_Template != null && _Template.External != null && _Template.External.FilePath != null && _Template.External.FilePath.Length > 0 && System.IO.File.Exists(_Template.External.GetPreviewFile()));
        }

        public override void ShowPreview(object o)
        {
            if (o is PictureBox && HasPreview())
            {
                ShowPreview(o, _Template.External.GetPreviewFile());
            }
        }

        /// <summary>
        /// Without a template an empty icon key is returned.
        /// </summary>
        public override string GetIconKey()
        {
            if (Template != null)
            {
                return (Template.GetIconKey());
            }
            return ("");
        }

        #endregion Preview

    }

    /// <summary>
    /// Pairs one template slot with this device's link for it and the grid field ID used to find it
    /// during drag-and-drop; _Link is public and accessed directly by GetLinks and MyClone.
    /// </summary>
    public class CQuadDeviceSlot
    {
        public CObjectLink _Link;
        public int GridID;
        public CTemplateSlot Slot;

        public CObjectLink Link
        {
            get
            {
                return _Link;
            }
            set
            {
                _Link = value;
            }
        }
    }
}
