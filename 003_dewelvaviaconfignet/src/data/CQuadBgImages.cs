/*
 * Holds two strings, a menu and a room list, that are read from and written back to a "bgimages"
 * XML element and edited in the property grid. The grid rows exist only when exactly one object is
 * selected. The caption is a fixed translated label set on load, not stored data, and the context
 * menu is the read-only one.
 */
using System.Windows.Forms;
using de.welvavia.config_net.ui.grid;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_lib;
using System.Xml;

namespace de.welvavia.config_net.data
{
    public class CQuadBgImages : CMetaObject
    {
        private string _Menu = string.Empty;
        private string _Roomlist = string.Empty;

        public const int DataType = 999016;

        public static void CreateGrid(CQuadBgImages _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            if (_grid == null) return;
            _grid.ClearGrid();

            // With several objects selected the grid stays cleared, because these two fields get
            // no multiselect handling.
            if (_col.Count == 1)
            {
                PropertyEnumerator rootCat;
                PropertyEnumerator _prop;

                rootCat = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

                _prop = _grid.AppendProperty(rootCat, 11, CTranslate.Lng.Translate("#qbgimages.menu"), _obj, "Menu", CTranslate.Help.Translate("#qbgimages.menu"));
                _grid.InitField(_prop);

                _prop = _grid.AppendProperty(rootCat, 12, CTranslate.Lng.Translate("#qbgimages.roomlist"), _obj, "Roomlist", CTranslate.Help.Translate("#qbgimages.roomlist"));
                _grid.InitField(_prop);
            }
        }

        /// <summary>
        /// Only the read-only popup is built, and the result is always true.
        /// </summary>
        public static bool CreatePopup(TreeNode _node, object _tag, ContextMenuStrip _cms)
        {
            CreateReadOnlyPopup(_node, _tag, _cms);
            return (true);
        }

        public string Menu
        {
            get
            {
                return _Menu;
            }
            set
            {
                _Menu = value;
            }
        }

        public string Roomlist
        {
            get
            {
                return _Roomlist;
            }
            set
            {
                _Roomlist = value;
            }
        }

        public override void LoadFromXml(XmlReader _xml)
        {
            _ID = parseInt(_xml.GetAttribute("id"));
            // Path is null and the caption is the translated label, so nothing caption-related is
            // taken from the XML.
            SetFullPath(null, CTranslate.Lng.Translate("#settings.bgimages"));
            // GetAttribute returns null for a missing attribute, so Menu and Roomlist can be null
            // after loading despite their empty-string initializers, and are then written back
            // through WriteAttributeString.
            _Menu = _xml.GetAttribute("menu");
            _Roomlist = _xml.GetAttribute("roomlist");
        }

        public override void SaveToXml(XmlWriter _xml)
        {
            _xml.WriteStartElement("bgimages");
            _xml.WriteAttributeString("id", _ID.ToString());
            _xml.WriteAttributeString("menu", _Menu);
            _xml.WriteAttributeString("roomlist", _Roomlist);
            _xml.WriteEndElement();
        }
    }
}
