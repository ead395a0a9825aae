/*
 * One slot of a device template, holding its id, translated text, short help and type; all four
 * start empty rather than null.
 */
using System;

namespace de.welvavia.config_lib {

        public class CTemplateSlot {
        #region MEMBER
		private string _Text     = string.Empty;
		private string _ShortHelp = string.Empty;
		private string _ID        = string.Empty;
		private string _SlotType  = string.Empty;
        #endregion

        public string Text {
			get { return this._Text; }
			set { this._Text = value; }
		}
		public string ShortHelp {
			get { return this._ShortHelp; }
			set { this._ShortHelp = value; }
		}
		public string ID {
			get { return this._ID; }
			set { this._ID = value; }
		}
		public string SlotType {
			get { return this._SlotType; }
			set { this._SlotType = value; }
		}
		/// <summary>
		/// The key is built from the lowercased type, e.g. type "Input" is translated from
		/// "#qtpl.slot_input".
		/// </summary>
		public string SlotTypeString {
            get { return CTranslate.Lng.Translate("#qtpl.slot_" + this._SlotType.ToLower()); }
		}
	}
}
