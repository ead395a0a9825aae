using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace de.welvavia.config_lib {

	/// <summary>
	/// Text tables in two instances: Lng for the user interface and Help for the short help.
	/// Each Open adds the texts of one file (&lt;text key default&gt;&lt;lang id value/&gt;&lt;/text&gt;)
	/// in the language of LanguageCode, falling back to the default text.
	/// </summary>
	public class CTranslate {

		#region MEMBER
		private static CTranslate _Lng  = null;
		private static CTranslate _Help = null;

		private string _LanguageCode = null;
		private Dictionary<string, string> _Texts = new Dictionary<string, string>();
		#endregion

		#region PROPERTIES
		public static CTranslate Lng {
			get {
				if(_Lng == null) _Lng = new CTranslate();
				return _Lng;
			}
		}
		public static CTranslate Help {
			get {
				if(_Help == null) _Help = new CTranslate();
				return _Help;
			}
		}

		/// <summary>
		/// Setting the language discards all texts read so far, so it must be set before Open.
		/// </summary>
		public string LanguageCode {
			set {
				_LanguageCode = value;
				_Texts = new Dictionary<string, string>();
			}
		}
		#endregion

		#region MEMBER FUNCTIONS
		/// <summary>
		/// Adds the texts of a file; a key read again replaces the earlier text. Read errors are
		/// logged and keep what was read before.
		/// </summary>
		public void Open(string _file) {
			try {
				using(XmlReader xml = XmlReader.Create(_file)) {
					xml.MoveToContent();
					if(xml.IsEmptyElement) return;
					while(xml.Read()) {
						if(xml.NodeType != XmlNodeType.Element || xml.Name != "text") continue;
						string key = xml.GetAttribute("key");
						string text = xml.GetAttribute("default");
						if(!xml.IsEmptyElement) {
							while(xml.Read()) {
								if(xml.NodeType == XmlNodeType.EndElement && xml.Name == "text") break;
								if(xml.NodeType == XmlNodeType.Element && xml.Name == "lang" && xml.GetAttribute("id") == _LanguageCode)
									text = xml.GetAttribute("value");
							}
						}
						_Texts[key] = text;
					}
				}
			} catch(Exception _ex) {
				CLog.Error.Log(_ex);
			}
		}

		/// <summary>
		/// Only keys starting with "#" are looked up; other texts, null and unknown keys come back
		/// unchanged.
		/// </summary>
		public string Translate(string _key) {
			string text;
			if(_key != null && _key.StartsWith("#") && _Texts.TryGetValue(_key, out text)) return text;
			return _key;
		}

		/// <summary>
		/// Gives the form, its controls, tool strip items and list view columns the text stored
		/// under "#prefix.Name"; anything without such a text keeps its own.
		/// </summary>
		public void TranslateForm(Form _form, string _prefix) {
			translateControl(_form, _prefix);
		}

		/// <summary>
		/// Gives each item, sub items included, the text stored under "#prefix.Name".
		/// </summary>
		public void TranslatePopup(ToolStripItemCollection _items, string _prefix) {
			foreach(ToolStripItem item in _items) {
				item.Text = translateName(item.Name, _prefix, item.Text);
				if(item is ToolStripDropDownItem) TranslatePopup((item as ToolStripDropDownItem).DropDownItems, _prefix);
			}
		}

		private void translateControl(Control _ctrl, string _prefix) {
			_ctrl.Text = translateName(_ctrl.Name, _prefix, _ctrl.Text);
			if(_ctrl is ToolStrip) TranslatePopup((_ctrl as ToolStrip).Items, _prefix);
			if(_ctrl is ListView) {
				// The designer names no column; its text is the field name (e.g. colMsgText).
				foreach(ColumnHeader col in (_ctrl as ListView).Columns)
					col.Text = translateName(string.IsNullOrEmpty(col.Name) ? col.Text : col.Name, _prefix, col.Text);
			}
			foreach(Control c in _ctrl.Controls) translateControl(c, _prefix);
		}

		private string translateName(string _name, string _prefix, string _text) {
			string text;
			if(!string.IsNullOrEmpty(_name) && _Texts.TryGetValue("#" + _prefix + "." + _name, out text)) return text;
			return _text;
		}
		#endregion
	}
}
