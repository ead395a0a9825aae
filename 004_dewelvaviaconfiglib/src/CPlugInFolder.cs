using System;
using System.Collections.Generic;
using System.Xml;

namespace de.welvavia.config_lib {

	/// <summary>
	/// Tree folders of packages, read from folder.xml:
	/// &lt;folders&gt;&lt;folder key path folder_icon entry_icon/&gt;&lt;/folders&gt;.
	/// A package names its key; the path (a text or a "#" language key, sub folders split by "\")
	/// is the folder it is shown in, the icons are those of the folder and of its entries.
	/// </summary>
	public class CPlugInFolder {

		#region MEMBER
		private static CPlugInFolder _Devices = null;

		private Dictionary<string, string> _Paths       = new Dictionary<string, string>();
		private Dictionary<string, string> _FolderIcons = new Dictionary<string, string>();
		private Dictionary<string, string> _EntryIcons  = new Dictionary<string, string>();
		#endregion

		#region PROPERTIES
		public static CPlugInFolder Devices {
			get {
				if(_Devices == null) _Devices = new CPlugInFolder();
				return _Devices;
			}
		}
		#endregion

		#region MEMBER FUNCTIONS
		/// <summary>
		/// Adds the folders of the file; read errors are logged.
		/// </summary>
		public void Load(string _file) {
			try {
				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(_file);
				foreach(XmlElement node in xDoc.SelectNodes("folders/folder")) {
					string key = node.GetAttribute("key");
					_Paths[key] = node.GetAttribute("path");
					_FolderIcons[key] = node.GetAttribute("folder_icon");
					_EntryIcons[key] = node.GetAttribute("entry_icon");
				}
			} catch(Exception _ex) {
				CLog.Error.Log(_ex);
			}
		}

		/// <summary>
		/// Translated folder path of the key; an unknown key gives an empty path (the root).
		/// </summary>
		public string GetPath(string _key) {
			return CTranslate.Lng.Translate(get(_Paths, _key, string.Empty));
		}

		public string GetFolderIcon(string _key, string _default) {
			return get(_FolderIcons, _key, _default);
		}

		public string GetEntryIcon(string _key, string _default) {
			return get(_EntryIcons, _key, _default);
		}

		private static string get(Dictionary<string, string> _dict, string _key, string _default) {
			string value;
			if(_key != null && _dict.TryGetValue(_key, out value) && value.Length > 0) return value;
			return _default;
		}
		#endregion
	}
}
