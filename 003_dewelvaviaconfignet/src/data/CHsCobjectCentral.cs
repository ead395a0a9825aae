namespace de.welvavia.config_net.data {
	public class CHsCobjectCentral: CMetaObject {
		/// <summary>
		/// The editor's own code for the central lines of the export (the export names none), after
		/// the internal and bus objects (11001, 11002).
		/// </summary>
		public const int DataType = 11004;

		private int _CObjectID;
		private CHsCobjectEIB _CObject;

		[VisualHint.SmartPropertyGrid.PropertyFeelAttribute("button")]
		public CHsCobjectEIB CObject {
			get { return _CObject; }
			set { _CObject = value; }
		}

		/// <summary>
		/// Only the referenced object id is kept from field 3; CObject stays null until something
		/// assigns it, and ToString shows "???" until then.
		/// </summary>
		public override void LoadFromLine(string[] _line) {
			_ItemType = parseInt(_line[0]);
			_ID = 0;
			_PID = parseInt(_line[2]);
			_GID = 0;
			_CObjectID = parseInt(_line[3]);
		}

		public override string ToString() {
			if(_CObject != null) return _CObject.ToString();
			return "???";
		}
	}
}
