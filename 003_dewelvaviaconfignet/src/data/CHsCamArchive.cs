/*
 * Data object for type code 16100, filled from one split text line and shown in a property grid
 * with only its Caption.
 */
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_lib;
using de.welvavia.config_net.ui.grid;

namespace de.welvavia.config_net.data
{
    public class CHsCamArchive : CMetaObject
    {
        static public void CreateGrid(CHsCamArchive _obj, CMyGrid _grid)
        {
            _grid.ClearGrid();
            PropertyEnumerator action = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

            
            PropertyEnumerator action2 = _grid.AppendProperty(action, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(action2);
        }


		public const int DataType = 16100;

        private string _BufferSize = "";
        private string _Timeout = "";


        

		#region INIT
		public CHsCamArchive() : base()
        {
        }

		/// <summary>
		/// Reads the type from column 0, the ID from column 1 and the path from column 2, and keeps
		/// columns 4 and 5 as text. Column 3 is ignored, and PID and GID are set to 0. int.Parse
		/// throws on a non-numeric type or ID.
		/// </summary>
		public override void LoadFromLine(string[] _line)
		{
            _ItemType = int.Parse(_line[0]);
            _ID = int.Parse(_line[1]);
            _PID = 0;
            _GID = 0;

            _BufferSize = _line[4];
            _Timeout = _line[5];

            SetFullPath(_line[2]);
		}
		#endregion
    }
}
