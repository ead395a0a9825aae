using de.welvavia.config_lib;

namespace de.welvavia.config_framework {

	/// <summary>
	/// Kind of object a plug-in links to. Archive links pick an entry of an archive (its item
	/// type), AnyOBject an internal or a bus object. PlugHandler and CEMonitoringWert stand for no
	/// single item type: their links are exported with the item type of the linked object (a
	/// monitoring value with its parent as well).
	/// </summary>
	public enum EExportedItemType : int {
		None             = 0,
		Archive          = 16201,
		AnyOBject        = 911001,
		PlugHandler      = 911002,
		CEMonitoringWert = 911003
	}

	/// <summary>
	/// A plug-in's link to an object of the project: its kind, the object's id (0: none) and the
	/// text shown for it.
	/// </summary>
	public class CPluginLink {

		#region MEMBER
		private EExportedItemType _ItemType = EExportedItemType.None;
		private int _ID = 0;
		private string _Text = string.Empty;
		#endregion

		public CPluginLink(EExportedItemType _type, int _id, string _text) {
			_ItemType = _type;
			_ID = _id;
			_Text = _text;
		}

		#region PROPERTIES
		public EExportedItemType ItemType {
			get { return _ItemType; }
		}
		public int ID {
			get { return _ID; }
			set { _ID = value; }
		}
		public string Text {
			set { _Text = value; }
		}
		#endregion

		#region MEMBER FUNCTIONS
		/// <summary>
		/// Points the link at another object; the text of the old one is dropped.
		/// </summary>
		public void SetID(int _id) {
			_ID = _id;
			_Text = string.Empty;
		}

		public override string ToString() {
			if(_ID <= 0) return CTranslate.Lng.Translate("#link.no_selection");
			if(_Text != null && _Text.Length > 0) return _Text;
			return _ID.ToString();
		}
		#endregion
	}
}
