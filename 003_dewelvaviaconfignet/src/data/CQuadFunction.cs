/*
 * Defines two tree items of the configuration project: a function node that holds function-device
 * children, and a settings node that holds four design flags. Each type supplies static builders
 * for the property grid and the context menu, and XML load and save methods that use the same
 * attribute names. The function also handles drag-and-drop and cloning. Its GIPC flag is not
 * stored per function. It is read from, and pushed down to, every function device in its TreeNode
 * subtree, so its value depends on the node being attached. The menu tags "device" and "devicetpl"
 * set in CreatePopup are read back by GetInsertNode to decide where new items are placed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_lib;
using de.welvavia.config_net.ui.dialog;
using de.welvavia.config_net.ui.extra;
using de.welvavia.config_net.ui.grid;

namespace de.welvavia.config_net.data {
  //********************************************************************************
  // CQuadFunction  
  //********************************************************************************
  public class CQuadFunction : CQuadUseGIPC {
    //--------------------------------------------------------------------------
    // static
    public const int DataType = 999009;

    //--------------------------------------------------------------------------
    public static void CreateGrid( CQuadFunction _obj, CMyGrid _grid, CMetaObjectCollection _col ) {
      if ( _grid == null ) {
        return;
      }
      // The grid is cleared first so it shows only this object's rows; each row is then given the
      // selection collection and the property name through InitMultiselect.
      _grid.ClearGrid();
      PropertyEnumerator rootcategory;
      PropertyEnumerator pe;
      rootcategory = _grid.AppendRootCategory( 1, CTranslate.Lng.Translate( "#grid.maingroup" ) );
      pe = _grid.AppendProperty( rootcategory, 10, CTranslate.Lng.Translate( "#qfct.caption" ), _obj, "Caption", CTranslate.Help.Translate( "#grid.caption" ) );
      _grid.InitField( pe );
      _grid.InitMultiselect( pe, _col, "Caption" );
      // Two empty display strings are given for the boolean values, so the row shows only the
      // checkbox that InitCheckbox sets up.
      pe = _grid.AppendProperty( rootcategory, 11, CTranslate.Lng.Translate( "#qfct.useroomtext" ), _obj, "UseRoomText", CTranslate.Help.Translate( "#qfct.useroomtext" ), new PropertyValueDisplayedAsAttribute(new String[2] { "", "" }) );
      _grid.InitCheckbox( pe );
      _grid.InitMultiselect( pe, _col, "UseRoomText" );
      pe = _grid.AppendProperty( rootcategory, 11, CTranslate.Lng.Translate( "#qfct.bgimage" ), _obj, "BgImage", CTranslate.Help.Translate( "#qfct.bgimage" ) );
      _grid.InitField( pe );
      _grid.InitMultiselect( pe, _col, "BgImage" );
      pe = _grid.AppendProperty( rootcategory, 18, CTranslate.Lng.Translate( "#qdevice.gipc" ), _obj, "GIPC", CTranslate.Help.Translate( "#qdevice.gipc" ), new PropertyValueDisplayedAsAttribute( new String[2] { "", "" } ) );
      _grid.InitCheckbox( pe );
      // The GIPC row is tied to a collection built from this function's tree node rather than to
      // _col, and its shown value comes from the GIPC getter below.
      CMetaObjectCollection col = _obj.GetGIPCCollection( _obj.Node );
      _grid.InitMultiselect( pe, col, "GIPC" );
    }

    //--------------------------------------------------------------------------
    public static bool CreatePopup( TreeNode _node, object _tag, ContextMenuStrip _cms, CCopyStructure _copy ) {
      // The base popup is built first. The items below are then shown or hidden by the type of the
      // clicked tag, so one menu strip serves root, folder, function and function-device nodes.
      CMetaObject.CreateBasePopup( _node, _tag, _cms, false, _copy );
      _cms.Items["miNewFolder"].Enabled = _tag is CFolder || _tag is CTreeRoot;
      _cms.Items["miNewFolder"].Visible = _tag is CFolder || _tag is CTreeRoot;
      // Items that the base popup did not add are skipped; miNew1 is offered only on the root and
      // on folders.
      if ( _cms.Items.ContainsKey( "miNew1" ) ) {
        _cms.Items["miNew1"].Text = CTranslate.Lng.Translate( "#qfct.miNew" );
        _cms.Items["miNew1"].Enabled = _tag is CTreeRoot || _tag is CFolder;
        _cms.Items["miNew1"].Visible = _tag is CTreeRoot || _tag is CFolder;
      }
      if ( _cms.Items.ContainsKey( "miNew2" ) ) {
        _cms.Items["miNew2"].Text = CTranslate.Lng.Translate( "#qfct.miAddDevice" );
        _cms.Items["miNew2"].Enabled = _tag is CQuadFunction;
        _cms.Items["miNew2"].Visible = _tag is CQuadFunction;
        // The Tag strings "device" and "devicetpl" are what GetInsertNode compares, so that the
        // new item goes under this function's node.
        _cms.Items["miNew2"].Tag = "device";
      }
      if ( _cms.Items.ContainsKey( "miNew3" ) ) {
        _cms.Items["miNew3"].Text = CTranslate.Lng.Translate( "#qfct.miAddDeviceTpl" );
        _cms.Items["miNew3"].Enabled = _tag is CQuadFunction;
        _cms.Items["miNew3"].Visible = _tag is CQuadFunction;
        _cms.Items["miNew3"].Tag = "devicetpl";
      }
      // Move up and down appear for a function device that has a tree node, and each is enabled
      // only when the matching sibling exists; for example, the first device gets Move Up
      // disabled.
      if ( _tag is CQuadFunctionDevice && ( _tag as CQuadFunctionDevice ).Node != null ) {
        _cms.Items["miMoveUp"].Visible = true;
        _cms.Items["miMoveUp"].Enabled = ( _tag as CQuadFunctionDevice ).Node.PrevNode != null;
      }
      if ( _tag is CQuadFunctionDevice && ( _tag as CQuadFunctionDevice ).Node != null ) {
        _cms.Items["miMoveDown"].Visible = true;
        _cms.Items["miMoveDown"].Enabled = ( _tag as CQuadFunctionDevice ).Node.NextNode != null;
      }
      return true;
    }

    //--------------------------------------------------------------------------
    //--- public
    public bool UseRoomText {
      get {
        return _UseRoomText;
      }
      set {
        _UseRoomText = value;
      }
    }

    //--------------------------------------------------------------------------
    public string BgImage {
      get {
        return _BgImage;
      }
      set {
        _BgImage = value;
      }
    }

    //--------------------------------------------------------------------------
    public string GroupKey {
      get {
        return _GroupKey;
      }
      set {
        _GroupKey = value;
      }
    }

    //--------------------------------------------------------------------------
    public override void AddChild( CMetaObject _obj ) {
      // Only function devices are accepted as children; any other object is ignored without error.
      if ( _obj is CQuadFunctionDevice ) {
        base.AddChild( _obj );
      }
    }

    //--------------------------------------------------------------------------
    public bool GIPC {
      get {
        // Scans the whole subtree below this node. The mask ends up 0 with no devices, 1 when all
        // are off, 2 when all are on and 3 when mixed. So only the all-off case (1) and a detached
        // node read as false.
        if ( Node != null ) {
          int res = 0;
          GetGIPC( Node.FirstNode, ref res );
          if ( res == 0 ||
            res == 2 ||
            res == 3 ) {
            return true;
          }
        }
        return false;
      }
      set {
        // Stores the value and then pushes it to every function device in the subtree, so one grid
        // checkbox switches all of them at once.
        _GIPC = value;
        SetGIPC( Node.FirstNode, value );
      }
    }

    //--------------------------------------------------------------------------
    //--- protected
    protected void SetGIPC( TreeNode _tn, bool _checked ) {
      // Walks the sibling chain starting at _tn and recurses into each node's children, so a call
      // with Node.FirstNode reaches every descendant; nodes that are not devices are passed
      // through.
      if ( _tn == null ) {
        return;
      }
      for ( TreeNode tn = _tn; tn != null; tn = tn.NextNode ) {
        if ( tn.Tag is CQuadFunctionDevice ) {
          CQuadFunctionDevice qfd = (CQuadFunctionDevice)tn.Tag;
          qfd.GIPC = _checked;
        }
        if ( tn.FirstNode != null ) {
          SetGIPC( tn.FirstNode, _checked );
        }
      }
    }

    //--------------------------------------------------------------------------
    protected int GetGIPC( TreeNode _tn, ref int _check ) {
      // The result is collected in _check, not in the return value. Bit 0x02 marks that a device
      // with GIPC on was seen, and 0x01 that one with GIPC off was seen. Bits are only ever ORed
      // in, so the caller must start from 0.
      if ( _tn == null ) {
        return 0;
      }
      int count = 0;
      for ( TreeNode tn = _tn; tn != null; tn = tn.NextNode ) {
        if ( tn.Tag is CQuadFunctionDevice ) {
          CQuadFunctionDevice qfd = (CQuadFunctionDevice)tn.Tag;
          if ( qfd.GIPC ) {
            _check |= 0x02;
          } else {
            _check |= 0x01;
          }
        }
        if ( tn.FirstNode != null ) {
          GetGIPC( tn.FirstNode, ref _check );
        }
      }
      return count;
    }

    //--------------------------------------------------------------------------
    public override void LoadFromXml( XmlReader _xml ) {
      // Reads only this element's attributes; caption and path are applied together through
      // SetFullPath.
      this._ID = parseInt( _xml.GetAttribute( "id" ) );
      SetFullPath( _xml.GetAttribute( "path" ), _xml.GetAttribute( "caption" ) );
      _UseRoomText = parseBool( _xml.GetAttribute( "useroomtext" ) );
      _BgImage = _xml.GetAttribute( "bg" );
      _GroupKey = _xml.GetAttribute( "key" );
    }

    //--------------------------------------------------------------------------
    public override void SaveToXml( XmlWriter _xml ) {
      // Writes the attributes that LoadFromXml reads. Then, before closing the element, it nests
      // the output of each function-device child inside the function element; children of other
      // types are not written.
      _xml.WriteStartElement( "function" );
      _xml.WriteAttributeString( "id", ID.ToString() );
      _xml.WriteAttributeString( "caption", _Caption );
      _xml.WriteAttributeString( "path", ShortPath );
      _xml.WriteAttributeString( "useroomtext", _UseRoomText.ToString() );
      _xml.WriteAttributeString( "bg", _BgImage );
      _xml.WriteAttributeString( "key", _GroupKey );
      for ( int i = 0; i < Childs.Count; ++i ) {
        if ( Childs[i] is CQuadFunctionDevice ) {
          Childs[i].SaveToXml( _xml );
        }
      }
      _xml.WriteEndElement();
    }

    //--------------------------------------------------------------------------
    public override bool CanDrop( CMetaObject _obj, DropDestination _dest, int _fieldID ) {
      // A device is accepted on the tree or on the sub-element list, while templates and function
      // devices are accepted only on the tree. These are exactly the cases Drop handles.
      if ( _dest == DropDestination.SubElements && _obj is CQuadDevice ) {
        return true;
      }
      if ( _dest == DropDestination.Tree && _obj is CQuadDevice ) {
        return true;
      }
      if ( _dest == DropDestination.Tree && _obj is CQuadDeviceTemplate ) {
        return true;
      }
      if ( _dest == DropDestination.Tree && _obj is CQuadFunctionDevice ) {
        return true;
      }
      return false;
    }

    //--------------------------------------------------------------------------
    public override Object Drop( CMetaObject _obj, DropDestination _dest, int _fieldID ) {
      if ( ( _dest == DropDestination.Tree || _dest == DropDestination.SubElements ) && _obj is CQuadDevice ) {
        // A device dropped on the tree or the sub-element list is wrapped in a new function device
        // that points at it and is appended as the last child.
        CQuadFunctionDevice qfd = (CQuadFunctionDevice)_Project.CreateItem( CQuadFunctionDevice.DataType, true );
        // The device reference and the parent are set and Update is called before AddNewItem
        // registers the item. AfterCreate runs only after its tree node is inserted.
        qfd.AfterInit( null );
        qfd.Device.Resolve( _obj );
        qfd.LearnFromParent( this );
        qfd.SetAsParent( this, -1 );
        qfd.Update();
        _Project.AddNewItem( qfd );
        TreeNode tn = new TreeNode( qfd.ToNodeString() );
        CMyTreeNodes.InitNewTreeNode( tn, qfd, Node.ContextMenuStrip, false );
        CMyTreeNodes.InsertNode( Node, tn, -1 );
        qfd.AfterCreate();
        // Creation returns the string "changefocus", whereas a move below returns true and any
        // other case returns null.
        return "changefocus";
      }
      if ( _dest == DropDestination.Tree && _obj is CQuadFunctionDevice ) {
        CQuadFunctionDevice qfd = _obj as CQuadFunctionDevice;
        // The item is detached from its old parent in the data model before AddChild accepts it
        // here. Its existing TreeNode is then moved so the tree matches. If this node has no tree
        // view or no parent node, only the data model changes.
        qfd.Parent.RemoveChild( qfd );
        AddChild( qfd );
        if ( Node.TreeView != null && Node.Parent != null ) {
          // BeginUpdate and EndUpdate in try/finally suppress redraws during the remove and add,
          // and re-enable them even if a step throws.
          Node.TreeView.BeginUpdate();
          try {
            qfd.Node.Parent.Nodes.Remove( qfd.Node );
            Node.Nodes.Add( qfd.Node );
            qfd.Node.EnsureVisible();
            Node.TreeView.SelectedNode = qfd.Node;
          } finally {
            Node.TreeView.EndUpdate();
          }
        }
        return true;
      }
      if ( _dest == DropDestination.Tree && _obj is CQuadDeviceTemplate ) {
        CQuadDeviceTemplate qdt = _obj as CQuadDeviceTemplate;
        // A template first becomes a new device, initialised from the template and given an empty
        // path, and is registered in the project. Then a function device pointing at that device
        // is created, registered and appended here.
        CQuadDevice qde = (CQuadDevice)CHsProject.Project.CreateItem( CQuadDevice.DataType, true );
        qde.AfterInit( qdt );
        qde.SetFullPath( "", "" );
        CHsProject.Project.AddNewItem( qde );
        CQuadFunctionDevice qfd = (CQuadFunctionDevice)CHsProject.Project.CreateItem( CQuadFunctionDevice.DataType, true );
        qfd.AfterInit( null );
        qfd.SetFullPath( null, null );
        qfd.Device.Resolve( qde );
        qfd.AfterCreate();
        CHsProject.Project.AddNewItem( qfd );
        // Views for the device type are refreshed because a new device now exists in the project.
        FDock.RefreshWindow( CQuadDevice.DataType );
        AddChild( qfd );
        if ( Node != null && Node.TreeView != null ) {
          Node.TreeView.BeginUpdate();
          try {
            TreeNode tn = new TreeNode( qfd.ToNodeString() );
            CMyTreeNodes.InitNewTreeNode( tn, qfd, Node.ContextMenuStrip, false );
            CMyTreeNodes.InsertNode( Node, tn, -1 );
          } finally {
            Node.TreeView.EndUpdate();
          }
        }
        return "changefocus";
      }
      return null;
    }

    //--------------------------------------------------------------------------
    public override bool BeforeClone( CCopyStructure _copy ) {
      // Reset first, so that a caption entered for an earlier clone is not reused by MyClone for a
      // later one.
      _CloneText = null;
      // Copy and Duplicate ask for the new caption, prefilled with the current one. Cancelling
      // returns false; other copy modes go ahead without asking.
      if ( _copy.Mode == CopyMode.Copy || _copy.Mode == CopyMode.Duplicate ) {
        FTextInputBox form = new FTextInputBox();
        form.Init( CTranslate.Lng.Translate( "#msg.duplicate.title" ), CTranslate.Lng.Translate( "#msg.duplicate.text" ), Caption );
        if ( form.ShowDialog() == DialogResult.OK ) {
          _CloneText = form.GetText();
          return true;
        }
        return false;
      }
      return true;
    }

    //--------------------------------------------------------------------------
    public override CMetaObject MyClone( int _newID, Object _tag ) {
      // Takes base data from ImportBaseFrom under _newID and keeps the same path. The caption is
      // the one entered in BeforeClone, or the original caption when none was entered. Children
      // are not copied here.
      CQuadFunction qfc = new CQuadFunction();
      qfc.ImportBaseFrom( this, _newID );
      if ( _CloneText == null ) {
        qfc.SetFullPath( ShortPath, _Caption );
      } else {
        qfc.SetFullPath( ShortPath, _CloneText );
      }
      qfc._BgImage = this._BgImage;
      qfc._UseRoomText = this._UseRoomText;
      qfc._GroupKey = this._GroupKey;
      return qfc;
    }

    //--------------------------------------------------------------------------
    public override void AfterClone( CCopyStructure _copy, object _tag ) {
      base.AfterClone( _copy, _tag );
    }

    //--------------------------------------------------------------------------
    public override TreeNode GetInsertNode( Object _tag ) {
      // The tags "device" and "devicetpl" come from miNew2 and miNew3 in CreatePopup and insert
      // below this function; any other tag inserts beside it, under the parent node.
      if ( _tag is string && ( _tag as string ).CompareTo( "device" ) == 0 ) {
        return Node;
      }
      if ( _tag is string && ( _tag as string ).CompareTo( "devicetpl" ) == 0 ) {
        return Node;
      }
      return Node.Parent;
    }

    //--------------------------------------------------------------------------
    //--- private
    private String _BgImage = String.Empty;
    private String _GroupKey = String.Empty;
    private bool _UseRoomText = false;
    /// <summary>
    /// Caption chosen in BeforeClone for the next MyClone; null means the original caption is kept.
    /// </summary>
    private String _CloneText = null;
  }

  //********************************************************************************
  // CQuadDesigns  
  //********************************************************************************
  public class CQuadDesigns : CMetaObject {
    //--------------------------------------------------------------------------
    // static
    public const int DataType = 999020;

    //--------------------------------------------------------------------------
    public static void CreateGrid( CQuadDesigns _obj, CMyGrid _grid, CMetaObjectCollection _col ) {
      if ( _grid == null ) {
        return;
      }
      _grid.ClearGrid();
      // Rows are built only when exactly one object is selected; with several selected, the grid
      // stays empty after ClearGrid.
      if ( _col.Count == 1 ) {
        // Angezeigte Werte
        PropertyEnumerator rootcategory;
        PropertyEnumerator pe;
        rootcategory = _grid.AppendRootCategory( 1, CTranslate.Lng.Translate( "#grid.maingroup" ) );
        for ( int i = 1; i <= 4; ++i ) {
          // Row ids 11 to 14 and the property names UseDesign1 to UseDesign4 are built from i, so
          // the grid binds by name to the four properties below.
          pe = _grid.AppendProperty( rootcategory, 10 + i, CTranslate.Lng.Translate( "#qcdesigns.design" + i.ToString() ), _obj, "UseDesign" + i.ToString(), CTranslate.Help.Translate( "#qcdesigns.design" + i.ToString() ), new PropertyValueDisplayedAsAttribute( new String[2] { "", "" } ) );
          _grid.InitCheckbox( pe );
        }
      }
    }

    //--------------------------------------------------------------------------
    public static bool CreatePopup( TreeNode _node, object _tag, ContextMenuStrip _cms ) {
      // Uses the read-only base popup, so there are no create or move items.
      CMetaObject.CreateReadOnlyPopup( _node, _tag, _cms );
      return true;
    }

    //--------------------------------------------------------------------------
    //--- public
    public bool UseDesign1 {
      get {
        return _UseDesign1;
      }
      set {
        _UseDesign1 = value;
      }
    }

    //--------------------------------------------------------------------------
    public bool UseDesign2 {
      get {
        return _UseDesign2;
      }
      set {
        _UseDesign2 = value;
      }
    }

    //--------------------------------------------------------------------------
    public bool UseDesign3 {
      get {
        return _UseDesign3;
      }
      set {
        _UseDesign3 = value;
      }
    }

    //--------------------------------------------------------------------------
    public bool UseDesign4 {
      get {
        return _UseDesign4;
      }
      set {
        _UseDesign4 = value;
      }
    }

    //--------------------------------------------------------------------------
    public override void LoadFromXml( XmlReader _xml ) {
      this._ID = parseInt( _xml.GetAttribute( "id" ) );
      // The caption is always the translated settings label rather than a value from the XML, and
      // the path is null.
      SetFullPath( null, CTranslate.Lng.Translate( "#settings.qcdesigns" ) );
      _UseDesign1 = parseBool( _xml.GetAttribute( "design_1" ) );
      _UseDesign2 = parseBool( _xml.GetAttribute( "design_2" ) );
      _UseDesign3 = parseBool( _xml.GetAttribute( "design_3" ) );
      _UseDesign4 = parseBool( _xml.GetAttribute( "design_4" ) );
    }

    //--------------------------------------------------------------------------
    public override void SaveToXml( XmlWriter _xml ) {
      // The attribute names design_1 to design_4 match those read in LoadFromXml.
      _xml.WriteStartElement( "qcdesigns" );
      _xml.WriteAttributeString( "id", this._ID.ToString() );
      _xml.WriteAttributeString( "design_1", this._UseDesign1.ToString() );
      _xml.WriteAttributeString( "design_2", this._UseDesign2.ToString() );
      _xml.WriteAttributeString( "design_3", this._UseDesign3.ToString() );
      _xml.WriteAttributeString( "design_4", this._UseDesign4.ToString() );
      _xml.WriteEndElement();
    }

    //--------------------------------------------------------------------------
    //--- private
    private bool _UseDesign1 = true;
    private bool _UseDesign2 = false;
    private bool _UseDesign3 = false;
    private bool _UseDesign4 = false;
  }
}
