// Stand-in theme for DockPanelSuite 3.1.1: its theme packages are not served, and a DockPanel shows
// no content without a theme. Own plain code written from the library's public API. This file: the
// tab strip of a pane, the caption of a tool window with its close and auto-hide glyphs, and the
// strip of auto-hidden windows at the panel's edges.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockTheme
{
	/// <summary>
	/// Tabs of a pane: documents on top with a close glyph at the right end, tool windows at the
	/// bottom (shown by the pane when it holds more than one window). The tabs share the width
	/// when they do not fit. A click on a tab activates it (in the base), the glyph closes the active one.
	/// </summary>
	internal class PlainPaneStrip : DockPaneStripBase
	{
		private const int TextPad = 8;
		private const int CloseSize = 14;
		private readonly List<Rectangle> myRects = new List<Rectangle>();
		private Rectangle myCloseRect;

		public PlainPaneStrip(DockPane _pane) : base(_pane)
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		private bool IsDocument => Appearance == DockPane.AppearanceStyle.Document;

		protected override int MeasureHeight() => Font.Height + (IsDocument ? 10 : 8);

		protected override void EnsureTabVisible(IDockContent _content) => Invalidate();

		private void CalcTabs()
		{
			myRects.Clear();
			int width = ClientSize.Width;
			myCloseRect = IsDocument ? new Rectangle(width - CloseSize - 4, (ClientSize.Height - CloseSize) / 2, CloseSize, CloseSize) : Rectangle.Empty;
			int avail = Math.Max(1, width - (IsDocument ? CloseSize + 10 : 2));
			int[] widths = new int[Tabs.Count];
			int total = 0;
			for (int i = 0; i < widths.Length; i++)
				total += widths[i] = TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText ?? "", Font).Width + 2 * TextPad;
			int x = 2;
			for (int i = 0; i < widths.Length; i++)
			{
				int w = total > avail ? Math.Max(1, widths[i] * avail / total) : widths[i];
				myRects.Add(IsDocument ? new Rectangle(x, 3, w, ClientSize.Height - 3) : new Rectangle(x, 0, w, ClientSize.Height - 3));
				x += w;
			}
		}

		protected override int HitTest(Point _point)
		{
			CalcTabs();
			for (int i = 0; i < myRects.Count; i++)
				if (myRects[i].Contains(_point))
					return i;
			return -1;
		}

		protected override Rectangle GetTabBounds(Tab _tab)
		{
			CalcTabs();
			int index = Tabs.IndexOf(_tab);
			return index >= 0 && index < myRects.Count ? myRects[index] : Rectangle.Empty;
		}

		public override GraphicsPath GetOutline(int _index)
		{
			GraphicsPath path = new GraphicsPath();
			if (_index >= 0 && _index < Tabs.Count)
				path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[_index])));
			path.AddRectangle(DockPane.RectangleToScreen(DockPane.DisplayingRectangle));
			return path;
		}

		protected override void OnRefreshChanges() => Invalidate();

		protected override void OnMouseUp(MouseEventArgs _e)
		{
			base.OnMouseUp(_e);
			IDockContent active = DockPane.ActiveContent;
			if (_e.Button == MouseButtons.Left && myCloseRect.Contains(_e.Location) && active != null && active.DockHandler.CloseButton)
				DockPane.CloseActiveContent();
		}

		protected override void OnPaint(PaintEventArgs _e)
		{
			CalcTabs();
			ThemeBase theme = DockPane.DockPanel.Theme;
			DockPanelColorPalette palette = theme.ColorPalette;
			IPaintingService paint = theme.PaintingService;
			Graphics g = _e.Graphics;
			g.FillRectangle(paint.GetBrush(palette.TabUnselected.Background), ClientRectangle);
			Pen border = paint.GetPen(palette.ToolWindowBorder, 1);
			for (int i = 0; i < myRects.Count; i++)
			{
				IDockContent content = Tabs[i].Content;
				bool selected = content == DockPane.ActiveContent;
				Color back, text;
				if (IsDocument)
				{
					back = selected ? (DockPane.IsActiveDocumentPane ? palette.TabSelectedActive.Background : palette.TabSelectedInactive.Background) : palette.TabUnselected.Background;
					text = selected ? palette.TabSelectedActive.Text : palette.TabUnselected.Text;
				}
				else
				{
					back = selected ? (DockPane.IsActivated ? palette.ToolWindowTabSelectedActive.Background : palette.ToolWindowTabSelectedInactive.Background) : palette.ToolWindowTabUnselected.Background;
					text = selected ? palette.ToolWindowTabSelectedActive.Text : palette.ToolWindowTabUnselected.Text;
				}
				Rectangle rect = myRects[i];
				g.FillRectangle(paint.GetBrush(back), rect);
				g.DrawRectangle(border, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
				TextRenderer.DrawText(g, content.DockHandler.TabText ?? "", Font, rect, text,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
			}
			if (IsDocument)
			{
				g.DrawLine(border, 0, ClientSize.Height - 1, ClientSize.Width, ClientSize.Height - 1);
				IDockContent active = DockPane.ActiveContent;
				if (active != null && active.DockHandler.CloseButtonVisible)
					g.DrawImage(theme.ImageService.TabActive_Close, myCloseRect);
			}
			else
				g.DrawLine(border, 0, 0, ClientSize.Width, 0);
		}
	}

	/// <summary>
	/// Caption of a tool window pane: its title, a close glyph (when the active window has one) and an
	/// auto-hide glyph that toggles the pane between docked and auto-hidden. Dragging the rest of it
	/// (in the base) moves the pane. The glyphs are painted by the caption itself, not as child windows.
	/// </summary>
	internal class PlainCaption : DockPaneCaptionBase
	{
		private Rectangle myCloseRect;
		private Rectangle myAutoHideRect;

		public PlainCaption(DockPane _pane) : base(_pane)
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override int MeasureHeight() => Math.Max(18, Font.Height + 6);

		protected override void OnRefreshChanges() => Invalidate();

		private void CalcButtons()
		{
			int size = Math.Max(1, ClientSize.Height - 4);
			int x = ClientSize.Width - 2;
			IDockContent active = DockPane.ActiveContent;
			myCloseRect = active != null && active.DockHandler.CloseButtonVisible ? new Rectangle(x -= size, 2, size, size) : Rectangle.Empty;
			myAutoHideRect = !DockPane.IsFloat ? new Rectangle(x -= size, 2, size, size) : Rectangle.Empty;
		}

		protected override void OnMouseDown(MouseEventArgs _e)
		{
			CalcButtons();
			if (_e.Button == MouseButtons.Left && (myCloseRect.Contains(_e.Location) || myAutoHideRect.Contains(_e.Location)))
				return;
			base.OnMouseDown(_e);
		}

		protected override void OnMouseUp(MouseEventArgs _e)
		{
			base.OnMouseUp(_e);
			if (_e.Button != MouseButtons.Left)
				return;
			CalcButtons();
			IDockContent active = DockPane.ActiveContent;
			if (myCloseRect.Contains(_e.Location))
			{
				if (active != null && active.DockHandler.CloseButton)
					DockPane.CloseActiveContent();
			}
			else if (myAutoHideRect.Contains(_e.Location))
			{
				DockPane.DockState = DockHelper.ToggleAutoHideState(DockPane.DockState);
				if (DockHelper.IsDockStateAutoHide(DockPane.DockState))
					DockPane.DockPanel.ActiveAutoHideContent = null;
			}
		}

		protected override void OnPaint(PaintEventArgs _e)
		{
			CalcButtons();
			ThemeBase theme = DockPane.DockPanel.Theme;
			ToolWindowCaptionPalette colors = DockPane.IsActivated ? theme.ColorPalette.ToolWindowCaptionActive : theme.ColorPalette.ToolWindowCaptionInactive;
			Graphics g = _e.Graphics;
			g.FillRectangle(theme.PaintingService.GetBrush(colors.Background), ClientRectangle);
			if (!myCloseRect.IsEmpty)
				g.DrawImage(theme.ImageService.DockPane_Close, myCloseRect);
			if (!myAutoHideRect.IsEmpty)
				g.DrawImage(DockPane.IsAutoHide ? theme.ImageService.DockPaneActive_AutoHide : theme.ImageService.DockPane_Dock, myAutoHideRect);
			int right = myAutoHideRect.IsEmpty ? (myCloseRect.IsEmpty ? ClientSize.Width : myCloseRect.Left) : myAutoHideRect.Left;
			Rectangle text = new Rectangle(4, 0, Math.Max(0, right - 6), ClientSize.Height);
			TextRenderer.DrawText(g, DockPane.CaptionText ?? "", Font, text, colors.Text,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
		}
	}

	/// <summary>
	/// Tabs of the auto-hidden windows along the panel's edges (text runs down on the left and right);
	/// the base shows the window whose tab is clicked or hovered.
	/// </summary>
	internal class PlainAutoHideStrip : AutoHideStripBase
	{
		private const int TextPad = 8;
		private const int PaneGap = 8;
		private readonly List<(Tab tab, Rectangle rect, bool down)> myTabs = new List<(Tab, Rectangle, bool)>();
		private Control myParent;

		public PlainAutoHideStrip(DockPanel _panel) : base(_panel)
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override int MeasureHeight() => Font.Height + 8;

		protected override void OnParentChanged(EventArgs _e)
		{
			if (myParent != null)
				myParent.Layout -= Parent_Layout;
			myParent = Parent;
			if (myParent != null)
				myParent.Layout += Parent_Layout;
			base.OnParentChanged(_e);
		}

		// The strip covers the whole panel, and the library cuts it down to the edges by a region, which
		// Mono does not apply to child windows: kept behind the dock windows, it shows only at the edges.
		private void Parent_Layout(object _sender, LayoutEventArgs _e)
		{
			if (myParent != null && myParent.Controls.GetChildIndex(this) != myParent.Controls.Count - 1)
				SendToBack();
		}

		protected override void Dispose(bool _disposing)
		{
			if (_disposing && myParent != null)
				myParent.Layout -= Parent_Layout;
			base.Dispose(_disposing);
		}

		private void CalcTabs()
		{
			myTabs.Clear();
			foreach (DockState state in new[] { DockState.DockLeftAutoHide, DockState.DockRightAutoHide, DockState.DockTopAutoHide, DockState.DockBottomAutoHide })
			{
				Rectangle strip = GetTabStripRectangle(state);
				bool vertical = state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
				int pos = vertical ? strip.Top : strip.Left;
				foreach (Pane pane in GetPanes(state))
				{
					foreach (Tab tab in pane.AutoHideTabs)
					{
						int length = TextRenderer.MeasureText(tab.Content.DockHandler.TabText ?? "", Font).Width + 2 * TextPad;
						Rectangle rect = vertical ? new Rectangle(strip.X, pos, strip.Width, length) : new Rectangle(pos, strip.Y, length, strip.Height);
						myTabs.Add((tab, rect, vertical));
						pos += length;
					}
					pos += PaneGap;
				}
			}
		}

		protected override IDockContent HitTest(Point _point)
		{
			CalcTabs();
			foreach (var tab in myTabs)
				if (tab.rect.Contains(_point))
					return tab.tab.Content;
			return null;
		}

		protected override Rectangle GetTabBounds(Tab _tab)
		{
			CalcTabs();
			foreach (var tab in myTabs)
				if (tab.tab == _tab)
					return tab.rect;
			return Rectangle.Empty;
		}

		protected override void OnRefreshChanges() => Invalidate();

		protected override void OnPaint(PaintEventArgs _e)
		{
			CalcTabs();
			ThemeBase theme = DockPanel.Theme;
			AutoHideStripPalette colors = theme.ColorPalette.AutoHideStripDefault;
			Graphics g = _e.Graphics;
			g.FillRectangle(theme.PaintingService.GetBrush(DockPanel.DockBackColor), ClientRectangle);
			foreach (DockState state in new[] { DockState.DockLeftAutoHide, DockState.DockRightAutoHide, DockState.DockTopAutoHide, DockState.DockBottomAutoHide })
				g.FillRectangle(theme.PaintingService.GetBrush(colors.Background), GetTabStripRectangle(state));
			Pen border = theme.PaintingService.GetPen(colors.Border, 1);
			Brush text = theme.PaintingService.GetBrush(colors.Text);
			using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
				foreach (var tab in myTabs)
				{
					Rectangle rect = tab.rect;
					g.DrawRectangle(border, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
					GraphicsState saved = g.Save();
					if (tab.down)
					{
						// text running down: turn the drawing by 90 degrees about the tab's top right corner
						g.TranslateTransform(rect.Right, rect.Top);
						g.RotateTransform(90);
						rect = new Rectangle(0, 0, rect.Height, rect.Width);
					}
					g.DrawString(tab.tab.Content.DockHandler.TabText ?? "", Font, text, rect, format);
					g.Restore(saved);
				}
		}
	}
}
