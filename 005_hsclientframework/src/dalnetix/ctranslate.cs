/*
 * Maps translation keys to text for one chosen language. Setting _langCode picks the language and
 * creates an empty dictionary, so it has to happen before translation data is read and before
 * translate is called. readTransData parses a file or a stream. Each "text" element gives a key
 * whose value is the "value" of its "lang" child with a matching id, or else its "default"
 * attribute. translate swaps in that text for keys beginning with "#" and returns anything else
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml;


namespace hs_client_framework
{
    public static class CTranslate
    {
        private static string langCode;
        private static Dictionary<string, string> transDict;

        public static string _langCode
        {
            get { return langCode; }
            // Changing the language discards every loaded translation, so the data has to be read
            // again.
            set { langCode = value; transDict = new Dictionary<string, string>();} 
        }


        public static string translate( string _key )
        {
            // Only keys that start with "#" are looked up. A "#" key with no entry is returned
            // unchanged, so the key itself is shown.
            if( _key != null && _key.StartsWith("#") && transDict.ContainsKey( _key ) )
            {
                return transDict[ _key ];
            }
            return _key;
        }

        public static void readTransData( string _xmlFile )
        {
            try
            {
                XmlReader xml = XmlReader.Create( _xmlFile );
                loadXmlData( xml );
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        public static void readTransData( Stream _xmlStream )
        {
            try
            {
                XmlReader xml = XmlReader.Create( _xmlStream );
                loadXmlData( xml );
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        private static void loadXmlData( XmlReader _xml )
        {            
            try
            {
                if( _xml != null )
                {
                    // Moves to the root element, after which its descendants are read in document
                    // order.
                    _xml.MoveToContent();
                    if( !_xml.IsEmptyElement )
                    {
                        while( _xml.Read() )
                        {
                            if( _xml.NodeType == XmlNodeType.Element )
                            {
                                string xmlId = _xml.Name;

                                switch( xmlId )
                                {
                                    case "text":
                                        string key = _xml.GetAttribute( "key" );
                                        string defaultText = _xml.GetAttribute( "default" );
                                        seekTranslation( key, defaultText, _xml );
                                        break;
                                } // switch( xmlId )
                            } // if( _xml.NodeType == XmlNodeType.Element )
                        } // while( _xml.Read() )
                    } // if( !_xml.IsEmptyElement )
                } // if( _xml != null )
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        /// <summary>
        /// Reads the children of the current "text" element up to its end tag. Example with
        /// _langCode "de": of "lang" children with ids "en" and "de", the "de" value is stored, and
        /// with no "de" child the default is stored instead. If several children match, the last
        /// one wins, and entries read later overwrite earlier ones with the same key.
        /// </summary>
        private static void seekTranslation( string _key, string _text, XmlReader _xml )
        {
            bool bFound = false;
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
                            case "lang":
                                string langId = _xml.GetAttribute( "id" );
                                string langText = _xml.GetAttribute( "value" );
                                if( langId == langCode )
                                {
                                    bFound = true;
                                    transDict[ _key ] = langText;
                                }
                                break;
	                    } // switch( xmlId )
                    } // if( _xml.NodeType == XmlNodeType.Element )
                } // while( _xml.Read() )
            } // if( !_xml.IsEmptyElement )

            if( !bFound ) // no translation found?
            {
                transDict[ _key ] = _text; // use default text
            }
        }


    }
}
