/*
 * Keeps process-wide settings in static fields with built-in defaults and loads them from, or
 * saves them to, one XML file. readConfigData records the file path before reading it.
 * SaveConfigData writes nothing until readConfigData has been given a non-empty path, though it
 * will still write to that path if the file did not exist when it was read. Each XML element maps
 * to a group of fields, and numbers or flags that fail to parse fall back to the same defaults as
 * the field initializers. MoveLocalSetting moves a single file into SettingsPath.
 */
using System;

namespace de.welvavia.config_lib {

	public static class CConfig {
		/// <summary>
		/// LanguageCode and DefaultCode become part of the help and preview file names in
		/// CBasePlugIn; DefaultCode is the fallback when no file exists for LanguageCode.
		/// </summary>
		public static string LanguageCode     = "de";
		public static string DefaultCode      = "de";
        public static string ClientPath       = string.Empty;
        public static string PluginPath       = string.Empty;
        public static string TemplatePath     = string.Empty;
        public static string PreviewPath      = string.Empty;
        public static string DefaultProject   = string.Empty;
        
        public static string ImagesPath       = string.Empty;
        public static string BasePath         = string.Empty;
        public static string HelpPath         = string.Empty;
        public static string SettingsPath     = string.Empty;
        public static string TempPath         = string.Empty;
        
        public static double SubSplitter      = 50;
        public static bool   FormSubAuto      = true;
        public static bool   AskBeforeDelete  = true;
        public static int    TreeSearchPos    = 2;
        public static int    ListFilterPos    = 2;
        public static int    MainToolbar      = 1;
        public static int	 WindowState	  = 1;
        
        public static string Profile1         = "";
        public static string Profile2         = "";
        public static string Profile3         = "";
        
        public static int ExpVersion          = 0;
        
        public static string SystemStartNode  = "";
        
        #region CONFIG FILE IO
        
        /// <summary>
        /// Set only by readConfigData; while empty, SaveConfigData returns without writing.
        /// </summary>
        private static string _XmlFile = "";
        
        /// <summary>
        /// Moves _base\_file to SettingsPath under the same name if it exists; if the move fails,
        /// e.g. because the target already exists, the error is logged and the file stays where it
        /// was.
        /// </summary>
        public static void MoveLocalSetting(string _base, string _file) {
        	string tmp = System.IO.Path.Combine(_base, _file);
        	if(System.IO.File.Exists(tmp)) {
	        	try {
		        	System.IO.File.Move(tmp, System.IO.Path.Combine(SettingsPath, _file));
	        	} catch(Exception _ex) {
		        	CLog.Error.Log(_ex);
	        	}
        	}
        }
        
        public static void SaveConfigData() {
        	
            // ExpVersion and SystemStartNode are not written.
            if(_XmlFile == null || _XmlFile.Length == 0) return;
            
            // XmlWriter.Create replaces any existing file at this path.
            System.Xml.XmlWriter xml = System.Xml.XmlWriter.Create(_XmlFile);
            
            try {
				// All values go into one root element, quadconfig, with one child element per
				// group, which readConfigData matches by name.
				xml.WriteStartElement("quadconfig");

				xml.WriteStartElement("language"); //LANGUAGE ##########
					xml.WriteAttributeString("key", LanguageCode);
					xml.WriteAttributeString("default", DefaultCode);
				xml.WriteEndElement();

				xml.WriteStartElement("project"); //PROJECT ##########
					xml.WriteAttributeString("default", DefaultProject);
				xml.WriteEndElement();

				xml.WriteStartElement("sub_splitter"); //SUB_SPLITTER ##########
					// ToString and double.TryParse both use the current culture, so the value
					// reads back correctly under the same culture settings.
					xml.WriteAttributeString("height", SubSplitter.ToString());
				xml.WriteEndElement();

				xml.WriteStartElement("f_sub"); //FORM_SUB ##########
					// bool.ToString writes "True" or "False", which bool.TryParse reads back.
					xml.WriteAttributeString("auto", FormSubAuto.ToString());
				xml.WriteEndElement();

				xml.WriteStartElement("settings"); //SETTINGS ##########
					xml.WriteAttributeString("delete", AskBeforeDelete.ToString());
					xml.WriteAttributeString("treesearch", TreeSearchPos.ToString());
					xml.WriteAttributeString("listfilter", ListFilterPos.ToString());
					xml.WriteAttributeString("maintb", MainToolbar.ToString());
					xml.WriteAttributeString("ws", WindowState.ToString());
				xml.WriteEndElement();

				xml.WriteStartElement("profiles"); //PROFILES ##########
					xml.WriteAttributeString("p1", Profile1);
					xml.WriteAttributeString("p2", Profile2);
					xml.WriteAttributeString("p3", Profile3);
				xml.WriteEndElement();
				
				xml.WriteEndElement();
            } catch(Exception _ex) {
				CLog.Error.Log(_ex);
			}
            
            // Flush and Close run even after a write error, which has already been logged.
            xml.Flush();
            xml.Close();
            return;
        }
        /// <summary>
        /// The path is kept even when the file is missing, so a later SaveConfigData creates it.
        /// </summary>
        public static void readConfigData(string _xmlFile) {
            _XmlFile = _xmlFile;
            if(System.IO.File.Exists(_xmlFile)) {
                try {
                    System.Xml.XmlReader xml = System.Xml.XmlReader.Create(_xmlFile);
                    xml.MoveToContent();
                    // An empty root such as <quadconfig/> has nothing to read, so every field
                    // keeps its current value.
                    if(!xml.IsEmptyElement) {
                        while(xml.Read()) {
                            if(xml.NodeType != System.Xml.XmlNodeType.Element) continue;
                            // Elements are matched by name at any depth; unknown names are ignored
                            // and a repeated element overwrites the values of earlier ones.
                            switch(xml.Name) {
                                case "language":
                                    // GetAttribute returns null for a missing attribute, so a
                                    // missing key sets LanguageCode to null, while DefaultCode
                                    // changes only when its attribute is present.
                                    LanguageCode = xml.GetAttribute("key");
                                    if(xml.GetAttribute("default") != null) DefaultCode = xml.GetAttribute("default");
                                    break;
                                case "project":
                                    DefaultProject = xml.GetAttribute("default");
                                    break;
                                case "sub_splitter":
                                	// TryParse sets the out field to 0 on failure, so the default
                                	// has to be assigned back explicitly, e.g. height="abc" gives
                                	// 50, not 0.
                                	if(!double.TryParse(xml.GetAttribute("height"), out SubSplitter)) SubSplitter = 50;
                                	break;
                                case "f_sub":
                                	if(!bool.TryParse(xml.GetAttribute("auto"), out FormSubAuto)) FormSubAuto = true;
                                	break;
                                case "settings":
                                	// Each attribute falls back on its own, e.g. treesearch="x"
                                	// resets TreeSearchPos to 2 while the other settings keep
                                	// their parsed values.
                                	if(!bool.TryParse(xml.GetAttribute("delete"), out AskBeforeDelete)) AskBeforeDelete = true;
                                	if(!int.TryParse(xml.GetAttribute("treesearch"), out TreeSearchPos)) TreeSearchPos = 2;
                                	if(!int.TryParse(xml.GetAttribute("listfilter"), out ListFilterPos)) ListFilterPos = 2;
                                	if(!int.TryParse(xml.GetAttribute("maintb"), out MainToolbar)) MainToolbar = 1;
                                	if(!int.TryParse(xml.GetAttribute("ws"), out WindowState)) WindowState = 1;
                                	break;
                                case "profiles":
                                	// A missing p1, p2 or p3 attribute sets that profile to null.
                                	Profile1 = xml.GetAttribute("p1");
                                	Profile2 = xml.GetAttribute("p2");
                                	Profile3 = xml.GetAttribute("p3");
                                	break;
                            }
                        }
                	}
                    xml.Close();
                } catch(Exception _ex) {
                    // Fields read before the error keep their new values; the rest keep their
                    // earlier ones.
                    CLog.Error.Log("#error.config.open", _ex);
                }
            }
        }
        #endregion
        
    }

}
