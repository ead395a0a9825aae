/*
 * Builds a shared table of font styles from design XML. CFonts.onDesignData walks the children of
 * the current element and turns each "font" child into a CFontItem, which reads its attributes
 * straight from the reader. Each item is stored under its numeric id in a static dictionary, and
 * getFont reads from that dictionary for the rest of the process.
 */
using System.Collections.Generic;

using System.Xml;

using System.Windows.Media;

namespace hs_client_framework
{
    public class CFontItem
    {
        internal int myId;
        /// <summary>
        /// Defaults apply when an attribute is absent: white text, a black shadow and a zero shadow
        /// offset, while mySize stays 0.
        /// </summary>
        internal Color myColor = Color.FromRgb( 255, 255, 255 );
        internal int mySize;
        internal Color myShadowColor = Color.FromRgb( 0, 0, 0 );

        internal int myShadowX = 0;
        internal int myShadowY = 0;

        public CFontItem( XmlReader _xml )
        {
            loadXmlData( _xml );
        }


        private void loadXmlData( XmlReader _xml )
        {
            // The id is required, because a missing or non-numeric value makes int.Parse throw,
            // and neither this class nor onDesignData catches it.
            myId = int.Parse( _xml.GetAttribute( "id" ) );
            string colorString;
            string sizeString;
            string shadowXString;
            string shadowYString;
            string shadowStringColor;

            sizeString = _xml.GetAttribute( "size" );
            if( sizeString != null )
            {
                mySize = int.Parse( sizeString );
            }

            colorString = _xml.GetAttribute( "color" );
            if( colorString != null )
            {
                myColor = CTools.String2Color( colorString );
            }

            shadowStringColor = _xml.GetAttribute( "shadow_color" );
            if( shadowStringColor != null )
            {
                myShadowColor = CTools.String2Color( shadowStringColor );
            }

            shadowXString= _xml.GetAttribute( "shadow_x" );
            if( shadowXString != null )
            {
                myShadowX = int.Parse( shadowXString );
            }

            shadowYString= _xml.GetAttribute( "shadow_y" );
            if( shadowYString != null )
            {
                myShadowY = int.Parse( shadowYString );
            }
        }
    }

    public static class CFonts
    {
        /// <summary>
        /// The table is shared and is never emptied here, so a second call to onDesignData adds to
        /// it or replaces entries.
        /// </summary>
        private static Dictionary<int, CFontItem> hFonts = new Dictionary<int, CFontItem>();

        public static CFontItem getFont( int _id )
        {
            // An id that was never loaded makes the dictionary indexer throw KeyNotFoundException
            // instead of returning null.
            return hFonts[ _id ];
        }

        public static void onDesignData( XmlReader _xml )
        {            
             // A self-closing element has no children, and reading on would move past it into the
             // content that follows.
             if( !_xml.IsEmptyElement )
             {
                  string xmlName = _xml.Name;

                  while( _xml.Read() )
                  {
                      if( _xml.NodeType == XmlNodeType.EndElement && _xml.Name == xmlName )
                          break;

                      if( _xml.NodeType == XmlNodeType.Element )
                      {
                          string xmlId = _xml.Name;
                          switch( xmlId )
                          {
                              case "font":
                          {            
                              CFontItem newFont = new CFontItem( _xml );
                              // Assigning through the indexer lets a later font with the same id
                              // replace the earlier one.
                              hFonts[ newFont.myId ] = newFont;
                          }
                              break;
                          }
                      } // if( _xml.NodeType == XmlNodeType.Element )
                   } // while( _xml.Read() )
              } // if( !_xml.IsEmptyElement )
        }
    }
}
