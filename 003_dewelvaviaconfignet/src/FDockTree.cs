/*
 * Builds a fixed navigation tree for a dockable panel and turns clicks on it into requests to show
 * a window. The constructor fills the tree once with translated labels, icon keys and, on leaf
 * entries only, a CMainTreeItem tag holding an item type. Selecting or clicking a leaf, or
 * double-clicking it when UseDoubleClick is set, passes that item type to the OnShowWindow
 * callback, so the host decides which window opens. Group nodes carry no tag and raise nothing.
 * Each visibility change reports the panel to the owning FDock through SetClose.
 */
namespace de.welvavia.config_net
{
  using System;
  using System.Windows.Forms;
  using WeifenLuo.WinFormsUI.Docking;
  using de.welvavia.config_net.data;
  using de.welvavia.config_lib;
  using de.welvavia.config_net.ui;

  public partial class FDockTree : DockContent
  {
    /// <summary>
    /// Owning FDock passed to the constructor; it is only read in the VisibleChanged handler, which
    /// checks it for null first.
    /// </summary>
    private FDock _Parent;
    public delegate void DOnShowWindow(int _type);        // show selected window
    /// <summary>
    /// Stays null until the host assigns a handler; every caller checks for null before invoking
    /// it, so an unassigned callback makes clicks do nothing.
    /// </summary>
    public DOnShowWindow OnShowWindow;
    /// <summary>
    /// Defaults to false, so double-clicks are ignored unless the host sets it; selection and
    /// single clicks still raise OnShowWindow.
    /// </summary>
    public bool UseDoubleClick;
  
    public FDockTree(FDock _parent)
    {
      // tvContent only exists after InitializeComponent, so this call has to come before the
      // ImageList assignment and createTree.
      InitializeComponent();
      // The ImageKey strings set by createTree are looked up by name in this shared icon list.
      this.tvContent.ImageList = CUiTools.Icons;
      _Parent = _parent;
      createTree();
    }
    /// <summary>
    /// create a shadow tree of the real project tree
    /// </summary>
    private void createTree()
    {
      // Starting from an empty node list means a rebuild never duplicates entries.
      tvContent.Nodes.Clear();
      TreeNode rootNode = tvContent.Nodes.Add(CTranslate.Lng.Translate("#maintree.project"));
      SetIcon(rootNode, "proj_root.ico");
      TreeNode tmpNode = rootNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.quadclient"));
      SetIcon(tmpNode, "proj_quadclient.ico");
      TreeNode tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qgroups"));
      // Leaf tags take their item type from each data class's DataType; the click handlers read it
      // back as ItemType.
      tmpNode2.Tag = new CMainTreeItem(CQuadUserGroup.DataType);
      SetIcon(tmpNode2, "proj_qusergrps.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.quser")); 
      tmpNode2.Tag = new CMainTreeItem(CQuadUser.DataType);
      SetIcon(tmpNode2, "proj_quser.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qrooms"));
      tmpNode2.Tag = new CMainTreeItem(CQuadRoom.DataType);
      SetIcon(tmpNode2, "proj_qrooms.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qmenu"));
      tmpNode2.Tag = new CMainTreeItem(CQuadMenu.DataType);
      SetIcon(tmpNode2, "proj_qmenu.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qplugins"));
      tmpNode2.Tag = new CMainTreeItem(CQuadPlugin.DataType);
      SetIcon(tmpNode2, "proj_qplugins.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qmytouch"));
      tmpNode2.Tag = new CMainTreeItem(CQuadMyTouch.DataType);
      SetIcon(tmpNode2, "proj_qmytouch.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qfct"));
      tmpNode2.Tag = new CMainTreeItem(CQuadFunction.DataType);
      SetIcon(tmpNode2, "proj_qfct.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qdev"));
      tmpNode2.Tag = new CMainTreeItem(CQuadDevice.DataType);
      SetIcon(tmpNode2, "proj_qdevices.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qbrowser"));
      tmpNode2.Tag = new CMainTreeItem(CQuadBrowser.DataType);
      SetIcon(tmpNode2, "proj_qbrowser.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qsystem"));
      tmpNode2.Tag = new CMainTreeItem(CQuadSystem.DataType);
      SetIcon(tmpNode2, "proj_qextra.ico");
      //---
      tmpNode = rootNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.hsmain"));
      SetIcon(tmpNode, "proj_hsmain.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.coint"));
      // These leaves use literal numeric item types rather than a DataType constant; the handlers
      // pass them on unchanged.
      tmpNode2.Tag = new CMainTreeItem(11001);
      SetIcon(tmpNode2, "proj_co_int.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.coeib"));
      tmpNode2.Tag = new CMainTreeItem(11002);
      SetIcon(tmpNode2, "proj_co_eib.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.seq"));
      tmpNode2.Tag = new CMainTreeItem(19001);
      SetIcon(tmpNode2, "proj_seq.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.scene"));
      tmpNode2.Tag = new CMainTreeItem(19101);
      SetIcon(tmpNode2, "proj_scene.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.archive"));
      tmpNode2.Tag = new CMainTreeItem(16200);
      SetIcon(tmpNode2, "proj_archive.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.msgarchive"));
      tmpNode2.Tag = new CMainTreeItem(16300);
      SetIcon(tmpNode2, "proj_msgarchive.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.camarchive"));
      tmpNode2.Tag = new CMainTreeItem(16100);
      SetIcon(tmpNode2, "proj_camarchive.ico");
      //---
      tmpNode = tvContent.Nodes.Add(CTranslate.Lng.Translate("#maintree.system"));
      SetIcon(tmpNode, "system_root.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qdevtpl"));
      tmpNode2.Tag = new CMainTreeItem(CQuadDeviceTemplate.DataType);
      SetIcon(tmpNode2, "system_qdevicetpl.ico");
      tmpNode2 = tmpNode.Nodes.Add(CTranslate.Lng.Translate("#maintree.qplugintpl"));
      tmpNode2.Tag = new CMainTreeItem(CQuadPluginTemplate.DataType);
      SetIcon(tmpNode2, "system_qplugintpl.ico");
      // Expanding every level makes all leaves clickable without opening groups first.
      tvContent.ExpandAll();
    }
    private void SetIcon(TreeNode _tn, string _icon)
    { 
      // Setting both keys keeps the same icon when the node is selected.
      _tn.ImageKey = _icon;
      _tn.SelectedImageKey = _icon;
    }
    private void tvContent_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (UseDoubleClick)
      {
        // GetNodeAt returns null when the double-click lands on empty space, which the next check
        // skips.
        TreeNode tn = tvContent.GetNodeAt(e.X, e.Y);
        if (tn != null)
        {
          // The is test is already false for a null tag, so untagged group nodes are skipped.
          if (tn.Tag != null && tn.Tag is CMainTreeItem)
          {
            CMainTreeItem ci = (CMainTreeItem)tn.Tag;
            if (OnShowWindow != null)
            {
              OnShowWindow(ci.ItemType);
            }
          }
        }
      }
    }

    private void FDockTree_FormClosed(object sender, FormClosedEventArgs e)
    {

    }

    /// <summary>
    /// Raised on both show and hide, so SetClose is called in either direction.
    /// </summary>
    private void FDockTree_VisibleChanged(object sender, EventArgs e)
    {
      if (_Parent != null)
      {
        _Parent.SetClose(this);
      }
    }

    private void FDockTree_Load(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Show windows after mouse-click when this tree is activated
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void tvContent_AfterSelect(object sender, TreeViewEventArgs e)
    {
      // AfterSelect only fires when the selection changes, so clicking the node that is already
      // selected does not arrive here by itself.
      TreeNode tn = e.Node;
      if (tn != null)
      {
        if (tn.Tag != null && tn.Tag is CMainTreeItem)
        {
          CMainTreeItem ci = (CMainTreeItem)tn.Tag;
          if (OnShowWindow != null)
          {
            OnShowWindow(ci.ItemType);
          }
        }
      }
    }

    private void tvContent_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
      if (e.Node != null)
      {
        // Forwarding every node click, whatever the mouse button, lets a click on the
        // already-selected node show its window again; clicking a different node reaches
        // OnShowWindow from both this event and AfterSelect.
        tvContent_AfterSelect(this.tvContent, new TreeViewEventArgs(e.Node));
      }
    }
  }
}
