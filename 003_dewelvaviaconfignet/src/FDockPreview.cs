/*
 * Shows an image preview in a dockable panel whose only control is a PictureBox filling it. A
 * CMetaObject can draw into that box itself, or an image file can be loaded in the background.
 * Clear hides the box, and a finished background load shows it again. Every visibility change of
 * the panel is passed to the owning FDock through SetClose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using System.Xml.Serialization;

using WeifenLuo.WinFormsUI.Docking;

using de.welvavia.config_net.data;
using de.welvavia.config_lib;
using de.welvavia.config_framework;

namespace de.welvavia.config_net
{
	public class FDockPreview : WeifenLuo.WinFormsUI.Docking.DockContent
	{
		private PictureBox pictureBox1;
		private System.ComponentModel.IContainer components = null;

		private FDock _Parent = null;

		#region ---- Windows.Form Generated Code -----
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(292, 266);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.LoadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(this.pictureBox1_LoadCompleted);
			// 
			// FDockPreview
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.pictureBox1);
			this.HideOnClose = true;
			this.Name = "FDockPreview";
			this.Text = "FDockPreview";
			this.TabText = "FDockPreview";
			this.VisibleChanged += new System.EventHandler(this.FDockPreview_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region ----- public functions -----
		public FDockPreview(FDock _parent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_Parent = _parent;
		}

		public void ShowPreview(CMetaObject _obj)
		{
			_obj.ShowPreview(pictureBox1);
			pictureBox1.Visible = true;
		}

		public void ShowPreview(string _fd)
		{
			if ((_fd != null) && (_fd.Length > 0)
				&& File.Exists(_fd))
			{
				// Visibility is left to pictureBox1_LoadCompleted, so a box hidden by Clear stays
				// hidden until the new image has loaded.
				pictureBox1.LoadAsync(_fd);
			}
			else
			{
				Clear();
			}
		}

		public void Clear()
		{
			pictureBox1.Visible = false;
		}
		#endregion






		private void pictureBox1_LoadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			pictureBox1.Visible = true;
		}

		private void FDockPreview_VisibleChanged(object sender, EventArgs e)
		{
			if (_Parent != null)
			{
				_Parent.SetClose(this);
			}
		}
	}
}
