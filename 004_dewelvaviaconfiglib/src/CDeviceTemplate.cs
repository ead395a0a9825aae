/*
 * A device template package: on top of the base metadata it has slots, sub-template names, a timer
 * flag and folder details, all filled in by CPlugInManager from interface.xml. Slots and
 * SubTemplates return the live lists, which callers add to directly.
 */
using System.Collections.Generic;

namespace de.welvavia.config_lib {

	public class CDeviceTemplate : CBasePlugIn {
		#region MEMBER
		private List<CTemplateSlot>	_Slots   = new List<CTemplateSlot>();
		public string               TplName  = string.Empty;
		private bool                _HasTimer = false;

		private List<string>        _SubTemplates = new List<string>();
		private string              _FunctionKey;
		private string              _FolderKey;
		private string              _FolderPath   = string.Empty;
		#endregion

		#region PROPERTIES
		public List<CTemplateSlot> Slots {
			get { return this._Slots; }
		}
		public bool HasTimer {
			set { _HasTimer = value; }
			get { return _HasTimer; }
		}
		/// <summary>
		/// True only when at least one sub-template name was added.
		/// </summary>
		public bool HasSubTpl {
			get { return (_SubTemplates != null && _SubTemplates.Count > 0); }
		}
		public List<string> SubTemplates {
			get { return this._SubTemplates; }
		}
		public string FunctionKey {
			get { return _FunctionKey; }
			set { _FunctionKey = value; }
		}
		public string FolderKey {
			get { return _FolderKey; }
			set { _FolderKey = value; }
		}
		public string FolderPath {
			get { return this._FolderPath; }
			set { this._FolderPath = value; }
		}
		#endregion

	}
}
