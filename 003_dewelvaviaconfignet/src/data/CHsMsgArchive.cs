/*
 * Defines a message archive and its items, each filled from one split text line. An archive reads
 * its path, buffer size and UID and has no parent. An archive item also reads a parent ID. The
 * archive accepts only archive items as children. Each type's CreateGrid fills a property grid
 * with one translated Caption property under a main category.
 */
using System;

using de.welvavia.config_lib;
using de.welvavia.config_net.ui.grid;

namespace de.welvavia.config_net.data
{
    //**********************************************************
    // 
    // **********************************************************
    public class CHsMsgArchive : CMetaObject
    {
        public const int DataType = 16300; // Object Discription

        /// <summary>
        /// Buffer size and UID are kept as the raw text from the line; they are not parsed.
        /// </summary>
        private string _BufferSize = "";
        private string _UID = "";
        //**********************************************************
        // 
        // **********************************************************
        public CHsMsgArchive()
            : base()
        {
        }
        //**********************************************************
        // 
        // **********************************************************
        
        public static void CreateGrid(CHsMsgArchive _obj, CMyGrid _grid)
        {
            // The grid is cleared first so that properties of the object shown before do not
            // remain.
            _grid.ClearGrid();

            VisualHint.SmartPropertyGrid.PropertyEnumerator catGroup = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
            VisualHint.SmartPropertyGrid.PropertyEnumerator grid;
            // The property with id 10 is bound by name to the object's Caption property under
            // category 1; its label and help text come from separate translation tables using the
            // same key.
            grid = _grid.AppendProperty(catGroup, 10, CTranslate.Lng.Translate("#grid.caption"),
                _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(grid);
        }
        //**********************************************************
        // 
        // **********************************************************
        public override void LoadFromLine(string[] _line)
        {
            // Expects at least five fields: type, ID, path, buffer size and UID. An archive is top
            // level, so its parent and group IDs are fixed at 0.
            _ItemType = int.Parse(_line[0]);
            _ID = int.Parse(_line[1]);
            _PID = 0;
            _GID = 0;
            SetFullPath(_line[2]);
            _BufferSize = _line[3];
            _UID = _line[4];
        }
        //**********************************************************
        // 
        // **********************************************************
        public override void AddChild(CMetaObject _obj)
        {
            // Children of any other type are dropped without notice.
            if(_obj is CHsMsgArchiveItem)
            {
                base.AddChild(_obj);
            }
        }
    }
    //**********************************************************
    // 
    // **********************************************************
    public class CHsMsgArchiveItem : CMetaObject
    {
        public const int DataType = 16301; // Object Discription

        //**********************************************************
        // 
        // **********************************************************
        public CHsMsgArchiveItem()
            : base()
        {
        }
        //**********************************************************
        // 
        // **********************************************************
        public static void CreateGrid(CHsMsgArchiveItem _obj, CMyGrid _grid)
        {
            // This builds the same single-property layout as the archive grid: category 1 holding
            // Caption as property 10.
            _grid.ClearGrid();

            VisualHint.SmartPropertyGrid.PropertyEnumerator catGroup = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
            VisualHint.SmartPropertyGrid.PropertyEnumerator grid;

            grid = _grid.AppendProperty(catGroup, 10, CTranslate.Lng.Translate("#grid.caption"),
                _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(grid);
        }

        //**********************************************************
        // 
        // **********************************************************
        public override void LoadFromLine(string[] _line)
        {
            // Expects at least four fields: type, ID, parent ID and path. Unlike the archive, the
            // parent ID comes from the line, and int.Parse throws if it is not numeric.
            _ItemType = int.Parse(_line[0]);
            _ID = int.Parse(_line[1]);
            _PID = int.Parse(_line[2]);
            _GID = 0;
            SetFullPath(_line[3]);
        }
    }
}
