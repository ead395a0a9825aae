// Stand-in theme for DockPanelSuite 3.1.1: its theme packages are not served, and a DockPanel shows
// no content without a theme. Own plain code written from the library's public API. This file: the
// theme, its factories, the dock window, the auto-hide window and the splitters. Painting in
// PlainStrips.cs, docking aids in PlainIndicators.cs, colours and images in PlainServices.cs.
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockTheme
{
	/// <summary>
	/// A plain theme in system colours: tabs, captions with close and auto-hide glyphs, auto-hide
	/// strips, splitters, dock indicators and outline. Set it before any content is shown:
	/// <c>dockPanel.Theme = new PlainTheme();</c>
	/// </summary>
	public class PlainTheme : ThemeBase
	{
		public PlainTheme()
		{
			ColorPalette = new DockPanelColorPalette(new PlainPalette());
			PaintingService = new PlainPaintingService();
			ImageService = new PlainImageService(ColorPalette);
			PlainFactory factory = new PlainFactory();
			Extender.DockPaneStripFactory = factory;
			Extender.DockPaneCaptionFactory = factory;
			Extender.AutoHideStripFactory = factory;
			Extender.AutoHideWindowFactory = factory;
			Extender.DockPaneSplitterControlFactory = factory;
			Extender.WindowSplitterControlFactory = factory;
			Extender.DockWindowFactory = factory;
			Extender.DockIndicatorFactory = factory;
			Extender.DockOutlineFactory = factory;
			Extender.PaneIndicatorFactory = factory;
			Extender.PanelIndicatorFactory = factory;
		}

		protected override void Dispose(bool _disposing)
		{
			if (_disposing)
				PaintingService.CleanUp();
			base.Dispose(_disposing);
		}
	}

	/// <summary>All factories of the theme (the dock panes and float windows are the library's own).</summary>
	internal class PlainFactory : DockPanelExtender.IDockPaneStripFactory, DockPanelExtender.IDockPaneCaptionFactory,
		DockPanelExtender.IAutoHideStripFactory, DockPanelExtender.IAutoHideWindowFactory,
		DockPanelExtender.IDockPaneSplitterControlFactory, DockPanelExtender.IWindowSplitterControlFactory,
		DockPanelExtender.IDockWindowFactory, DockPanelExtender.IDockIndicatorFactory, DockPanelExtender.IDockOutlineFactory,
		DockPanelExtender.IPaneIndicatorFactory, DockPanelExtender.IPanelIndicatorFactory
	{
		public DockPaneStripBase CreateDockPaneStrip(DockPane _pane) => new PlainPaneStrip(_pane);
		public DockPaneCaptionBase CreateDockPaneCaption(DockPane _pane) => new PlainCaption(_pane);
		public AutoHideStripBase CreateAutoHideStrip(DockPanel _panel) => new PlainAutoHideStrip(_panel);
		public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel _panel) => new PlainAutoHideWindow(_panel);
		public DockPane.SplitterControlBase CreateSplitterControl(DockPane _pane) => new DockPane.SplitterControlBase(_pane);
		public SplitterBase CreateSplitterControl(ISplitterHost _host) => new PlainSplitter(_host);
		public DockWindow CreateDockWindow(DockPanel _panel, DockState _state) => new PlainDockWindow(_panel, _state);
		public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler _handler) => new PlainDockIndicator(_handler);
		public DockOutlineBase CreateDockOutline() => new PlainOutline();
		public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase _theme) => new PlainPaneIndicator(_theme);
		public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle _style, ThemeBase _theme) => new PlainPanelIndicator(_style, _theme);
	}

	/// <summary>The dock window (left, right, top, bottom, document) as the library lays it out.</summary>
	internal class PlainDockWindow : DockWindow
	{
		public PlainDockWindow(DockPanel _panel, DockState _state) : base(_panel, _state)
		{
		}
	}

	/// <summary>
	/// The window that slides out of an auto-hide strip: the active pane fills it, its splitter lies on
	/// the side facing the middle of the panel, the other auto-hidden panes wait outside its bounds.
	/// </summary>
	internal class PlainAutoHideWindow : DockPanel.AutoHideWindowControl
	{
		public PlainAutoHideWindow(DockPanel _panel) : base(_panel)
		{
		}

		protected override void OnLayout(LayoutEventArgs _e)
		{
			DockState state = DockState;
			m_splitter.Dock = state == DockState.DockLeftAutoHide ? DockStyle.Right : state == DockState.DockRightAutoHide ? DockStyle.Left
				: state == DockState.DockTopAutoHide ? DockStyle.Bottom : state == DockState.DockBottomAutoHide ? DockStyle.Top : DockStyle.None;
			Rectangle shown = DisplayingRectangle;
			Rectangle hidden = new Rectangle(-shown.Width, shown.Y, shown.Width, shown.Height);
			foreach (Control control in Controls)
			{
				DockPane pane = control as DockPane;
				if (pane != null)
					pane.Bounds = pane == ActivePane ? shown : hidden;
			}
			base.OnLayout(_e);
		}
	}

	/// <summary>Splitter of a dock window or of the auto-hide window: drags the window's size.</summary>
	internal class PlainSplitter : SplitterBase
	{
		private readonly ISplitterHost myHost;

		public PlainSplitter(ISplitterHost _host)
		{
			myHost = _host;
			BackColor = SystemColors.Control;
		}

		protected override int SplitterSize
		{
			get
			{
				Measures measures = myHost.DockPanel.Theme.Measures;
				return myHost.IsDockWindow ? measures.SplitterSize : measures.AutoHideSplitterSize;
			}
		}

		protected override void StartDrag()
		{
			myHost.DockPanel.BeginDrag(myHost, Parent.RectangleToScreen(Bounds));
		}
	}
}
