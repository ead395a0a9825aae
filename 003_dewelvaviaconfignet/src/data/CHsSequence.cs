/*
 * Represents a sequence item in the data tree. It shows only its caption in the property grid,
 * loads its type, ID and path from a split text line, and accepts only scene items as children.
 */
using System;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data
{
    public class CHsSequence : CMetaObject
    {
        public const int DataType = 19001;

        public static void CreateGrid(CHsSequence _obj, CMyGrid _grid)
        {
            _grid.ClearGrid();

            PropertyEnumerator _prop;
            PropertyEnumerator rootCat;

            rootCat = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

            _prop = _grid.AppendProperty(rootCat, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(_prop);
        }

        #region Load and Save ******************************************************
        /// <summary>
        /// Expects at least three fields in the order item type, ID and full path, and Int32.Parse
        /// throws on a non-numeric type or ID; parent and group IDs are always reset to zero rather
        /// than read.
        /// </summary>
        public override void LoadFromLine(string[] _line)
        {
            _ItemType = Int32.Parse(_line[0]);
            _ID = Int32.Parse(_line[1]);
            _PID = 0;
            _GID = 0;
            SetFullPath(_line[2]);
        }
        #endregion Load and Save

        #region Tree operations *****************************************************
        public override void AddChild(CMetaObject _obj)
        {
            // Children of any other type are silently ignored, so the tree under a sequence can
            // only ever contain scene items.
            if (_obj is CSceneItem)
            {
                base.AddChild(_obj);
            }
        }
        #endregion Tree operations
    }
}
