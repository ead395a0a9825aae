using System.Collections.Generic;

namespace de.welvavia.config_framework {

	/// <summary>
	/// One sub element of a plug-in, as the editor lists it: its id and its text.
	/// </summary>
	public class CPluginListItem {

		public int ID       = 0;
		public string Text  = string.Empty;

		public CPluginListItem(int _id, string _text, object _tag) {
			ID = _id;
			Text = _text;
		}

		public override string ToString() {
			return Text;
		}
	}

	/// <summary>
	/// The sub elements of a plug-in in their order.
	/// </summary>
	public class CPluginListItems {

		private List<CPluginListItem> _Items = new List<CPluginListItem>();

		public List<CPluginListItem> Items {
			get { return _Items; }
		}
	}
}
