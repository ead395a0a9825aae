/*
 * Shows the children of one object, or the list entries of a plugin, in a docked list, with a
 * property grid below that edits whatever is selected in the list. ShowObjectList and
 * ShowPluginList set the shared state (_ParentObject, the structure items, _SelectedID,
 * _AllowRefresh) and fill the list. Each selection change then goes through ShowSelectedItem to
 * fill the grid. Grid edits come back through UpdateSelectedItems to refresh the list texts and
 * leave through OnChange. Toolbar, context menu, keys and drag and drop add, delete and reorder
 * children, calling either the parent object or the plugin's assembly depending on whether
 * _ParentObject is a CQuadPlugin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using de.welvavia.config_lib;
using de.welvavia.config_net.data;
using de.welvavia.config_net.ui;
using de.welvavia.config_framework;
using System.ComponentModel.Design;
using VisualHint.SmartPropertyGrid;
using System.Drawing;

namespace de.welvavia.config_net
{
    public partial class FDockSub : DockContent
    {
        /// <summary>
        /// Owning dock container; it is told of every visibility change through SetClose.
        /// </summary>
        FDock _Parent;
        /// <summary>
        /// Object whose children are listed; in plugin mode it holds the CQuadPlugin, so many
        /// handlers branch on its runtime type.
        /// </summary>
        CMetaObject _ParentObject;
        /// <summary>
        /// Structure entry of the parent's item type (or the plugin's Structure), read for the
        /// SubGrid and SubToolbar switches.
        /// </summary>
        CStructureItem _ParentStruc;
        /// <summary>
        /// Structure of the child type being listed; it supplies the columns, the item-type filter
        /// and AllowCreate, and is null in plugin mode and after Clear.
        /// </summary>
        CStructureItem _strucChild;
        /// <summary>
        /// False only in plugin mode, so RefrehsList leaves a plugin list untouched instead of
        /// rebuilding it as an object list.
        /// </summary>
        bool _AllowRefresh = true;
        /// <summary>
        /// Set while SetSplitter moves the splitter, so that programmatic moves are not written
        /// back to the configuration.
        /// </summary>
        bool _lockSplitter = false;
        /// <summary>
        /// Raised with the object returned by the grid after a successful property change.
        /// </summary>
        public DOnChange OnChange;
        /// <summary>
        /// ID of the child to select when the list is built; -1 means "pick the first matching
        /// child", which GenerateList then stores here.
        /// </summary>
        int _SelectedID = -1;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="_parent">Zugehöriger Dock-Container</param>
        public FDockSub(FDock _parent)
        {
            // Translation of the context menu needs the items that InitializeComponent creates, so
            // it must come after it.
            InitializeComponent();
            CTranslate.Lng.TranslatePopup(cmsSub.Items, "f_sub");

            // The button images come from a shared bitmap collection looked up by file name.
            tsbSubAdd.Image = CUiTools.Bitmaps.Images["tb_add1.bmp"];
            tsbSubDel.Image = CUiTools.Bitmaps.Images["tb_delete1.bmp"];
            tsbSubUp.Image = CUiTools.Bitmaps.Images["tb_up1.bmp"];
            tsbSubDown.Image = CUiTools.Bitmaps.Images["tb_down1.bmp"];

            _Parent = _parent;
            cMyGrid1.InitToolbar(false, false);
        }

        /// <summary>
        /// Anzeigen einer Objetkliste
        /// </summary>
        public void ShowObjectList(CMetaObject _parent, CStructureItem _strucChild)
        {
            // A fresh object list is always refreshable and starts with no remembered selection,
            // so the first matching child gets selected.
            _AllowRefresh = true;
            _SelectedID = -1;
            cMyGrid1.ClearGrid();
            _ParentObject = _parent;
            if (_parent != null)
            {
                // _ParentStruc is only looked up when a parent is given; with a null parent it
                // keeps its earlier value.
                _ParentStruc = CHsProject.Project.TreeStructure.GetObject(_parent.ItemType);
                Text = String.Format(CTranslate.Lng.Translate("#mainform.sub2"), _parent.ToString());
                TabText = Text;
            }
            this._strucChild = _strucChild;
            // The buttons are switched on one by one, while the whole toolbar and the grid are
            // enabled below only when the parent may have children and its structure entry allows
            // it.
            tsbSubAdd.Enabled = true;
            tsbSubDel.Enabled = true;
            tsbSubUp.Enabled = true;
            tsbSubDown.Enabled = true;

            if ((_ParentObject != null) && (_ParentObject.CanHaveSubElements()))
            {
                cMyGrid1.Enabled = ((_ParentStruc != null) && (_ParentStruc.SubGrid));
                toolStrip1.Enabled = ((_ParentStruc != null) && (_ParentStruc.SubToolbar));
            }
            else
            {
                cMyGrid1.Enabled = false;
                toolStrip1.Enabled = false;
            }

            // With children the list is built and a selection shown; without them only the column
            // headers of the child structure are set up.
            if ((_ParentObject != null) && (_ParentObject.HasChilds()))
            {
                GenerateList(_ParentObject, _ParentObject.GetChilds(), this._strucChild);
            }
            else
            {
                GenerateColumns(this._strucChild);
            }
        }


        /// <summary>
        /// Anzeigen einer Plugin-Liste
        /// </summary>
        public void ShowPluginList(CQuadPlugin _plugin)
        {
            // The title is built from the plugin before the null checks below, so a null plugin
            // cannot be passed here.
            string strTitle = String.Format(CTranslate.Lng.Translate("#mainform.sub2"), _plugin.ToString());

            TabText = strTitle;
            Text = strTitle;
            // Stops RefrehsList from treating this plugin list as an object list.
            _AllowRefresh = false;

            CPluginListItems _childs = null;
            _ParentObject = _plugin;
            _ParentStruc = _plugin.Structure;
            if ((_plugin != null) && (_plugin.MyAssembly != null))
            {
                _childs = _plugin.MyAssembly.GetChilds();
            }
            // No child structure applies to plugin entries; ShowSelectedItem then builds
            // multi-selections without an item type.
            this._strucChild = null;
            _SelectedID = -1;
            // Grid and toolbar are usable only when the plugin's assembly returned a child list.
            cMyGrid1.Enabled = (_childs != null);
            toolStrip1.Enabled = (_childs != null);

            if ((_plugin != null) && (_plugin.MyAssembly != null))
                EnablePluginToolbar(_plugin.MyAssembly);


            lvChilds.BeginUpdate();
            try
            {
                lvChilds.Columns.Clear();
                // Plugin lists get a single column sized to 80 percent of the list width, e.g. 221
                // pixels wide gives (int)176.8 = 176.
                ColumnHeader hd = lvChilds.Columns.Add(CTranslate.Lng.Translate("#grid.caption"));
                hd.Width = (int)(lvChilds.ClientSize.Width * 0.8);
                ClearList();

                if ((_childs != null) && (_childs.Items.Count > 0))
                {
                    foreach (CPluginListItem item in _childs.Items)
                    {
                        ListViewItem t = lvChilds.Items.Add(ConvertListText(item.ToString()));
                        t.Tag = item;
                        // _SelectedID was set to -1 above, so this never matches and the first
                        // entry is the one that gets selected below.
                        if ((_SelectedID > 0) && (item.ID == _SelectedID))
                        {
                            t.Selected = true;
                        }
                    }
                    if ((_SelectedID <= 0) && (lvChilds.Items.Count > 0))
                        lvChilds.Items[0].Selected = true;
                }
                // Called even when the list is empty, so the grid is cleared and the toolbar state
                // is updated.
                ShowSelectedItem();
            }
            finally
            {
                lvChilds.EndUpdate();
            }
        }

        /// <summary>
        /// Subfenster "leeren"
        /// </summary>
        public void Clear()
        {
            _SelectedID = -1;
            // Resets the state through the null path of ShowObjectList, which clears the columns;
            // the lines below then blank the list and grid and set the empty title.
            ShowObjectList(null, null);
            toolStrip1.Enabled = false;
            cMyGrid1.Enabled = false;
            lvChilds.BeginUpdate();
            try
            {
                ClearList();
                lvChilds.Columns.Clear();
            }
            finally
            {
                lvChilds.EndUpdate();
            }
            this.cMyGrid1.ClearGrid();
            Text = CTranslate.Lng.Translate("#mainform.sub1");
            TabText = Text;
        }

        /// <summary>
        /// Liste Refresh (wenn bereit - sonst Clear)
        /// </summary>
        public void RefrehsList()
        {
            // In plugin mode nothing is rebuilt here.
            if (!_AllowRefresh)
                return;
            // Parent and child structure known: rebuild the list; only the structure known: show
            // empty headers; neither: fall back to Clear.
            if ((_ParentObject != null) && (this._strucChild != null))   //Objektliste
            {
                GenerateList(_ParentObject, _ParentObject.GetChilds(), this._strucChild);
            }
            else if (this._strucChild != null)
            {
                GenerateColumns(this._strucChild);
            }
            else
            {
                Clear();
            }
        }

        /// <summary>
        /// Toolbar-Refresh (für Plugins)
        /// </summary>
        public void RefreshToolbar()
        {
            // Only plugin parents have toolbar rules that depend on the plugin's capabilities.
            if ((_ParentObject != null) && (_ParentObject is CQuadPlugin))
                EnablePluginToolbar((_ParentObject as CQuadPlugin).MyAssembly);
        }

        /// <summary>
        /// Aktivieren / Deaktivieren der Toolbarbuttons für Plugins
        /// </summary>
        private void EnablePluginToolbar(IPlugin _assembly)
        {
            bool _bup = false;
            bool _bdown = false;
            bool _bdel = false;

            // Up is blocked when the first selected item is at the top and down when the last
            // selected item is at the bottom; e.g. with three items and items 0 and 2 selected,
            // both stay disabled while delete is enabled.
            if (lvChilds.SelectedItems.Count > 0)
            {
                _bdel = true;
                _bup = true;
                _bdown = true;
                if (lvChilds.SelectedItems[0].Index == 0)
                    _bup = false;
                if (lvChilds.SelectedItems[lvChilds.SelectedItems.Count - 1].Index == lvChilds.Items.Count - 1)
                    _bdown = false;
            }

            // Add depends only on the assembly's CanAddChilds; delete and moving need both the
            // assembly's permission and a suitable selection.
            if (_assembly == null)
                tsbSubAdd.Enabled = false;
            else
                tsbSubAdd.Enabled = _assembly.CanAddChilds();
            if ((_assembly == null) || (!_assembly.CanDeleteChilds()))
                tsbSubDel.Enabled = false;
            else
                tsbSubDel.Enabled = _bdel;
            if ((_assembly == null) || (!_assembly.CanMoveChilds()))
                tsbSubUp.Enabled = false;
            else
                tsbSubUp.Enabled = _bup;
            if ((_assembly == null) || (!_assembly.CanMoveChilds()))
                tsbSubDown.Enabled = false;
            else
                tsbSubDown.Enabled = _bdown;
        }

        /// <summary>
        /// Rebuilds the column headers from the structure; with no structure or no columns the list
        /// is left without columns.
        /// </summary>
        private void ShowColumns(CStructureItem _struc)
        {
            lvChilds.Columns.Clear();
            if ((_struc != null) && (_struc.Columns != null) && (_struc.Columns.Length > 0))
            {

                for (int i = 0; i < _struc.Columns.Length; i++)
                {
                    ColumnHeader hd = lvChilds.Columns.Add(_struc.Columns[i]);
                    // ColumnsWidth holds percentages of the list width and must have an entry for
                    // each column; e.g. width 221 and 50 gives 2.21 × 50 = 110.5, stored as 110.
                    hd.Width = (int)(((float)lvChilds.ClientSize.Width / (float)100) * (float)_struc.ColumnsWidth[i]);
                }
            }
        }

        private void ResizeColumns()
        {
        }

        /// <summary>
        /// Empties the list and sets up the headers of the given structure, used when there are no
        /// children to show.
        /// </summary>
        private void GenerateColumns(CStructureItem _struc)
        {
            lvChilds.BeginUpdate();
            try
            {
                ClearList();
                ShowColumns(_struc);
            }
            finally
            {
                lvChilds.EndUpdate();
            }
        }

        /// <summary>
        /// Builds the list from the parent's children, keeping only those whose ItemType equals the
        /// structure's ItemType.
        /// </summary>
        private void GenerateList(CMetaObject _parent, List<CMetaObject> _items, CStructureItem _struc)
        {
            //Liste
            if (_struc == null)
            {
                // Without a child structure there is nothing to list, so the window is reset
                // instead.
                Clear();
                return;
            }
            lvChilds.BeginUpdate();
            try
            {
                ShowColumns(_struc);
                ClearList();
                foreach (CMetaObject item in _items)
                {
                    if (item.ItemType == _struc.ItemType)
                    {
                        // When no selection is remembered, the first matching child becomes the
                        // selected one and is remembered for later rebuilds.
                        if (_SelectedID == -1)
                            _SelectedID = item.ID;
                        ListViewItem t = lvChilds.Items.Add(ConvertListText(item.ToString()));
                        t.Tag = item;
                        // On a rebuild this reselects the child with the remembered ID, so the
                        // selection survives a refresh.
                        if (item.ID == _SelectedID)
                        {
                            t.Selected = true;
                        }
                    }
                }
                ResizeColumns();
                // The grid is filled from the new selection while updates are still suspended.
                ShowSelectedItem();
            }
            finally
            {
                lvChilds.EndUpdate();
            }
        }

        /// <summary>
        /// Accepts a tree node when the parent allows it as a sub-element, or a list-view selection
        /// when every item holds a CMetaObject the parent accepts in the tree; anything else gets
        /// no drop effect.
        /// </summary>
        private void lvChilds_DragOver(object sender, DragEventArgs e)
        {
            if (_ParentObject != null)
            {
                if (e.Data.GetDataPresent(typeof(TreeNode)))
                {
                    TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
                    if ((node.Tag != null) && (node.Tag is CMetaObject))
                    {
                        if (_ParentObject.CanDrop(node.Tag as CMetaObject, DropDestination.SubElements, 0))
                        {
                            e.Effect = DragDropEffects.Move;
                            return;
                        }
                    }
                }
                else if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
                {
                    //aus der ObjektListe
                    bool estat = true;
                    ListView.SelectedListViewItemCollection _items = (ListView.SelectedListViewItemCollection)e.Data.GetData(typeof(ListView.SelectedListViewItemCollection));
                    foreach (ListViewItem item in _items)
                    {
                        if ((item.Tag != null) && (item.Tag is CMetaObject))
                        {
                            // An item without a CMetaObject tag, or one the parent refuses,
                            // rejects the whole drag; an empty selection stays accepted.
                            bool estat2 = _ParentObject.CanDrop(item.Tag as CMetaObject, DropDestination.Tree, 0);
                            if (estat2)
                                continue;
                            estat = false;
                            break;
                        }
                        estat = false;
                        break;
                    }
                    if (estat)
                    {
                        e.Effect = DragDropEffects.Move;
                        return;
                    }
                }
            }
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Performs the drop accepted by lvChilds_DragOver, adding the object returned by the
        /// parent's Drop to the list.
        /// </summary>
        private void lvChilds_DragDrop(object sender, DragEventArgs e)
        {
            if ((_ParentObject != null) && (e.Data.GetDataPresent(typeof(TreeNode))))
            {
                TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
                if ((node.Tag != null) && (node.Tag is CMetaObject))
                {
                    CMetaObject item = (CMetaObject)node.Tag;
                    if (_ParentObject.CanDrop(item, DropDestination.SubElements, 0))
                    {
                        object _res = _ParentObject.Drop(item, DropDestination.SubElements, 0);
                        // Drop may return an object child or, for plugin parents, a plugin list
                        // entry; any other result adds nothing to the list.
                        if ((_res != null) && (_res is CMetaObject))
                        {
                            CMetaObject _child = _res as CMetaObject;
                            _child.Update();
                            ListViewItem t = lvChilds.Items.Add(ConvertListText(_child.ToString()));
                            t.Tag = _child;
                        }
                        else if ((_res != null) && (_res is CPluginListItem) && (_ParentObject is CQuadPlugin))
                        {
                            CPluginListItem _child = _res as CPluginListItem;
                            if (_child != null)
                            {
                                // The new plugin entry becomes the only selected item and is
                                // scrolled into view, then the toolbar is recomputed for that
                                // selection.
                                foreach (ListViewItem it in lvChilds.SelectedItems)
                                    it.Selected = false;
                                ListViewItem t = lvChilds.Items.Add(ConvertListText(_child.ToString()));
                                t.Tag = _child;
                                t.Selected = true;
                                t.EnsureVisible();
                            }
                            EnablePluginToolbar((_ParentObject as CQuadPlugin).MyAssembly);
                        }
                    }
                }
                else
                    return;
            }
            else if ((_ParentObject != null) && (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection))))
            {
                // The whole selection is checked first, so either all items are dropped or none.
                bool estat = true;
                ListView.SelectedListViewItemCollection _items = (ListView.SelectedListViewItemCollection)e.Data.GetData(typeof(ListView.SelectedListViewItemCollection));
                foreach (ListViewItem item in _items)
                {
                    if ((item.Tag != null) && (item.Tag is CMetaObject))
                    {
                        bool estat2 = _ParentObject.CanDrop(item.Tag as CMetaObject, DropDestination.Tree, 0);
                        if (estat2)
                            continue;
                        estat = false;
                        break;
                    }
                    estat = false;
                    break;
                }
                if (estat)
                {
                    // Only results that are CMetaObject are added to the list; other results are
                    // not shown.
                    foreach (ListViewItem item in _items)
                    {
                        CMetaObject drag = item.Tag as CMetaObject;
                        object _res = _ParentObject.Drop(drag, DropDestination.Tree, 0);
                        if ((_res != null) && (_res is CMetaObject))
                        {
                            CMetaObject _child = _res as CMetaObject;
                            _child.Update();
                            ListViewItem t = lvChilds.Items.Add(ConvertListText(_child.ToString()));
                            t.Tag = _child;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses what the grid shows: several selected objects go in one collection, a single
        /// selection shows its tag, and no selection shows nothing.
        /// </summary>
        private void ShowSelectedItem()
        {
            object _obj = null;
            if (lvChilds.SelectedItems.Count > 1)
            {
                CMetaObjectCollection _coll = new CMetaObjectCollection();
                if (_strucChild != null)
                    _coll.ItemType = _strucChild.ItemType;
                for (int i = 0; i < lvChilds.SelectedItems.Count; i++)
                {
                    if ((lvChilds.SelectedItems[i].Tag != null) && (lvChilds.SelectedItems[i].Tag is CMetaObject))
                        _coll.Add(lvChilds.SelectedItems[i].Tag as CMetaObject);
                }
                // If none of the selected items holds a CMetaObject, the grid gets null instead of
                // an empty collection.
                if (_coll.Count > 0)
                    _obj = _coll;
            }
            else if ((lvChilds.SelectedItems.Count == 1) && (lvChilds.SelectedItems[0].Tag != null))
            {
                _obj = lvChilds.SelectedItems[0].Tag;
            }
            if ((_ParentObject is CQuadPlugin) && (_obj is CPluginListItem))
            {
                // For a plugin entry the plugin's assembly fills the grid fields itself through
                // OnSelectChild, and the grid shows the plugin with those fields.
                CGridFields _gridList = new CGridFields();
                CQuadPlugin _plugin = _ParentObject as CQuadPlugin;
                if ((_plugin != null) && (_plugin.MyAssembly != null))
                    _plugin.MyAssembly.OnSelectChild(_obj as CPluginListItem, _gridList);
                cMyGrid1.ShowObjectInGrid(_ParentObject, _gridList);
            }
            else
            {
                cMyGrid1.ShowObjectInGrid(_obj, _obj);
            }

            // Every selection change recomputes the plugin toolbar, because up, down and delete
            // depend on the selection.
            if (_ParentObject is CQuadPlugin)
                EnablePluginToolbar((_ParentObject as CQuadPlugin).MyAssembly);
        }

        private void lvChilds_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowSelectedItem();
        }

        /// <summary>
        /// Refreshes the texts of the selected items from their objects after the grid changed
        /// them, applying the empty-text placeholder.
        /// </summary>
        private void UpdateSelectedItems()
        {
            lvChilds.BeginUpdate();
            try
            {
                for (int i = 0; i < lvChilds.SelectedItems.Count; i++)
                {
                    if (lvChilds.SelectedItems[i].Tag != null)
                    {
                        if (lvChilds.SelectedItems[i].Tag is CMetaObject)
                        {
                            lvChilds.SelectedItems[i].Text = ConvertListText((lvChilds.SelectedItems[i].Tag as CMetaObject).ToString());
                        }
                        else if (lvChilds.SelectedItems[i].Tag is CPluginListItem)
                        {
                            lvChilds.SelectedItems[i].Text = ConvertListText((lvChilds.SelectedItems[i].Tag as CPluginListItem).ToString());
                        }
                    }
                }
            }
            finally
            {
                lvChilds.EndUpdate();
            }
        }

        private void gridChild1_PropertyButtonClicked(object sender, PropertyButtonClickedEventArgs e)
        {
            // The list is refreshed only when the grid reports that it handled the button click.
            if (cMyGrid1.HandleButtonClick(e))
                UpdateSelectedItems();
        }

        /// <summary>
        /// Creates a child of the listed type under the parent; nothing happens without a structure
        /// that allows creation or without a parent.
        /// </summary>
        private void CreateNewItem(object _tag)
        {
            if ((_strucChild == null) || (!_strucChild.AllowCreate) || (_ParentObject == null))
                return;
            lvChilds.BeginUpdate();
            try
            {
                // The child is linked to its parent (PID, LearnFromParent, AddChild) before
                // AfterInit, so the init step can see its parent.
                CMetaObject newitem = CHsProject.Project.CreateItem(_strucChild.ItemType, true);
                newitem.SetPID(_ParentObject.ID);
                newitem.LearnFromParent(_ParentObject);
                _ParentObject.AddChild(newitem);
                // If AfterInit refuses, the child is taken off the parent again and never added to
                // the project.
                if (newitem.AfterInit(_tag))
                {
                    CHsProject.Project.AddNewItem(newitem);
                    newitem.AfterCreate();

                    ListViewItem t = lvChilds.Items.Add(ConvertListText(newitem.ToString()));
                    t.EnsureVisible();
                    lvChilds.SelectedItems.Clear();
                    t.Selected = true;
                    // The tag is set before the explicit ShowSelectedItem call, so the grid shows
                    // the new object.
                    t.Tag = newitem;
                    ShowSelectedItem();
                }
                else
                    _ParentObject.RemoveChild(newitem);
            }
            finally
            {
                lvChilds.EndUpdate();
            }
        }

        /// <summary>
        /// Ersetzen eines "leeren" Strings mit dem String in den Ressourcen
        /// </summary>
        /// <param name="_text">Text zu konvertieren</param>
        /// <returns>Anzuzeigender Text</returns>
        private string ConvertListText(string _text)
        {
            // Null or empty texts are shown as the translated placeholder so that list rows are
            // never blank.
            if ((_text == null) || (_text.Length == 0))
            {
                return CTranslate.Lng.Translate("#link.no_text");
            }
            else
                return _text;
        }

        /// <summary>
        /// Adds a child in one of three ways: a plugin creates its own entry, a user group gets an
        /// existing user chosen in a dialog, and any other parent gets a new item from
        /// CreateNewItem.
        /// </summary>
        private void tsbSubAdd_Click(object sender, EventArgs e)
        {
            if (_ParentObject is CQuadPlugin)
            {
                CQuadPlugin qp = _ParentObject as CQuadPlugin;
                if ((qp != null) && (qp.MyAssembly != null))
                {
                    CPluginListItem _res = qp.MyAssembly.CreateChild();
                    if (_res != null)
                    {
                        foreach (ListViewItem it in lvChilds.SelectedItems)
                            it.Selected = false;
                        ListViewItem t = lvChilds.Items.Add(ConvertListText(_res.ToString()));
                        t.Tag = _res;
                        t.Selected = true;
                        t.EnsureVisible();
                    }
                    EnablePluginToolbar(qp.MyAssembly);
                    CHsProject.Project.Modify();
                }
            }
            else if (_ParentObject is CQuadUserGroup)
            {
                CQuadUserGroup grp = _ParentObject as CQuadUserGroup;
                FSelectObject _dlg = new FSelectObject();
                try
                {
                    _dlg.InitTree(CQuadUser.DataType, 0);
                    if (_dlg.ShowDialog() == DialogResult.OK)
                    {
                        CQuadUser user = (CQuadUser)_dlg.GetResult();
                        // A user already in this group is not added again.
                        if ((user != null) && (user.Group.GetID() != grp.ID))
                        {
                            user.ChangeUsergroup(grp);
                            foreach (ListViewItem it in lvChilds.SelectedItems)
                                it.Selected = false;
                            ListViewItem t = lvChilds.Items.Add(ConvertListText(user.ToString()));
                            t.Tag = user;
                            t.Selected = true;
                            t.EnsureVisible();
                        }
                    }
                }
                finally
                {
                    // Runs whether or not the dialog was confirmed, so the project is marked
                    // modified even after a cancel.
                    _dlg.Clear();
                    CHsProject.Project.Modify();
                }
            }
            else
                CreateNewItem(null);
        }

        /// <summary>
        /// Deletes in two passes: the first pass sets the Tag of each item to remove to null, the
        /// second removes exactly those items from the list.
        /// </summary>
        private void tsbSubDel_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvChilds.SelectedItems)
            {
                if ((item.Tag != null) && (item.Tag is CMetaObject))
                {
                    // For a user group the user only leaves the group; for other parents the child
                    // is removed from the parent and deleted from the project.
                    if (_ParentObject is CQuadUserGroup)
                    {
                        if (item.Tag is CQuadUser)
                        {
                            CQuadUser user = item.Tag as CQuadUser;
                            user.RemoveUGrp(_ParentObject as CQuadUserGroup);
                        }
                        item.Tag = null;
                    }
                    else
                    {
                        _ParentObject.RemoveChild(item.Tag as CMetaObject);
                        CHsProject.Project.Delete(item.Tag as CMetaObject, false);
                        item.Tag = null;
                    }
                }
                else if ((_ParentObject is CQuadPlugin) && (item.Tag != null) && (item.Tag is CPluginListItem))
                {
                    CQuadPlugin _plugin = _ParentObject as CQuadPlugin;
                    if ((_plugin != null) && (_plugin.MyAssembly != null))
                    {
                        // A plugin entry keeps its Tag, and so stays in the list, when the
                        // plugin's DeleteChild returns false.
                        if (_plugin.MyAssembly.DeleteChild(item.Tag as CPluginListItem))
                            item.Tag = null;
                        EnablePluginToolbar(_plugin.MyAssembly);
                    }
                }
                else
                    item.Tag = null;
            }
            foreach (ListViewItem item in lvChilds.SelectedItems)
            {
                if (item.Tag == null)
                    lvChilds.Items.Remove(item);
            }
            lvChilds.SelectedItems.Clear();
            // The grid is cleared because the items it showed may be gone.
            this.cMyGrid1.ClearGrid();
        }

        /// <summary>
        /// Moves each selected item one place up, first in the list and then in the model; items
        /// already at the top stay where they are.
        /// </summary>
        private void tsbSubUp_Click(object sender, EventArgs e)
        {
            if (lvChilds.SelectedItems.Count > 0)
            {
                for (int i = 0; i < lvChilds.SelectedItems.Count; i++)
                {
                    ListViewItem item = lvChilds.SelectedItems[i];
                    int idx = item.Index;
                    if (idx > 0)
                    {
                        lvChilds.Items.Remove(item);
                        lvChilds.Items.Insert(idx - 1, item);

                        if (_ParentObject is CQuadPlugin)
                        {
                            CQuadPlugin _plugin = _ParentObject as CQuadPlugin;
                            if ((_plugin != null) && (_plugin.MyAssembly != null))
                                _plugin.MyAssembly.MoveChildUp(item.Tag as CPluginListItem);
                        }
                        else
                            _ParentObject.MoveChild(item.Tag as CMetaObject, 1);
                        item.EnsureVisible();
                    }
                }
            }
        }

        /// <summary>
        /// Walks the selection from its last item backwards, so the lower selected items make room
        /// before the ones above them move down.
        /// </summary>
        private void tsbSubDown_Click(object sender, EventArgs e)
        {
            if (lvChilds.SelectedItems.Count > 0)
            {
                for (int i = lvChilds.SelectedItems.Count - 1; i >= 0; i--)
                {
                    ListViewItem item = lvChilds.SelectedItems[i];
                    int idx = item.Index;
                    if (idx < lvChilds.Items.Count - 1)
                    {
                        lvChilds.Items.Remove(item);
                        lvChilds.Items.Insert(idx + 1, item);

                        if (_ParentObject is CQuadPlugin)
                        {
                            CQuadPlugin _plugin = _ParentObject as CQuadPlugin;
                            if ((_plugin != null) && (_plugin.MyAssembly != null))
                                _plugin.MyAssembly.MoveChildDown(item.Tag as CPluginListItem);
                        }
                        else
                            _ParentObject.MoveChild(item.Tag as CMetaObject, 2);
                        item.EnsureVisible();
                    }
                }
            }
        }

        /// <summary>
        /// The list texts are refreshed only when the grid handled the drop.
        /// </summary>
        private void gridChild1_DragDrop(object sender, DragEventArgs e)
        {
            if (cMyGrid1.HandleDragDrop(e))
                UpdateSelectedItems();
        }

        /// <summary>
        /// The grid alone decides whether a drop on it is allowed.
        /// </summary>
        private void gridChild1_DragOver(object sender, DragEventArgs e)
        {
            if (cMyGrid1.HandleDragOver(e))
                e.Effect = DragDropEffects.Move;
            else
                e.Effect = DragDropEffects.None;
        }

        private void lvChilds_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
        }

        private void gridChild1_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            // HandleChanged returns null when there is nothing to pass on; otherwise the list
            // texts are refreshed and OnChange is raised with the result.
            object res = cMyGrid1.HandleChanged(e);
            if (res != null)
            {
                UpdateSelectedItems();
                if (OnChange != null)
                    OnChange(res);
            }
        }

        private void FDockSub_VisibleChanged(object sender, EventArgs e)
        {
            // Each visibility change is reported to the owning container.
            if (_Parent != null)
                _Parent.SetClose(this);
        }

        private void split1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (!_lockSplitter)
            {
                // Stores the splitter as a rounded percentage of the height, e.g. 128 of 331
                // pixels gives 100 × 128 / 331 + 0.5 = 39.17, saved as 39.
                double _dbl = (100.0 * (double)e.SplitY / (double)split1.ClientSize.Height) + 0.5;
                CConfig.SubSplitter = (int)_dbl;
            }
        }

        /// <summary>
        /// Puts the splitter at the given percentage of the height, e.g. 39 with 331 pixels gives
        /// 129.09, set as 129, without storing it back.
        /// </summary>
        public void SetSplitter(double _height)
        {
            _lockSplitter = true;
            try
            {
                double _dbl = _height / 100.0;
                double _val = split1.ClientSize.Height * _dbl;
                split1.SplitterDistance = (int)_val;
            }
            finally
            {
                // Reset in finally so that later user moves are saved again even if setting the
                // distance throws.
                _lockSplitter = false;
            }
        }

        /// <summary>
        /// Detaches each item's object before all items are removed.
        /// </summary>
        private void ClearList()
        {
            for (int i = 0; i < lvChilds.Items.Count; i++)
            {
                if (lvChilds.Items[i].Tag != null)
                    lvChilds.Items[i].Tag = null;
            }
            lvChilds.Items.Clear();
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // The menu mirrors the toolbar's delete, up and down state, since it runs the same
            // handlers.
            miSubDelete.Enabled = tsbSubDel.Enabled;
            miSubUp.Enabled = tsbSubUp.Enabled;
            miSubDown.Enabled = tsbSubDown.Enabled;
        }

        private void lvChilds_DoubleClick(object sender, EventArgs e)
        {
            // Moves focus to the first property in the grid so the selected item can be edited
            // from the keyboard.
            if (lvChilds.SelectedItems.Count > 0)
            {
                cMyGrid1.Focus();
                cMyGrid1.SelectAndFocusProperty(cMyGrid1.FindFirst(), true);
            }
        }

        private void lvChilds_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        private void lvChilds_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete only works while the toolbar's delete button is enabled, so the same rules
            // apply as for the button.
            if (e.KeyCode == Keys.Delete)
            {
                if (tsbSubDel.Enabled)
                    tsbSubDel_Click(null, null);
            }
            else if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.F2))
            {
                // Return and F2 act like a double click; null arguments are enough because that
                // handler does not read them.
                lvChilds_DoubleClick(null, null);
            }
        }
    }
}
