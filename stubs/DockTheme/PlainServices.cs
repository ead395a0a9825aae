// Stand-in theme for DockPanelSuite 3.1.1: its theme packages are not served, and a DockPanel shows
// no content without a theme. Own plain code written from the library's public API. This file: the
// colour palette (system colours), the painting service (cached pens and brushes) and the image
// service (small glyphs drawn at start).
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using WeifenLuo.WinFormsUI.Docking;

namespace DockTheme
{
	/// <summary>Fills the palette entries that the theme paints with.</summary>
	internal class PlainPalette : IPaletteFactory
	{
		/// <summary>
		/// Only these palette entries are set, and the rest keep their defaults; the library's own
		/// themes fill the palette from a theme file instead.
		/// </summary>
		public void Initialize(DockPanelColorPalette _palette)
		{
			_palette.MainWindowActive.Background = SystemColors.AppWorkspace;
			_palette.ToolWindowBorder = SystemColors.ControlDark;
			_palette.TabSelectedActive.Background = SystemColors.Window;
			_palette.TabSelectedActive.Text = SystemColors.ControlText;
			_palette.TabSelectedInactive.Background = SystemColors.ControlLightLight;
			_palette.TabUnselected.Background = SystemColors.Control;
			_palette.TabUnselected.Text = SystemColors.ControlText;
			_palette.ToolWindowCaptionActive.Background = SystemColors.ActiveCaption;
			_palette.ToolWindowCaptionActive.Text = SystemColors.ActiveCaptionText;
			_palette.ToolWindowCaptionInactive.Background = SystemColors.InactiveCaption;
			_palette.ToolWindowCaptionInactive.Text = SystemColors.InactiveCaptionText;
			_palette.ToolWindowTabSelectedActive.Background = SystemColors.Window;
			_palette.ToolWindowTabSelectedActive.Text = SystemColors.ControlText;
			_palette.ToolWindowTabSelectedInactive.Background = SystemColors.ControlLightLight;
			_palette.ToolWindowTabUnselected.Background = SystemColors.Control;
			_palette.ToolWindowTabUnselected.Text = SystemColors.ControlText;
			_palette.AutoHideStripDefault.Background = SystemColors.Control;
			_palette.AutoHideStripDefault.Border = SystemColors.ControlDark;
			_palette.AutoHideStripDefault.Text = SystemColors.ControlText;
			DockTargetPalette target = _palette.DockTarget;
			target.ButtonBackground = SystemColors.Window;
			target.ButtonBorder = SystemColors.ControlDark;
			target.GlyphBackground = SystemColors.Highlight;
			target.GlyphBorder = SystemColors.ControlDarkDark;
		}
	}

	/// <summary>Pens and brushes by colour, kept until CleanUp.</summary>
	internal class PlainPaintingService : IPaintingService
	{
		private readonly Dictionary<Color, SolidBrush> myBrushes = new Dictionary<Color, SolidBrush>();
		private readonly Dictionary<KeyValuePair<Color, int>, Pen> myPens = new Dictionary<KeyValuePair<Color, int>, Pen>();

		public SolidBrush GetBrush(Color _color)
		{
			SolidBrush brush;
			if (!myBrushes.TryGetValue(_color, out brush))
				myBrushes[_color] = brush = new SolidBrush(_color);
			return brush;
		}

		public Pen GetPen(Color _color, int _thickness)
		{
			KeyValuePair<Color, int> key = new KeyValuePair<Color, int>(_color, _thickness);
			Pen pen;
			if (!myPens.TryGetValue(key, out pen))
				myPens[key] = pen = new Pen(_color, _thickness);
			return pen;
		}

		public void CleanUp()
		{
			foreach (SolidBrush brush in myBrushes.Values)
				brush.Dispose();
			foreach (Pen pen in myPens.Values)
				pen.Dispose();
			myBrushes.Clear();
			myPens.Clear();
		}
	}

	/// <summary>
	/// Glyphs for the buttons and dock indicators: a cross (close), a pin (auto-hide / dock), a triangle
	/// (option, list), arrows for the panel indicators and a square for fill; hovered and pressed states
	/// use the same glyph.
	/// </summary>
	internal class PlainImageService : IImageService
	{
		private const int GlyphSize = 14;
		private const int TargetSize = 24;
		private readonly Bitmap myClose, myAutoHide, myDock, myOption;
		private readonly Bitmap myLeft, myRight, myTop, myBottom, myFill;

		public PlainImageService(DockPanelColorPalette _palette)
		{
			Color glyph = SystemColors.ControlText;
			myClose = Glyph(GlyphSize, g => { using (Pen pen = new Pen(glyph, 2)) { g.DrawLine(pen, 3, 3, 10, 10); g.DrawLine(pen, 10, 3, 3, 10); } });
			myAutoHide = Glyph(GlyphSize, g => { using (Pen pen = new Pen(glyph)) { g.DrawRectangle(pen, 4, 1, 5, 7); g.DrawLine(pen, 2, 8, 11, 8); g.DrawLine(pen, 6, 8, 6, 12); } });
			myDock = Glyph(GlyphSize, g => { using (Pen pen = new Pen(glyph)) { g.DrawRectangle(pen, 5, 4, 7, 5); g.DrawLine(pen, 5, 2, 5, 11); g.DrawLine(pen, 1, 6, 5, 6); } });
			myOption = Glyph(GlyphSize, g => { using (Brush brush = new SolidBrush(glyph)) g.FillPolygon(brush, new[] { new Point(3, 5), new Point(11, 5), new Point(7, 10) }); });
			DockTargetPalette target = _palette.DockTarget;
			myLeft = Arrow(target, new[] { new Point(7, 12), new Point(15, 6), new Point(15, 18) });
			myRight = Arrow(target, new[] { new Point(17, 12), new Point(9, 6), new Point(9, 18) });
			myTop = Arrow(target, new[] { new Point(12, 7), new Point(6, 15), new Point(18, 15) });
			myBottom = Arrow(target, new[] { new Point(12, 17), new Point(6, 9), new Point(18, 9) });
			myFill = Arrow(target, new[] { new Point(7, 7), new Point(17, 7), new Point(17, 17), new Point(7, 17) });
		}

		private delegate void Painter(Graphics _g);

		private static Bitmap Glyph(int _size, Painter _paint)
		{
			Bitmap bitmap = new Bitmap(_size, _size);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				_paint(g);
			}
			return bitmap;
		}

		private static Bitmap Arrow(DockTargetPalette _target, Point[] _shape)
		{
			return Glyph(TargetSize, g =>
			{
				using (Brush back = new SolidBrush(_target.ButtonBackground))
					g.FillRectangle(back, 0, 0, TargetSize, TargetSize);
				using (Pen border = new Pen(_target.ButtonBorder))
					g.DrawRectangle(border, 0, 0, TargetSize - 1, TargetSize - 1);
				using (Brush glyph = new SolidBrush(_target.GlyphBackground))
					g.FillPolygon(glyph, _shape);
			});
		}

		/// <summary>
		/// The four pane diamond images are null here, while the library's themes supply bitmaps
		/// for them; PlainPaneIndicator does not read them and draws its five cells from the
		/// DockIndicator_Panel images instead.
		/// </summary>
		public Bitmap Dockindicator_PaneDiamond => null;
		public Bitmap Dockindicator_PaneDiamond_Fill => null;
		public Bitmap Dockindicator_PaneDiamond_Hotspot => null;
		public Bitmap DockIndicator_PaneDiamond_HotspotIndex => null;
		public Image DockIndicator_PanelBottom => myBottom;
		public Image DockIndicator_PanelFill => myFill;
		public Image DockIndicator_PanelLeft => myLeft;
		public Image DockIndicator_PanelRight => myRight;
		public Image DockIndicator_PanelTop => myTop;
		public Bitmap DockPane_Close => myClose;
		public Bitmap DockPane_Dock => myDock;
		public Bitmap DockPane_List => myOption;
		public Bitmap DockPane_Option => myOption;
		public Bitmap DockPane_OptionOverflow => myOption;
		public Bitmap DockPaneActive_AutoHide => myAutoHide;
		public Bitmap DockPaneActive_Close => myClose;
		public Bitmap DockPaneActive_Dock => myDock;
		public Bitmap DockPaneActive_Option => myOption;
		public Bitmap DockPaneActiveHover_AutoHide => myAutoHide;
		public Bitmap DockPaneActiveHover_Close => myClose;
		public Bitmap DockPaneActiveHover_Dock => myDock;
		public Bitmap DockPaneActiveHover_Option => myOption;
		public Bitmap DockPaneHover_Close => myClose;
		public Bitmap DockPaneHover_Dock => myDock;
		public Bitmap DockPaneHover_List => myOption;
		public Bitmap DockPaneHover_Option => myOption;
		public Bitmap DockPaneHover_OptionOverflow => myOption;
		public Bitmap DockPanePress_AutoHide => myAutoHide;
		public Bitmap DockPanePress_Close => myClose;
		public Bitmap DockPanePress_Dock => myDock;
		public Bitmap DockPanePress_List => myOption;
		public Bitmap DockPanePress_Option => myOption;
		public Bitmap DockPanePress_OptionOverflow => myOption;
		public Image TabActive_Close => myClose;
		public Image TabHoverActive_Close => myClose;
		public Image TabHoverInactive_Close => myClose;
		public Image TabHoverLostFocus_Close => myClose;
		public Image TabInactive_Close => myClose;
		public Image TabLostFocus_Close => myClose;
		public Image TabPressActive_Close => myClose;
		public Image TabPressInactive_Close => myClose;
		public Image TabPressLostFocus_Close => myClose;
	}
}
