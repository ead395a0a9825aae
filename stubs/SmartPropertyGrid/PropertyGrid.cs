// Stand-in for the commercial property grid library VisualHint.SmartPropertyGrid, which no package
// registry serves. Written from the calls of the configuration editor (003) alone, with only the
// types and members that it uses. This file: the Windows Forms control. It shows the root
// categories and their properties in rows (label | value), a toolbar above and a comment area
// below. The selected row gets an in-place editor chosen by its feel: a text box, a list, or a
// read-only text with a "..." button; a checkbox row toggles on a click or the space key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
	/// <summary>
	/// Flattens the root categories, and the visible properties below expanded rows, into a row
	/// list that drives painting, hit tests, scrolling and one in-place editor (text box, drop-down
	/// list or "..." button) over the selected row's value. Between BeginUpdate and EndUpdate, or
	/// in display mode None, rebuilding and drawing are skipped, and EndUpdate rebuilds once. Typed
	/// text is committed on Enter, on leaving the box or before another row is selected; list and
	/// checkbox edits commit at once. A commit checks the row's validator, writes every bound
	/// target and raises PropertyChanged, while myFilling keeps editor loading from counting as an
	/// edit.
	/// </summary>
	public class PropertyGrid : UserControl, ISupportInitialize
	{
		/// <summary>None freezes the rows (nothing is laid out or drawn) while they are rebuilt.</summary>
		public enum DisplayModes { None, Categorized }
		/// <summary>TabKey: Tab and Shift+Tab move between the properties; StandardEx: Tab leaves the grid.</summary>
		public enum NavigationKeyModes { TabKey, StandardEx }
		/// <summary>ToolTipsOnLabels: a label shows its text as tool tip; StatusBar: only the comment area.</summary>
		public enum ToolTipModes { ToolTipsOnLabels, StatusBar }

		public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);
		public delegate void PropertyButtonClickedEventHandler(object sender, PropertyButtonClickedEventArgs e);
		public delegate void PropertyExpandedEventHandler(object sender, PropertyExpandedEventArgs e);

		public event PropertyChangedEventHandler PropertyChanged;
		public event PropertyButtonClickedEventHandler PropertyButtonClicked;
		public event PropertyExpandedEventHandler PropertyExpanded;

		private readonly List<Property> myRoots = new List<Property>();
		private readonly List<Property> myRows = new List<Property>();
		private readonly Dictionary<string, PropertyFeel> myFeels = new Dictionary<string, PropertyFeel>();
		private readonly ToolStrip myToolbar = new ToolStrip();
		private readonly RowPanel myPanel = new RowPanel();
		private readonly Label myComment = new Label();
		private readonly TextBox myText = new TextBox();
		private readonly ComboBox myList = new ComboBox();
		private readonly Button myButton = new Button();
		private readonly ToolTip myToolTip = new ToolTip();
		private readonly PropertyLook myTextLook = new PropertyLook();
		private readonly int myRowHeight;
		private Property mySelected;
		private bool myFilling;
		private bool myTextChanged;
		private int myUpdate;
		private DisplayModes myDisplayMode = DisplayModes.Categorized;
		private NavigationKeyModes myNavigationKeyMode = NavigationKeyModes.StandardEx;
		private ToolTipModes myToolTipMode = ToolTipModes.StatusBar;
		private string myToolTipText = "";

		/// <summary>The row area: focusable, drawn by the grid, scrolls its rows.</summary>
		private class RowPanel : Panel
		{
			public RowPanel()
			{
				SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
					ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
				TabStop = true;
			}
		}

		public PropertyGrid()
		{
			foreach (string f in new string[] { "button", "checkbox", "list" })
				myFeels[f] = new PropertyFeel(f);

			myList.DropDownStyle = ComboBoxStyle.DropDownList;
			myRowHeight = Math.Max(18, myList.Height);
			myText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			myButton.Text = "...";
			myText.Visible = myList.Visible = myButton.Visible = false;
			myText.TextChanged += delegate { if (!myFilling) myTextChanged = true; };
			myText.Leave += delegate { if (!myFilling) CommitText(); };
			myText.KeyDown += TextKeyDown;
			myList.SelectedIndexChanged += ListChanged;
			myButton.Click += ButtonClick;

			myPanel.Dock = DockStyle.Fill;
			myPanel.AutoScroll = true;
			myPanel.BackColor = SystemColors.Window;
			myPanel.Controls.AddRange(new Control[] { myText, myList, myButton });
			myPanel.Paint += PanelPaint;
			myPanel.MouseDown += PanelMouseDown;
			myPanel.MouseMove += PanelMouseMove;
			myPanel.KeyDown += PanelKeyDown;
			myPanel.Scroll += delegate { myPanel.Invalidate(); };
			myPanel.Resize += delegate { PlaceEditor(false); };

			myComment.Dock = DockStyle.Bottom;
			myComment.Height = 60;
			myComment.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			myComment.Padding = new Padding(2);
			myToolbar.Dock = DockStyle.Top;
			myToolbar.GripStyle = ToolStripGripStyle.Hidden;
			Controls.AddRange(new Control[] { myPanel, myComment, myToolbar });
		}

		#region Settings
		public ToolStrip Toolbar { get { return myToolbar; } }

		public bool ToolbarVisibility
		{
			set { myToolbar.Visible = value; }
		}

		public bool CommentsVisibility
		{
			set { myComment.Visible = value; }
		}

		public int CommentsHeight
		{
			set { myComment.Height = value; }
		}

		public NavigationKeyModes NavigationKeyMode
		{
			set { myNavigationKeyMode = value; }
		}

		public ToolTipModes ToolTipMode
		{
			set { myToolTipMode = value; }
		}

		public DisplayModes DisplayMode
		{
			get { return myDisplayMode; }
			set { myDisplayMode = value; UpdateRows(); }
		}

		/// <summary>The feel registered under the name, null if there is none.</summary>
		public PropertyFeel GetRegisteredFeel(string _name)
		{
			PropertyFeel f;
			return myFeels.TryGetValue(_name, out f) ? f : null;
		}
		#endregion

		#region Building the rows
		public void BeginUpdate()
		{
			myUpdate++;
		}

		public void EndUpdate()
		{
			if (myUpdate > 0)
				myUpdate--;
			UpdateRows();
		}

		void ISupportInitialize.BeginInit()
		{
			BeginUpdate();
		}

		void ISupportInitialize.EndInit()
		{
			EndUpdate();
		}

		/// <summary>Removes all rows.</summary>
		public void Clear()
		{
			myRoots.Clear();
			mySelected = null;
			myTextChanged = false;
			PlaceEditor(true);
			UpdateRows();
		}

		public PropertyEnumerator AppendRootCategory(int _id, string _name)
		{
			RootCategory c = new RootCategory(this, _id, _name);
			myRoots.Add(c);
			UpdateRows();
			return c.myEnum;
		}

		public PropertyEnumerator AppendProperty(PropertyEnumerator _parent, int _id, string _label, object _target, string _member)
		{
			return AppendProperty(_parent, _id, _label, _target, _member, "");
		}

		/// <summary>
		/// Adds a row below _parent bound to the member _member of _target. Attributes given here or
		/// on the member set the display texts (PropertyValueDisplayedAsAttribute) and the feel
		/// (PropertyFeelAttribute).
		/// </summary>
		public PropertyEnumerator AppendProperty(PropertyEnumerator _parent, int _id, string _label, object _target,
			string _member, string _comment, params Attribute[] _attributes)
		{
			PropertyValue v = new PropertyValue();
			Property p = new Property(this, _id, _label, _comment, v);
			List<object> attributes = new List<object>();
			System.Reflection.MemberInfo m = v.AddTarget(_target, _member);
			if (m != null)
				attributes.AddRange(m.GetCustomAttributes(true));
			if (_attributes != null)
				attributes.AddRange(_attributes);
			foreach (object a in attributes)
			{
				if (a is PropertyValueDisplayedAsAttribute)
					v.myDisplayedAs = (PropertyValueDisplayedAsAttribute)a;
				if (a is PropertyFeelAttribute)
					p.Feel = GetRegisteredFeel(((PropertyFeelAttribute)a).myFeel);
			}
			p.myParent = _parent.Property;
			_parent.Property.myChildren.Add(p);
			UpdateRows();
			return p.myEnum;
		}

		/// <summary>Binds one more target object to the row; the row then edits all of them.</summary>
		public void AddTargetInstance(PropertyEnumerator _pe, object _target, string _member)
		{
			_pe.Property.Value.AddTarget(_target, _member);
			RefreshInPlaceCtrl();
		}

		/// <summary>The first row with the id, null if there is none.</summary>
		public PropertyEnumerator FindProperty(int _id)
		{
			Property p = Find(myRoots, _id);
			return p == null ? null : p.myEnum;
		}

		private static Property Find(List<Property> _list, int _id)
		{
			foreach (Property p in _list)
			{
				Property f = p.Id == _id ? p : Find(p.myChildren, _id);
				if (f != null)
					return f;
			}
			return null;
		}

		public void ShowProperty(PropertyEnumerator _pe, bool _show)
		{
			if (_pe == null)
				return;
			_pe.Property.myVisible = _show;
			UpdateRows();
		}

		/// <summary>A disabled row (or a row below a disabled one) cannot be edited.</summary>
		public void EnableProperty(PropertyEnumerator _pe, bool _enable)
		{
			if (_pe == null)
				return;
			_pe.Property.myEnabled = _enable;
			RefreshInPlaceCtrl();
		}

		public void ExpandProperty(PropertyEnumerator _pe, bool _expand)
		{
			if (_pe == null)
				return;
			_pe.Property.myExpanded = _expand;
			UpdateRows();
		}

		internal bool IsEnabled(Property _p)
		{
			return _p.myEnabled && (_p.myParent == null || IsEnabled(_p.myParent));
		}

		private bool Frozen { get { return myUpdate > 0 || myDisplayMode == DisplayModes.None; } }

		/// <summary>Collects the shown rows: visible ones, below expanded ones.</summary>
		private void UpdateRows()
		{
			if (Frozen)
				return;
			myRows.Clear();
			foreach (Property p in myRoots)
				AddRows(p);
			myPanel.AutoScrollMinSize = new Size(0, myRows.Count * myRowHeight);
			PlaceEditor(true);
			UpdateComment();
			myPanel.Invalidate();
		}

		private void AddRows(Property _p)
		{
			if (!_p.myVisible)
				return;
			myRows.Add(_p);
			if (_p.myExpanded)
				foreach (Property c in _p.myChildren)
					AddRows(c);
		}

		internal void RowChanged(Property _p)
		{
			RefreshInPlaceCtrl();
		}

		/// <summary>Shows the current values again, also in the editor of the selected row.</summary>
		public void RefreshInPlaceCtrl()
		{
			if (Frozen)
				return;
			PlaceEditor(true);
			UpdateComment();
			myPanel.Invalidate();
		}
		#endregion

		#region Selection and geometry
		public PropertyEnumerator SelectedPropertyEnumerator
		{
			get { return mySelected == null ? null : mySelected.myEnum; }
		}

		/// <summary>The row at the top of the scrolled area, null if there is none.</summary>
		public PropertyEnumerator FirstDisplayedProperty
		{
			get
			{
				int i = -myPanel.AutoScrollPosition.Y / myRowHeight;
				return i < myRows.Count ? myRows[i].myEnum : null;
			}
		}

		public void SelectAndFocusProperty(PropertyEnumerator _pe, bool _focus)
		{
			if (_pe != null)
				Select(_pe.Property, _focus);
		}

		/// <summary>The row under a point in client coordinates, and its bounds.</summary>
		public PropertyEnumerator PropertyItemFromPoint(Point _pt, out Rectangle _rect)
		{
			_rect = Rectangle.Empty;
			Point p = new Point(_pt.X - myPanel.Left, _pt.Y - myPanel.Top);
			int i = RowAt(p.Y);
			if (i < 0 || p.X < 0 || p.X >= myPanel.ClientSize.Width)
				return null;
			_rect = RowRect(i);
			_rect.Offset(myPanel.Left, myPanel.Top);
			return myRows[i].myEnum;
		}

		private int RowAt(int _y)
		{
			if (_y < 0 || _y >= myPanel.ClientSize.Height)
				return -1;
			int i = (_y - myPanel.AutoScrollPosition.Y) / myRowHeight;
			return i < myRows.Count ? i : -1;
		}

		private Rectangle RowRect(int _i)
		{
			return new Rectangle(0, _i * myRowHeight + myPanel.AutoScrollPosition.Y, myPanel.ClientSize.Width, myRowHeight);
		}

		private int Split { get { return myPanel.ClientSize.Width * 2 / 5; } }

		private Rectangle ValueRect(int _i)
		{
			Rectangle r = RowRect(_i);
			return new Rectangle(Split + 1, r.Y, Math.Max(0, r.Width - Split - 1), r.Height - 1);
		}

		private bool Holds(Property _p)
		{
			while (_p.myParent != null)
				_p = _p.myParent;
			return myRoots.Contains(_p);
		}

		private void Select(Property _p, bool _focus)
		{
			CommitText();
			// The change handlers may have rebuilt the rows.
			if (!Holds(_p))
				return;
			mySelected = _p;
			int i = myRows.IndexOf(_p);
			if (i >= 0)
			{
				int top = -myPanel.AutoScrollPosition.Y;
				if (i * myRowHeight < top)
					top = i * myRowHeight;
				else
				if ((i + 1) * myRowHeight > top + myPanel.ClientSize.Height)
					top = (i + 1) * myRowHeight - myPanel.ClientSize.Height;
				myPanel.AutoScrollPosition = new Point(0, top);
			}
			RefreshInPlaceCtrl();
			if (_focus)
			{
				if (myList.Visible)
					myList.Focus();
				else
				if (myText.Visible)
					myText.Focus();
				else
					myPanel.Focus();
			}
		}

		/// <summary>Moves the selection to the next shown property in the direction of _step.</summary>
		private bool MoveSelection(int _step)
		{
			for (int i = myRows.IndexOf(mySelected) + _step; i >= 0 && i < myRows.Count; i += _step)
			{
				if (!(myRows[i] is RootCategory))
				{
					Select(myRows[i], true);
					return true;
				}
			}
			return false;
		}

		private void UpdateComment()
		{
			myComment.Text = mySelected == null ? "" : mySelected.myText + "\r\n" + mySelected.Comment;
		}
		#endregion

		#region In-place editing
		private string FeelOf(Property _p)
		{
			if (_p is RootCategory)
				return null;
			return _p.Feel == null ? "text" : _p.Feel.myName;
		}

		/// <summary>Shows the editor of the selected row's feel over its value; _fill also loads the value.</summary>
		private void PlaceEditor(bool _fill)
		{
			Property p = mySelected;
			int i = p == null ? -1 : myRows.IndexOf(p);
			string feel = i < 0 ? null : FeelOf(p);
			bool list = feel == "list";
			bool button = feel == "button";
			bool text = button || (feel != null && feel != "list" && feel != "checkbox");
			myFilling = true;
			try
			{
				if (i >= 0)
				{
					bool enabled = IsEnabled(p) && p.Value.CanWrite;
					Rectangle r = ValueRect(i);
					if (_fill && list)
					{
						myList.Items.Clear();
						myList.Items.AddRange(p.Value.Choices());
						object v = p.Value.GetValue();
						int idx = p.Value.HasMultipleValues || v == null ? -1 : p.Value.ToIndex(v);
						myList.SelectedIndex = idx < myList.Items.Count ? idx : -1;
					}
					if (_fill && text)
					{
						myText.Text = p.Value.Text;
						myText.ReadOnly = button || !enabled;
						myText.ForeColor = p.ForeColor;
						myTextChanged = false;
					}
					myList.Enabled = enabled;
					myButton.Enabled = IsEnabled(p);
					myList.Bounds = r;
					myButton.Bounds = new Rectangle(r.Right - myRowHeight, r.Y, myRowHeight, r.Height);
					myText.Bounds = new Rectangle(r.X + 2, r.Y + (r.Height - myText.Height) / 2,
						Math.Max(0, r.Width - 2 - (button ? myRowHeight : 0)), myText.Height);
				}
				myList.Visible = list;
				myButton.Visible = button;
				myText.Visible = text;
			}
			finally
			{
				myFilling = false;
			}
		}

		/// <summary>
		/// Validates a new value of the row (conversion result, then the row's validator), reports the
		/// result, and writes and reports a valid value.
		/// </summary>
		private void Commit(Property _p, object _value, PropertyValue.ValueValidationResult _result)
		{
			if (_result == PropertyValue.ValueValidationResult.Validated && _p.Value.Validator != null &&
				!_p.Value.Validator.Check(_value, true))
				_result = PropertyValue.ValueValidationResult.ValueIsNotValid;
			OnValueValidation(new ValueValidationEventArgs(_p.myEnum, _result));
			if (_result == PropertyValue.ValueValidationResult.Validated)
			{
				_p.Value.SetValue(_value);
				OnPropertyChanged(new PropertyChangedEventArgs(_p.myEnum));
			}
			RefreshInPlaceCtrl();
		}

		private void CommitText()
		{
			if (!myTextChanged || mySelected == null)
				return;
			myTextChanged = false;
			object v;
			PropertyValue.ValueValidationResult r = mySelected.Value.Parse(myText.Text, out v);
			Commit(mySelected, v, r);
		}

		private void ToggleCheckbox(Property _p)
		{
			if (!IsEnabled(_p) || !_p.Value.CanWrite)
				return;
			object v = _p.Value.GetValue();
			bool b = !_p.Value.HasMultipleValues && v is bool && (bool)v;
			Commit(_p, !b, PropertyValue.ValueValidationResult.Validated);
		}

		private void ToggleExpand(Property _p)
		{
			_p.myExpanded = !_p.myExpanded;
			UpdateRows();
			OnPropertyExpanded(new PropertyExpandedEventArgs(_p.myEnum, _p.myExpanded));
		}

		private void TextKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				CommitText();
				e.SuppressKeyPress = true;
			}
		}

		private void ListChanged(object sender, EventArgs e)
		{
			if (myFilling || mySelected == null)
				return;
			int i = myList.SelectedIndex;
			Commit(mySelected, i < 0 ? null : mySelected.Value.FromIndex(i),
				i < 0 ? PropertyValue.ValueValidationResult.InvalidListValue : PropertyValue.ValueValidationResult.Validated);
		}

		private void ButtonClick(object sender, EventArgs e)
		{
			Property p = mySelected;
			if (p == null)
				return;
			PropertyButtonClickedEventArgs a = new PropertyButtonClickedEventArgs(p.myEnum);
			OnPropertyButtonClicked(a);
			if (a.PropertyChanged)
				OnPropertyChanged(new PropertyChangedEventArgs(p.myEnum));
			RefreshInPlaceCtrl();
		}
		#endregion

		#region Mouse, keys, drawing
		private void PanelMouseDown(object sender, MouseEventArgs e)
		{
			int i = RowAt(e.Y);
			if (i < 0 || e.Button != MouseButtons.Left)
				return;
			Property p = myRows[i];
			Select(p, true);
			if (!Holds(p))
				return;
			if (p is RootCategory)
			{
				if (e.X < 16 || e.Clicks > 1)
					ToggleExpand(p);
			}
			else
			if (FeelOf(p) == "checkbox" && e.X > Split)
				ToggleCheckbox(p);
		}

		private void PanelMouseMove(object sender, MouseEventArgs e)
		{
			int i = RowAt(e.Y);
			string t = myToolTipMode == ToolTipModes.ToolTipsOnLabels && i >= 0 && e.X < Split ? myRows[i].myText : "";
			if (t != myToolTipText)
			{
				myToolTipText = t;
				myToolTip.SetToolTip(myPanel, t);
			}
		}

		private void PanelKeyDown(object sender, KeyEventArgs e)
		{
			Property p = mySelected;
			if (p == null)
				return;
			if (FeelOf(p) == "checkbox" && e.KeyCode == Keys.Space)
			{
				ToggleCheckbox(p);
				e.Handled = true;
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if ((keyData & Keys.KeyCode) == Keys.Tab && (keyData & (Keys.Control | Keys.Alt)) == 0 &&
				myNavigationKeyMode == NavigationKeyModes.TabKey && MoveSelection((keyData & Keys.Shift) != 0 ? -1 : 1))
				return true;
			return base.ProcessDialogKey(keyData);
		}

		private void PanelPaint(object sender, PaintEventArgs e)
		{
			if (Frozen)
				return;
			Graphics g = e.Graphics;
			int split = Split;
			using (Font bold = new Font(Font, FontStyle.Bold))
			{
				for (int i = 0; i < myRows.Count; i++)
				{
					Rectangle r = RowRect(i);
					if (!r.IntersectsWith(e.ClipRectangle))
						continue;
					Property p = myRows[i];
					Color c = IsEnabled(p) ? p.ForeColor : SystemColors.GrayText;
					int level = 0;
					for (Property q = p.myParent; q != null; q = q.myParent)
						level++;
					if (p is RootCategory)
					{
						g.FillRectangle(SystemBrushes.Control, r);
						Rectangle box = new Rectangle(r.X + 4, r.Y + (r.Height - 9) / 2, 8, 8);
						g.FillRectangle(SystemBrushes.Window, box);
						g.DrawRectangle(SystemPens.ControlDark, box);
						g.DrawLine(SystemPens.ControlText, box.X + 2, box.Y + 4, box.Right - 2, box.Y + 4);
						if (!p.myExpanded)
							g.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
						if (p == mySelected)
							g.FillRectangle(SystemBrushes.Highlight, r.X + 16, r.Y, r.Width - 16, r.Height);
						TextRenderer.DrawText(g, p.myText, bold, new Rectangle(r.X + 18, r.Y, r.Width - 18, r.Height),
							p == mySelected ? SystemColors.HighlightText : c, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
						continue;
					}
					Rectangle label = new Rectangle(r.X + 16 * level, r.Y, Math.Max(0, split - 16 * level), r.Height);
					g.FillRectangle(SystemBrushes.Control, r.X, r.Y, 16, r.Height);
					if (p == mySelected)
						g.FillRectangle(SystemBrushes.Highlight, label);
					TextRenderer.DrawText(g, p.myText, Font, label, p == mySelected ? SystemColors.HighlightText : c,
						TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
					(p.Look ?? myTextLook).Draw(g, new Rectangle(split + 3, r.Y, Math.Max(0, r.Width - split - 3), r.Height), p, c);
					g.DrawLine(SystemPens.Control, split, r.Y, split, r.Bottom);
					g.DrawLine(SystemPens.Control, 16, r.Bottom - 1, r.Right, r.Bottom - 1);
				}
			}
		}
		#endregion

		#region Events
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, e);
		}

		protected virtual void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
		{
			if (PropertyButtonClicked != null)
				PropertyButtonClicked(this, e);
		}

		protected virtual void OnPropertyExpanded(PropertyExpandedEventArgs e)
		{
			if (PropertyExpanded != null)
				PropertyExpanded(this, e);
		}

		protected virtual void OnValueValidation(ValueValidationEventArgs e)
		{
		}
		#endregion
	}
}
