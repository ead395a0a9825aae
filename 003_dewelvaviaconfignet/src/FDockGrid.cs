/*
 * Hosts the property grid in a dock panel that can sit on the left or right edge, and hands the
 * grid's drag, button and change events back to the grid's own handlers. Callers show one object
 * with ShowObject or several with ShowObjects, and the panel title follows what is shown.
 * _SelectedObject and _IsMulti record that display so RefreshGrid can redraw it and edits made in
 * multi mode leave the title alone. Edits that yield an object are passed on to OnChange.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

using VisualHint.SmartPropertyGrid;
using de.welvavia.config_lib;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_net.data;

namespace de.welvavia.config_net
{
	public class FDockGrid : DockContent
	{
		private delegate void dRefreshGrid();
		public delegate void DOnChange(object _obj);
		
		private FDock _Parent = null;
		/// <summary>
		/// Object on display; after ShowObjects it is the first item of the collection, and null
		/// after Clear.
		/// </summary>
		private object _SelectedObject = null;
		/// <summary>
		/// True while a collection is shown; it keeps property edits from retitling the panel after
		/// a single object.
		/// </summary>
		private bool _IsMulti = false;

		/// <summary>
		/// Receives the object HandleChanged returns after each edit; null means no listener.
		/// </summary>
		public DOnChange OnChange = null;
		private System.ComponentModel.IContainer components;
		private CMyGrid cMyGrid1;
		private ImageList ilCO;
		public bool Lock
		{
			get
			{
				return cMyGrid1.Lock;
			}
		}

		public FDockGrid(FDock _parent)
		{
			InitializeComponent();
			
			_Parent = _parent;

			cMyGrid1.InitToolbar(true, true);
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FDockGrid));
			this.ilCO = new System.Windows.Forms.ImageList(this.components);
			this.cMyGrid1 = new de.welvavia.config_net.ui.grid.CMyGrid();
			((System.ComponentModel.ISupportInitialize)(this.cMyGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// ilCO
			// 
			this.ilCO.Images.AddStrip(new System.Drawing.Bitmap(80, 16)); // blank placeholders for the five images of the missing resources
			this.ilCO.TransparentColor = System.Drawing.Color.Transparent;
			this.ilCO.Images.SetKeyName(0, "kreis4.ico");
			this.ilCO.Images.SetKeyName(1, "kreis1.ico");
			this.ilCO.Images.SetKeyName(2, "kreis2.ico");
			this.ilCO.Images.SetKeyName(3, "kreis3.ico");
			this.ilCO.Images.SetKeyName(4, "box5.gif");
			// 
			// cMyGrid1
			// 
			this.cMyGrid1.AllowDrop = true;
			this.cMyGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.cMyGrid1.CommentsHeight = 80;
			this.cMyGrid1.CommentsVisibility = true;
			this.cMyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cMyGrid1.Location = new System.Drawing.Point(0, 0);
			this.cMyGrid1.Name = "cMyGrid1";
			this.cMyGrid1.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.TabKey;
			this.cMyGrid1.Size = new System.Drawing.Size(209, 260);
			this.cMyGrid1.TabIndex = 2;
			this.cMyGrid1.Text = "cMyGrid1";
			this.cMyGrid1.ToolbarVisibility = true;
			this.cMyGrid1.ToolTipMode = VisualHint.SmartPropertyGrid.PropertyGrid.ToolTipModes.ToolTipsOnLabels;
			this.cMyGrid1.PropertyExpanded += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyExpandedEventHandler(this.cMyGrid1_PropertyExpanded);
			this.cMyGrid1.DragDrop += new System.Windows.Forms.DragEventHandler(this.cMyGrid1_DragDrop);
			this.cMyGrid1.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(this.cMyGrid1_PropertyChanged);
			this.cMyGrid1.PropertyButtonClicked += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyButtonClickedEventHandler(this.cMyGrid1_PropertyButtonClicked);
			this.cMyGrid1.DragOver += new System.Windows.Forms.DragEventHandler(this.cMyGrid1_DragOver);
			// 
			// FDockGrid
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(209, 260);
			this.Controls.Add(this.cMyGrid1);
			this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)));
			this.Name = "FDockGrid";
			this.TabText = "FDockGrid";
			this.Text = "FDockGrid";
			this.VisibleChanged += new System.EventHandler(this.FDockGrid_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.cMyGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public void Clear()
		{
			_SelectedObject = null;
			cMyGrid1.ClearGrid();
			cMyGrid1.ClearHelp();
			_IsMulti = false;
			Text = CTranslate.Lng.Translate("#mainform.property1");
			TabText = Text;
		}
		public void RefreshGrid()
		{
			// Invoke runs this method again on the grid's UI thread and waits for it to finish.
			if (cMyGrid1.InvokeRequired)
			{
				cMyGrid1.Invoke(new dRefreshGrid(RefreshGrid));
			}
			else
			{
				cMyGrid1.Refresh();
				// After ShowObjects this redisplays only the first collection item, as a single
				// object.
				cMyGrid1.ShowObjectInGrid(_SelectedObject, _SelectedObject);
			}
		}
		public void ShowObject(object _obj)
		{
			_SelectedObject = _obj;
			_IsMulti = false;
			Text = string.Format(CTranslate.Lng.Translate("#mainform.property2"), _obj.ToString());
			TabText = Text;
			cMyGrid1.ShowObjectInGrid(_obj, _obj);
		}
		public void ShowObjects(CMetaObjectCollection _col)
		{
			_IsMulti = true;
            Text = string.Format(CTranslate.Lng.Translate("#mainform.property2"), Convert.ToString(_col));
            TabText = Text;
			if (_col != null && _col.Count > 0)
			{
				_SelectedObject = _col[0];
				// A null first argument with the collection as second puts the grid into
				// multi-object display.
				cMyGrid1.ShowObjectInGrid(null, _col);
			}
			else
			{
				// For a null or empty collection, Clear resets _IsMulti and the title set just
				// above.
				Clear();
			}
		}
		public void GridFocus()
		{
			cMyGrid1.Focus();
			// Row id 10 is the caption row in the CHsScene and CQuadBrowser grids; if the shown
			// grid has no such row, only the grid gets focus.
			PropertyEnumerator p = cMyGrid1.FindProperty(10);
			if (p != null)
			{
				cMyGrid1.SelectAndFocusProperty(p, true);
			}
		}

		#region EventHandler
		private void button1_Click(object sender, EventArgs e)
		{
			Close();
		}
		private void cMyGrid1_DragDrop(object sender, DragEventArgs e)
		{
			cMyGrid1.HandleDragDrop(e);
		}
		private void cMyGrid1_DragOver(object sender, DragEventArgs e)
		{
			if (cMyGrid1.HandleDragOver(e))
			{
				e.Effect = DragDropEffects.Move;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}
		private void cMyGrid1_PropertyButtonClicked(object sender, PropertyButtonClickedEventArgs e)
		{
			cMyGrid1.HandleButtonClick(e);
		}
		private void cMyGrid1_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
		{
			object o = cMyGrid1.HandleChanged(e);
			// A null result means there is nothing to report, so neither the title nor OnChange is
			// touched.
			if (o != null)
			{
				if (!_IsMulti)
				{
					Text = string.Format(CTranslate.Lng.Translate("#mainform.property2"), o.ToString());
					TabText = Text;
				}
				if (OnChange != null)
				{
					OnChange(o);
				}
			}
		}
		private void FDockGrid_VisibleChanged(object sender, EventArgs e)
		{
			if (_Parent != null)
			{
				_Parent.SetClose(this);
			}
		}
		private void cMyGrid1_PropertyExpanded(object sender, PropertyExpandedEventArgs e)
		{

		}

		#endregion
	}
}
