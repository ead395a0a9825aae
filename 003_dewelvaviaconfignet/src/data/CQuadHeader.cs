/*
 * Holds header settings as two links to communication object items, either EIB or internal and
 * filtered with "isNum". They are edited on grid fields 11 and 12 and stored as "co1" and "co2" on
 * a "qcheader" element. Both links are created lazily by their property getters, and the methods
 * below all go through the properties, so they work before anything is loaded. The same field IDs
 * 11 and 12 tie the grid rows to CanDrop and Drop.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using System.Xml;
using de.welvavia.config_lib;
using de.welvavia.config_net.ui.grid;

namespace de.welvavia.config_net.data
{
    public class CQuadHeader : CMetaObject
    {
        public const int DataType = 999014;

        /// <summary>
        /// Null until first read through Cobject1 or Cobject2, which create them on demand.
        /// </summary>
        CObjectLink _Cobject1;
        CObjectLink _Cobject2;

        public static void CreateGrid(CQuadHeader _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            if (_grid == null) return;
            _grid.ClearGrid();

            // The grid rows exist only for a single selection; with several objects selected the
            // grid stays empty.
            if (_col.Count == 1)
            {
                PropertyEnumerator rootCat;
                PropertyEnumerator _prop;

                rootCat = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

                _prop = _grid.AppendProperty(rootCat, 11, CTranslate.Lng.Translate("#qcheader.co1"), _obj, "Cobject1", CTranslate.Help.Translate("#qcheader.co1"));
                _grid.InitButton(_prop);

                _prop = _grid.AppendProperty(rootCat, 12, CTranslate.Lng.Translate("#qcheader.co2"), _obj, "Cobject2", CTranslate.Help.Translate("#qcheader.co2"));
                _grid.InitButton(_prop);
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

        public CObjectLink Cobject1
        {
            get
            {
                if (_Cobject1 == null)
                {
                    _Cobject1 = new CObjectLink(this, new int[] { CHsCobjectEIB.DataType, CHsCobjectInternal.DataType }, "isNum");
                }
                return _Cobject1;
            }
            set
            {
                _Cobject1 = value;
            }
        }

        public CObjectLink Cobject2
        {
            get
            {
                if (_Cobject2 == null)
                {
                    _Cobject2 = new CObjectLink(this, new int[] { CHsCobjectEIB.DataType, CHsCobjectInternal.DataType }, "isNum");
                }
                return _Cobject2;
            }
            set
            {
                _Cobject2 = value;
            }
        }

        public override void LoadFromXml(XmlReader _xml)
        {
            _ID = parseInt(_xml.GetAttribute("id"));
            // The caption is a fixed translated label and the path is null, so neither comes from
            // the XML.
            SetFullPath(null, CTranslate.Lng.Translate("#settings.header"));
            // Reading the property creates the link before its ID is set, so loading needs no
            // prior setup.
            Cobject1.SetID(parseInt(_xml.GetAttribute("co1")));
            Cobject2.SetID(parseInt(_xml.GetAttribute("co2")));
        }

        public override void SaveToXml(XmlWriter _xml)
        {
            _xml.WriteStartElement("qcheader");
            _xml.WriteAttributeString("id", _ID.ToString());
            _xml.WriteAttributeString("co1", Cobject1.GetStringID());
            _xml.WriteAttributeString("co2", Cobject2.GetStringID());
            _xml.WriteEndElement();
        }

        public override void RefreshLinks()
        {
            Cobject1.Resolve();
            Cobject2.Resolve();
        }

        public override void Free(bool _followLinks)
        {
            // The base object is freed first, then both links.
            base.Free(_followLinks);
            Cobject1.Free();
            Cobject2.Free();
        }

        public override void GetLinks(ref List<CObjectLink> _lst)
        {
			_lst.Add(Cobject1);
			_lst.Add(Cobject2);
		}

        public override bool CanDrop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            // Field 11 defers to the first link's own acceptance test and field 12 to the second;
            // every other destination or field is rejected.
            if (_dest == DropDestination.Grid && _fieldID == 11 && Cobject1.CanDrop(_obj))
            {
                return (true);
            }
            if (_dest == DropDestination.Grid && _fieldID == 12 && Cobject2.CanDrop(_obj))
            {
                return (true);
            }
            return (false);
        }

        public override object Drop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            // Drop does not call CanDrop: any CHsCobject dropped on field 11 or 12 is resolved
            // into that link and boxed true returned; otherwise null.
            if (_dest == DropDestination.Grid && _fieldID == 11 && _obj is CHsCobject)
            {
				Cobject1.Resolve(_obj as CHsCobject);
                return (true);
            }
            if (_dest == DropDestination.Grid && _fieldID == 12 && _obj is CHsCobject)
            {
				Cobject2.Resolve(_obj as CHsCobject);
                return (true);
            }
            return (null);
        }
    }
}
