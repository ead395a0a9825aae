/*
 * Main window of the editor: it routes log output, opens the project, lays out five panels and one
 * tree view per data type, and turns tree menu commands and drag and drop into changes on the
 * project's objects. Log callbacks write into a cache until ShowMsgCache hands them to the message
 * panel, so InitDockPanel must run before ShowMsgCache. ShowWindow creates a view and BuildTree
 * fills it; the type's tree handler calls back AddObject and AddFolder, which read the shared
 * _BuildType. Menu commands and drops act on _ActiveTree, the tree last entered, clicked, selected
 * in or dropped on. Project changes set _Modified, saving clears it, and closing saves without
 * asking when it is set.
 */
namespace de.welvavia.config_net
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.IO;
  using System.Windows.Forms;
  using WeifenLuo.WinFormsUI.Docking;
  using de.welvavia.config_lib;
  using de.welvavia.config_net.data;
  using de.welvavia.config_net.ui;

  /// <summary>
  /// Main window: opens the project, holds the dock panel with the five panels and one view per
  /// data type (its objects in a tree built by the type's tree handler), and joins their events.
  /// </summary>
  public partial class FDock : Form
  {
    /// <summary>
    /// Set by the constructor so that the static RefreshWindow can reach this window's views; if
    /// more than one FDock is built, the last one wins.
    /// </summary>
    private static FDock MAIN = null;

    private FDockTree _Tree;
    private FDockGrid _Grid;
    private FDockSub _Sub;
    private FDockMsg _Msg;
    private FDockPreview _Preview;
    /// <summary>
    /// The five panels in the order they are created; this is also the order of their entries in
    /// the view menu and of the search in GetPanel.
    /// </summary>
    private List<DockContent> _Panels = new List<DockContent>();

    /// <summary>
    /// One view per data type, opened by FDockTree; each holds a TreeView whose Tag is the type.
    /// </summary>
    private Dictionary<int, DockContent> _Views = new Dictionary<int, DockContent>();
    /// <summary>
    /// Target of the context menu and of cut, copy, paste, delete and move. It stays null until a
    /// view is shown, entered or clicked; only cmsTree_Opening checks it for null.
    /// </summary>
    private TreeView _ActiveTree = null;
    /// <summary>
    /// Item type that AddFolder gives new folders. Every caller sets it before calling AddFolder:
    /// BuildTree, miNewFolder_Click and CopyNode.
    /// </summary>
    private int _BuildType = 0;
    /// <summary>
    /// Preview image file per folder, keyed by the CFolder instance; an empty or missing entry
    /// falls back to the structure's FolderPreview when the folder is selected.
    /// </summary>
    private Dictionary<CFolder, string> _FolderPreviews = new Dictionary<CFolder, string>();
    /// <summary>
    /// Clipboard state shared by cut, copy and paste and by the popup builders; Dest is set to the
    /// node the menu opens on.
    /// </summary>
    private CCopyStructure _Copy = new CCopyStructure();
    /// <summary>
    /// Set by project change events, cleared by LoadProject and by saving; FormClosing saves when
    /// it is true.
    /// </summary>
    private bool _Modified = false;

    /// <summary>
    /// UI messages logged before the message panel exists: errors, warnings, messages.
    /// </summary>
    private List<CacheMsgItem>[] _MsgCache = new List<CacheMsgItem>[] {
      new List<CacheMsgItem>(),
      new List<CacheMsgItem>(),
      new List<CacheMsgItem>()};

    /// <summary>
    /// MAIN is set before anything else so that static helpers can find the window during
    /// construction. The log callbacks go to the cache because _Msg only exists after
    /// InitDockPanel.
    /// </summary>
    public FDock()
    {
      MAIN = this;
      InitializeComponent();
      CTranslate.Lng.TranslatePopup(msMain.Items, "mainform");
      CTranslate.Lng.TranslatePopup(cmsTree.Items, "tree");
      Text = CQCSystem.APP_NAME;
      CLog.Error.OnLogUI = Error_OnLogUI;
      CLog.Warn.OnLogUI = Warn_OnLogUI;
      CLog.Msg.OnLogUI = Msg_OnLogUI;
    }

    #region messages
    private void Error_OnLogUI(string _msg, object _tag)
    {
      // Cache slot 0 holds errors, slot 1 warnings and slot 2 messages, the order in which
      // ShowMsgCache replays them.
      CacheMsg(0, _msg, _tag);
    }

    private void Warn_OnLogUI(string _msg, object _tag)
    {
      CacheMsg(1, _msg, _tag);
    }

    private void Msg_OnLogUI(string _msg, object _tag)
    {
      CacheMsg(2, _msg, _tag);
    }

    private void CacheMsg(int _kind, string _msg, object _tag)
    {
      // The lock keeps adds from running at the same time as ShowMsgCache's replay, clear and
      // switch to the panel.
      lock (_MsgCache)
      {
        _MsgCache[_kind].Add(new CacheMsgItem(_msg, _tag));
      }
    }

    /// <summary>
    /// Shows the messages logged before the message panel existed and hands later ones to it.
    /// </summary>
    public void ShowMsgCache()
    {
      lock (_MsgCache)
      {
        // Replays all errors first, then warnings, then messages, so the order between kinds is
        // not kept: an error cached after a warning is still shown before it.
        foreach (CacheMsgItem item in _MsgCache[0])
        {
          _Msg.LogError(item.Text, item.Tag);
        }
        foreach (CacheMsgItem item in _MsgCache[1])
        {
          _Msg.LogWarning(item.Text, item.Tag);
        }
        foreach (CacheMsgItem item in _MsgCache[2])
        {
          _Msg.LogMsg(item.Text, item.Tag);
        }
        // Emptying the cache keeps a second call from showing the same entries twice.
        foreach (List<CacheMsgItem> l in _MsgCache)
        {
          l.Clear();
        }
        // From here on, log calls go straight to the message panel and the cache is no longer
        // filled.
        CLog.Error.OnLogUI = _Msg.LogError;
        CLog.Warn.OnLogUI = _Msg.LogWarning;
        CLog.Msg.OnLogUI = _Msg.LogMsg;
      }
    }

    /// <summary>
    /// Entries of the converter's transfer.log and the plug-ins' error.log: 2 fatal, 1 warning.
    /// </summary>
    private void Transfer_OnNewMsg(CTransferLogItem _item)
    {
      // Type 2 is logged as an error and 1 as a warning; any other value, 0 included, becomes a
      // plain message. The item itself is passed as the tag.
      if (_item.Type == 2)
        _Msg.LogError(_item.Message, _item);
      else if (_item.Type == 1)
        _Msg.LogWarning(_item.Message, _item);
      else
        _Msg.LogMsg(_item.Message, _item);
    }
    #endregion

    #region project and panels
    /// <summary>
    /// Opens the project of the host's export file; the title names the file.
    /// </summary>
    public void LoadProject(string _hs3File)
    {
      // The new project replaces the static CHsProject.Project. The handlers are set only after
      // Open returns, and _Modified is reset afterwards anyway.
      CHsProject.Project = new CHsProject(this);
      CHsProject.Project.Open(_hs3File);
      CHsProject.Project.OnProjectChanged = Project_OnProjectChanged;
      CHsProject.Project.OnHS3Changed = Project_OnHS3Changed;
      _Modified = false;
      // Only the file name goes into the title: for a path ending in project.hs3, APP_TITLE is
      // formatted with "project.hs3".
      Text = String.Format(CQCSystem.APP_TITLE, new FileInfo(_hs3File).Name);
    }

    private void Project_OnProjectChanged()
    {
      _Modified = true;
    }

    private void Project_OnHS3Changed()
    {
      // BeginInvoke queues the refresh on the window's UI thread and returns at once, so the event
      // may be raised from any thread and the trees are rebuilt later.
      BeginInvoke(new MethodInvoker(RefreshHS3));
    }

    private void RefreshHS3()
    {
      // Only the views of these seven data types are rebuilt; views of other types keep their
      // trees.
      int[] types = new int[] {
        CHsCobjectInternal.DataType,
        CHsCobjectEIB.DataType,
        CHsArchive.DataType,
        CHsMsgArchive.DataType,
        CHsScene.DataType,
        CHsSequence.DataType,
        CHsCamArchive.DataType};
      foreach (int type in types)
      {
        RefreshWindow(type);
      }
    }

    /// <summary>
    /// Builds the panels, each with this window as parent, in the saved layout (default.layout; if
    /// there is none, profile0.layout) or the default one.
    /// </summary>
    public void InitDockPanel()
    {
      // Each panel gets this window as its owner, and through SetClose it reports when it is shown
      // or hidden.
      dockPanel.Theme = new DockTheme.PlainTheme();
      _Tree = new FDockTree(this);
      _Grid = new FDockGrid(this);
      _Sub = new FDockSub(this);
      _Msg = new FDockMsg(this);
      _Preview = new FDockPreview(this);
      _Panels.AddRange(new DockContent[] { _Tree, _Grid, _Sub, _Msg, _Preview });
      _Tree.Text = _Tree.TabText = CTranslate.Lng.Translate("#mainform.tree");
      _Preview.Text = _Preview.TabText = CTranslate.Lng.Translate("#mainform.preview");
      _Msg.Text = _Msg.TabText = CTranslate.Lng.Translate("#mainform.msg");
      // Grid and sub panel start empty, before any layout shows them.
      _Grid.Clear();
      _Sub.Clear();
      foreach (DockContent dc in _Panels)
      {
        // Closing a panel only hides it, so the same instance can be shown again from the menu and
        // GetPanel can find it in a later layout.
        dc.HideOnClose = true;
        ToolStripMenuItem mi = new ToolStripMenuItem(dc.Text);
        mi.Tag = dc;
        // CheckOnClick flips Checked before Click is raised, so miViewPanel_Click reads the new
        // state.
        mi.CheckOnClick = true;
        mi.Click += miViewPanel_Click;
        miView.DropDownItems.Add(mi);
      }
      // Joins the panels: choosing a type opens its view, edits in either grid refresh the other,
      // and a selected message selects its object.
      _Tree.OnShowWindow = ShowWindow;
      _Grid.OnChange = Grid_OnChange;
      _Sub.OnChange = Sub_OnChange;
      _Msg.OnSelect = SelectObject;
      CTransfer.State.OnNewMsg = Transfer_OnNewMsg;

      bool loaded = false;
      // Prefers default.layout, which FormClosing writes, and falls back to profile0.layout.
      string layout = Path.Combine(CConfig.SettingsPath, "default.layout");
      if (!File.Exists(layout))
        layout = Path.Combine(CConfig.SettingsPath, "profile0.layout");
      if (File.Exists(layout))
      {
        try
        {
          // GetPanel maps each saved entry to one of the existing panels. If loading throws, the
          // error is logged and the default layout below is used.
          dockPanel.LoadFromXml(layout, GetPanel);
          loaded = true;
        }
        catch (Exception x)
        {
          CLog.Error.Log(x);
        }
      }
      if (!loaded)
      {
        // Default layout: tree on the left with the preview below it at 0.35 of that pane, grid on
        // the right with the sub panel below it at half, messages along the bottom.
        _Tree.Show(dockPanel, DockState.DockLeft);
        _Preview.Show(_Tree.Pane, DockAlignment.Bottom, 0.35);
        _Grid.Show(dockPanel, DockState.DockRight);
        _Sub.Show(_Grid.Pane, DockAlignment.Bottom, 0.5);
        _Msg.Show(dockPanel, DockState.DockBottom);
      }
      _Sub.SetSplitter(CConfig.SubSplitter);
      _Preview.Clear();
    }

    /// <summary>
    /// Returns the panel whose full type name equals the persist string saved in the layout, or
    /// null for any other string, so that entry is skipped.
    /// </summary>
    private IDockContent GetPanel(string _persistString)
    {
      foreach (DockContent dc in _Panels)
      {
        if (dc.GetType().ToString() == _persistString)
          return dc;
      }
      return null;
    }

    /// <summary>
    /// A panel's entry in the view menu shows or hides it.
    /// </summary>
    private void miViewPanel_Click(object sender, EventArgs e)
    {
      // Tag holds the panel that InitDockPanel put in the menu item.
      ToolStripMenuItem mi = (ToolStripMenuItem)sender;
      DockContent c = (DockContent)mi.Tag;
      if (mi.Checked)
        c.Show(dockPanel);
      else
        c.Hide();
    }

    /// <summary>
    /// Called by each panel when it is shown or hidden: its entry in the view menu follows.
    /// </summary>
    public void SetClose(DockContent _panel)
    {
      // The panel is matched against each menu item's Tag by reference, and its current visibility
      // becomes the item's check mark.
      foreach (ToolStripItem mi in miView.DropDownItems)
      {
        if (mi.Tag == _panel)
          ((ToolStripMenuItem)mi).Checked = _panel.Visible;
      }
    }

    private void miSave_Click(object sender, EventArgs e)
    {
      CHsProject.Project.Save();
      _Modified = false;
    }

    private void miExit_Click(object sender, EventArgs e)
    {
      Close();
    }

    private void FDock_FormClosing(object sender, FormClosingEventArgs e)
    {
      // An unsaved project is saved without a question before the window state and layout are
      // stored.
      if (_Modified)
        miSave_Click(null, null);
      // Stores Normal as 2, Minimized as 3 and any other state, that is Maximized, as 1.
      CConfig.WindowState = (WindowState == FormWindowState.Normal) ? 2 : (WindowState == FormWindowState.Minimized) ? 3 : 1;
      CConfig.SaveConfigData();
      try
      {
        // Always written to default.layout, which InitDockPanel tries first at the next start; a
        // failure is only logged, so closing goes on.
        dockPanel.SaveAsXml(Path.Combine(CConfig.SettingsPath, "default.layout"));
      }
      catch (Exception x)
      {
        CLog.Error.Log(x);
      }
      CMutex.Free();
    }
    #endregion

    #region views
    /// <summary>
    /// Opens (or brings forward) the view of the data type chosen in FDockTree.
    /// </summary>
    public void ShowWindow(int _type)
    {
      // A type without a structure entry opens nothing.
      CStructureItem si = CHsProject.Project.TreeStructure.GetObject(_type);
      if (si == null)
        return;
      DockContent dc;
      // A new view is built when the type was never opened or its view was closed and so disposed;
      // otherwise the existing one is brought forward.
      if (!_Views.TryGetValue(_type, out dc) || dc.IsDisposed)
      {
        dc = new DockContent();
        dc.Text = dc.TabText = si.ItemTitle;
        dc.DockAreas = DockAreas.Document;
        TreeView tv = new TreeView();
        tv.Dock = DockStyle.Fill;
        // The type kept in Tag is read back by BuildTree, the menu, the preview and drop checks
        // via a cast to int.
        tv.Tag = _type;
        tv.ImageList = CUiTools.Icons;
        tv.HideSelection = false;
        tv.AllowDrop = true;
        tv.ShowNodeToolTips = true;
        tv.AfterSelect += tv_AfterSelect;
        tv.MouseDown += tv_MouseDown;
        tv.Enter += tv_Enter;
        tv.ItemDrag += tv_ItemDrag;
        tv.DragOver += tv_DragOver;
        tv.DragDrop += tv_DragDrop;
        dc.Controls.Add(tv);
        // Stored before BuildTree so that RefreshWindow finds the view even while it is being
        // filled.
        _Views[_type] = dc;
        BuildTree(tv);
      }
      dc.Show(dockPanel, DockState.Document);
      // The tree view is the only control added to the view, so Controls[0] is it.
      _ActiveTree = (TreeView)dc.Controls[0];
    }

    /// <summary>
    /// Re-reads the view of that data type, if it is open, and keeps the selected object.
    /// </summary>
    public static void RefreshWindow(int _type)
    {
      DockContent dc;
      // Does nothing for types whose view was never opened or was closed.
      if (MAIN != null && MAIN._Views.TryGetValue(_type, out dc) && !dc.IsDisposed)
      {
        TreeView tv = (TreeView)dc.Controls[0];
        // The selected object, not its node, is remembered, because the rebuild replaces every
        // node.
        CMetaObject sel = (tv.SelectedNode != null) ? tv.SelectedNode.Tag as CMetaObject : null;
        MAIN.BuildTree(tv);
        // Selects it again only when the object's Node points into this tree after the rebuild.
        if (sel != null && sel.Node != null && sel.Node.TreeView == tv)
          tv.SelectedNode = sel.Node;
      }
    }

    private void BuildTree(TreeView _tv)
    {
      int type = (int)_tv.Tag;
      CStructureItem si = CHsProject.Project.TreeStructure.GetObject(type);
      // BeginUpdate suspends painting while the whole tree is refilled; the finally makes sure
      // EndUpdate runs even if the handler throws.
      _tv.BeginUpdate();
      try
      {
        _tv.Nodes.Clear();
        TreeNode root = _tv.Nodes.Add(si.ItemTitle);
        root.ImageKey = root.SelectedImageKey = si.RootIconKey;
        // The root's CTreeRoot tag tells the menu, delete and drop code that this node is the
        // root.
        root.Tag = new CTreeRoot(si);
        root.ContextMenuStrip = cmsTree;
        CTreeViewHandler handler = si.TreeViewHandler;
        // The handler is given AddObject and AddFolder before CreateTree runs, and _BuildType is
        // set so that folders made through AddFolder get this view's type.
        handler.EventAddObject = AddObject;
        handler.EventAddFolder = AddFolder;
        _BuildType = type;
        List<CMetaObject> data = CHsProject.Project.GetData(type);
        // A type without data builds a tree with only its root.
        handler.CreateTree(root, (data != null) ? data : new List<CMetaObject>());
        // The sorter is set only after the nodes are in place.
        if (si.MyTreeSorter != null)
          _tv.TreeViewNodeSorter = si.MyTreeSorter;
      }
      finally
      {
        _tv.EndUpdate();
      }
    }

    /// <summary>
    /// Adds the object's node and, when its structure has ShowChildsInTree, the nodes of all its
    /// children below it, recursively.
    /// </summary>
    private TreeNode AddObject(CMetaObject _obj, TreeNode _parent)
    {
      TreeNode tn = _parent.Nodes.Add(_obj.ToNodeString());
      CMyTreeNodes.InitNewTreeNode(tn, _obj, cmsTree, false);
      if (_obj.Structure != null && _obj.Structure.ShowChildsInTree)
      {
        foreach (CMetaObject child in _obj.GetChilds())
        {
          AddObject(child, tn);
        }
      }
      return tn;
    }

    /// <summary>
    /// The node's Name is the folder's text, the key the handlers find folders by.
    /// </summary>
    private CFolder AddFolder(TreeNode _parent, string _text, string _iconKey, string _preview)
    {
      // This overload sets the node's Name to the text as well, which is the key the tree handlers
      // look folders up by.
      TreeNode tn = _parent.Nodes.Add(_text, _text, _iconKey, _iconKey);
      CFolder folder = new CFolder(_BuildType, _text, tn);
      CStructureItem si = CHsProject.Project.TreeStructure.GetObject(_BuildType);
      // Folders are read-only when the structure of _BuildType says so, or when that type has no
      // structure entry at all.
      folder.ReadOnly = (si != null) && si.IsFolderReadOnly;
      _FolderPreviews[folder] = _preview;
      tn.Tag = folder;
      tn.ContextMenuStrip = cmsTree;
      // Returns the same CFolder that was just created.
      return tn.Tag as CFolder;
    }

    private void tv_MouseDown(object sender, MouseEventArgs e)
    {
      TreeView tv = (TreeView)sender;
      _ActiveTree = tv;
      // A right click selects the node under the mouse, so the context menu, which works on
      // SelectedNode, acts on the clicked node; a click on empty space keeps the old selection.
      if (e.Button == MouseButtons.Right && tv.GetNodeAt(e.Location) != null)
        tv.SelectedNode = tv.GetNodeAt(e.Location);
    }

    private void tv_Enter(object sender, EventArgs e)
    {
      _ActiveTree = (TreeView)sender;
    }

    /// <summary>
    /// The selected node shows in the grid, its sub elements in FDockSub and its preview.
    /// </summary>
    private void tv_AfterSelect(object sender, TreeViewEventArgs e)
    {
      _ActiveTree = (TreeView)sender;
      object tag = e.Node.Tag;
      _Preview.Clear();
      if (tag is CMetaObject)
      {
        CMetaObject obj = tag as CMetaObject;
        _Grid.ShowObject(obj);
        // The sub panel shows the plug-in list for plug-ins, the objects of the first SubChilds
        // type for objects with SubEdit, and nothing otherwise.
        if (obj is CQuadPlugin)
          _Sub.ShowPluginList(obj as CQuadPlugin);
        else if (obj.Structure != null && obj.Structure.SubEdit())
          _Sub.ShowObjectList(obj, CHsProject.Project.TreeStructure.GetObject(obj.Structure.SubChilds[0]));
        else
          _Sub.Clear();
        if (obj.HasPreview())
          _Preview.ShowPreview(obj);
      }
      else
      {
        // Root or folder: the root shows the structure's RootPreview.
        CStructureItem si = CHsProject.Project.TreeStructure.GetObject((int)_ActiveTree.Tag);
        string preview = si.RootPreview;
        if (tag is CFolder)
        {
          _Grid.ShowObject(tag);
          // A folder shows its own preview; when it has none, as with a new folder made with "",
          // TryGetValue leaves an empty or null value and the structure's FolderPreview is used.
          _FolderPreviews.TryGetValue(tag as CFolder, out preview);
          if (String.IsNullOrEmpty(preview))
            preview = si.FolderPreview;
        }
        else
        {
          _Grid.Clear();
        }
        _Sub.Clear();
        // Preview names are file names under CConfig.ImagesPath.
        if (!String.IsNullOrEmpty(preview))
          _Preview.ShowPreview(Path.Combine(CConfig.ImagesPath, preview));
      }
    }

    /// <summary>
    /// After a grid edit the object's node text, tooltip and icon are rebuilt from the object, so a
    /// changed name shows in the tree at once; for anything that is not a CMetaObject only the sub
    /// list is refreshed.
    /// </summary>
    private void Grid_OnChange(object _obj)
    {
      CMetaObject obj = _obj as CMetaObject;
      if (obj != null && obj.Node != null)
      {
        obj.Node.Text = obj.ToNodeString();
        obj.Node.ToolTipText = obj.GetToolTipText();
        obj.Node.ImageKey = obj.Node.SelectedImageKey = obj.GetIconKey();
        if (obj.HasPreview())
          _Preview.ShowPreview(obj);
      }
      _Sub.RefrehsList();
    }

    private void Sub_OnChange(object _obj)
    {
      _Grid.RefreshGrid();
    }

    /// <summary>
    /// Opens the view that holds the object and selects it there (a message's item, a link).
    /// </summary>
    public void SelectObject(CMetaObject _obj)
    {
      if (_obj == null)
        return;
      // When the object's root item type differs from its own type, the view of that root type is
      // opened; otherwise the view of its data type.
      int type = (_obj.GetRootItemType() != _obj.ItemType) ? _obj.GetRootItemType() : _obj.GetDataType();
      ShowWindow(type);
      // The node is only selected and scrolled into view when the object has a node inside a tree.
      if (_obj.Node != null && _obj.Node.TreeView != null)
      {
        _obj.Node.TreeView.SelectedNode = _obj.Node;
        _obj.Node.EnsureVisible();
      }
    }
    #endregion

    #region tree menu
    private void cmsTree_Opening(object sender, CancelEventArgs e)
    {
      // No menu appears without a selected node or when the structure of its type turns popups
      // off.
      TreeNode node = (_ActiveTree != null) ? _ActiveTree.SelectedNode : null;
      if (node == null)
      {
        e.Cancel = true;
        return;
      }
      object tag = node.Tag;
      // Objects use the type of their root item; the root and folders use the view's type.
      int type = (tag is CMetaObject) ? (tag as CMetaObject).GetRootItemType() : (int)_ActiveTree.Tag;
      CStructureItem si = CHsProject.Project.TreeStructure.GetObject(type);
      if (si != null && !si.ShowPopupInTree)
      {
        e.Cancel = true;
        return;
      }
      // Dest is set to this node before the popup items are built.
      _Copy.Dest = node;
      if (type == CQuadDeviceTemplate.DataType)
        CQuadDeviceTemplate.CreatePopup(node, tag, cmsTree);
      else if (type == CQuadPluginTemplate.DataType)
        CQuadPluginTemplate.CreatePopup(node, tag, cmsTree);
      else
      {
        // Each listed type builds its own menu items; any type not listed gets a read-only menu.
        switch (type)
        {
          case CQuadUser.DataType:
            CQuadUser.CreatePopup(node, tag, cmsTree, _Copy);
            break;
          case CQuadDevice.DataType:
            CQuadDevice.CreatePopup(node, tag, cmsTree, _Copy);
            break;
          case CQuadRoom.DataType:
            CQuadRoom.CreatePopup(node, tag, cmsTree, _Copy);
            break;
          case CQuadMenu.DataType:
            CQuadMenu.CreatePopup(node, tag, cmsTree, _Copy);
            break;
          case CQuadFunction.DataType:
            CQuadFunction.CreatePopup(node, tag, cmsTree, _Copy);
            break;
          case CQuadPlugin.DataType:
            CQuadPlugin.CreatePopup(node, tag, cmsTree, _Copy);
            break;
          case CQuadMyTouch.DataType:
            CQuadMyTouch.CreatePopup(node, tag, cmsTree, _Copy);
            break;
          case CQuadBrowser.DataType:
            CQuadBrowser.CreatePopup(node, tag, cmsTree, _Copy);
            break;
          case CQuadHeader.DataType:
            CQuadHeader.CreatePopup(node, tag, cmsTree);
            break;
          case CQuadBgImages.DataType:
            CQuadBgImages.CreatePopup(node, tag, cmsTree);
            break;
          case CQuadBrowserSetting.DataType:
            CQuadBrowserSetting.CreatePopup(node, tag, cmsTree);
            break;
          case CQuadDesigns.DataType:
            CQuadDesigns.CreatePopup(node, tag, cmsTree);
            break;
          case CQuadGIPC.DataType:
            CQuadGIPC.CreatePopup(node, tag, cmsTree);
            break;
          default:
            CMetaObject.CreateReadOnlyPopup(node, tag, cmsTree);
            break;
        }
      }
      CMetaObject.AfterCreatePopup(cmsTree);
      // The links submenu is refilled on each opening with one entry per linked object, its Tag
      // holding that object; its cast assumes cmsTree holds an item named "miLinks".
      ToolStripMenuItem links = (ToolStripMenuItem)cmsTree.Items["miLinks"];
      links.DropDownItems.Clear();
      if (links.Visible && tag is CMetaObject)
      {
        foreach (CMetaObject lo in (tag as CMetaObject).GetLinkedList())
        {
          ToolStripItem li = links.DropDownItems.Add(lo.ToString(), null, miLink_Click);
          li.Tag = lo;
        }
      }
    }

    /// <summary>
    /// An entry of the links submenu selects the linked object it holds in its Tag.
    /// </summary>
    private void miLink_Click(object sender, EventArgs e)
    {
      SelectObject((CMetaObject)((ToolStripItem)sender).Tag);
    }

    /// <summary>
    /// New object of the view's type, or of the child type the item's tag names ("device"), at the
    /// place the selected node gives; its caption is then edited in the grid.
    /// </summary>
    private void miNew_Click(object sender, EventArgs e)
    {
      TreeNode sel = _ActiveTree.SelectedNode;
      object mtag = ((ToolStripItem)sender).Tag;
      // The view's structure maps the item's tag to the type to create, so one view can create
      // more than one kind.
      int type = CHsProject.Project.TreeStructure.GetObject((int)_ActiveTree.Tag).GetItemType(mtag);
      // Under an object, the object chooses the node to insert under; on a folder or the root the
      // selected node itself is used.
      TreeNode parentNode = (sel.Tag is CMetaObject) ? (sel.Tag as CMetaObject).GetInsertNode(mtag) : sel;
      CMetaObject parent = parentNode.Tag as CMetaObject;
      CMetaObject obj = CHsProject.Project.CreateItem(type, true);
      if (parent != null)
      {
        obj.SetPID(parent.ID);
        obj.LearnFromParent(parent);
      }
      // When AfterInit returns false, nothing is added to the project or to the tree.
      if (!obj.AfterInit(mtag))
        return;
      if (parent != null)
        obj.SetAsParent(parent, -1);
      obj.Update();
      // The node must be in the tree before UpdatePathFromNode, which takes the path from the
      // node's position.
      CHsProject.Project.AddNewItem(obj);
      AddNode(obj, parentNode, -1);
      obj.UpdatePathFromNode();
      obj.AfterCreate();
      _Grid.GridFocus();
    }

    /// <summary>
    /// A negative index appends the node; any other index inserts it at that position.
    /// </summary>
    private TreeNode AddNode(CMetaObject _obj, TreeNode _parent, int _index)
    {
      TreeNode tn = new TreeNode(_obj.ToNodeString());
      if (_index < 0)
        _parent.Nodes.Add(tn);
      else
        _parent.Nodes.Insert(_index, tn);
      CMyTreeNodes.InitNewTreeNode(tn, _obj, cmsTree);
      return tn;
    }

    private void miNewFolder_Click(object sender, EventArgs e)
    {
      TreeNode sel = _ActiveTree.SelectedNode;
      string text = CTranslate.Lng.Translate("#tree.newfolder");
      // AddFolder reads _BuildType, so it is set to the view's type first; the empty preview makes
      // the folder fall back to FolderPreview.
      _BuildType = (int)_ActiveTree.Tag;
      // Selecting the new folder shows its caption in the grid, which then gets the focus.
      _ActiveTree.SelectedNode = AddFolder(sel, text, "folder.ico", "").Node;
      _Grid.GridFocus();
    }

    private void miCut_Click(object sender, EventArgs e)
    {
      SetCopy(CopyMode.Cut);
    }

    private void miCopy_Click(object sender, EventArgs e)
    {
      SetCopy(CopyMode.Copy);
    }

    /// <summary>
    /// Only records the source and the mode; nothing moves until paste.
    /// </summary>
    private void SetCopy(CopyMode _mode)
    {
      _Copy.Src = _ActiveTree.SelectedNode;
      _Copy.Mode = _mode;
    }

    private void miPaste_Click(object sender, EventArgs e)
    {
      TreeNode dest = _ActiveTree.SelectedNode;
      _Copy.Dest = dest;
      // Paste stops when CanPaste rejects the source for this destination.
      if (!CMetaObject.CanPaste(_Copy, dest.Tag, true))
        return;
      // After a cut the mode becomes None; a copy keeps its mode, so the same source can be pasted
      // again.
      if (_Copy.Mode == CopyMode.Cut)
      {
        MoveNode(_Copy.Src, dest, _Copy);
        _Copy.Mode = CopyMode.None;
      }
      else
      {
        CopyNode(_Copy.Src, dest, -1, _Copy);
      }
    }

    private void miDuplicate_Click(object sender, EventArgs e)
    {
      TreeNode sel = _ActiveTree.SelectedNode;
      CCopyStructure dup = new CCopyStructure();
      dup.Src = sel;
      dup.Dest = sel.Parent;
      dup.Mode = CopyMode.Duplicate;
      // The copy is inserted right after the original, under the same parent.
      CopyNode(sel, sel.Parent, sel.Index + 1, dup);
    }

    /// <summary>
    /// Clones the object (BeforeClone may ask for its caption) or the folder with its objects.
    /// </summary>
    private void CopyNode(TreeNode _src, TreeNode _dest, int _index, CCopyStructure _copy)
    {
      // Objects: BeforeClone may cancel, and a null from DuplicateItem adds nothing. Folders: a
      // new folder with the same text and icon is made under the destination and each child is
      // copied into it the same way, recursively.
      if (_src.Tag is CMetaObject)
      {
        CMetaObject obj = _src.Tag as CMetaObject;
        if (!obj.BeforeClone(_copy))
          return;
        CMetaObject clone = CHsProject.Project.DuplicateItem(obj);
        if (clone == null)
          return;
        AddNode(clone, _dest, _index);
        clone.UpdatePathFromNode();
        clone.AfterClone(_copy, null);
      }
      else if (_src.Tag is CFolder)
      {
        // The copy takes the folder's own item type and an empty preview, so it shows the
        // structure's FolderPreview.
        _BuildType = (_src.Tag as CFolder).ItemType;
        CFolder folder = AddFolder(_dest, _src.Text, _src.ImageKey, "");
        foreach (TreeNode tn in _src.Nodes)
        {
          CopyNode(tn, folder.Node, -1, _copy);
        }
      }
    }

    /// <summary>
    /// Moves an object or folder to the destination node; an object that takes the dropped one
    /// (a room its devices, a floor its rooms) does the move itself.
    /// </summary>
    private void MoveNode(TreeNode _src, TreeNode _dest, CCopyStructure _copy)
    {
      // Dropped on an object, the target object does the whole move through Drop, and only if
      // CanDrop allows it; no node is moved here.
      if (_src.Tag is CMetaObject && _dest.Tag is CMetaObject)
      {
        CMetaObject dest = _dest.Tag as CMetaObject;
        if (dest.CanDrop(_src.Tag as CMetaObject, DropDestination.Tree, 0))
          dest.Drop(_src.Tag as CMetaObject, DropDestination.Tree, 0);
        return;
      }
      CMetaObject obj = _src.Tag as CMetaObject;
      if (obj != null)
        obj.BeforeMove(_dest.Tag, _copy);
      // Otherwise the node is detached and appended at the end of the destination, between
      // BeforeMove and AfterMove.
      _src.Remove();
      _dest.Nodes.Add(_src);
      if (obj != null)
        obj.AfterMove(_dest.Tag, _copy);
      // A moved folder rewrites the paths of all objects below it from their new place in the
      // tree.
      if (_src.Tag is CFolder)
        (_src.Tag as CFolder).UpdateAllChildren();
      _src.TreeView.SelectedNode = _src;
      CHsProject.Project.Modify();
    }

    private void miDelete_Click(object sender, EventArgs e)
    {
      DeleteSelected(false);
    }

    private void miDeleteWithLinks_Click(object sender, EventArgs e)
    {
      DeleteSelected(true);
    }

    private void DeleteSelected(bool _withLinks)
    {
      TreeNode sel = _ActiveTree.SelectedNode;
      // The root cannot be deleted.
      if (sel == null || sel.Tag is CTreeRoot)
        return;
      if (CConfig.AskBeforeDelete)
      {
        string question = String.Format(CTranslate.Lng.Translate("#msg.delete"), sel.Text);
        if (MessageBox.Show(question, CTranslate.Lng.Translate("#msg.msg"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
          return;
      }
      // The project objects are deleted before the node leaves the tree; the node is then removed
      // with its whole subtree, and the panels that may show it are cleared.
      DeleteNode(sel, _withLinks);
      sel.Remove();
      _Grid.Clear();
      _Sub.Clear();
      _Preview.Clear();
    }

    private void DeleteNode(TreeNode _node, bool _withLinks)
    {
      // Children are deleted first, from last to first, so that removals do not shift the nodes
      // still to be visited.
      for (int i = _node.Nodes.Count - 1; i >= 0; i--)
      {
        DeleteNode(_node.Nodes[i], _withLinks);
      }
      CMetaObject obj = _node.Tag as CMetaObject;
      // Folders have no project object; objects whose AllowDelete returns false stay in the
      // project.
      if (obj != null && obj.AllowDelete())
        CHsProject.Project.Delete(obj, _withLinks);
    }

    private void miMoveUp_Click(object sender, EventArgs e)
    {
      MoveSelected(true);
    }

    private void miMoveDown_Click(object sender, EventArgs e)
    {
      MoveSelected(false);
    }

    private void MoveSelected(bool _up)
    {
      TreeNode sel = _ActiveTree.SelectedNode;
      CMetaObject obj = sel.Tag as CMetaObject;
      // Only objects move, and only when MoveUp or MoveDown accepts the move.
      if (obj == null || !(_up ? obj.MoveUp() : obj.MoveDown()))
        return;
      TreeNode parent = sel.Parent;
      // The node follows by one place: a node at index 2 moved up is removed and inserted at index
      // 1.
      int index = sel.Index + (_up ? -1 : 1);
      sel.Remove();
      parent.Nodes.Insert(index, sel);
      _ActiveTree.SelectedNode = sel;
    }

    private void miNodeExpand_Click(object sender, EventArgs e)
    {
      _ActiveTree.SelectedNode.ExpandAll();
    }

    private void miNodeCollapse_Click(object sender, EventArgs e)
    {
      _ActiveTree.SelectedNode.Collapse();
    }
    #endregion

    #region drag and drop
    private void tv_ItemDrag(object sender, ItemDragEventArgs e)
    {
      TreeView tv = (TreeView)sender;
      tv.SelectedNode = (TreeNode)e.Item;
      // Dragging selects the dragged node first; only moving is offered.
      tv.DoDragDrop(e.Item, DragDropEffects.Move);
    }

    private void tv_DragOver(object sender, DragEventArgs e)
    {
      TreeView tv = (TreeView)sender;
      // The effect is recomputed for the node under the pointer on every drag-over event.
      e.Effect = CanDropNode(e.Data.GetData(typeof(TreeNode)) as TreeNode, DropTarget(tv, e)) ? DragDropEffects.Move : DragDropEffects.None;
    }

    private void tv_DragDrop(object sender, DragEventArgs e)
    {
      TreeView tv = (TreeView)sender;
      _ActiveTree = tv;
      DropNode(e.Data.GetData(typeof(TreeNode)) as TreeNode, DropTarget(tv, e));
    }

    private TreeNode DropTarget(TreeView _tv, DragEventArgs _e)
    {
      // Drag coordinates are in screen units and are turned into the tree's client coordinates.
      return _tv.GetNodeAt(_tv.PointToClient(new Point(_e.X, _e.Y)));
    }

    /// <summary>
    /// On an object: what the object takes (CanDrop). On a folder or the root: the types its
    /// structure allows there; one of another type is made into a new object of the view's type.
    /// </summary>
    private bool CanDropNode(TreeNode _src, TreeNode _dest)
    {
      // Nothing, a missing target or the node itself can never be a drop target.
      if (_src == null || _dest == null || _src == _dest)
        return false;
      if (_dest.Tag is CMetaObject)
        return (_src.Tag is CMetaObject) && (_dest.Tag as CMetaObject).CanDrop(_src.Tag as CMetaObject, DropDestination.Tree, 0);
      CCopyStructure copy = DragCopy(_src, _dest);
      // Folders may only move within their own tree, and only where CanPaste allows it.
      if (_src.Tag is CFolder)
        return (_src.TreeView == _dest.TreeView) && CMetaObject.CanPaste(copy, _dest.Tag, false);
      CStructureItem si = CHsProject.Project.TreeStructure.GetObject((int)_dest.TreeView.Tag);
      // An object dropped on the root or a folder needs its item type in that structure's allowed
      // list; from another tree nothing else is checked, within the same tree CanPaste must also
      // agree.
      int[] allowed = (_dest.Tag is CTreeRoot) ? si.AllowDragDropOnRoot : si.AllowDragDropOnFolder;
      return (_src.Tag is CMetaObject) && (allowed != null) && (Array.IndexOf(allowed, (_src.Tag as CMetaObject).ItemType) >= 0)
        && ((_src.TreeView != _dest.TreeView) || CMetaObject.CanPaste(copy, _dest.Tag, false));
    }

    private CCopyStructure DragCopy(TreeNode _src, TreeNode _dest)
    {
      CCopyStructure copy = new CCopyStructure();
      copy.Src = _src;
      copy.Dest = _dest;
      copy.Mode = CopyMode.DragDrop;
      return copy;
    }

    private void DropNode(TreeNode _src, TreeNode _dest)
    {
      if (!CanDropNode(_src, _dest))
        return;
      // Within one tree, or onto an object, the node is moved.
      if (_src.TreeView == _dest.TreeView || _dest.Tag is CMetaObject)
      {
        MoveNode(_src, _dest, DragCopy(_src, _dest));
        return;
      }
      // From another tree onto a root or folder, a new object of this view's type is created from
      // the dragged one's tag; the dragged object stays where it is.
      CMetaObject obj = CHsProject.Project.CreateItem((int)_dest.TreeView.Tag, true);
      if (obj == null || !obj.AfterInit(_src.Tag))
        return;
      CHsProject.Project.AddNewItem(obj);
      AddNode(obj, _dest, -1);
      obj.UpdatePathFromNode();
      obj.AfterCreate();
    }
    #endregion
  }
}
