/*
 * Stores one boolean switch, offers it in the property grid as a checkbox, and reads and writes it
 * as the id and use attributes. The grid row is built only when exactly one object is selected;
 * with several selected the grid is cleared and left empty. The caption always comes from the
 * translation table rather than from the file.
 */
using System.Xml;
using System.Windows.Forms;

using VisualHint.SmartPropertyGrid;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data
{
    /// <summary>
    /// Settings object holding one on/off switch, stored as a "qgipc" element.
    /// </summary>
    public class CQuadGIPC : CMetaObject
    {
        public const int DataType = 999019;

        #region MY
        private bool _Use = false;
        #endregion
        #region Construction

        public static void CreateGrid(CQuadGIPC _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            if (_grid == null)
            {
                return;
            }
            _grid.ClearGrid();
            if (_col.Count == 1)
            {
                PropertyEnumerator root = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
                PropertyEnumerator p;
                // "UseGIPC" names the property the row binds to, so renaming UseGIPC breaks the
                // row.
                p = _grid.AppendProperty(root, 11, CTranslate.Lng.Translate("#qgipc.use"), _obj, "UseGIPC", CTranslate.Help.Translate("#qgipc.use"), new PropertyValueDisplayedAsAttribute("", ""));
                _grid.InitCheckbox(p);
            }
        }
        public bool UseGIPC
        {
            get { return _Use; }
            set { _Use = value; }
        }
        public static bool CreatePopup(TreeNode _node, object _tag, ContextMenuStrip _cms)
        {
            // Settings objects get only the read-only menu; the result is always true.
            CreateReadOnlyPopup(_node, _tag, _cms);
            return true;
        }
		#endregion Construction

		#region XML
		public override void LoadFromXml(XmlReader _xml)
		{
			this._ID = parseInt(_xml.GetAttribute("id"));
			SetFullPath(null, CTranslate.Lng.Translate("#settings.gipc"));
			this._Use = parseBool(_xml.GetAttribute("use"));
		}

		public override void SaveToXml(XmlWriter _xml)
        {
            _xml.WriteStartElement("qgipc");
            _xml.WriteAttributeString("id", _ID.ToString());
            // bool.ToString writes True or False.
            _xml.WriteAttributeString("use", _Use.ToString());
            _xml.WriteEndElement();
        }
        #endregion
    }
}
