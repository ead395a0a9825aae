/*
 * Binds one configured plugin entry to its plugin template and to a plugin instance loaded from
 * that template's DLL. It edits the entry in a property grid and a tree context menu, and handles
 * drag and drop. It persists the entry to and from project XML. The instance's own data is kept in
 * a per-entry file. Loading first resolves the template by the stored "parent" ID. RefreshLinks or
 * AfterInit then calls CreateInstance, which loads the DLL, initialises the instance and feeds it
 * the saved data file. Cloning, freeing and saving keep that data file in step with the entry's
 * ID.
 */
namespace de.welvavia.config_net.data
{
    using System;
    using System.Collections.Generic;
    using de.welvavia.config_net.ui.grid;
    using VisualHint.SmartPropertyGrid;
    using System.Windows.Forms;
    using de.welvavia.config_lib;
    using de.welvavia.config_framework;
    using System.Xml;
    using System.IO;
    using System.Reflection;

    public class CQuadPlugin : CMetaObject {

        /// <summary>
        /// Rebuilds the grid for one entry. The field IDs given here (10, 12, 13, 14, 15) are the
        /// field IDs that CanDrop and Drop receive, and 14 is the co-call link field. Each field is
        /// also registered for multiselect against the selected collection.
        /// </summary>
        public static void CreateGrid(CQuadPlugin _obj, CMyGrid _grid, CMetaObjectCollection _col) {

            // Without a grid there is nothing to fill.
            if (_grid == null) return;

            _grid.ClearGrid();

            PropertyEnumerator _category = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

            PropertyEnumerator _prop = _grid.AppendProperty(_category, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(_prop);
            _grid.InitMultiselect(_prop, _col, "Caption");

            _prop = _grid.AppendProperty(_category, 12, CTranslate.Lng.Translate("#qplugin.tpl"), _obj, "TemplateName", CTranslate.Lng.Translate("#qplugin.tpl"));
            _grid.InitButton(_prop);
            _grid.InitMultiselect(_prop, _col, "TemplateName");

            _prop = _grid.AppendProperty(_category, 15, CTranslate.Lng.Translate("#qplugin.usergrp"), _obj, "Groups", CTranslate.Help.Translate("#qplugin.usergrp"));
            _grid.InitButton(_prop);
            _grid.InitMultiselect(_prop, _col, "Groups");

            _prop = _grid.AppendProperty(_category, 13, CTranslate.Lng.Translate("#qdevice.gipc"), _obj, "GIPC", CTranslate.Help.Translate("#qdevice.gipc"), new Attribute[] { new VisualHint.SmartPropertyGrid.PropertyValueDisplayedAsAttribute(new string[] { "", "" }) });
            // The GIPC checkbox starts checked only when the bound template's external part
            // reports GIPC support. In every other case, including an unbound template, it starts
            // unchecked.
            if (_obj != null && _obj._Plugin != null && _obj._Plugin.External != null && _obj._Plugin.External.SupportGIPC)
                _grid.InitCheckbox(_prop, _obj._Plugin.External.SupportGIPC);
            else
                _grid.InitCheckbox(_prop, false);
            _grid.InitMultiselect(_prop, _col, "GIPC");

            _prop = _grid.AppendProperty(_category, 14, CTranslate.Lng.Translate("#qdevice.coCallPlugIn"), _obj, "CoCallPlugIn", CTranslate.Help.Translate("#qdevice.coCallPlugIn"));
            _grid.InitButton(_prop);
            _grid.InitMultiselect(_prop, _col, "CoCallPlugIn");

            // The plugin instance adds its own fields only when exactly one entry is selected,
            // because those fields belong to a single instance.
            if (_obj._MyAssmebly != null && _col.Count == 1)
            {
                CGridFields _plugin_fields = new CGridFields();
                _obj._MyAssmebly.OnSelectNode(_plugin_fields);
                _grid.CreatePluginFields(_plugin_fields);
            }
        }

        /// <summary>
        /// Adjusts the shared base context menu for a plugin entry, a folder or the tree root. It
        /// always returns true.
        /// </summary>
        public static bool CreatePopup(TreeNode _node, object _tag, ContextMenuStrip _cms, CCopyStructure _copy) {

            CMetaObject.CreateBasePopup(_node, _tag, _cms, false, _copy);
            // Cut, copy and paste are shown only when a copy structure is passed, and cut and copy
            // are disabled on the root and on folders.
            _cms.Items["miCut"].Visible = _copy != null;
            _cms.Items["miCut"].Enabled = !(_tag is CTreeRoot) && !(_tag is CFolder);
            _cms.Items["miCopy"].Visible = _copy != null;
            _cms.Items["miCopy"].Enabled = !(_tag is CTreeRoot) && !(_tag is CFolder);
            _cms.Items["miPaste"].Visible = _copy != null;
            _cms.Items["miPaste"].Enabled = CMetaObject.CanPaste(_copy, _tag, false);
            // Delete stays visible but is enabled only on a plugin entry itself.
            _cms.Items["miDelete"].Enabled = (_tag is CQuadPlugin);
            _cms.Items["miDelete"].Visible = true;
            _cms.Items["miNewFolder"].Enabled = false;
            _cms.Items["miNewFolder"].Visible = false;

            // Creating a new entry is offered only from a folder, and only when the menu has that
            // item.
            if (_cms.Items.ContainsKey("miNew1")) {
                _cms.Items["miNew1"].Text = CTranslate.Lng.Translate("#qplugin.miNew");
                _cms.Items["miNew1"].Enabled = _tag is CFolder;
                _cms.Items["miNew1"].Visible = true;
            }

            // Moving up or down is possible only when a sibling node exists in that direction. For
            // example, the first child of a folder gets Move Up disabled.
            if (_tag is CQuadPlugin) {
                _cms.Items["miMoveUp"].Visible = true;
                _cms.Items["miMoveUp"].Enabled = (_tag as CQuadPlugin).Node.PrevNode != null;
            }

            if (_tag is CQuadPlugin) {
                _cms.Items["miMoveDown"].Visible = true;
                _cms.Items["miMoveDown"].Enabled = (_tag as CQuadPlugin).Node.NextNode != null;
            }

            return true;
        }

        /// <summary>
        /// Frees the base object first, then the loaded instance. It then schedules the per-entry
        /// data file (InternalID_ID.xml) for deletion after the next save instead of deleting it
        /// now. Finally it frees the co-call link.
        /// </summary>
        public override void Free(bool _followLinks) {
            base.Free(_followLinks);

            if (_MyAssmebly != null) {
                _MyAssmebly.Free();
                _MyAssmebly = null;
            }


            if ((_Plugin != null) && (_Plugin.External != null)) {
                string _filename = string.Empty;
                _filename = System.IO.Path.Combine(CHsProject.Project.ProjectPath, "quadconfig");
                _filename = System.IO.Path.Combine(_filename, "plugins");
                _filename = System.IO.Path.Combine(_filename, this._Plugin.External.InternalID + "_" + this.ID + ".xml");
                _Project.DeleteFileAfterSave(_filename);
            }

            if (CoCallPlugIn != null) {
                CoCallPlugIn.Free();
            }
        }

        /// <summary>
        /// Reports the co-call link. Reading the property creates the link if it is missing, so the
        /// list never receives null from here.
        /// </summary>
        public override void GetLinks(ref List<CObjectLink> _lst) {
            _lst.Add(CoCallPlugIn);
        }


        /// <summary>
        /// Folder of the template's plugin files, set by CreateInstance.
        /// </summary>
        private string _BasePath = string.Empty;
        /// <summary>
        /// Full path of the template's configuration DLL. It is reset to empty when that DLL does
        /// not exist.
        /// </summary>
        private string _DllPath = string.Empty;

        /// <summary>
        /// Plugin instance created from the template DLL. It stays null until CreateInstance
        /// succeeds.
        /// </summary>
        private IPlugin _MyAssmebly;

        /// <summary>
        /// Template this entry is bound to. It stays null while no template with a matching
        /// internal ID has been found.
        /// </summary>
        private CQuadPluginTemplate _Plugin;

        /// <summary>
        /// User group selection, stored as a bit mask in the "usergrps" attribute.
        /// </summary>
        private CQuadUserGroupSelector _Groups = new CQuadUserGroupSelector();

        /// <summary>
        /// Position values kept in the ranges 1..2 and 1..3 by the property setters. LoadFromXml
        /// and MyClone write these fields directly, bypassing the setters.
        /// </summary>
        private int _Quad2 = 1;
        private int _Quad3 = 1;

        /// <summary>
        /// Internal ID of the template, read from the "parent" attribute. It is kept even when no
        /// template matches, so saving writes it back unchanged.
        /// </summary>
        private string _GUID = string.Empty;
        public CQuadUserGroupSelector Groups {
            get { return _Groups; }
            set { _Groups = value; }
        }

        /// <summary>
        /// Values outside 1..2 are ignored. For example, setting 3 leaves the previous value in
        /// place.
        /// </summary>
        public int Quad2 {
            get { return _Quad2; }
            set {
                if ((value >= 1 && value <= 2)) _Quad2 = value;
            }
        }

        /// <summary>
        /// Values outside 1..3 are ignored. For example, setting 0 or 4 keeps the current value.
        /// </summary>
        public int Quad3 {
            get { return _Quad3; }
            set {
                if ((value >= 1 && value <= 3)) _Quad3 = value;
            }
        }

        public CQuadPluginTemplate Plugin {
            get { return _Plugin; }
        }

        public IPlugin MyAssembly {
            get { return _MyAssmebly; }
        }

        /// <summary>
        /// TemplateName eine der eindeutigen pluginIDs
        /// </summary>
        [DataPropertyAttribute("#qplugin.tpl", 12, -1, "TemplateName", "quadplugin", "#qplugin.tpl", true)]
        public string TemplateName {
            // Empty text while no template with an external part is bound.
            get {
                if (_Plugin != null && _Plugin.External != null)
                    return _Plugin.ToString();
                else
                    return "";
            }
        }

        /// <summary>
        /// Ist das Plugin GIPC-freigegeben
        /// </summary>
        [DataPropertyAttribute("#qdevice.gipc", 13, -1, "GIPC", "gipc", "#qdevice.gipc", true), VisualHint.SmartPropertyGrid.PropertyValueDisplayedAsAttribute(new string[] { "", "" })]
        public bool GIPC {
            get { return _GIPC; }
            set { _GIPC = value; }
        }

        /// <summary>
        /// Data type number of this entry kind, used when the project is asked for data of this
        /// type.
        /// </summary>
        [DataObject(isPublic = false)]
        public const int DataType = 999011;

        /// <summary>
        /// Defaults to true. LoadFromXml forces it to false when the template lacks GIPC support,
        /// and SaveToXml then writes false.
        /// </summary>
        private bool _GIPC = true;

        private CObjectLink myCoCallPlugIn = null;

        /// <summary>
        /// Link to the object called together with the plugin, restricted to the two object data
        /// types given in the getter. It is created on first read, so callers always get an
        /// instance.
        /// </summary>
        [DataPropertyAttribute("#qdevice.coCallPlugIn", 14, -1, "CoCallPlugIn", "cocallplugin", "#qdevice.coCallPlugIn", true)]
        public CObjectLink CoCallPlugIn {
            get {
                if (myCoCallPlugIn == null) myCoCallPlugIn = new CObjectLink(this, new int[] { CHsCobjectEIB.DataType, CHsCobjectInternal.DataType }, "isNum");
                return myCoCallPlugIn;
            }
            set {
                myCoCallPlugIn = value;
            }
        }

        /// <summary>
        /// Restores the entry from a "plugin" element. The template must be resolved before GIPC is
        /// read, because GIPC support comes from the template.
        /// </summary>
        public override void LoadFromXml(XmlReader _xml) {
            _ID = parseInt(_xml.GetAttribute("id"));
            _GUID = _xml.GetAttribute("parent");
            // Written straight into the fields, so out-of-range values skip the setters' range
            // checks.
            _Quad2 = parseInt(_xml.GetAttribute("quad_2_pos"));
            _Quad3 = parseInt(_xml.GetAttribute("quad_3_pos"));

            string _quad = null;
            // Only positions 1 and 2 get a translated path prefix, for example key
            // "#qplugin.node.quad2" for 2. Any other value leaves the prefix null.
            if (_Quad2 >= 1 && _Quad2 <= 2) _quad = CTranslate.Lng.Translate("#qplugin.node.quad" + _Quad2.ToString());

            SetFullPath(_quad, _xml.GetAttribute("caption"));

            _Groups.SetMask(parseInt64(_xml.GetAttribute("usergrps")));
            // Binds the template by the "parent" ID just read. A missing template is logged, and
            // RefreshPlugin can still bind it later.
            this.FindAndUsePlugin();


            if (_Plugin == null) {
                CLog.Error.LogUI(String.Format(CTranslate.Lng.Translate("#msg.plugin.notfound"), _Caption), this);
            }

            // With GIPC support, a missing attribute keeps the current value, which is true by
            // default. Without support the flag is always false.
            if (_Plugin != null && _Plugin.External != null && _Plugin.External.SupportGIPC) {
                if (_xml.GetAttribute("gipc") != null) _GIPC = parseBool(_xml.GetAttribute("gipc"));
            }
            else {
                _GIPC = false;
            }

            // Only the link ID is stored here. RefreshLinks resolves it to the object later.
            this.CoCallPlugIn.SetID(parseInt(_xml.GetAttribute("coCallPlugIn")));
        }

        /// <summary>
        /// Scans the project's templates and binds the first one whose external internal ID equals
        /// the stored ID exactly. An existing binding is kept if nothing matches.
        /// </summary>
        private void FindAndUsePlugin() {
            List<CMetaObject> _lst = _Project.GetData(CQuadPluginTemplate.DataType);
            if (_lst != null) {
                for (int i = 0; i < _lst.Count; i++) {
                    if (_lst[i] is CQuadPluginTemplate) {
                        CQuadPluginTemplate _plugTpl = (CQuadPluginTemplate)_lst[i];
                        if (_plugTpl.External != null && _plugTpl.External.InternalID.CompareTo(this._GUID) == 0) {
                            this._Plugin = _plugTpl;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Late binding for a template that becomes available after loading. It acts only when no
        /// template is bound yet, the stored ID is non-empty and the given template's internal ID
        /// matches it.
        /// </summary>
        public void RefreshPlugin(CQuadPluginTemplate _plugTpl) {
            if (_GUID != null && _GUID.Length > 0 && this._Plugin == null && _plugTpl != null && _plugTpl.External != null && _plugTpl.External.InternalID.CompareTo(this._GUID) == 0) {
                this._Plugin = _plugTpl;
            }
        }

        /// <summary>
        /// Saves the data into the xml-file
        /// </summary>
        /// <param name="_xml"></param>
        public override void SaveToXml(XmlWriter _xml) {

            // Writes the attributes that LoadFromXml reads back.
            _xml.WriteStartElement("plugin");

            _xml.WriteAttributeString("id", this.ID.ToString());
            _xml.WriteAttributeString("caption", _Caption);
            // Prefers the bound template's ID and falls back to the stored ID, so an unresolved
            // entry keeps its reference across a save.
            if (this._Plugin != null && this._Plugin.External != null) {
                _xml.WriteAttributeString("parent", this._Plugin.External.InternalID);
            }
            else {
                _xml.WriteAttributeString("parent", _GUID);
            }
            _xml.WriteAttributeString("quad_2_pos", _Quad2.ToString());
            _xml.WriteAttributeString("quad_3_pos", _Quad3.ToString());
            _xml.WriteAttributeString("usergrps", _Groups.GetMask().ToString());

            // GIPC is written as false whenever the template does not support it, whatever the
            // field holds.
            if (this._Plugin != null && this._Plugin.External != null && this._Plugin.External.SupportGIPC) {
                _xml.WriteAttributeString("gipc", _GIPC.ToString());
            }
            else {
                _xml.WriteAttributeString("gipc", false.ToString());
            }

            // Reading the property creates the link if needed, so an ID string is always available
            // here.
            _xml.WriteAttributeString("coCallPlugIn", this.CoCallPlugIn.GetStringID());

            _xml.WriteEndElement();
        }

        // Schreibt die vom Plugin gemeldeten Fehler
        public bool SaveAssemblyErrors(XmlWriter _sw) {
            // Writes one "error" element per message reported by the plugin instance. It returns
            // true if at least one message has the Error type. It expects CreateInstance to have
            // produced an instance.
            bool _retVal = false;
            List<CPluginErrorItem> _lst = new List<CPluginErrorItem>();
            _MyAssmebly.Validate(ref _lst);
            // A failure writing one message is logged, and the loop goes on with the next message.
            if (_lst != null && _lst.Count > 0) {
                foreach (CPluginErrorItem _item in _lst) {
                    try {
                        _sw.WriteStartElement("error");
                        _sw.WriteAttributeString("id", this.ID.ToString());
                        _sw.WriteAttributeString("msg", ((int)_item.Message).ToString());
                        _sw.WriteAttributeString("text", _item.Text);
                        _sw.WriteEndElement();
                        if (_item.Message == EPluginErrorMsgType.Error) _retVal = true;
                    } catch (Exception _e) {
                        CLog.Error.Log("#error.project.saveplugins", _e);
                    }
                }
            }
            return _retVal;
        }

        // Gibt die von Plugin exportierten Links zurueck
        public void SaveAssemblyLinks(XmlWriter _xmlID, List<CExperteLink> _lstLinks) {

            // Collects the links exported by the plugin instance. Links are added to the list only
            // when an ID writer is given.
            List<CPluginLink> _lstPluginLinks = new List<CPluginLink>();
            _MyAssmebly.GetLinks(ref _lstPluginLinks);
            if (_lstPluginLinks != null && _lstPluginLinks.Count > 0) {
                if (_xmlID != null) {
                    foreach (CPluginLink item in _lstPluginLinks) {
                        // Links with an ID of 0 or below are skipped completely.
                        if (item.ID > 0) {
                            // A plug handler is added with the type and ID of the project object
                            // found by its ID.
                            if (item.ItemType == EExportedItemType.PlugHandler) {
                                CMetaObject _plughandler = CHsProject.Project.GetItemByID(item.ID, true);
                                if (_plughandler != null) {
                                    _lstLinks.Add(new CExperteLink(_plughandler.ItemType, _plughandler.ID));
                                }
                            }
                            else if (item.ItemType == EExportedItemType.CEMonitoringWert) {
                                CMetaObject _monval = CHsProject.Project.GetItemByID(item.ID, true);
                                if (_monval != null) {
                                    if (_monval.Parent != null) {
                                        _lstLinks.Add(new CExperteLink(_monval.Parent.ItemType, _monval.Parent.ID));
                                    }
                                    _lstLinks.Add(new CExperteLink(_monval.ItemType, _monval.ID));
                                }
                            }
                            else {
                                // Every other type is added with its exported type number cast
                                // directly.
                                _lstLinks.Add(new CExperteLink((int)item.ItemType, item.ID));
                            }

                            // The raw link is also written as a "link" element. A write failure is
                            // only logged.
                            try {
                                _xmlID.WriteStartElement("link");
                                _xmlID.WriteAttributeString("plugin_id", this.ID.ToString());
                                _xmlID.WriteAttributeString("id", item.ID.ToString());
                                _xmlID.WriteAttributeString("type", ((int)(item.ItemType)).ToString());
                                _xmlID.WriteEndElement();
                            } catch (Exception _e) {
                                CLog.Error.Log("#error.project.saveplugins", _e);
                            }
                        }
                    }
                }
            }


        }

        // Speichert die Daten des Plugins in eine Datei
        public void SaveAssemblyData(string _path) {
            // Lets the instance serialise itself to bytes and writes them to a file. Nothing is
            // written when there is no instance or no data.
            if (_MyAssmebly != null) {

                byte[] _arrData = null;
                _MyAssmebly.SaveToArray(ref _arrData);

                if (_arrData != null) {

                    try {
                        string _filename = string.Empty;

                        // A null path selects the default location,
                        // ProjectPath/quadconfig/plugins/InternalID_ID.xml, which is the file
                        // CreateInstance reads. The directory is created if it is missing.
                        if (_path != null) {
                            _filename = _path;
                        }
                        else {
                            _filename = System.IO.Path.Combine(CHsProject.Project.ProjectPath, "quadconfig");
                            _filename = System.IO.Path.Combine(_filename, "plugins");
                            if ((!System.IO.Directory.Exists(_filename))) {
                                System.IO.Directory.CreateDirectory(_filename);
                            }
                            _filename = System.IO.Path.Combine(_filename, this._Plugin.External.InternalID + "_" + this.ID.ToString() + ".xml");
                        }

                        // File.Create overwrites an existing file, so the file always holds only
                        // the latest data.
                        using (FileStream _sw = System.IO.File.Create(_filename)) {
                            _sw.Write(_arrData, 0, _arrData.Length);
                            _sw.Close();
                        }

                    }
                    catch (Exception _e) {
                        CLog.Error.Log("#error.project.saveplugins", _e);
                    }

                }
            }
        }

        // Geht die geladenen Verknuepfugen mit den Metaverzeichnis durch
        public override void RefreshLinks() {
            // Runs after loading. The instance is created here, once the template has been
            // resolved, and then the co-call link ID is turned into its object.
            CreateInstance();

            this.CoCallPlugIn.Resolve();
        }



        /// <summary>
        /// Methode die auf erstellung von Objektenden reagieren soll
        /// </summary>
        public override void AfterCreate() {
            // A newly created entry takes its positions and path from its parent folder in the
            // same way as a clone.
            AfterClone(null, "create");
        }

        /// <summary>
        /// Soll auf Clonen von Objekten reagieren
        /// </summary>
        public override void AfterClone(CCopyStructure _copy, object _tag) {
            // When the parent tree node holds a folder whose tag is an int, that int sets both
            // positions and the folder caption becomes the path. For example, a tag of 3 sets
            // Quad3 to 3 but leaves Quad2 unchanged, because Quad2 only accepts 1..2.
            if (this.Node != null && this.Node.Parent != null) {
                if (Node.Parent.Tag != null && Node.Parent.Tag is CFolder) {
                    CFolder _folder = Node.Parent.Tag as CFolder;
                    if (_folder.Tag != null && _folder.Tag is int) {
                        Quad2 = (int)_folder.Tag;
                        Quad3 = (int)_folder.Tag;
                        ShortPath = _folder.Caption;
                    }
                }
            }
        }

        /// <summary>
        /// True only when a template with an external part is bound and its preview file exists on
        /// disk.
        /// </summary>
        public override bool HasPreview() {
            return this.Plugin != null && this.Plugin.External != null && System.IO.File.Exists(this.Plugin.External.GetPreviewFile());
        }

        public override void ShowPreview(object o) {
            if (o is PictureBox && this.Plugin != null && this.Plugin.External != null && this.HasPreview()) {
                ShowPreview(o, this.Plugin.External.GetPreviewFile());
            }
        }

        /// <summary>
        /// Entries can be pasted only into folders.
        /// </summary>
        public override bool CanPaste(object _dest, CCopyStructure _copy) {
            if (_dest is CFolder) return true;
            return false;
        }

        /// <summary>
        /// Diese Methode legt den Anzuzeigenden Key in der ImageList fest
        /// </summary>
        /// <returns>Imagekey</returns>
        public override string GetIconKey() {
            // An unbound template shows the error icon, which takes priority over the structure's
            // icon.
            if (_Plugin == null) return "error.ico";
            if (this._Structure != null) return this._Structure.IconKey;
            return "";
        }

        /// <summary>
        /// Copies the stored fields and rebinds the template by the copied ID. A missing template
        /// is only reported as a message.
        /// </summary>
        public override CMetaObject MyClone(int _newID, object _tag) {
            CQuadPlugin _new = new CQuadPlugin();
            _new.ImportBaseFrom(this, _newID);
            _new.SetFullPath(this.ShortPath, this._Caption);
            _new._GUID = this._GUID;
            _new._Quad2 = this._Quad2;
            _new._Quad3 = this._Quad3;
            _new.Groups.SetMask(this.Groups.GetMask());
            _new.FindAndUsePlugin();
            _new._GIPC = this._GIPC;

            if (_new._Plugin == null) {
                CLog.Msg.Log(String.Format(CTranslate.Lng.Translate("#msg.plugin.notfound"), this._Caption));
            }


            // DataAssembly zusaetzlich kopieren
            if (_new._Plugin != null && _new._Plugin.External != null) {
                // Speichern der Plugindaten
                string _filename = string.Empty;
                _filename = System.IO.Path.Combine(CHsProject.Project.ProjectPath, "quadconfig");
                _filename = System.IO.Path.Combine(_filename, "plugins");
                _filename = System.IO.Path.Combine(_filename, _new._Plugin.External.InternalID + "_" + _new.ID.ToString() + ".xml");
                // The original's instance data is written under the clone's file name
                // (InternalID_newID.xml). The clone's CreateInstance then loads that file, so the
                // clone starts with a copy of the original's data.
                SaveAssemblyData(_filename);

                // Erstellen der Instanz des Plugins
                _new.CreateInstance();
            }

            return _new;
        }

        /// <summary>
        /// Auf Drag-Drop reagieren;
        /// true wenn DragOvered, sonst false
        /// </summary>
        /// <returns></returns>
        public override bool CanDrop(CMetaObject _obj, DropDestination _dest, int _fieldID) {
            // Inside the tree only other plugin entries can be dropped, to reorder them.
            if (_dest == DropDestination.Tree) {
                if (_obj is CQuadPlugin) {
                    return true;
                }
            }
            else {
                // On grid field 14 the co-call link is checked first. If the link refuses, the
                // plugin instance is still asked.
                if (_dest == DropDestination.Grid && _fieldID == 14) {
                    if (this.CoCallPlugIn.CanDrop(_obj)) return true;
                }

                // Grid and sub-element drops are decided by the plugin instance. Without an
                // instance they are refused.
                if (_MyAssmebly != null) {

                    if (_dest == DropDestination.Grid) {
                        return _MyAssmebly.CanDrop(DragDropDestination.Grid, _obj, _fieldID);
                    }
                    else if (_dest == DropDestination.SubElements) {
                        return _MyAssmebly.CanDrop(DragDropDestination.SubElements, _obj, _fieldID);
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Carries out a drop that CanDrop allowed. The return value depends on the destination.
        /// </summary>
        public override object Drop(CMetaObject _obj, DropDestination _dest, int _fieldID) {
            if (_dest == DropDestination.Tree) {
                if (_obj is CQuadPlugin) {
                    CQuadPlugin _qplug = _obj as CQuadPlugin;
                    // The dragged entry is swapped in the project data, then its node is moved in
                    // front of this node. The tree is locked during the move so the update is
                    // drawn once.
                    if (this.Node.TreeView != null && this.Node.Parent != null) {
                        this.Node.TreeView.BeginUpdate();
                        try {
                            // Object-data-refresh
                            CHsProject.Project.ChangeItems(this, _qplug);

                            // TreeView refresh
                            _qplug.Node.Parent.Nodes.Remove(_qplug.Node);
                            // The index is read after the removal, so the dragged node lands
                            // directly before this node even when both share a parent.
                            this.Node.Parent.Nodes.Insert(this.Node.Index, _qplug.Node);
                            _qplug.Node.EnsureVisible();

                            // The moved entry takes its positions from its new folder, as in
                            // AfterClone. Setters ignore values out of range.
                            if (_qplug.Node.Parent.Tag is CFolder) {
                                CFolder _folder = _qplug.Node.Parent.Tag as CFolder;
                                if (_folder.Tag != null && _folder.Tag is int) {
                                    _qplug.Quad2 = (int)_folder.Tag;
                                    _qplug.Quad3 = (int)_folder.Tag;
                                }
                            }
                            // The path is updated from the node's new place in the tree.
                            _qplug.UpdatePathFromNode();

                            this.Node.TreeView.SelectedNode = _qplug.Node;
                        } finally {
                            this.Node.TreeView.EndUpdate();
                        }
                    }

                    return null;
                }
            }
            else {
                if (_MyAssmebly != null) {

                    // A dropped object on field 14 becomes the co-call target and the call returns
                    // true. This happens only when a plugin instance exists.
                    if ((_dest == DropDestination.Grid) && (_fieldID == 14) && ((_obj) is CHsCobject)) {
                        this.CoCallPlugIn.Resolve(_obj as CHsCobject);
                        return true;
                    }

                    // Other grid drops go to the instance and return null. Sub-element drops
                    // return whatever the instance returns.
                    if (_dest == DropDestination.Grid) {
                        _MyAssmebly.DropOverGrid(_obj, _fieldID);
                        return null;
                    }
                    else if (_dest == DropDestination.SubElements) {
                        return _MyAssmebly.DropOverList(_obj);
                    }
                }
            }
            return null;
        }

        public override string GetToolTipText() {
            // With a bound template the tooltip names both the entry and its template. Otherwise
            // the base tooltip is used.
            if (Plugin != null) {
                return String.Format(CTranslate.Lng.Translate("#tooltips.plugin"), this.ToString(), this.Plugin.ToString());
            }
            return base.GetToolTipText();
        }

        /// <summary>
        /// Initialises a new entry. A template tag binds it directly, and a null tag asks the user
        /// to choose a template. It returns false only when the dialog is cancelled or the choice
        /// is not a template.
        /// </summary>
        public override bool AfterInit(object _tag) {
            if (_tag != null && _tag is CQuadPluginTemplate) {
                _Plugin = (_tag as CQuadPluginTemplate);
                if (_Plugin != null && _Plugin.External != null)
                    _GUID = _Plugin.External.InternalID;
                CreateInstance();
                return true;
            }
            else if (_tag == null) {
                // The selection dialog lists only template data. It is cleared in every case,
                // including a failed or cancelled choice.
                FSelectObject _formSO = new FSelectObject();
                try {
                    _formSO.InitTree(CQuadPluginTemplate.DataType, 0);
                    if (_formSO.ShowDialog() == DialogResult.OK) {
                        CMetaObject mo = _formSO.GetResult();
                        if (mo is CQuadPluginTemplate) {
                            _Plugin = (mo as CQuadPluginTemplate);
                            if (_Plugin != null && _Plugin.External != null)
                                _GUID = _Plugin.External.InternalID;
                            CreateInstance();
                            return true;
                        }
                        else return false;
                    }
                    else return false;
                } finally {
                    _formSO.Clear();
                }
            }
            else {
                // Any other tag is accepted without binding a template.
                return true;
            }
        }

        // Erstellt auf Basis der Dll des Plugins eine Instanz und laedt deren Daten.
        private void CreateInstance() {

            // Without a bound template that has an external part, no instance can be created. Each
            // step below has its own exception handling, so a failing language file, config file,
            // preview or init step is logged and the later steps still run.
            if (_Plugin == null || _Plugin.External == null) return;
            try {
                // Laden der Dateien und Einhaengen
                _BasePath = System.IO.Path.Combine(System.IO.Path.Combine(CConfig.PluginPath, "data"), this._Plugin.External.InternalID);
                // The DLL is looked up under CConfig.PluginPath/data/InternalID/plugin_config.dll.
                _DllPath = System.IO.Path.Combine(_BasePath, "plugin_config.dll");

                // A missing DLL leaves any existing instance untouched and only clears the DLL
                // path.
                if ((System.IO.File.Exists(_DllPath))) {
                    System.Reflection.Assembly _ass = System.Reflection.Assembly.LoadFrom(_DllPath);
                    // The instance is created by the template's class name. An unknown class gives
                    // null and is logged. A type that does not implement IPlugin makes the cast
                    // throw, which the outer catch logs.
                    _MyAssmebly = (IPlugin)(_ass.CreateInstance(_Plugin.External.ClassName));

                    if (_MyAssmebly == null) {
                        string _msg = String.Format(CTranslate.Lng.Translate("#error.plugin.noinstance"), this._Plugin.External.InternalID);
                        CLog.Error.Log(_msg);
                        return;
                    }

                    // Sprachdatei
                    try {
                        // An optional language file is added to the translation tables.
                        string _filename = System.IO.Path.Combine(_BasePath, "config_lang.xml");
                        if (System.IO.File.Exists(_filename)) {
                            CTranslate.Lng.Open(_filename);
                        }
                    } catch (Exception _e) {
                        CLog.Error.Log("#error.plugin.lang", _e);
                    }

                    // An optional config_data.xml is passed to Init as a reader. It is null when
                    // the file is absent or cannot be opened.
                    XmlReader _data = null;
                    string _conf = System.IO.Path.Combine(_BasePath, "config_data.xml");
                    try {
                        if ((System.IO.File.Exists(_conf))) {
                            _data = XmlReader.Create(_conf);
                        }
                    } catch (Exception _e) {
                        CLog.Error.Log("#error.plugin.config", _e);
                        _data = null;
                    }

                    // The preview image manager is also optional. It stays null if creating it
                    // throws.
                    CPluginImageManager _picMan = null;
                    try {
                        string _filename = System.IO.Path.Combine(_BasePath, "preview");
                        _picMan = new CPluginImageManager(this._Plugin.External.InternalID, _filename);
                    } catch (Exception _e) {
                        CLog.Error.Log("#error.plugin.preview", _e);
                    }


                    try {
                        // Init gets the language code, the config reader and the image manager.
                        // The reader is closed right afterwards, so the instance must finish
                        // reading it inside Init.
                        _MyAssmebly.Init(CConfig.LanguageCode, _data, _picMan);
                    } catch (Exception _e) {
                        CLog.Error.Log("#error.plugin.init", _e);
                    }

                    try {
                        if (_data != null) _data.Close();
                    } catch (Exception _e) {
                        CLog.Error.Log("#error.plugin.config", _e);
                    }

                    // Holds the entry's saved instance data. It stays null when no file exists or
                    // reading fails.
                    byte[] _arr = null;

                    try {
                        // Filename auslesen fuer Pluginanzeige!
                        string _filename = System.IO.Path.Combine(CHsProject.Project.ProjectPath, "quadconfig");
                        // The same InternalID_ID.xml path that SaveAssemblyData writes by default
                        // and Free schedules for deletion.
                        _filename = System.IO.Path.Combine(_filename, "plugins");
                        _filename = System.IO.Path.Combine(_filename, this._Plugin.External.InternalID + "_" + this.ID.ToString() + ".xml");

                        if (System.IO.File.Exists(_filename)) {
                            FileInfo _fi = new FileInfo(_filename);
                            // The array is sized from the file length, and the file is then copied
                            // into it in 1024-byte blocks. For example, a 2500-byte file is read
                            // as 1024 + 1024 + 452 bytes.
                            _arr = new byte[_fi.Length];

                            using (FileStream _sr = System.IO.File.OpenRead(_filename)) {
                                int _cnt = 0;
                                byte[] _buffer = new byte[1024];
                                int _n = _sr.Read(_buffer, 0, _buffer.Length);
                                while (_n > 0) {
                                    for (int i = 0; i < _n; i++) {
                                        _arr[_cnt] = _buffer[i];
                                        _cnt++;
                                    }
                                    _n = _sr.Read(_buffer, 0, _buffer.Length);
                                }
                            }
                        }
                    } catch (Exception _e) {
                        CLog.Error.Log("#error.plugin.opendata", _e);
                        _arr = null;
                    }

                    // Daten nur einlesen wenn das Object vorhanden ist.
                    try {
                        // Data is loaded only when a file was read. Without one, the instance
                        // keeps the state Init gave it.
                        if (_arr != null) _MyAssmebly.LoadFromArray(_arr);
                    } catch (Exception _e) {
                        CLog.Error.Log("#error.plugin.opendata", _e);
                    }
                } else {
                    _DllPath = string.Empty;
                }
            } catch (Exception _e) {
                // Any other failure, such as the DLL failing to load, is logged and the entry
                // stays without an instance.
                CLog.Error.Log("#error.plugin.unknown", _e);
            }
        }

    }
}
