/*
 * Holds the design settings of a popup click area as raw strings read from its XML element.
 * Position, size and four icon names come from the element's own attributes, and text settings
 * come from its "text" and "text_ext" children. Nothing here is parsed or validated, and missing
 * attributes stay null.
 */
using System.Linq;
using System.Xml;

namespace hs_client_framework
{
    public class CPopupClickAreaData
    {
        // from xml
        internal string myKey;
        /// <summary>
        /// Each of these fields is null when its attribute is absent; turning them into numbers or
        /// colours is left to the code that reads them.
        /// </summary>
        internal string myLeft;
        internal string myTop;
        internal string myWidth;
        internal string myHeight;
        internal string myUpIconName;
        internal string myDownIconName;
        internal string mySecIconName;
        internal string mySecDownIconName;
        internal string myPrimeText;
        internal string mySecText;
        internal string myColor;
        internal string mySecColor;
           
        // from xml
        internal CTextData myTextData;
        // from xml
        internal CTextData myExtTextData;

        public CPopupClickAreaData( XmlReader _xml )
        {
            loadXmlData( _xml );
        }

        private void loadXmlData( XmlReader _xml )
        {            
            myKey = _xml.GetAttribute( "key" );
            myLeft = _xml.GetAttribute( "left" );
            myTop = _xml.GetAttribute( "top" );
            myWidth = _xml.GetAttribute( "width" );
            myHeight = _xml.GetAttribute( "height" );
            myUpIconName = _xml.GetAttribute( "up_ico" );
            myDownIconName = _xml.GetAttribute( "down_ico" );
            mySecIconName = _xml.GetAttribute( "sec_ico" );
            mySecDownIconName = _xml.GetAttribute( "sec_down_ico" );

            // Children are read only for a non-empty element. The loop stops at this element's own
            // end tag and leaves the reader there.
            if( !_xml.IsEmptyElement )
            {
                string xmlName = _xml.Name;
                
                while( _xml.Read() )
                {
                    if( _xml.NodeType == XmlNodeType.EndElement && _xml.Name == xmlName )
                        break;

                    if( _xml.NodeType == XmlNodeType.Element )
                    {                        
                        switch( _xml.Name )
                        {
                            // The text and colour attributes are read here as plain strings, and
                            // the same element is also parsed into a CTextData. A second "text"
                            // child would overwrite both.
                            case "text":                                                               
                                myPrimeText = _xml.GetAttribute( "text" );
                                mySecText = _xml.GetAttribute( "sec_text" );
                                myColor = _xml.GetAttribute( "color" );
                                mySecColor = _xml.GetAttribute( "sec_color" );
                                // CTextData reads only attributes, so the reader stays on this
                                // child and the loop goes on from it.
                                myTextData = new CTextData( _xml );
                                break;
                            case "text_ext":                               
                                myExtTextData = new CTextData(_xml);
                                break;
                            default:
                                break;
                        }
                    }
                } // while( _xml.Read() )
            } // if( !_xml.IsEmptyElement )
        }
    }
}
