using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;


namespace Quadconverter
{
	/// <summary>
	/// Contains a dictionary with translations
	/// </summary>
	class CTranslate
	{
        /// <summary>
        /// sets the language of the translations
        /// </summary>
        /// <param name="_value">new language</param>
        public static string _langCode{
            // Returns the code last assigned, or null until a language has been set.
            get{
                return langCode;
            }
            set{
                // Assigning a language always replaces the dictionary with an empty one, so
                // readTransData must run after this setter or translate finds nothing.
                langCode = value;
                transDict = new Dictionary<string, string>();
            }
        }
        /// <summary>
        /// returns the translated text of a key
        /// </summary>
        /// <param name="_key">key of the text in the dictionary</param>
		/// <returns>translated text</returns>
        public static string translate(string _key){
			// Only keys starting with "#" are looked up; any other text, a null key or an unknown
			// key is returned unchanged.
			if(_key!=null){
				if(_key.StartsWith("#")){
					if(transDict.ContainsKey(_key )){
						return transDict[_key];
					}
				}
			}
            // Falling back to the key itself means a missing translation shows the raw key rather
            // than failing.
            return _key;
        }
        /// <summary>
        /// reads xml file and stores the extracted data
        /// </summary>
        /// <param name="_xmlFile">path and name of the xml file</param>
        public static void readTransData(string _xmlFile)
        {
            try{
                // Read and parse errors, including a missing file, are only logged as fatal here
                // and leave the dictionary partly filled.
                XmlReader xml = XmlReader.Create(_xmlFile);
                loadXmlData(xml);
            }catch(Exception e){
                CLog.logError(e.ToString(), CLog.Errortype.fatal, "kfreadtransdata", CLog.Itemtype.none,0);
            }
        }
        /// <summary>
        /// reads xml stream and stores the extracted data
        /// </summary>
        /// <param name="_xmlStream">xml stream</param>
        public static void readTransData(Stream _xmlStream)
        {
            try{
                XmlReader xml = XmlReader.Create(_xmlStream);
                loadXmlData(xml);
            }catch(Exception e){
                CLog.logError(e.ToString(), CLog.Errortype.fatal, "kfreadtransdata", CLog.Itemtype.none,0);
            }
        }
        /// <summary>
        /// reads xml data and stores the extracted data
        /// </summary>
        /// <param name="_xml">xml reader</param>
        private static void loadXmlData(XmlReader _xml)
        {
            try{
                if (_xml != null){
                    // Skips any declaration and whitespace to the root element; an empty root
                    // holds no texts and is left alone.
                    _xml.MoveToContent();
                    if (!_xml.IsEmptyElement){
                        while (_xml.Read()){
                            if (_xml.NodeType == XmlNodeType.Element){
                                switch (_xml.Name){
                                    case "text": 
                                        string key=_xml.GetAttribute("key");
                                        string text = _xml.GetAttribute("default");
                                        // seekTranslation reads on to the end tag of this text
                                        // element, so the outer loop resumes after it.
                                        seekTranslation(key, text, _xml);
                                        break;
                                }
                            }
                        }
                    }
                }
            }catch(Exception e){
                CLog.logError(e.ToString(), CLog.Errortype.warning, "kwloadxml", CLog.Itemtype.none, 0);
            }
        }
        /// <summary>
        /// reads and stores one language for one text
        /// </summary>
        /// <param name="_key">text key</param>
        /// <param name="_text">default text (english)</param>
        /// <param name="_xml">xml reader</param>
        private static void seekTranslation(string _key,string _text,XmlReader _xml)
        {
            // Without a matching lang entry the default text is stored, so every text read gets an
            // entry.
            bool translated = false;
            if (!_xml.IsEmptyElement){
                string name = _xml.Name;
                while (_xml.Read()){
                    // Stops at the closing tag of this text element so that lang elements of the
                    // next text are not read for this key.
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == name)
                        break;
                    if (_xml.NodeType == XmlNodeType.Element){
                        switch (_xml.Name){
                            case "lang":
                                string lang = _xml.GetAttribute("id");
                                string text = _xml.GetAttribute("value");
                                // The comparison is exact and case-sensitive; if several lang
                                // entries match, the last one wins.
                                if (lang == langCode){
                                    translated = true;
                                    transDict[_key] = text;
                                }
                                break;
                        }
                    }
                }
            }
            if (!translated){
                // A repeated key overwrites the earlier entry, so the last text element in the
                // file wins.
                transDict[_key] = _text;
            }
        }
		/// <summary>
		/// language code
		/// </summary>
        private static string langCode = null;
		/// <summary>
		/// dictionary containing translations
		/// </summary>
		private static Dictionary<string, string> transDict = null;
	}
}
