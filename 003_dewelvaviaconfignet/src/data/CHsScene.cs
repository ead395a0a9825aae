/*
 * Defines a scene and its items, both filled from split text lines and kept in the object tree. A
 * scene accepts only scene items as children and shows a single caption row in the property grid.
 * An item keeps only the numeric id of its object from column 3. Its CObject reference is null
 * after loading and must be assigned before ToString yields anything other than "???".
 */
using System;
using System.Windows.Forms;

using VisualHint.SmartPropertyGrid;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data
{
    public class CHsScene : CMetaObject
    {
        public const int DataType = 19101;

        #region Construction

        public static void CreateGrid(CHsScene _obj, CMyGrid _grid)
        {
            _grid.ClearGrid();
            // Row ids matter: 1 is the root category and 10 the caption row that
            // FDockGrid.GridFocus selects.
            PropertyEnumerator root = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
            PropertyEnumerator p;
            p = _grid.AppendProperty(root, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(p);
        }
        #endregion Construction

        #region ILine
        public override void LoadFromLine(string[] _line)
        {
            // Columns are 0 item type, 1 id and 2 full path; int.Parse throws on a non-numeric
            // column.
            _ItemType = int.Parse(_line[0]);
            _ID = int.Parse(_line[1]);
            // A scene line sets no parent or group, so both are reset to 0.
            _PID = 0;
            _GID = 0;
            SetFullPath(_line[2]);
        }
        #endregion

        #region Childs

        public override void AddChild(CMetaObject _obj)
        {
            // Any other child type is dropped without error.
            if (_obj is CSceneItem)
            {
                base.AddChild(_obj);
            }
        }
        #endregion Childs

        public override string GetToolTipText()
        {
            // Example: caption Hall with 3 children gives Hall, a line break, then K.-Objekte: 3.
            return string.Format("{0}\nK.-Objekte: {1}", Caption, Childs.Count);
        }
    }

    public class CSceneItem : CMetaObject
    {
        public int ParentID = 0;
        public CMetaObject Scene = null;

        private int _CObjectID = 0;
        private CHsCobjectEIB _CObject = null;
        private float _DefaultValue = 0;
        private bool _canLearn = false;
        private int _UID = 1;

        public CHsCobjectEIB CObject
        {
            get { return _CObject; }
            set { _CObject = value; }
        }
        public float DefaultValue
        {
            get { return _DefaultValue; }
            set { _DefaultValue = value; }
        }
        public bool canLearn
        {
            get { return _canLearn; }
            set { _canLearn = value; }
        }

        #region ILine
        public override void LoadFromLine(string[] _line)
        {
            // Columns are 0 item type, 2 parent id, 3 object id, 4 default value, 5 learn flag and
            // 6 UID; column 1 is not read and ID stays 0.
            _ItemType = parseInt(_line[0]);
            _ID = 0;
            _PID = parseInt(_line[2]);
            _GID = 0;
            _CObjectID = parseInt(_line[3]);
            // Only the numeric id is kept here; the reference stays null until CObject is set.
            _CObject = null;
            _DefaultValue = parseFloat(_line[4]);
			_canLearn = parseBool(_line[5]);
            _UID = parseInt(_line[6]);
        }
        #endregion
        public override string ToString()
        {
            if (_CObject != null)
            {
                return _CObject.ToString();
            }
            // Shown while no object is linked.
            return "???";
        }
    }
}
