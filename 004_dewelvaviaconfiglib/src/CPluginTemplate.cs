/*
 * A plugin package type that adds the configuration class name and a remanent flag, both read by
 * CPlugInManager from the class element of interface.xml.
 */
namespace de.welvavia.config_lib {
    public class CPluginTemplate : CBasePlugIn {
        #region MEMBER
        private string _ClassName = string.Empty;
        private bool _IsRemanent = false;
        #endregion

        #region PROPERTIES
        public string ClassName {
            get { return this._ClassName; }
            set { this._ClassName = value; }
        }
        public bool IsRemanent {
			get { return _IsRemanent; }
			set { _IsRemanent = value; }
		}
        #endregion

    }
}
