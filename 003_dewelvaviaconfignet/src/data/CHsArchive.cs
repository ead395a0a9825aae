/*
 * Reads an archive entry from one split text line and shows only its caption in a property grid
 * with a single category. The archive takes only CHsArchiveItem children and gives each new one an
 * ID built from the archive ID plus a two-digit position, so child IDs stay grouped under their
 * parent.
 */
using System;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_lib;
using CTranslate = de.welvavia.config_lib.CTranslate;

namespace de.welvavia.config_net.data
{
  public class  CHsArchive: CMetaObject
  {
    // static ------------------------
    public const int DataType = 16200;
    
    public static void CreateGrid(CHsArchive _obj, CMyGrid _grid)
    {
      _grid.ClearGrid();
      PropertyEnumerator p;
      PropertyEnumerator rootcat = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

      p = _grid.AppendProperty(rootcat, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption",CTranslate.Help.Translate("#grid.caption"));
      _grid.InitField(p);
    }

    // fields ---------------------------------
    private string _BufferSize="";
    private string _Cycle="";
    private string _CycleTime="";
    private string _Timeout = "";
    private string _UID="";

    // properties -----------------------------
    // methods --------------------------------
    public override void LoadFromLine(string[] _line)
    {
      // load base vars
      _ItemType=Int32.Parse(_line[0]);			// object type
      _ID=Int32.Parse(_line[1]);					  // object id
      // An archive is a top-level entry, so its parent and group IDs are zeroed instead of being
      // read from the line.
      _PID=0;
      _GID=0;
      // Columns 3 to 7 are stored as raw strings with no parsing or validation.
      _BufferSize=_line[3];						// BufferSize
      _Cycle=_line[4];							    // Cycle
      _CycleTime=_line[5];						  // CycleTime
      _Timeout=_line[6];							  // Timeout
      _UID=_line[7];								    // UID
      SetFullPath(_line[2]);						// path
    }

    public override void AddChild(CMetaObject _obj)
    {
      // Any child that is not an archive item is ignored silently.
      if(_obj is CHsArchiveItem)
      {
        // Only items with ID 0 get a generated ID; loaded items keep theirs.
        if(_obj.ID==0)
        {
          // new one
          int i=Childs.Count+1;
          // Example: archive ID 12 with 2 children gives i=3, so s is "1203" and the new item ID
          // is 1203.
          string s=_ID.ToString()+i.ToString().PadLeft(2,'0');
          _obj.SetID(Int32.Parse(s));
        }
        base.AddChild(_obj);
      }
    }
    public override bool SelectionFilter(string _filter)
    {
      // Matches any filter string that contains "isItem".
      return(_filter.Contains("isItem"));
    }
    // constructor ------------------------------------	
    public CHsArchive():base()
    {
    }
  }

}
