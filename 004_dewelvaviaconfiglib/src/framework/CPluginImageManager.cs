using System;
using System.Collections.Generic;
using System.IO;
using de.welvavia.config_lib;

namespace de.welvavia.config_framework {

	/// <summary>
	/// The images of one plug-in, read from its preview folder: each sub folder is a category, each
	/// PNG in it the preview of the image "name.xaml". The shown name is the text
	/// "#prev.category.name" of the plug-in's language file (else the key itself).
	/// </summary>
	public class CPluginImageManager {

		#region MEMBER
		private Dictionary<string, List<CPluginImageItem>> _Categories = new Dictionary<string, List<CPluginImageItem>>();
		#endregion

		/// <summary>
		/// A missing folder gives a manager without images.
		/// </summary>
		public CPluginImageManager(string _internalID, string _path) {
			if(!Directory.Exists(_path)) return;
			foreach(string dir in Directory.GetDirectories(_path)) {
				try {
					string cat = Path.GetFileName(dir);
					foreach(string file in Directory.GetFiles(dir)) {
						if(Path.GetExtension(file).ToLower() != ".png") continue;
						if(!_Categories.ContainsKey(cat)) _Categories.Add(cat, new List<CPluginImageItem>());
						_Categories[cat].Add(new CPluginImageItem(file, cat, Path.GetFileNameWithoutExtension(file)));
					}
				} catch(Exception _ex) {
					CLog.Error.Log(_ex);
				}
			}
		}

		#region MEMBER FUNCTIONS
		/// <summary>
		/// A new list of the category's images; empty for an unknown category.
		/// </summary>
		public List<CPluginImageItem> GetImages(string _category) {
			List<CPluginImageItem> ret = new List<CPluginImageItem>();
			if(_category != null && _Categories.ContainsKey(_category)) ret.AddRange(_Categories[_category]);
			return ret;
		}

		/// <summary>
		/// The image of the category with the given xaml file, or null.
		/// </summary>
		public CPluginImageItem Find(string _category, string _xaml) {
			foreach(CPluginImageItem item in GetImages(_category)) {
				if(item.Xaml == _xaml) return item;
			}
			return null;
		}
		#endregion
	}

	/// <summary>
	/// One image of a plug-in: its xaml file, the name shown and the preview PNG.
	/// </summary>
	public class CPluginImageItem {

		public string Xaml    = string.Empty;
		public string Name    = string.Empty;
		public string Preview = string.Empty;

		public CPluginImageItem(string _preview, string _category, string _key) {
			Preview = _preview;
			Xaml = _key + ".xaml";
			Name = CTranslate.Lng.Translate("#prev." + _category + "." + _key);
		}
	}

	/// <summary>
	/// A plug-in's image setting: the chosen xaml file of a category of the plug-in's images. The
	/// grid opens the selection of that category with it.
	/// </summary>
	public class CPluginImage {

		#region MEMBER
		private CPluginImageManager _Manager = null;
		private string _Category = string.Empty;
		private string _File = string.Empty;
		#endregion

		public CPluginImage(CPluginImageManager _manager, string _category, string _file) {
			_Manager = _manager;
			_Category = _category;
			SetFile(_file);
		}

		#region PROPERTIES
		public string Category {
			get { return _Category; }
		}
		#endregion

		#region MEMBER FUNCTIONS
		public CPluginImageManager GetImageManager() {
			return _Manager;
		}

		public string GetFile() {
			return _File;
		}

		public void SetFile(string _file) {
			_File = (_file == null) ? string.Empty : _file;
		}

		/// <summary>
		/// The name of the chosen image, its file if the manager does not know it.
		/// </summary>
		public override string ToString() {
			if(_File.Length == 0) return CTranslate.Lng.Translate("#link.no_selection");
			CPluginImageItem item = (_Manager != null) ? _Manager.Find(_Category, _File) : null;
			return (item != null) ? item.Name : _File;
		}
		#endregion
	}
}
