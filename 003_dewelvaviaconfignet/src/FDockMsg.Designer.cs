namespace de.welvavia.config_net
{
    partial class FDockMsg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.listView2 = new System.Windows.Forms.ListView();
            this.colMsgText = new System.Windows.Forms.ColumnHeader();
            this.colMsgType = new System.Windows.Forms.ColumnHeader();
            this.colMsgDate = new System.Windows.Forms.ColumnHeader();
            this.cmsList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miGoto = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.miClear = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbError = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbWarning = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbMsg = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cmsList.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView2
            // 
            this.listView2.BackColor = System.Drawing.SystemColors.Window;
            this.listView2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colMsgText,
            this.colMsgType,
            this.colMsgDate});
            this.listView2.ContextMenuStrip = this.cmsList;
            this.listView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView2.FullRowSelect = true;
            this.listView2.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView2.Location = new System.Drawing.Point(0, 25);
            this.listView2.MultiSelect = false;
            this.listView2.Name = "listView2";
            this.listView2.Size = new System.Drawing.Size(591, 172);
            this.listView2.TabIndex = 0;
            this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = System.Windows.Forms.View.Details;
            this.listView2.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView2_MouseDoubleClick);
            this.listView2.Resize += new System.EventHandler(this.listView2_Resize);
            this.listView2.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listView2_ColumnWidthChanged);
            this.listView2.SelectedIndexChanged += new System.EventHandler(this.listView2_SelectedIndexChanged);
            this.listView2.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView2_ItemSelectionChanged);
            this.listView2.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.listView2_ColumnWidthChanging);
            // 
            // colMsgText
            // 
            this.colMsgText.Text = "colMsgText";
            this.colMsgText.Width = 300;
            // 
            // colMsgType
            // 
            this.colMsgType.Text = "colMsgType";
            this.colMsgType.Width = 150;
            // 
            // colMsgDate
            // 
            this.colMsgDate.Text = "colMsgDate";
            this.colMsgDate.Width = 100;
            // 
            // cmsList
            // 
            this.cmsList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miGoto,
            this.toolStripSeparator3,
            this.miClear});
            this.cmsList.Name = "cmsList";
            this.cmsList.Size = new System.Drawing.Size(121, 54);
            this.cmsList.Opening += new System.ComponentModel.CancelEventHandler(this.cmsList_Opening);
            // 
            // miGoto
            // 
            this.miGoto.Name = "miGoto";
            this.miGoto.Size = new System.Drawing.Size(120, 22);
            this.miGoto.Text = "miGoto";
            this.miGoto.Click += new System.EventHandler(this.miGoto_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(117, 6);
            // 
            // miClear
            // 
            this.miClear.Name = "miClear";
            this.miClear.Size = new System.Drawing.Size(120, 22);
            this.miClear.Text = "miClear";
            this.miClear.Click += new System.EventHandler(this.miClear_Click);
            // 
            // tsbError
            // 
            this.tsbError.Checked = true;
            this.tsbError.CheckOnClick = true;
            this.tsbError.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbError.ImageTransparentColor = System.Drawing.Color.Lime;
            this.tsbError.Name = "tsbError";
            this.tsbError.Size = new System.Drawing.Size(41, 22);
            this.tsbError.Text = "Fehler";
            this.tsbError.Click += new System.EventHandler(this.tsbError_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbWarning
            // 
            this.tsbWarning.Checked = true;
            this.tsbWarning.CheckOnClick = true;
            this.tsbWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbWarning.ImageTransparentColor = System.Drawing.Color.Lime;
            this.tsbWarning.Name = "tsbWarning";
            this.tsbWarning.Size = new System.Drawing.Size(67, 22);
            this.tsbWarning.Text = "Warnungen";
            this.tsbWarning.Click += new System.EventHandler(this.tsbWarning_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbMsg
            // 
            this.tsbMsg.Checked = true;
            this.tsbMsg.CheckOnClick = true;
            this.tsbMsg.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbMsg.ImageTransparentColor = System.Drawing.Color.Lime;
            this.tsbMsg.Name = "tsbMsg";
            this.tsbMsg.Size = new System.Drawing.Size(63, 22);
            this.tsbMsg.Text = "Meldungen";
            this.tsbMsg.Click += new System.EventHandler(this.tsbMsg_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbError,
            this.toolStripSeparator1,
            this.tsbWarning,
            this.toolStripSeparator2,
            this.tsbMsg});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(591, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // FDockMsg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(591, 197);
            this.Controls.Add(this.listView2);
            this.Controls.Add(this.toolStrip1);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
            this.Name = "FDockMsg";
            this.TabText = "FDockMsg";
            this.Text = "FDockMsg";
            this.VisibleChanged += new System.EventHandler(this.FDockMsg_VisibleChanged);
            this.cmsList.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ListView listView2;
        private System.Windows.Forms.ColumnHeader colMsgText;
        private System.Windows.Forms.ColumnHeader colMsgDate;
        private System.Windows.Forms.ColumnHeader colMsgType;
        private System.Windows.Forms.ContextMenuStrip cmsList;
        private System.Windows.Forms.ToolStripMenuItem miClear;
        private System.Windows.Forms.ToolStripMenuItem miGoto;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tsbError;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbWarning;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsbMsg;
        private System.Windows.Forms.ToolStrip toolStrip1;
    }
}
