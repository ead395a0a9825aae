/*
 * Keeps one catalogue of installed packages per kind, each reached through a lazily created static
 * instance whose prefix names the root element of version.xml. Init must run first: it sets the
 * package type and the data and src folders, then loads every data subfolder with a readable
 * version.xml into Items. CheckPlugIn creates the object for the type, reads the header, opens the
 * package's config_lang.xml to translate the name and, for templates and plugins, reads
 * interface.xml. ImportPlugIn extracts an archive to a temp folder, checks it the same way, asks
 * before replacing an installed package with the same InternalID, and calls that package's
 * Install. Delete removes a template or a plugin from Items and from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace de.welvavia.config_lib {

	/// <summary>
	/// Chooses which CBasePlugIn subclass CheckPlugIn creates.
	/// </summary>
	public enum EPlugInType {
		eTemplate,
		ePlugIn,
		eIcon
	}

	public class CPlugInManager {
		
		#region Properties
        /// <summary>
        /// The prefix "plugin" makes CheckPlugIn read "plugin/header/..." nodes; the package type
        /// and folders come only from a later Init call.
        /// </summary>
        public static CPlugInManager PlugIns {
            get {
                if(_PlugIns == null) _PlugIns = new CPlugInManager("plugin");
                return _PlugIns;
            }
        }
        
        public static CPlugInManager Templates {
            get {
                if(_Templates == null) _Templates = new CPlugInManager("template");
                return _Templates;
            }
        }
        
		public static CPlugInManager MenuImages {
            get {
                if(_MenuImages == null) _MenuImages = new CPlugInManager("qcm");
                return _MenuImages;
            }
        }
        
        public List<CBasePlugIn> Items {
            get { return _Items; }
        }
        #endregion
        
		#region member
		/// <summary>
		/// Characters allowed in slot ids; readTemplateInterface only logs ids that break this rule
		/// and still keeps the slot.
		/// </summary>
		public static string CorrectSlotChars   = "qwertzuiopasdfghjklyxcvbnmQWERTZUIOPASDFGHJKLYXCVBNM-_0123456789";
		
		
		private static CPlugInManager _PlugIns     = null;
        private static CPlugInManager _Templates   = null;
        private static CPlugInManager _MenuImages  = null;
        
        /// <summary>
        /// Until Init runs this holds the enum's zero value, eTemplate.
        /// </summary>
        private EPlugInType	_type;
		
		private string _basePath   = string.Empty;
		private string _dataPath   = string.Empty;
		private string _srcPath    = string.Empty;
		private string _prefix     = string.Empty;
		
        private List<CBasePlugIn> _Items = new List<CBasePlugIn>();
        #endregion
        
        public CPlugInManager(string _prefix) {
			this._prefix = _prefix;
		}

        /// <summary>
        /// Clears Items before loading, so calling Init again reloads the list from disk; a failure
        /// to create the folders is logged, and loading runs only if the data folder exists.
        /// </summary>
        public void Init(string _path, EPlugInType _type) {

            this._type = _type;
			_basePath = _path;
            _dataPath = Path.Combine(_path, "data");
            _srcPath = Path.Combine(_path, "src");

            try {
                if(!Directory.Exists(_dataPath)) Directory.CreateDirectory(_dataPath);
                if(!Directory.Exists(_srcPath)) Directory.CreateDirectory(_srcPath);
            } catch(Exception _ex) {
                CLog.Error.Log("#error.plugins.init", _ex);
            }

            this._Items.Clear();
            if(Directory.Exists(_dataPath)) {
            	
                // GetDirectories returns paths that already start with _dataPath, so the "." and
                // ".." checks never match.
                string[] dirs = Directory.GetDirectories(_dataPath);
                
                for(int i=0 ; i<dirs.Length ; i++) {
                    if(dirs[i].CompareTo(".") == 0) continue;
                    if(dirs[i].CompareTo("..") == 0) continue;
                    string dir = dirs[i];
                    DirectoryInfo di = new DirectoryInfo(dir);
                    
                    CBasePlugIn bpi = null;
                    string vf = Path.Combine(dir, "version.xml");
                    // A subfolder without version.xml, or one whose check fails, is logged under
                    // its folder name and left out of Items.
                    if(File.Exists(vf)) {
                        bpi = this.CheckPlugIn(vf, di.Name);
                        if (bpi != null) _Items.Add(bpi);
                    }
                    if (bpi == null) {
                    	string msg = string.Format(CTranslate.Lng.Translate("#error.plugins.noplugin"), di.Name);
                    	CLog.Error.Log(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the same list instance as Items, not a copy.
        /// </summary>
        public List<CBasePlugIn> GetData() { return _Items; }

        /// <summary>
        /// Returns null when the file is missing or any step of reading it throws; the error is
        /// logged.
        /// </summary>
        public CBasePlugIn CheckPlugIn(string _filename, string _key) {
            if(File.Exists(_filename) == false) return null;
            
            CBasePlugIn tpl = null;
            if(_type == EPlugInType.ePlugIn) tpl = new CPluginTemplate();
            else if (_type == EPlugInType.eTemplate) tpl = new CDeviceTemplate();
            else if(_type == EPlugInType.eIcon) tpl = new CMenuImagePackage();
            else return null;
            
            try {
                tpl.FilePath = Path.GetDirectoryName(_filename);
            } catch(Exception _ex) {
                CLog.Error.Log("#error.plugins.init", _ex);
            }
            
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            XmlNode node;
            try {
                xDoc.Load(_filename);

                // Read all base data
                node = xDoc.SelectSingleNode(_prefix + "/header/version");
                tpl.Version = node.InnerText;
                node = xDoc.SelectSingleNode(_prefix + "/header/id");
                tpl.InternalID = node.InnerText;
                node = xDoc.SelectSingleNode(_prefix + "/header/name");
                tpl.Name = node.InnerText;
                // LngKey keeps the raw header name as the translation key; Name is replaced with
                // its translation once the language file is open.
                tpl.LngKey = node.InnerText;
                
                node = xDoc.SelectSingleNode(_prefix + "/header/manufacturer");
                if(node != null) tpl.Manufacturer = node.InnerText;
                node = xDoc.SelectSingleNode(_prefix + "/header/contact");
                if(node != null) tpl.Contact = node.InnerText;
                node = xDoc.SelectSingleNode(_prefix + "/header/support_gipc");
                if(node != null) {
                   	bool b = false;
                   	if(bool.TryParse(node.InnerText, out b)) tpl.SupportGIPC = b;
                }

                string path = Path.GetDirectoryName(_filename);
                // The package's own language file is opened before the name, and later the slot
                // texts, are translated.
                CTranslate.Lng.Open(Path.Combine(path, "config_lang.xml"));
                tpl.Name = CTranslate.Lng.Translate(tpl.LngKey);
                
                // Templates and plugins need interface.xml, because XmlReader.Create throws for a
                // missing file and CheckPlugIn then returns null; menu image packages skip this
                // step.
                if(_type == EPlugInType.eTemplate && tpl is CDeviceTemplate) {
                    // All other data
                    string uif = Path.Combine(path, "interface.xml");
                    readTemplateInterface(tpl as CDeviceTemplate, uif);
                }
				else if(_type == EPlugInType.ePlugIn && tpl is CPluginTemplate) {
					string uif = Path.Combine(path, "interface.xml");
					readPluginInterface(tpl as CPluginTemplate, uif);
				}

            } catch(System.Exception ex) {
                CLog.Error.Log("", ex);
                return null;
            }
            
            return tpl;
        }
        
        /// <summary>
        /// Exceptions are not caught here, so a broken interface.xml makes CheckPlugIn reject the
        /// whole template.
        /// </summary>
        private void readTemplateInterface(CDeviceTemplate _plug, string _filename) {
        	// default template interface
        	_plug.TplName = _plug.Name;
        	XmlReader xml = XmlReader.Create(_filename);
            try {
                while (xml.Read()) {
                    if(xml.NodeType != XmlNodeType.Element) continue;
                    switch(xml.Name) {
                        case "template":
                        	string hasTimer = xml.GetAttribute("has_timer");
                        	bool lHasTimer = false;
                        	// A missing or unparseable has_timer leaves the flag false.
                        	bool.TryParse(hasTimer, out lHasTimer);
                        	_plug.HasTimer = lHasTimer;
                        	_plug.FunctionKey = xml.GetAttribute("function_key");
                        	_plug.FolderKey = xml.GetAttribute("folder");
                        	// FolderPath is filled only when the folder attribute is present and
                        	// not empty.
                        	if(_plug.FolderKey != null && _plug.FolderKey.Length > 0){
                        		_plug.FolderPath = CPlugInFolder.Devices.GetPath(_plug.FolderKey);
                    		}
                            break;
                        case "slot":
                            // Create Slot
                            CTemplateSlot item = new CTemplateSlot();
                            item.ID = xml.GetAttribute("id");
                            // A slot without an id attribute sets ID to null, so ID.Length throws
                            // and the template is rejected.
                            for(int i=0 ; i<item.ID.Length ; i++) {
                            	// Only the first bad character is logged, e.g. id "a b" logs once,
                            	// and the slot is still added.
                            	if(!CorrectSlotChars.Contains(item.ID[i].ToString())) {
                            		string msg = string.Format(CTranslate.Lng.Translate("#error.plugins.wrongslotid"), _plug.Name);
                            		CLog.Error.Log(msg);
                            		break;
                            	}
                            }
                            string text = xml.GetAttribute("text");
                            if(text != null) item.Text = CTranslate.Lng.Translate(text);
                            string hp = xml.GetAttribute("help");
                            if(hp != null) item.ShortHelp = CTranslate.Lng.Translate(hp);
                            // A slot without a type attribute keeps the empty type.
                            string type = xml.GetAttribute("type");
                            if(type != null) item.SlotType = type;
                            // add slot to template
                            _plug.Slots.Add(item);
                            break;
                        case "subtemplate":
                            // A subtemplate element without a text attribute is skipped.
                            string s = xml.GetAttribute("text");
                            if(s != null) _plug.SubTemplates.Add(CTranslate.Lng.Translate(s));
                            break;
                    }
                }
            } finally {
            	// The reader is closed even when an exception passes through to CheckPlugIn.
            	xml.Close();
            }
        }
        
        public void readPluginInterface(CPluginTemplate _plug, string _filename) {
        	XmlReader xml = XmlReader.Create(_filename);
            try {	
                while (xml.Read()) {
                    if(xml.NodeType != XmlNodeType.Element) continue;
                    switch(xml.Name) {
                        case "class":
                            _plug.ClassName = xml.GetAttribute("nsconfig");
    						bool remanent = false;
    						// IsRemanent changes only when remanent parses as a boolean; a missing
    						// nsconfig sets ClassName to null.
    						if(bool.TryParse(xml.GetAttribute("remanent"), out remanent)) _plug.IsRemanent = remanent;
                            break;
                    }
                }
            } finally {
            	xml.Close();
            }
        }
        
        /// <summary>
        /// Returns the installed package, or null when the archive is invalid, the user declines or
        /// Install fails; _overwrite is true only when an existing package was replaced.
        /// </summary>
        public CBasePlugIn ImportPlugIn(string _file, out bool _overwrite) {
			bool overwrite = false;
			// Copy file to system directory
			CBasePlugIn sPlug = null;
			CBasePlugIn tpl = null;
			// Extract data to temp

			string tmpPath = Path.Combine(Path.GetTempPath(), "quadconfig");
			// Each import gets its own randomly named folder under the system temp path in
			// "quadconfig".
			string tmpDir = Path.Combine(tmpPath, Path.GetRandomFileName());
			
			if(Directory.Exists(tmpDir)) Directory.Delete(tmpDir, true);
			if(!Directory.Exists(tmpDir)) Directory.CreateDirectory(tmpDir);

			// Path + name of temp version file
			FastZip fz = new FastZip();
			// Extraction errors are not caught here and reach the caller.
			fz.ExtractZip(_file, tmpDir, "");
			string selectedTempVersion = Path.Combine(tmpDir, "version.xml");

			if(File.Exists(selectedTempVersion)) {
				tpl = this.CheckPlugIn(selectedTempVersion, null);
				// Install uses InternalID as a folder name, so an id that is empty, "." or ".." or
				// has invalid file name characters is rejected.
				if(tpl != null && !IsFolderName(tpl.InternalID)) {
					string msg = string.Format(CTranslate.Lng.Translate("#error.plugins.noplugin"), Path.GetFileName(_file));
					CLog.Error.Log(msg);
					tpl = null;
				}
				if(tpl != null) {
					bool found = false;
					for(int i=0 ; i<_Items.Count ; i++) {
						// CompareTo is case-sensitive, so ids "ABC" and "abc" count as different
						// packages.
						if(_Items[i].InternalID.CompareTo(tpl.InternalID) == 0) {
							found = true;
							// Ask if update
							string msg = string.Format(CTranslate.Lng.Translate("#msg.tpl.exists"), tpl.Name, _Items[i].Version, tpl.Version);
							DialogResult di = MessageBox.Show(msg, CTranslate.Lng.Translate("#msg.msg"), MessageBoxButtons.YesNo,
							                                  MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
							// Answering No leaves found true and overwrite false, so nothing is
							// installed and null is returned.
							if(di != DialogResult.Yes) break;
							overwrite = true;
							// The entry is replaced in place, so the package keeps its position in
							// Items.
							_Items[i] = tpl;
							break;
						}
					}

					// New Template
					if(!found || overwrite) {
						if(tpl.Install(_file, tmpDir, this._dataPath, this._srcPath)) {
							// A new package is appended only after Install succeeds.
							if(!overwrite) this._Items.Add(tpl);
							sPlug = tpl;
						}
					}
				}
			}

            _overwrite = overwrite;
			return sPlug;
			
        }
        
        
        
        /// <summary>
        /// Same as ImportPlugIn; the kind of package follows this manager's type.
        /// </summary>
        public CBasePlugIn ImportTemplate(string _file, out bool _overwrite) {
              return this.ImportPlugIn(_file, out _overwrite);
          }
        
        /// <summary>
        /// Examples: "abc" is accepted; "", "  ", ".." and "a/b" are rejected.
        /// </summary>
        private static bool IsFolderName(string _name) {
            if(string.IsNullOrEmpty(_name) || _name.Trim().Length == 0) return false;
            if(_name == "." || _name == "..") return false;
            return _name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
         	
         	
        
        #region DELETE
        
        /// <summary>
        /// Only device templates and plugins are handled; any other type, such as a menu image
        /// package, returns false and is left untouched.
        /// </summary>
        public bool Delete(CBasePlugIn _plugin) {
            if(_plugin is CDeviceTemplate) return this.DeleteTemplate(_plugin as CDeviceTemplate);
            else if (_plugin is CPluginTemplate) return this.DeletePlugin(_plugin as CPluginTemplate);
            return false;
        }
            
        /// <summary>
        /// Always returns true: the entry leaves Items first, so a failed folder delete is only
        /// logged.
        /// </summary>
        private bool DeleteTemplate(CDeviceTemplate _tpl) {
            try {
            	_Items.Remove(_tpl as CBasePlugIn);
            	Directory.Delete(_tpl.FilePath, true);
        	}
        	catch(Exception _ex) {
            	CLog.Error.Log(_ex);
        	}
            return true;
        }
        
        private bool DeletePlugin(CPluginTemplate _plugin) {
            bool error = false;
            try {
                // Deleting the DLL first shows whether the plugin is in use; File.Delete does not
                // throw for a missing file, so an absent DLL lets deletion go on.
                string path = Path.Combine(_plugin.FilePath, "plugin_config.dll");
                File.Delete(path);
            } catch (Exception) {
                MessageBox.Show(CTranslate.Lng.Translate("#error.plugins.fileinuse"));
                error = true;
            }

            // Only when the DLL was removed are the entry and the folder removed; otherwise
            // nothing changes and false is returned.
            if(error == false) {
                try {
                    _Items.Remove(_plugin as CBasePlugIn);
                	Directory.Delete(_plugin.FilePath, true);
                } catch(Exception _ex) {
                    MessageBox.Show(_ex.Message);
                    CLog.Error.Log(_ex);
                }
                // Returns true even if deleting the folder failed after the entry left Items.
                return true;
            }

            return false;
        }

        #endregion
        
        
    }
}
