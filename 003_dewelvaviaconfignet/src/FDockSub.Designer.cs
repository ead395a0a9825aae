namespace de.welvavia.config_net
{
    partial class FDockSub
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private de.welvavia.config_net.ui.grid.CMyGrid cMyGrid1;
        private System.Windows.Forms.ListView lvChilds;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbSubAdd;
        private System.Windows.Forms.ToolStripButton tsbSubDel;
        private System.Windows.Forms.ToolStripSeparator tssSub1;
        private System.Windows.Forms.ToolStripButton tsbSubUp;
        private System.Windows.Forms.ToolStripButton tsbSubDown;
        private System.Windows.Forms.SplitContainer split1;
        private System.Windows.Forms.ContextMenuStrip cmsSub;
        private System.Windows.Forms.ToolStripMenuItem miSubDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem miSubUp;
        private System.Windows.Forms.ToolStripMenuItem miSubDown;

        public delegate void DOnChange(object _obj);

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.lvChilds = new System.Windows.Forms.ListView();
            this.columnHeader4 = (new System.Windows.Forms.ColumnHeader());
            this.cmsSub = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miSubDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miSubUp = new System.Windows.Forms.ToolStripMenuItem();
            this.miSubDown = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbSubAdd = new System.Windows.Forms.ToolStripButton();
            this.tsbSubDel = new System.Windows.Forms.ToolStripButton();
            this.tssSub1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSubUp = new System.Windows.Forms.ToolStripButton();
            this.tsbSubDown = new System.Windows.Forms.ToolStripButton();
            this.split1 = new System.Windows.Forms.SplitContainer();
            this.cMyGrid1 = new de.welvavia.config_net.ui.grid.CMyGrid();
            this.cmsSub.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.split1.Panel1.SuspendLayout();
            this.split1.Panel2.SuspendLayout();
            this.split1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cMyGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // lvChilds
            // 
            this.lvChilds.AllowDrop = true;
            this.lvChilds.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4});
            this.lvChilds.ContextMenuStrip = this.cmsSub;
            this.lvChilds.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvChilds.FullRowSelect = true;
            this.lvChilds.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvChilds.HideSelection = false;
            this.lvChilds.Location = new System.Drawing.Point(0, 0);
            this.lvChilds.Name = "lvChilds";
            this.lvChilds.ShowItemToolTips = true;
            this.lvChilds.Size = new System.Drawing.Size(221, 128);
            this.lvChilds.TabIndex = 0;
            this.lvChilds.UseCompatibleStateImageBehavior = false;
            this.lvChilds.View = System.Windows.Forms.View.Details;
            this.lvChilds.SelectedIndexChanged += new System.EventHandler(this.lvChilds_SelectedIndexChanged);
            this.lvChilds.DoubleClick += new System.EventHandler(this.lvChilds_DoubleClick);
            this.lvChilds.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvChilds_DragDrop);
            this.lvChilds.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvChilds_ItemSelectionChanged);
            this.lvChilds.KeyPress += new System.Windows.Forms.KeyPressEventHandler(lvChilds_KeyPress);
            this.lvChilds.KeyDown += new System.Windows.Forms.KeyEventHandler(lvChilds_KeyDown);
            this.lvChilds.DragOver += new System.Windows.Forms.DragEventHandler(this.lvChilds_DragOver);
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Bezeichnung";
            this.columnHeader4.Width = 189;
            // 
            // cmsSub
            // 
            this.cmsSub.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miSubDelete,
            this.toolStripSeparator1,
            this.miSubUp,
            this.miSubDown});
            this.cmsSub.Name = "contextMenuStrip1";
            this.cmsSub.Size = new System.Drawing.Size(145, 76);
            this.cmsSub.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // miSubDelete
            // 
            this.miSubDelete.Name = "miSubDelete";
            this.miSubDelete.Size = new System.Drawing.Size(144, 22);
            this.miSubDelete.Text = "miSubDelete";
            this.miSubDelete.Click += new System.EventHandler(this.tsbSubDel_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(141, 6);
            // 
            // miSubUp
            // 
            this.miSubUp.Name = "miSubUp";
            this.miSubUp.Size = new System.Drawing.Size(144, 22);
            this.miSubUp.Text = "miSubUp";
            this.miSubUp.Click += new System.EventHandler(this.tsbSubUp_Click);
            // 
            // miSubDown
            // 
            this.miSubDown.Name = "miSubDown";
            this.miSubDown.Size = new System.Drawing.Size(144, 22);
            this.miSubDown.Text = "miSubDown";
            this.miSubDown.Click += new System.EventHandler(this.tsbSubDown_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSubAdd,
            this.tsbSubDel,
            this.tssSub1,
            this.tsbSubUp,
            this.tsbSubDown});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.ShowItemToolTips = false;
            this.toolStrip1.Size = new System.Drawing.Size(221, 25);
            this.toolStrip1.TabIndex = 2;
            // 
            // tsbSubAdd
            // 
            this.tsbSubAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSubAdd.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbSubAdd.ImageTransparentColor = System.Drawing.Color.Lime;
            this.tsbSubAdd.Name = "tsbSubAdd";
            this.tsbSubAdd.Size = new System.Drawing.Size(23, 22);
            this.tsbSubAdd.Text = "toolStripButton1";
            this.tsbSubAdd.Click += new System.EventHandler(this.tsbSubAdd_Click);
            // 
            // tsbSubDel
            // 
            this.tsbSubDel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSubDel.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbSubDel.ImageTransparentColor = System.Drawing.Color.Lime;
            this.tsbSubDel.Name = "tsbSubDel";
            this.tsbSubDel.Size = new System.Drawing.Size(23, 22);
            this.tsbSubDel.Text = "toolStripButton2";
            this.tsbSubDel.Click += new System.EventHandler(this.tsbSubDel_Click);
            // 
            // tssSub1
            // 
            this.tssSub1.Name = "tssSub1";
            this.tssSub1.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbSubUp
            // 
            this.tsbSubUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSubUp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbSubUp.ImageTransparentColor = System.Drawing.Color.Lime;
            this.tsbSubUp.Name = "tsbSubUp";
            this.tsbSubUp.Size = new System.Drawing.Size(23, 22);
            this.tsbSubUp.Text = "toolStripButton3";
            this.tsbSubUp.Click += new System.EventHandler(this.tsbSubUp_Click);
            // 
            // tsbSubDown
            // 
            this.tsbSubDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSubDown.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbSubDown.ImageTransparentColor = System.Drawing.Color.Lime;
            this.tsbSubDown.Name = "tsbSubDown";
            this.tsbSubDown.Size = new System.Drawing.Size(23, 22);
            this.tsbSubDown.Text = "toolStripButton7";
            this.tsbSubDown.Click += new System.EventHandler(this.tsbSubDown_Click);
            // 
            // split1
            // 
            this.split1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.split1.Location = new System.Drawing.Point(0, 25);
            this.split1.Name = "split1";
            this.split1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // split1.Panel1
            // 
            this.split1.Panel1.Controls.Add(this.lvChilds);
            // 
            // split1.Panel2
            // 
            this.split1.Panel2.Controls.Add(this.cMyGrid1);
            this.split1.Size = new System.Drawing.Size(221, 331);
            this.split1.SplitterDistance = 128;
            this.split1.TabIndex = 4;
            this.split1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(split1_SplitterMoved);
            // 
            // cMyGrid1
            // 
            this.cMyGrid1.AllowDrop = true;
            this.cMyGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.cMyGrid1.CommentsHeight = 60;
            this.cMyGrid1.CommentsVisibility = true;
            this.cMyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cMyGrid1.Location = new System.Drawing.Point(0, 0);
            this.cMyGrid1.Name = "cMyGrid1";
            this.cMyGrid1.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.StandardEx;
            this.cMyGrid1.Size = new System.Drawing.Size(221, 199);
            this.cMyGrid1.TabIndex = 1;
            this.cMyGrid1.ToolbarVisibility = true;
            this.cMyGrid1.ToolTipMode = VisualHint.SmartPropertyGrid.PropertyGrid.ToolTipModes.StatusBar;
            this.cMyGrid1.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(gridChild1_PropertyChanged);
            this.cMyGrid1.DragOver += new System.Windows.Forms.DragEventHandler(gridChild1_DragOver);
            this.cMyGrid1.DragDrop += new System.Windows.Forms.DragEventHandler(this.gridChild1_DragDrop);
            this.cMyGrid1.PropertyButtonClicked += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyButtonClickedEventHandler(this.gridChild1_PropertyButtonClicked);
            // 
            // FDockSub
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(221, 356);
            this.Controls.Add(this.split1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "FDockSub";
            this.TabText = "FDockSub";
            this.Text = "FDockSub";
            this.VisibleChanged += new System.EventHandler(this.FDockSub_VisibleChanged);
            this.cmsSub.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.split1.Panel1.ResumeLayout(false);
            this.split1.Panel2.ResumeLayout(false);
            this.split1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cMyGrid1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
