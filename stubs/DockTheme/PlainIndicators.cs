// Stand-in theme for DockPanelSuite 3.1.1: its theme packages are not served, and a DockPanel shows
// no content without a theme. Own plain code written from the library's public API. This file: what
// docking by drag needs, the indicators (a cross of five targets over a pane, one target at each edge
// of the panel) and the outline that shows where the dragged window will go.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockTheme
{
	/// <summary>
	/// The library's dock indicator, a disabled window so that it takes no input; Mono drops the close
	/// message of a disabled window, so it is enabled when it is closed at the end of the drag.
	/// </summary>
	internal class PlainDockIndicator : DockPanel.DockDragHandler.DockIndicator
	{
		private const int WM_CLOSE = 0x0010;

		public PlainDockIndicator(DockPanel.DockDragHandler _handler) : base(_handler)
		{
		}

		protected override void WndProc(ref Message _m)
		{
			if (_m.Msg == WM_CLOSE)
				Enabled = true;
			base.WndProc(ref _m);
		}
	}

	/// <summary>The five targets over a pane: top, left, fill, right and bottom.</summary>
	internal class PlainPaneIndicator : Control, DockPanel.IPaneIndicator
	{
		private const int Cell = 24;
		private static readonly DockStyle[] Styles = { DockStyle.Top, DockStyle.Left, DockStyle.Fill, DockStyle.Right, DockStyle.Bottom };
		private static readonly Rectangle[] Cells =
		{
			new Rectangle(Cell, 0, Cell, Cell), new Rectangle(0, Cell, Cell, Cell), new Rectangle(Cell, Cell, Cell, Cell),
			new Rectangle(2 * Cell, Cell, Cell, Cell), new Rectangle(Cell, 2 * Cell, Cell, Cell)
		};
		private readonly ThemeBase myTheme;
		private readonly GraphicsPath myPath = new GraphicsPath();
		private DockStyle myStatus = DockStyle.None;

		public PlainPaneIndicator(ThemeBase _theme)
		{
			myTheme = _theme;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			Size = new Size(3 * Cell, 3 * Cell);
			foreach (Rectangle cell in Cells)
				myPath.AddRectangle(cell);
			Region = new Region(myPath);
		}

		public GraphicsPath DisplayingGraphicsPath => myPath;

		public DockStyle Status
		{
			get { return myStatus; }
			set { myStatus = value; Invalidate(); }
		}

		public DockStyle HitTest(Point _point)
		{
			if (!Visible)
				return DockStyle.None;
			Point client = PointToClient(_point);
			for (int i = 0; i < Cells.Length; i++)
				if (Cells[i].Contains(client))
					return Styles[i];
			return DockStyle.None;
		}

		protected override void OnPaint(PaintEventArgs _e)
		{
			IImageService images = myTheme.ImageService;
			Image[] glyphs = { images.DockIndicator_PanelTop, images.DockIndicator_PanelLeft, images.DockIndicator_PanelFill, images.DockIndicator_PanelRight, images.DockIndicator_PanelBottom };
			for (int i = 0; i < Cells.Length; i++)
			{
				_e.Graphics.DrawImage(glyphs[i], Cells[i]);
				if (Styles[i] == myStatus)
					_e.Graphics.DrawRectangle(myTheme.PaintingService.GetPen(myTheme.ColorPalette.DockTarget.GlyphBorder, 2), Rectangle.Inflate(Cells[i], -1, -1));
			}
		}

		protected override void Dispose(bool _disposing)
		{
			if (_disposing)
				myPath.Dispose();
			base.Dispose(_disposing);
		}
	}

	/// <summary>One target at an edge (or the middle) of the panel.</summary>
	internal class PlainPanelIndicator : Control, DockPanel.IPanelIndicator
	{
		private readonly DockStyle myStyle;
		private readonly ThemeBase myTheme;
		private DockStyle myStatus = DockStyle.None;

		public PlainPanelIndicator(DockStyle _style, ThemeBase _theme)
		{
			myStyle = _style;
			myTheme = _theme;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			Size = new Size(24, 24);
		}

		public DockStyle Status
		{
			get { return myStatus; }
			set { myStatus = value; Invalidate(); }
		}

		public DockStyle HitTest(Point _point)
		{
			return Visible && RectangleToScreen(ClientRectangle).Contains(_point) ? myStyle : DockStyle.None;
		}

		protected override void OnPaint(PaintEventArgs _e)
		{
			IImageService images = myTheme.ImageService;
			Image glyph = myStyle == DockStyle.Left ? images.DockIndicator_PanelLeft : myStyle == DockStyle.Right ? images.DockIndicator_PanelRight
				: myStyle == DockStyle.Top ? images.DockIndicator_PanelTop : myStyle == DockStyle.Bottom ? images.DockIndicator_PanelBottom : images.DockIndicator_PanelFill;
			_e.Graphics.DrawImage(glyph, ClientRectangle);
			if (myStatus != DockStyle.None)
				_e.Graphics.DrawRectangle(myTheme.PaintingService.GetPen(myTheme.ColorPalette.DockTarget.GlyphBorder, 2), Rectangle.Inflate(ClientRectangle, -1, -1));
		}
	}

	/// <summary>A half-transparent window over the place where the dragged window will dock or float.</summary>
	internal class PlainOutline : DockOutlineBase
	{
		private DragForm myForm;

		protected override void OnShow()
		{
			Rectangle bounds;
			if (DockTo is DockPane)
			{
				DockPane pane = (DockPane)DockTo;
				bounds = Part(pane.RectangleToScreen(pane.DisplayingRectangle), Dock, 0.5);
			}
			else if (DockTo is DockPanel)
			{
				DockPanel panel = (DockPanel)DockTo;
				double portion = Dock == DockStyle.Left ? panel.DockLeftPortion : Dock == DockStyle.Right ? panel.DockRightPortion
					: Dock == DockStyle.Top ? panel.DockTopPortion : panel.DockBottomPortion;
				bounds = Part(panel.RectangleToScreen(FlagFullEdge ? panel.DockArea : panel.DocumentWindowBounds), Dock, portion);
			}
			else
				bounds = FloatWindowBounds;
			if (myForm == null || myForm.IsDisposed)
				myForm = new DragForm { BackColor = SystemColors.Highlight, Opacity = 0.5 };
			if (bounds.Width <= 0 || bounds.Height <= 0)
			{
				myForm.Visible = false;
				return;
			}
			myForm.Bounds = bounds;
			if (!myForm.Visible)
				myForm.Show(false);
		}

		protected override void OnClose()
		{
			if (myForm == null)
				return;
			myForm.Close();
			myForm.Dispose();
			myForm = null;
		}

		/// <summary>The part of _rect at _dock; _portion is a fraction of _rect or, above 1, pixels.</summary>
		private static Rectangle Part(Rectangle _rect, DockStyle _dock, double _portion)
		{
			int width = (int)(_portion > 1 ? _portion : _rect.Width * _portion);
			int height = (int)(_portion > 1 ? _portion : _rect.Height * _portion);
			switch (_dock)
			{
				case DockStyle.Left: return new Rectangle(_rect.X, _rect.Y, width, _rect.Height);
				case DockStyle.Right: return new Rectangle(_rect.Right - width, _rect.Y, width, _rect.Height);
				case DockStyle.Top: return new Rectangle(_rect.X, _rect.Y, _rect.Width, height);
				case DockStyle.Bottom: return new Rectangle(_rect.X, _rect.Bottom - height, _rect.Width, height);
				case DockStyle.Fill: return _rect;
				default: return Rectangle.Empty;
			}
		}
	}
}
