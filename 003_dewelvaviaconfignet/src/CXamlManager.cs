/*
 * Keeps a catalog of preview images grouped into categories, read from disk and served on request.
 * Init stores a base folder and scans its direct subfolders. Each .png file found there becomes a
 * CXamlImageItem in the category named after its subfolder. GetImages hands out a category's
 * items, and the lazily created static Manager gives shared access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using de.welvavia.config_lib;

namespace de.welvavia.config_net
{
    public class CXamlManager
    {
        static private CXamlManager _Manager = null;
        static public CXamlManager Manager
        {
            get
            {
                if (_Manager == null)
                {
                    _Manager = new CXamlManager();
                }
                return _Manager;
            }
        }

        private string _BasePath = string.Empty;


        /// <summary>
        /// Maps a subfolder name to its items; a category exists only if its folder held at least
        /// one .png file.
        /// </summary>
        private Dictionary<string, List<CXamlImageItem>> _Categories = new Dictionary<string, List<CXamlImageItem>>();

        public CXamlManager()
        {
        }

        /// <summary>
        /// The catalog is never cleared, so a second Init adds every item again.
        /// </summary>
        public void Init(string _path)
        {
            _BasePath = _path;
            ReadDirectories();
        }


        private void ReadDirectories()
        {
            // A failure listing the base folder is logged and stops the scan. A failure in one
            // subfolder is caught there, so later subfolders are still read.
            try
            {
                string[] localDirectories = Directory.GetDirectories(_BasePath);
                for (int i = 0; i < localDirectories.Length; i++)
                {
                    ReadDirectory(localDirectories[i]);
                }
            }
            catch (Exception localException)
            {
                CLog.Error.Log("#error.preview.dir", localException);
            }
        }

        private void ReadDirectory(string _path)
        {
            try
            {
                DirectoryInfo localDirectoryInfo = new DirectoryInfo(_path);
                string[] localFiles = Directory.GetFiles(_path);
                for (int i = 0; i < localFiles.Length; i++)
                {
                    string ext = Path.GetExtension(localFiles[i]);
                    // The match ignores case; files in the base folder itself or deeper levels are
                    // not read.
                    if (ext.ToLower().CompareTo(".png") == 0)
                    {
                        string name = Path.GetFileName(localFiles[i]);
                        // Cutting four characters drops the extension. For icons\lamp.PNG the key
                        // is lamp, the name is the translation of #prev.icons.lamp, and Xaml is
                        // the bare file name lamp.xaml.
                        string namekey = name.Substring(0, (name.Length - 4));
                        string filemask = namekey + ".xaml";
                        if (!_Categories.ContainsKey(localDirectoryInfo.Name))
                        {
                            _Categories.Add(localDirectoryInfo.Name, new List<CXamlImageItem>());
                        }

                        _Categories[localDirectoryInfo.Name].Add(new CXamlImageItem(localFiles[i], localDirectoryInfo.Name, namekey, filemask));
                    }
                }
            }
            catch (Exception localException)
            {
                CLog.Error.Log(localException);
            }
        }

        
        public List<CXamlImageItem> GetImages(string _categorie)
        {
            // Returns a new list with the same item objects; an unknown category gives an empty
            // list, never null.
            List<CXamlImageItem> _ret = new List<CXamlImageItem>();
            if (_Categories.ContainsKey(_categorie))
            {
                for (int i = 0; i < _Categories[_categorie].Count; i++)
                {
                    _ret.Add(_Categories[_categorie][i]);
                }
            }
            return _ret;
        }


    }

    public class CXamlImageItem
    {
        private string _Xaml = string.Empty;
        public string Xaml { get { return _Xaml; } set { _Xaml = value; } }
        private string _Name = string.Empty;
        public string Name { get { return _Name; } set { _Name = value; } }
        private string _Preview = string.Empty;
        public string Preview { get { return _Preview; } set { _Preview = value; } }

        public CXamlImageItem(string _preview, string _categorie, string _nameKey, string _xaml)
        {
            _Preview = _preview;
            _Name = CTranslate.Lng.Translate("#prev." + _categorie + "." + _nameKey);
            _Xaml = _xaml;
        }
    }

    public class CImagePreviewItem
    {
        public object Image = null;
        public string Xaml = "";
        public string Name = "";
        public string Preview = "";
    }
}
