/*
 * Models a configuration object as a meta object with a format type, initial, minimum and maximum
 * values, a GA string, steps and a list, loaded from one split line of an export. Loading writes
 * the fields directly, while assigning FormatType through its property resets Init, Min and Max to
 * that format's defaults. Search, the selection filter, ToString, the list-view row and the
 * tooltip all read the caption, GA and format. Two subclasses, one with DataType 11002 and one
 * with 11001, each build a property grid for an instance. The 11002 class also loads four flags, a
 * remanent flag and a UID from later columns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data {
	public class CHsCobject: CMetaObject {
		private COFormatType _FormatType;
		/// <summary>
		/// Starts as a boxed int 0. After loading it holds the column text as a string.
		/// </summary>
		public object _Init = (object)0;
		public string _GA = string.Empty;
		private object _Min = (object)0;
		private object _Max = (object)1;
		private string _Steps = string.Empty;
		private string _List = string.Empty;

		/// <summary>
		/// Translated once when the class is first used. Entry n is the display name for format
		/// value n, and the tooltip looks names up by that integer.
		/// </summary>
		private static string[] _FormatString = new string[]{
			CTranslate.Lng.Translate("#cobject.format_0"),
			CTranslate.Lng.Translate("#cobject.format_1"),
			CTranslate.Lng.Translate("#cobject.format_2"),
			CTranslate.Lng.Translate("#cobject.format_3"),
			CTranslate.Lng.Translate("#cobject.format_4"),
			CTranslate.Lng.Translate("#cobject.format_5"),
			CTranslate.Lng.Translate("#cobject.format_6"),
			CTranslate.Lng.Translate("#cobject.format_7"),
			CTranslate.Lng.Translate("#cobject.format_8"),
			CTranslate.Lng.Translate("#cobject.format_9"),
			CTranslate.Lng.Translate("#cobject.format_10"),
			CTranslate.Lng.Translate("#cobject.format_11"),
			CTranslate.Lng.Translate("#cobject.format_12"),
			CTranslate.Lng.Translate("#cobject.format_13"),
			CTranslate.Lng.Translate("#cobject.format_14"),
			CTranslate.Lng.Translate("#cobject.format_15"),
			CTranslate.Lng.Translate("#cobject.format_16"),
			CTranslate.Lng.Translate("#cobject.format_17"),
		};
		/// <summary>
		/// Returns the shared array itself, so a change made by a caller shows everywhere.
		/// </summary>
		public static string[] GetFormatString() {
			return _FormatString;
		}

		public object Min {
			get { return _Min; }
			set { _Min = value; }
		}

		public object Max {
			get { return _Max; }
			set { _Max = value; }
		}

		public object Init {
			get { return _Init; }
			set { _Init = value; }
		}

		public string GA {
			get { return _GA; }
			set { _GA = value; }
		}

		public string Steps {
			get {return _Steps;}
			set {_Steps = value;}
		}

		public string List {
			get {return _List;}
			set {_List = value;}
		}

		public COFormatType FormatType {
			get { return _FormatType; }
			// Any assignment, even to the current format, overwrites Init, Min and Max. Set the
			// format first and the limits after.
			set {
				_FormatType = value;
				InitMinMax();
			}
		}
		/// <summary>
		/// co14Byte gets an empty initial string and null limits. Every other format, co1Bit
		/// included, gets boxed ints 0, 0 and 1.
		/// </summary>
		private void InitMinMax() {
			switch(_FormatType) {
				case COFormatType.co1Bit:
					_Init = int.Parse("0");
					_Min = int.Parse("0");
					_Max = int.Parse("1");
					break;

				case COFormatType.co14Byte:
					_Init = string.Empty;
					_Min = null;
					_Max = null;
					break;

				default:
					_Init = int.Parse("0");
					_Min = int.Parse("0");
					_Max = int.Parse("1");
					break;
			}
		}

		/// <summary>
		/// Column layout: 0 is the item type, 1 the ID, 2 the path, 3 the format number, 4 to 6
		/// init, min and max, and 14 the GA. A line needs at least 7 columns or the indexing
		/// throws. Because InitMinMax is not called, the loaded Init, Min and Max stay as the
		/// strings read.
		/// </summary>
		public override void LoadFromLine(string[] _line) {
			_ItemType = parseInt(_line[0]);
			_ID = parseInt(_line[1]);
			_PID = 0;
			_GID = 0;
			SetFullPath(_line[2]);
			// GA is only taken from lines with 15 or more columns; otherwise it keeps its current
			// value.
			if( _line.Length>=15 ) _GA = _line[14];
			int _format = parseInt(_line[3]);
			// A number that is not a declared enum value, such as "99" when no member has that
			// value, falls back to co1Bit instead of being cast.
			if( Enum.IsDefined(typeof(COFormatType), _format)) {
				_FormatType = (COFormatType)_format;
			} else {
				_FormatType = COFormatType.co1Bit;
			}
			_Init = _line[4];
			_Min = _line[5];
			_Max = _line[6];
		}

		public override void AddChild(CMetaObject _obj) {
			base.AddChild(_obj);
		}

		/// <summary>
		/// Null or empty text matches every object. Otherwise the match is a case-insensitive
		/// substring test over the path, caption and GA; for example "1/2" matches a GA of "1/2/3".
		/// </summary>
		public override bool Search(string _text) {
			if(_text != null && _text.Length > 0) {
				string _str = _text.ToLower();
				string _tmp = FullPath + "\r\n" + Caption + "\r\n" + _GA;
				return _tmp.ToLower().IndexOf(_str) > -1;
			}
			return true;
		}

		public override void ShowInGrid(System.Windows.Forms.PropertyGrid _grid) {
			_grid.SelectedObject = this;
		}

		/// <summary>
		/// For example, caption "Light" with GA "1/2/3" gives "Light (1/2/3)". An empty GA gives
		/// only the caption.
		/// </summary>
		public override string ToString() {
			if(_GA.Length > 0) {
				return Caption + " (" + _GA + ")";
			}
			return Caption;
		}

		public override ListViewItem CreateListViewItem() {
			ListViewItem _item = base.CreateListViewItem();
			// Adds the GA as one extra column after the base item's columns.
			_item.SubItems.Add(GA);
			return _item;
		}

		/// <summary>
		/// "isNum" is tested before "isAlpha", so a filter containing both uses the numeric rule. A
		/// null filter, an empty filter, or one with neither word accepts every object.
		/// </summary>
		public override bool SelectionFilter(string _filter) {
			if(_filter != null && _filter.Length > 0) {
				if(_filter.Contains("isNum")) {
					switch(FormatType) {
						case COFormatType.co14Byte:
						case COFormatType.coTime:
						case COFormatType.coDate:
						case COFormatType.coDali:
						case COFormatType.coSammel:
							return false;
						default:
							return true;
					}
				} else if(_filter.Contains("isAlpha")) {
					// Only the 14-byte format counts as alphanumeric.
					if(FormatType == COFormatType.co14Byte) {
						return true;
					} else {
						return false;
					}
				}
			}
			return true;
		}

		public override string GetToolTipText() {
			// The translated template receives the caption, the GA and the display name of the
			// format.
			string _info = string.Format(CTranslate.Lng.Translate("#tooltips.co"),
				this.Caption,
				this.GA,
				_FormatString[(int)this.FormatType]
				);
			return _info;
		}
	}

	public class CHsCobjectEIB: CHsCobject {
		public const int DataType = 11002;

		private bool _SbC;
		private bool _Scan;
		private bool _Read;
		private bool _Write;
		private bool _Rem;
		private int _UID;

		/// <summary>
		/// Does nothing when no grid is given. Otherwise it rebuilds the grid in three categories:
		/// main, with caption, remanent and GA; format, with format list, init, min and max; and
		/// the four flags. The property names passed as strings must stay in step with the property
		/// declarations.
		/// </summary>
		public static void CreateGrid(CHsCobjectEIB _obj, ui.grid.CMyGrid _grid, ImageList _il) {
			if(_grid == null) return;
			_grid.Clear();
			_grid.ClearGrid();

			PropertyEnumerator _rootEnum = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
			PropertyEnumerator _prop;
			_prop = _grid.AppendProperty(_rootEnum, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
			_grid.InitField(_prop, false);

			_grid.InitCheckbox(_grid.AppendProperty(_rootEnum, 11, CTranslate.Lng.Translate("#cobject.remanent"), _obj, "Remanent", CTranslate.Help.Translate("#cobject.remanent"), new PropertyValueDisplayedAsAttribute("","")), false);
			_prop = _grid.AppendProperty(_rootEnum, 12, CTranslate.Lng.Translate("#cobject.ga"), _obj, "GA", CTranslate.Help.Translate("#cobject.ga"));
			_grid.InitField(_prop, false);

			PropertyEnumerator _formatEnum = _grid.AppendRootCategory(2, CTranslate.Lng.Translate("#cobject.catFormat"));
			// The list shows the translated format names in place of the raw enum values.
			_prop = _grid.AppendProperty(_formatEnum, 21, CTranslate.Lng.Translate("#cobject.format"), _obj, "FormatType", CTranslate.Help.Translate("#cobject.format"), new PropertyValueDisplayedAsAttribute(CHsCobjectEIB.GetFormatString()));
			_grid.InitList(_prop, false);
			_prop = _grid.AppendProperty(_formatEnum, 22, CTranslate.Lng.Translate("#cobject.init"), _obj, "Init", CTranslate.Help.Translate("#cobject.init"));
			_grid.InitField(_prop, false);
			_prop = _grid.AppendProperty(_formatEnum, 23, CTranslate.Lng.Translate("#cobject.min"), _obj, "Min", CTranslate.Help.Translate("#cobject.min"));
			_grid.InitField(_prop, false);
			_prop = _grid.AppendProperty(_formatEnum, 24, CTranslate.Lng.Translate("#cobject.max"), _obj, "Max", CTranslate.Help.Translate("#cobject.max"));
			_grid.InitField(_prop, false);

			PropertyEnumerator _flagEnum = _grid.AppendRootCategory(3, CTranslate.Lng.Translate("#cobject.flags"));
			_grid.InitCheckbox(_grid.AppendProperty(_flagEnum, 31, CTranslate.Lng.Translate("#cobject.sbc"), _obj, "SendbyChange", CTranslate.Help.Translate("#cobject.sbc"), new PropertyValueDisplayedAsAttribute("","")), false);
			_grid.InitCheckbox(_grid.AppendProperty(_flagEnum, 32, CTranslate.Lng.Translate("#cobject.scan"), _obj, "Scan", CTranslate.Help.Translate("#cobject.scan"), new PropertyValueDisplayedAsAttribute("","")), false);
			_grid.InitCheckbox(_grid.AppendProperty(_flagEnum, 33, CTranslate.Lng.Translate("#cobject.read"), _obj, "ReadFlag", CTranslate.Help.Translate("#cobject.read"), new PropertyValueDisplayedAsAttribute("","")), false);
			_grid.InitCheckbox(_grid.AppendProperty(_flagEnum, 34, CTranslate.Lng.Translate("#cobject.write"), _obj, "WriteFlag", CTranslate.Help.Translate("#cobject.write"), new PropertyValueDisplayedAsAttribute("","")), false);
		}

		public bool SendbyChange {
			get { return _SbC; }
			set { _SbC = value; }
		}

		public bool Scan {
			get { return _Scan; }
			set { _Scan = value; }
		}

		public bool ReadFlag {
			get { return _Read; }
			set { _Read = value; }
		}

		public bool WriteFlag {
			get { return _Write; }
			set { _Write = value; }
		}

		public bool Remanent {
			get { return _Rem; }
			set { _Rem = value; }
		}

		/// <summary>
		/// Read-only; it is only set by loading from a line.
		/// </summary>
		public int UID {
			get { return _UID; }
		}

		/// <summary>
		/// Columns 15 to 18 give scan, send-by-change, read and write when there are at least 19
		/// columns. Columns 20 and 21 give remanent and UID when there are at least 22; column 19
		/// is not read. On shorter lines those fields keep their current values, which are false
		/// and 0 on a new object.
		/// </summary>
		public override void LoadFromLine(string[] _line) {
			base.LoadFromLine (_line);
			if( _line.Length >= 19 ) {
				_Scan = parseBool(_line[15]);
				_SbC = parseBool(_line[16]);
				_Read = parseBool(_line[17]);
				_Write = parseBool(_line[18]);
			}
			if( _line.Length >= 22 ) {
				_Rem = parseBool(_line[20]);
				_UID = parseInt(_line[21]);
			}
		}
	}

	public class CHsCobjectInternal: CHsCobject {
		public const int DataType = 11001;

		/// <summary>
		/// Unlike the 11002 grid, this one has no null check, calls only ClearGrid, and shows no
		/// remanent flag and no flags category.
		/// </summary>
		public static void CreateGrid(CHsCobjectInternal _obj, ui.grid.CMyGrid _grid) {
			_grid.ClearGrid();
			PropertyEnumerator _rootEnum = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
			PropertyEnumerator _prop;
			_prop = _grid.AppendProperty(_rootEnum, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
			_grid.InitField(_prop);
			_prop = _grid.AppendProperty(_rootEnum, 12, CTranslate.Lng.Translate("#cobject.ga"), _obj, "GA", CTranslate.Help.Translate("#cobject.ga"));
			_grid.InitField(_prop);

			PropertyEnumerator _formatEnum = _grid.AppendRootCategory(2, CTranslate.Lng.Translate("#cobject.catFormat"));
			_prop = _grid.AppendProperty(_formatEnum, 21, CTranslate.Lng.Translate("#cobject.format"), _obj, "FormatType", CTranslate.Help.Translate("#cobject.format"), new PropertyValueDisplayedAsAttribute(CHsCobjectInternal.GetFormatString()));
			_grid.InitList(_prop);
			_prop = _grid.AppendProperty(_formatEnum, 22, CTranslate.Lng.Translate("#cobject.init"), _obj, "Init", CTranslate.Help.Translate("#cobject.init"));
			_grid.InitField(_prop);
			_prop = _grid.AppendProperty(_formatEnum, 23, CTranslate.Lng.Translate("#cobject.min"), _obj, "Min", CTranslate.Help.Translate("#cobject.min"));
			_grid.InitField(_prop);
			_prop = _grid.AppendProperty(_formatEnum, 24, CTranslate.Lng.Translate("#cobject.max"), _obj, "Max", CTranslate.Help.Translate("#cobject.max"));
			_grid.InitField(_prop);

		}
	}
}
