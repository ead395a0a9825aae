/*
 * Models one archive entry that points, through a lazily created link, to an object of one of two
 * allowed data types. Loading from a text line sets only the link's target ID. RefreshLinks must
 * run later to resolve that ID, and Free releases the link. The display text and tooltip look up
 * the parent archive by _PID through the project and put its text in front of the caption.
 */
using System;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_lib;
using CTranslate = de.welvavia.config_lib.CTranslate;

namespace de.welvavia.config_net.data
{
  public class  CHsArchiveItem:CMetaObject
  {
    // static ------------------------
    public const int DataType = 16201;

    public static void CreateGrid(CHsArchiveItem _obj, CMyGrid _grid)
    {
      _grid.ClearGrid();
      PropertyEnumerator p;
      PropertyEnumerator rootcat = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

      p = _grid.AppendProperty(rootcat, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption",CTranslate.Help.Translate("#grid.caption"));
      _grid.InitField(p);
    }

    // fields ---------------------------------
    private CObjectLink _KO;            // item to handle
    // config fields
    private long _UID=0;			// object id

    // properties -----------------------------
    public CObjectLink KO
    {
      get
      {
        // The link is created on first access, so LoadFromLine, RefreshLinks and Free can call KO
        // with no null check.
        if(_KO==null)
        {
          _KO=new CObjectLink(this,
            new int[]
            {
              CHsCobjectEIB.DataType,
              CHsCobjectInternal.DataType
            }
          ,"");
        }
        return(_KO);
      }
      set
      {
        _KO=value;
      }
    }

    public long UID
    {
      get
      {
        return(_UID);
      }
    }

    // methods --------------------------------
    public override void LoadFromLine(string[] _line)
    {
      // The type is fixed to this class's constant and is not read from column 0.
      _ItemType=CHsArchiveItem.DataType;
      _ID=parseInt(_line[1]);                // object id
      _PID=parseInt(_line[2]);                        // parent id
      SetFullPath(null,_line[3]);                 // path
      // Only the target ID is stored here; the target is looked up later in RefreshLinks.
      KO.SetID(parseInt(_line[4]));
      // Columns 5 and 6 are skipped; the UID is taken from column 7.
      _UID=parseInt64(_line[7]);                // UID

    }

    public override void RefreshLinks()
    {
      KO.Resolve();
    }

    public override void Free(bool _followLinks)
    {
      base.Free (_followLinks);
      // Frees the link after the base cleanup. The getter makes one if none exists yet.
      KO.Free();
    }

    public override bool SelectionFilter(string _filter)
    {
      return(_filter.Contains("isChild"));
    }

    public override string GetToolTipText()
    {
      // If the parent archive is not found, the tooltip falls back to the base text.
      CMetaObject o=_Project.GetHs3Item(_PID);
      if(o!=null)
        return(String.Format(CTranslate.Lng.Translate("#tooltips.archiveitem"),o.ToString(),_Caption));
      return(base.GetToolTipText ());
    }

    public override string ToString()
    {
      CMetaObject o=_Project.GetHs3Item(_PID);
      if(o!=null)
      {
        // Example: parent text "Archive1" and caption "Temp" give "Archive1 / Temp".
        return(o.ToString () + " / " + _Caption);
      }
      // Without a resolvable parent, the item displays as "?".
      return("?");
    }
    // constructor ------------------------------------	
    public CHsArchiveItem():base()
    {
    }
  }
}
