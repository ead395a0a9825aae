/*
 * Holds a selected XAML image within a named category. A lookup by file name searches only the
 * images that CXamlManager lists for the current category, so SetCategorie must be called before
 * SetImage(string). Without a selection, the file getters return an empty string and ToString
 * returns a translated no-selection text.
 */
using System;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data {
  //********************************************************************************
  // CQuadMenuImage
  //********************************************************************************
  public class CQuadMenuImage {
    //--------------------------------------------------------------------------
    //--- public
    public string Categorie {
      get {
        return _Categorie;
      }
    }
    //--------------------------------------------------------------------------
    public void SetCategorie( string _cat ) {
      _Categorie = _cat;
    }
    //--------------------------------------------------------------------------
    public void SetImage( string _xamlFile ) {
      // Cleared first, so a file not found in the category leaves nothing selected; the first
      // exact match on the Xaml path wins.
      _Item = null;
      System.Collections.Generic.List<CXamlImageItem> list = CXamlManager.Manager.GetImages( _Categorie );
      for ( int i = 0; i < list.Count; ++i ) {
        if ( list[i].Xaml.CompareTo( _xamlFile ) == 0 ) {
          _Item = list[i];
          break;
        }
      }
    }
    //--------------------------------------------------------------------------
    public void SetImage( CXamlImageItem _item ) {
      _Item = _item;
    }
    //--------------------------------------------------------------------------
    public string GetFile() {
      if ( _Item != null ) {
        return _Item.Xaml;
      }
      return "";
    }
    //--------------------------------------------------------------------------
    public string GetPreviewFile() {
      if ( _Item != null ) {
        return _Item.Preview;
      }
      return "";
    }
    //--------------------------------------------------------------------------
    public override string ToString() {
      if ( _Item == null ) {
        return CTranslate.Lng.Translate( "#link.no_selection" );
      }
      return _Item.Name;
    }
    //--------------------------------------------------------------------------
    public string GetXamlFile() {
      // Returns the same value as GetFile.
      if ( _Item != null ) {
        return _Item.Xaml;
      }
      return "";
    }
    //--------------------------------------------------------------------------
    //--- private
    private string _Categorie = string.Empty;
    private CXamlImageItem _Item = null;
  }
}
