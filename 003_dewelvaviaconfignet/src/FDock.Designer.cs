namespace de.welvavia.config_net
{
  partial class FDock
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
      this.msMain = new System.Windows.Forms.MenuStrip();
      this.miProject = new System.Windows.Forms.ToolStripMenuItem();
      this.miSave = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.miExit = new System.Windows.Forms.ToolStripMenuItem();
      this.miView = new System.Windows.Forms.ToolStripMenuItem();
      this.cmsTree = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.miNew1 = new System.Windows.Forms.ToolStripMenuItem();
      this.miNew2 = new System.Windows.Forms.ToolStripMenuItem();
      this.miNew3 = new System.Windows.Forms.ToolStripMenuItem();
      this.miNew4 = new System.Windows.Forms.ToolStripMenuItem();
      this.miNewFolder = new System.Windows.Forms.ToolStripMenuItem();
      this.miSep3 = new System.Windows.Forms.ToolStripSeparator();
      this.miCut = new System.Windows.Forms.ToolStripMenuItem();
      this.miCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.miPaste = new System.Windows.Forms.ToolStripMenuItem();
      this.miDuplicate = new System.Windows.Forms.ToolStripMenuItem();
      this.miSep1 = new System.Windows.Forms.ToolStripSeparator();
      this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.miDeleteWithLinks = new System.Windows.Forms.ToolStripMenuItem();
      this.miLinks = new System.Windows.Forms.ToolStripMenuItem();
      this.miSep2 = new System.Windows.Forms.ToolStripSeparator();
      this.miMoveUp = new System.Windows.Forms.ToolStripMenuItem();
      this.miMoveDown = new System.Windows.Forms.ToolStripMenuItem();
      this.miSepExpand = new System.Windows.Forms.ToolStripSeparator();
      this.miNodeExpand = new System.Windows.Forms.ToolStripMenuItem();
      this.miNodeCollapse = new System.Windows.Forms.ToolStripMenuItem();
      this.msMain.SuspendLayout();
      this.cmsTree.SuspendLayout();
      this.SuspendLayout();
      // 
      // dockPanel
      // 
      this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
      this.dockPanel.Location = new System.Drawing.Point(0, 24);
      this.dockPanel.Name = "dockPanel";
      this.dockPanel.Size = new System.Drawing.Size(1024, 676);
      this.dockPanel.TabIndex = 0;
      // 
      // msMain
      // 
      this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.miProject,
      this.miView});
      this.msMain.Location = new System.Drawing.Point(0, 0);
      this.msMain.Name = "msMain";
      this.msMain.Size = new System.Drawing.Size(1024, 24);
      this.msMain.TabIndex = 1;
      // 
      // miProject
      // 
      this.miProject.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.miSave,
      this.toolStripSeparator1,
      this.miExit});
      this.miProject.Name = "miProject";
      this.miProject.Size = new System.Drawing.Size(70, 20);
      this.miProject.Text = "miProject";
      // 
      // miSave
      // 
      this.miSave.Name = "miSave";
      this.miSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
      this.miSave.Size = new System.Drawing.Size(152, 22);
      this.miSave.Text = "miSave";
      this.miSave.Click += new System.EventHandler(this.miSave_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
      // 
      // miExit
      // 
      this.miExit.Name = "miExit";
      this.miExit.Size = new System.Drawing.Size(152, 22);
      this.miExit.Text = "miExit";
      this.miExit.Click += new System.EventHandler(this.miExit_Click);
      // 
      // miView
      // 
      this.miView.Name = "miView";
      this.miView.Size = new System.Drawing.Size(58, 20);
      this.miView.Text = "miView";
      // 
      // cmsTree
      // 
      this.cmsTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.miNew1,
      this.miNew2,
      this.miNew3,
      this.miNew4,
      this.miNewFolder,
      this.miSep3,
      this.miCut,
      this.miCopy,
      this.miPaste,
      this.miDuplicate,
      this.miSep1,
      this.miDelete,
      this.miDeleteWithLinks,
      this.miLinks,
      this.miSep2,
      this.miMoveUp,
      this.miMoveDown,
      this.miSepExpand,
      this.miNodeExpand,
      this.miNodeCollapse});
      this.cmsTree.Name = "cmsTree";
      this.cmsTree.Size = new System.Drawing.Size(181, 364);
      this.cmsTree.Opening += new System.ComponentModel.CancelEventHandler(this.cmsTree_Opening);
      // 
      // miNew1
      // 
      this.miNew1.Name = "miNew1";
      this.miNew1.Size = new System.Drawing.Size(180, 22);
      this.miNew1.Text = "miNew1";
      this.miNew1.Click += new System.EventHandler(this.miNew_Click);
      // 
      // miNew2
      // 
      this.miNew2.Name = "miNew2";
      this.miNew2.Size = new System.Drawing.Size(180, 22);
      this.miNew2.Text = "miNew2";
      this.miNew2.Click += new System.EventHandler(this.miNew_Click);
      // 
      // miNew3
      // 
      this.miNew3.Name = "miNew3";
      this.miNew3.Size = new System.Drawing.Size(180, 22);
      this.miNew3.Text = "miNew3";
      this.miNew3.Click += new System.EventHandler(this.miNew_Click);
      // 
      // miNew4
      // 
      this.miNew4.Name = "miNew4";
      this.miNew4.Size = new System.Drawing.Size(180, 22);
      this.miNew4.Text = "miNew4";
      this.miNew4.Click += new System.EventHandler(this.miNew_Click);
      // 
      // miNewFolder
      // 
      this.miNewFolder.Name = "miNewFolder";
      this.miNewFolder.Size = new System.Drawing.Size(180, 22);
      this.miNewFolder.Text = "miNewFolder";
      this.miNewFolder.Click += new System.EventHandler(this.miNewFolder_Click);
      // 
      // miSep3
      // 
      this.miSep3.Name = "miSep3";
      this.miSep3.Size = new System.Drawing.Size(177, 6);
      // 
      // miCut
      // 
      this.miCut.Name = "miCut";
      this.miCut.Size = new System.Drawing.Size(180, 22);
      this.miCut.Text = "miCut";
      this.miCut.Click += new System.EventHandler(this.miCut_Click);
      // 
      // miCopy
      // 
      this.miCopy.Name = "miCopy";
      this.miCopy.Size = new System.Drawing.Size(180, 22);
      this.miCopy.Text = "miCopy";
      this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
      // 
      // miPaste
      // 
      this.miPaste.Name = "miPaste";
      this.miPaste.Size = new System.Drawing.Size(180, 22);
      this.miPaste.Text = "miPaste";
      this.miPaste.Click += new System.EventHandler(this.miPaste_Click);
      // 
      // miDuplicate
      // 
      this.miDuplicate.Name = "miDuplicate";
      this.miDuplicate.Size = new System.Drawing.Size(180, 22);
      this.miDuplicate.Text = "miDuplicate";
      this.miDuplicate.Click += new System.EventHandler(this.miDuplicate_Click);
      // 
      // miSep1
      // 
      this.miSep1.Name = "miSep1";
      this.miSep1.Size = new System.Drawing.Size(177, 6);
      // 
      // miDelete
      // 
      this.miDelete.Name = "miDelete";
      this.miDelete.Size = new System.Drawing.Size(180, 22);
      this.miDelete.Text = "miDelete";
      this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
      // 
      // miDeleteWithLinks
      // 
      this.miDeleteWithLinks.Name = "miDeleteWithLinks";
      this.miDeleteWithLinks.Size = new System.Drawing.Size(180, 22);
      this.miDeleteWithLinks.Text = "miDeleteWithLinks";
      this.miDeleteWithLinks.Click += new System.EventHandler(this.miDeleteWithLinks_Click);
      // 
      // miLinks
      // 
      this.miLinks.Name = "miLinks";
      this.miLinks.Size = new System.Drawing.Size(180, 22);
      this.miLinks.Text = "miLinks";
      // 
      // miSep2
      // 
      this.miSep2.Name = "miSep2";
      this.miSep2.Size = new System.Drawing.Size(177, 6);
      // 
      // miMoveUp
      // 
      this.miMoveUp.Name = "miMoveUp";
      this.miMoveUp.Size = new System.Drawing.Size(180, 22);
      this.miMoveUp.Text = "miMoveUp";
      this.miMoveUp.Click += new System.EventHandler(this.miMoveUp_Click);
      // 
      // miMoveDown
      // 
      this.miMoveDown.Name = "miMoveDown";
      this.miMoveDown.Size = new System.Drawing.Size(180, 22);
      this.miMoveDown.Text = "miMoveDown";
      this.miMoveDown.Click += new System.EventHandler(this.miMoveDown_Click);
      // 
      // miSepExpand
      // 
      this.miSepExpand.Name = "miSepExpand";
      this.miSepExpand.Size = new System.Drawing.Size(177, 6);
      // 
      // miNodeExpand
      // 
      this.miNodeExpand.Name = "miNodeExpand";
      this.miNodeExpand.Size = new System.Drawing.Size(180, 22);
      this.miNodeExpand.Text = "miNodeExpand";
      this.miNodeExpand.Click += new System.EventHandler(this.miNodeExpand_Click);
      // 
      // miNodeCollapse
      // 
      this.miNodeCollapse.Name = "miNodeCollapse";
      this.miNodeCollapse.Size = new System.Drawing.Size(180, 22);
      this.miNodeCollapse.Text = "miNodeCollapse";
      this.miNodeCollapse.Click += new System.EventHandler(this.miNodeCollapse_Click);
      // 
      // FDock
      // 
      this.ClientSize = new System.Drawing.Size(1024, 700);
      this.Controls.Add(this.dockPanel);
      this.Controls.Add(this.msMain);
      this.MainMenuStrip = this.msMain;
      this.Name = "FDock";
      this.Text = "FDock";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FDock_FormClosing);
      this.msMain.ResumeLayout(false);
      this.msMain.PerformLayout();
      this.cmsTree.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
    private System.Windows.Forms.MenuStrip msMain;
    private System.Windows.Forms.ToolStripMenuItem miProject;
    private System.Windows.Forms.ToolStripMenuItem miSave;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem miExit;
    private System.Windows.Forms.ToolStripMenuItem miView;
    private System.Windows.Forms.ContextMenuStrip cmsTree;
    private System.Windows.Forms.ToolStripMenuItem miNew1;
    private System.Windows.Forms.ToolStripMenuItem miNew2;
    private System.Windows.Forms.ToolStripMenuItem miNew3;
    private System.Windows.Forms.ToolStripMenuItem miNew4;
    private System.Windows.Forms.ToolStripMenuItem miNewFolder;
    private System.Windows.Forms.ToolStripSeparator miSep3;
    private System.Windows.Forms.ToolStripMenuItem miCut;
    private System.Windows.Forms.ToolStripMenuItem miCopy;
    private System.Windows.Forms.ToolStripMenuItem miPaste;
    private System.Windows.Forms.ToolStripMenuItem miDuplicate;
    private System.Windows.Forms.ToolStripSeparator miSep1;
    private System.Windows.Forms.ToolStripMenuItem miDelete;
    private System.Windows.Forms.ToolStripMenuItem miDeleteWithLinks;
    private System.Windows.Forms.ToolStripMenuItem miLinks;
    private System.Windows.Forms.ToolStripSeparator miSep2;
    private System.Windows.Forms.ToolStripMenuItem miMoveUp;
    private System.Windows.Forms.ToolStripMenuItem miMoveDown;
    private System.Windows.Forms.ToolStripSeparator miSepExpand;
    private System.Windows.Forms.ToolStripMenuItem miNodeExpand;
    private System.Windows.Forms.ToolStripMenuItem miNodeCollapse;
  }
}
