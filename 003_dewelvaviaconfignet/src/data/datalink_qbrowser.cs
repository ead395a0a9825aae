/*
 * Defines a browser item and a browser timeout setting as tree objects that are edited in the
 * property grid and stored as XML elements. A browser's URL mode is chosen from two list entries
 * built in InitInstance, and it decides which URL rows are visible. Type 1 shows Url0 and type 2
 * shows Url1 to Url5. CreateGrid applies that rule when it builds the rows, and ChangeGrid
 * reapplies it to the existing rows by their ids. Loading and cloning map stored mode numbers back
 * onto the object's own list entries.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_lib;
using de.welvavia.config_net.ui.grid;

namespace de.welvavia.config_net.data
{
    public class CQuadBrowser : CMetaObject
    {
        public const int DataType = 999017;

        #region MY
        /// <summary>
        /// Entries of type 1 and 2, filled by InitInstance; LoadFromXml and MyClone look entries up
        /// here by Type, so InitInstance must run before them.
        /// </summary>
        protected CGridComboBoxItem[] _URLModes = new CGridComboBoxItem[2];

        /// <summary>
        /// Selected entry of _URLModes, or null; null counts as mode 0, which hides every URL row.
        /// </summary>
        private CGridComboBoxItem _URLMode = null;
        private string _Url0 = "";
        private string _Url1 = "";
        private string _Url2 = "";
        private string _Url3 = "";
        private string _Url4 = "";
        private string _Url5 = "";
        /// <summary>
        /// User group choice, stored as a 64-bit mask in the usergrps attribute.
        /// </summary>
        private CQuadUserGroupSelector _Groups = new CQuadUserGroupSelector();

        private bool _Scrollbars = false;

        /// <summary>
        /// Builds rows with fixed ids: 10 caption, 11 groups, 21 URL mode, 31 Url0, 41 to 45 Url1
        /// to Url5, 51 scrollbars. ChangeGrid finds rows by these ids, so both must stay in step.
        /// Each row is also passed to InitMultiselect with _col, and the property name strings must
        /// match the public properties below.
        /// </summary>
        public static void CreateGrid(CQuadBrowser _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            if (_grid == null)
            {
                return;
            }
            _grid.ClearGrid();
            PropertyEnumerator root;
            PropertyEnumerator p;
            int m;

            root = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

            p = _grid.AppendProperty(root, 10, CTranslate.Lng.Translate("#qbrowser.text"), _obj, "Caption", CTranslate.Help.Translate("#qbrowser.text"));
            _grid.InitField(p);
            _grid.InitMultiselect(p, _col, "Caption");

            p = _grid.AppendProperty(root, 11, CTranslate.Lng.Translate("#qbrowser.usergrp"), _obj, "Groups", CTranslate.Help.Translate("#qbrowser.usergrp"));
            _grid.InitButton(p);
            _grid.InitMultiselect(p, _col, "Groups");

            p = _grid.AppendProperty(root, 21, CTranslate.Lng.Translate("#qbrowser.urlmode"), _obj, "URLMode", CTranslate.Help.Translate("#qbrowser.urlmode"), new PropertyValueDisplayedAsAttribute(false, _obj._URLModes));
            _grid.InitList(p);
            _grid.InitMultiselect(p, _col, "URLMode");

            // Example: type 1 shows only Url0; type 2 hides Url0 and shows Url1 to Url5; no mode
            // shows none of them.
            m = 0;
            if (_obj.URLMode != null)
            {
                m = _obj.URLMode.Type;
            }

            p = _grid.AppendProperty(root, 31, CTranslate.Lng.Translate("#qbrowser.url0"), _obj, "Url0", CTranslate.Help.Translate("#qbrowser.url0"));
            _grid.InitField(p);
            _grid.ShowProperty(p, (m == 1));
            _grid.InitMultiselect(p, _col, "Url0");

            p = _grid.AppendProperty(root, 41, CTranslate.Lng.Translate("#qbrowser.url1"), _obj, "Url1", CTranslate.Help.Translate("#qbrowser.url1"));
            _grid.InitField(p);
            _grid.ShowProperty(p, (m == 2));
            _grid.InitMultiselect(p, _col, "Url1");

            p = _grid.AppendProperty(root, 42, CTranslate.Lng.Translate("#qbrowser.url2"), _obj, "Url2", CTranslate.Help.Translate("#qbrowser.url2"));
            _grid.InitField(p);
            _grid.ShowProperty(p, (m == 2));
            _grid.InitMultiselect(p, _col, "Url2");

            p = _grid.AppendProperty(root, 43, CTranslate.Lng.Translate("#qbrowser.url3"), _obj, "Url3", CTranslate.Help.Translate("#qbrowser.url3"));
            _grid.InitField(p);
            _grid.ShowProperty(p, (m == 2));
            _grid.InitMultiselect(p, _col, "Url3");

            p = _grid.AppendProperty(root, 44, CTranslate.Lng.Translate("#qbrowser.url4"), _obj, "Url4", CTranslate.Help.Translate("#qbrowser.url4"));
            _grid.InitField(p);
            _grid.ShowProperty(p, (m == 2));
            _grid.InitMultiselect(p, _col, "Url4");

            p = _grid.AppendProperty(root, 45, CTranslate.Lng.Translate("#qbrowser.url5"), _obj, "Url5", CTranslate.Help.Translate("#qbrowser.url5"));
            _grid.InitField(p);
            _grid.ShowProperty(p, (m == 2));
            _grid.InitMultiselect(p, _col, "Url5");

            p = _grid.AppendProperty(root, 51, CTranslate.Lng.Translate("#qbrowser.scrollbar"), _obj, "Scrollbars", CTranslate.Help.Translate("#qbrowser.scrollbar"), new PropertyValueDisplayedAsAttribute("", ""));
            _grid.InitCheckbox(p);
            _grid.InitMultiselect(p, _col, "Scrollbars");
        }
        /// <summary>
        /// Reapplies the same visibility rule as CreateGrid to an already built grid without
        /// rebuilding any rows.
        /// </summary>
        public static void ChangeGrid(CQuadBrowser _obj, CMyGrid _grid)
        {
            int m;
            try
            {
                // EndUpdate sits in finally so the grid resumes drawing even if a lookup throws.
                _grid.BeginUpdate();
                m = 0;
                if (_obj.URLMode != null)
                {
                    m = _obj.URLMode.Type;
                }
                _grid.ShowProperty(_grid.FindProperty(31), (m == 1));
                _grid.ShowProperty(_grid.FindProperty(41), (m == 2));
                _grid.ShowProperty(_grid.FindProperty(42), (m == 2));
                _grid.ShowProperty(_grid.FindProperty(43), (m == 2));
                _grid.ShowProperty(_grid.FindProperty(44), (m == 2));
                _grid.ShowProperty(_grid.FindProperty(45), (m == 2));
            }
            finally { _grid.EndUpdate(); }
        }
        public static bool CreatePopup(TreeNode _node, object _obj, ContextMenuStrip _cms, CCopyStructure _copy)
        {
            CreateBasePopup(_node, _obj, _cms, false, _copy);
            // Relabels the base popup's miNew1 entry only when it is present.
            if (_cms.Items.ContainsKey("miNew1"))
            {
                _cms.Items["miNew1"].Text = CTranslate.Lng.Translate("#qbrowser.miNew");
                // New browsers can be added only under the tree root or a folder.
                _cms.Items["miNew1"].Enabled = (_obj is CTreeRoot || _obj is CFolder);
                _cms.Items["miNew1"].Visible = true;
            }

            return true;
        }
        public CGridComboBoxItem URLMode
        {
            get { return _URLMode; }
            set { _URLMode = value; }
        }
        public string Url0
        {
            get { return _Url0; }
            set { _Url0 = value; }
        }
        public string Url1
        {
            get { return _Url1; }
            set { _Url1 = value; }
        }
        public string Url2
        {
            get { return _Url2; }
            set { _Url2 = value; }
        }
        public string Url3
        {
            get { return _Url3; }
            set { _Url3 = value; }
        }
        public string Url4
        {
            get { return _Url4; }
            set { _Url4 = value; }
        }
        public string Url5
        {
            get { return _Url5; }
            set { _Url5 = value; }
        }
        public CQuadUserGroupSelector Groups
        {
            get { return _Groups; }
            set { _Groups = value; }
        }

        public bool Scrollbars
        {
            get { return _Scrollbars; }
            set { _Scrollbars = value; }
        }
        #endregion

        #region Construction

        public override void InitInstance()
        {
            base.InitInstance();
            // Entries are built per instance with translated text; types 1 and 2 are the numbers
            // the urlmode attribute stores.
            _URLModes[0] = new CGridComboBoxItem(1, CTranslate.Lng.Translate("#qbrowser.mode1"));
            _URLModes[1] = new CGridComboBoxItem(2, CTranslate.Lng.Translate("#qbrowser.mode2"));
        }

        #endregion Construction
        #region XML

        public override void LoadFromXml(XmlReader _xml)
        {
			_ID = parseInt(_xml.GetAttribute("id"));
			SetFullPath(_xml.GetAttribute("path"), _xml.GetAttribute("caption"));
			_Groups.SetMask(parseInt64(_xml.GetAttribute("usergrps")));
            // Maps the saved number back to one of this object's own entries, falling back to
            // index 0. Example: urlmode 2 selects the second entry, and urlmode 7 selects the
            // first.
            _URLMode = CGridComboBoxItem.GetListType(_URLModes, parseInt(_xml.GetAttribute("urlmode")), 0);
            // XmlReader.GetAttribute returns null for a missing attribute, so a URL field can be
            // null after loading.
            _Url0 = _xml.GetAttribute("url0");
            _Url1 = _xml.GetAttribute("url1");
            _Url2 = _xml.GetAttribute("url2");
            _Url3 = _xml.GetAttribute("url3");
            _Url4 = _xml.GetAttribute("url4");
            _Url5 = _xml.GetAttribute("url5");
            _Scrollbars = parseBool(_xml.GetAttribute("sb"));
        }

        public override void SaveToXml(XmlWriter _xml)
        {
            _xml.WriteStartElement("browser");
            _xml.WriteAttributeString("id", this.ID.ToString());
            _xml.WriteAttributeString("path", ShortPath);
            _xml.WriteAttributeString("caption", _Caption);
            _xml.WriteAttributeString("usergrps", _Groups.GetMask().ToString());
            // A null mode is written as 0, which on reload matches no entry and falls back to the
            // first, type 1.
            if (_URLMode != null)
            {
                _xml.WriteAttributeString("urlmode", _URLMode.Type.ToString());
            }
            else
            {
                _xml.WriteAttributeString("urlmode", "0");
            }
            _xml.WriteAttributeString("url0", _Url0);
            _xml.WriteAttributeString("url1", _Url1);
            _xml.WriteAttributeString("url2", _Url2);
            _xml.WriteAttributeString("url3", _Url3);
            _xml.WriteAttributeString("url4", _Url4);
            _xml.WriteAttributeString("url5", _Url5);
            _xml.WriteAttributeString("sb", _Scrollbars.ToString());
            _xml.WriteEndElement();
        }
        #endregion

        public override CMetaObject MyClone(int _newID, object _tag)
        {
            CQuadBrowser ret = new CQuadBrowser();

            ret.ImportBaseFrom(this, _newID);
            ret.SetFullPath(ShortPath, _Caption);
            ret._Groups.SetMask(Groups.GetMask());
            // Matched by Type, so the clone selects an entry from its own list rather than sharing
            // the source's.
            ret._URLMode = CGridComboBoxItem.MyClone(ret._URLModes, _URLMode);
            ret._Url0 = _Url0;
            ret._Url1 = _Url1;
            ret._Url2 = _Url2;
            ret._Url3 = _Url3;
            ret._Url4 = _Url4;
            ret._Url5 = _Url5;
            ret._Scrollbars = _Scrollbars;
            return ret;
        }
        public override bool AfterInit(object _tag)
        {
            // A new browser starts in the first mode, type 1, showing only the Url0 row.
            _URLMode = _URLModes[0];
            return true;
        }
        public override bool HasPreview()
        { return true; }
        public override void ShowPreview(object o)
        {
            // Other preview targets are ignored.
            if (o is PictureBox)
            {
                PictureBox l = (PictureBox)o;
                string pfad = System.IO.Path.Combine(CConfig.ImagesPath, "folder\\qbrowser_item.png");
                if (pfad != null && pfad.Length > 0 && System.IO.File.Exists(pfad))
                {
                    // Loads asynchronously; when the file is missing the image is cleared instead.
                    l.LoadAsync(pfad);
                }
                else
                {
                    l.Image = null;
                }
            }
        }
    }

    public class CQuadBrowserSetting : CMetaObject
    {
        public const int DataType = 999018;
        #region MY
		/// <summary>
		/// Default 30, the lower bound that grid edits enforce.
		/// </summary>
		private int _Timeout = 30;
		#endregion
		#region Construction

		public static void CreateGrid(CQuadBrowserSetting _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            if (_grid == null)
            {
                return;
            }
            _grid.ClearGrid();
            // The row is built only for a single selection; otherwise the grid stays empty.
            if (_col.Count == 1)
            {
                PropertyEnumerator root;
                PropertyEnumerator p;
                root = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
                p = _grid.AppendProperty(root, 11, CTranslate.Lng.Translate("#qbrowser.timeout"), _obj, "Timeout", CTranslate.Help.Translate("#qbrowser.timeout"));
                _grid.InitField(p);
                // Grid edits are limited to 30 through 720; a value read from XML is taken as is.
                _grid.InitValidIntMinMax(p, 30, 720);
            }
        }
        public static bool CreatePopup(TreeNode _node, object _tag, ContextMenuStrip _cms)
        {
            CreateReadOnlyPopup(_node, _tag, _cms);
            return true;
        }
        public int Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; }
        }
        #endregion Construction

        #region XML
        public override void LoadFromXml(XmlReader _xml)
        {
			_ID = parseInt(_xml.GetAttribute("id"));
			// Path is null and the caption comes from translation, not from the file.
			SetFullPath(null, CTranslate.Lng.Translate("#settings.browser"));
			_Timeout = parseInt(_xml.GetAttribute("timeout"));
        }

        public override void SaveToXml(XmlWriter _xml)
        {
            // Written as qcbrowser, a different element name from the browser item's browser
            // element.
            _xml.WriteStartElement("qcbrowser");
            _xml.WriteAttributeString("id", _ID.ToString());
            _xml.WriteAttributeString("timeout", _Timeout.ToString());
            _xml.WriteEndElement();
        }
        #endregion
    }
}
