using System.Collections.Generic;

namespace de.welvavia.config_framework {

	/// <summary>
	/// How the editor's grid shows a field: an edit field (text), a button that opens a selection
	/// (button, link), a disabled button (view), a list of Extended (list), a checkbox, or the start
	/// of a group (CGridFieldGroup).
	/// </summary>
	public enum GridLineType : int {
		text       = 0,
		button     = 1,
		view       = 2,
		list       = 3,
		link       = 4,
		checkbox   = 5,
		groupbegin = 6
	}

	/// <summary>
	/// Tells the grid line of a field that the field's Visible or Enabled changed.
	/// </summary>
	public delegate void ChangeState(CGridFieldBase _sender, object _gridLine);

	/// <summary>
	/// The fields a plug-in shows in the editor's grid: a title, the help topic, and the fields in
	/// their order. ReadOnly disables all of them.
	/// </summary>
	public class CGridFields {

		public string Title     = string.Empty;
		public string HelpTopic = string.Empty;
		public bool ReadOnly    = false;

		private List<CGridFieldBase> _Fields = new List<CGridFieldBase>();

		public List<CGridFieldBase> Fields {
			get { return _Fields; }
		}
	}

	/// <summary>
	/// One field of the grid: the property Member of Object, shown under Text with the help Comment.
	/// ID is the id of its grid line. While the grid shows the field, GridLine is that line, and a
	/// change of Visible or Enabled is passed on through OnChangeState.
	/// </summary>
	public class CGridFieldBase {

		#region MEMBER
		public GridLineType LineType = GridLineType.text;
		public int ID            = 0;
		public string Text       = string.Empty;
		public object Object     = null;
		public string Member     = string.Empty;
		public string Comment    = string.Empty;
		/// <summary>
		/// The entries of a list field.
		/// </summary>
		public object[] Extended = null;
		public object GridLine   = null;
		public event ChangeState OnChangeState;

		private bool _Visible = true;
		private bool _Enabled = true;
		#endregion

		public CGridFieldBase(GridLineType _type, int _id, string _text, object _obj, string _member, string _comment) {
			LineType = _type;
			ID = _id;
			Text = _text;
			Object = _obj;
			Member = _member;
			Comment = _comment;
		}

		#region PROPERTIES
		public bool Visible {
			get { return _Visible; }
			set {
				_Visible = value;
				if(OnChangeState != null) OnChangeState(this, GridLine);
			}
		}
		public bool Enabled {
			get { return _Enabled; }
			set {
				_Enabled = value;
				if(OnChangeState != null) OnChangeState(this, GridLine);
			}
		}
		#endregion

		#region MEMBER FUNCTIONS
		/// <summary>
		/// Lets go of the grid line, when the grid is cleared.
		/// </summary>
		public void Clear() {
			GridLine = null;
			OnChangeState = null;
		}
		#endregion
	}

	/// <summary>
	/// A group of fields, shown as a category of the grid that is open or closed (Open follows the
	/// user).
	/// </summary>
	public class CGridFieldGroup : CGridFieldBase {

		public bool Open = true;
		private List<CGridFieldBase> _Items = new List<CGridFieldBase>();

		public CGridFieldGroup(int _id, string _text)
			: base(GridLineType.groupbegin, _id, _text, null, string.Empty, string.Empty) {
		}

		public int Count {
			get { return _Items.Count; }
		}

		public CGridFieldBase GetItem(int _idx) {
			if(_idx < 0 || _idx >= _Items.Count) return null;
			return _Items[_idx];
		}
	}
}
