using System;
using System.Collections.Generic;
using System.Xml;
using de.welvavia.config_lib;

namespace de.welvavia.config_net
{
    /// <summary>
    /// The languages the editor can be switched to, read from languages.xml:
    /// &lt;languages&gt;&lt;language code name/&gt;&lt;/languages&gt;. The code is the one of
    /// CConfig.LanguageCode and of the language files, the name is shown as it is.
    /// </summary>
    public class CLanguages
    {
        private static CLanguages _Lng = null;

        private List<CLanguage> _Items = new List<CLanguage>();

        public static CLanguages Lng
        {
            get
            {
                if (_Lng == null) _Lng = new CLanguages();
                return _Lng;
            }
        }

        /// <summary>
        /// Reads the file anew; read errors are logged and keep what was read.
        /// </summary>
        public void Init(string _file)
        {
            _Items.Clear();
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(_file);
                foreach (XmlElement node in xDoc.SelectNodes("languages/language"))
                {
                    _Items.Add(new CLanguage(node.GetAttribute("code"), node.GetAttribute("name")));
                }
            }
            catch (Exception _ex)
            {
                CLog.Error.Log(_ex);
            }
        }
    }

    public class CLanguage
    {
        public string Name = string.Empty;

        public CLanguage(string _code, string _name)
        {
            Name = _name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
