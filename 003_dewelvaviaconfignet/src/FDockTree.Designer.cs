namespace de.welvavia.config_net
{
  partial class FDockTree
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
      this.tvContent = new System.Windows.Forms.TreeView();
      this.SuspendLayout();
      // 
      // tvContent
      // 
      this.tvContent.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tvContent.HotTracking = true;
      this.tvContent.Location = new System.Drawing.Point(0, 0);
      this.tvContent.Name = "tvContent";
      this.tvContent.Size = new System.Drawing.Size(292, 266);
      this.tvContent.TabIndex = 1;
      this.tvContent.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tvContent_MouseDoubleClick);
      this.tvContent.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvContent_AfterSelect);
      this.tvContent.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvContent_NodeMouseClick);
      // 
      // FDockTree
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(292, 266);
      this.Controls.Add(this.tvContent);
      this.Name = "FDockTree";
      this.TabText = "FDockTree";
      this.Text = "FDockTree";
      this.Load += new System.EventHandler(this.FDockTree_Load);
      this.VisibleChanged += new System.EventHandler(this.FDockTree_VisibleChanged);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FDockTree_FormClosed);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TreeView tvContent;
  }
}
