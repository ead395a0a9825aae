/*
 * Defines a rectangular screen panel that hosts a set of content plugins. CPanelQuadData keeps the
 * panel's raw XML attributes, and CPanelQuad parses them into its position and size. Contents are
 * added with registerContent; run then builds a background display and a CQuadControl and starts
 * every content on that display. After run the first content is shown, and showContent switches
 * between contents by list index. The send methods forward broadcasts, aborts, halts and
 * config-state changes to every registered content, each call in its own try block so one failing
 * content does not stop the rest.
 */
using hs_client_framework;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml;

namespace valbefen
{
    /// <summary>
    /// Background layer of a panel, always placed at 0,0 inside its parent and sized to the panel,
    /// with an optional background icon filling it.
    /// </summary>
    class CQuadDisplay : Canvas
    {
        int myLeft = 0;
        int myTop = 0;
        public int myWidth = 0;
        public int myHeight = 0;

        string myIcoBgName = null;
        CIconVector myIcoBg = null;

        public CQuadDisplay( int _width, int _height, string _icoBgName )
        {
            myWidth = _width;
            myHeight = _height;
            myIcoBgName = _icoBgName;
        }

        public void run()
        {
            try
            {
                Width = myWidth;
                Height = myHeight;
                SetValue( Canvas.LeftProperty, (double)myLeft );
                SetValue( Canvas.TopProperty, (double)myTop );

                // A null icon name, from a missing ico_bg attribute, leaves the layer without a
                // background icon.
                if ( myIcoBgName != null )
                {
                    myIcoBg = CIconVector.create( myIcoBgName, myWidth, myHeight, this );
                }
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }
    }

    /// <summary>
    /// Attribute values are kept as strings, with null for missing ones; CPanelQuad.loadData does
    /// the number parsing.
    /// </summary>
    class CPanelQuadData
    {
        internal string myLeft = null;
        internal string myTop = null;
        internal string myWidth = null;
        internal string myHeight = null;
        internal string myId = null;
        internal string myIcoBgName = null;
        internal string myTitle = null;

        public CPanelQuadData( XmlReader _xml )
        {
            loadXmlData( _xml );
        }

        private void loadXmlData( XmlReader _xml )
        {
            myId = _xml.GetAttribute( "id" );
            myLeft = _xml.GetAttribute( "left" );
            myTop = _xml.GetAttribute( "top" );
            myWidth = _xml.GetAttribute( "width" );
            myHeight = _xml.GetAttribute( "height" );
            myIcoBgName = _xml.GetAttribute( "ico_bg" );
            myTitle = _xml.GetAttribute( "title" );
        }
    }
    class CPanelQuad : Canvas
    {
        public int myLeft = 0;
        public int myTop = 0;
        public int myWidth = 0;
        public int myHeight = 0;
        public string myTitle = null;

        private CQuadControl myControl = null;

        private CQuadDisplay myDisplay = null;

        private List<IQuadContent> myContentList = null;
        private List<int> myContentPosList = null;
        private Dictionary<int, IQuadContent> myContentDict = null;

        private IQuadContent myAktContent = null;

        private CPanelQuadData myPanelQuadData = null;

        public int myId = 0;

        public CPanelQuad( CPanelQuadData _quadData )
        {
            myContentList = new List<IQuadContent>();
            myContentPosList = new List<int>();
            myContentDict = new Dictionary<int, IQuadContent>();
            loadData( _quadData );
        }

        /// <summary>
        /// Parses the numeric attributes and raises the shared CQuads.maxQuad to the highest panel
        /// id seen. A missing or non-numeric value throws from int.Parse and is logged. The fields
        /// after it keep their defaults, and myPanelQuadData stays null, so a later run fails at
        /// the display step and that failure is logged too.
        /// </summary>
        private void loadData( CPanelQuadData _data )
        {
            try
            {
                myId = int.Parse( _data.myId );
                CQuads.maxQuad = Math.Max( CQuads.maxQuad, myId );
                myLeft = int.Parse( _data.myLeft );
                myTop = int.Parse( _data.myTop );
                myWidth = int.Parse( _data.myWidth );
                myHeight = int.Parse( _data.myHeight );
                myTitle = _data.myTitle;

                Width = myWidth;
                Height = myHeight;
                SetValue( Canvas.LeftProperty, (double)myLeft );
                SetValue( Canvas.TopProperty, (double)myTop );
                myPanelQuadData = _data;
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        /// <summary>
        /// Does nothing until run has created the control.
        /// </summary>
        public void selectTab( int _id, int _pos )
        {
                if ( myControl != null )
                {
                    myControl.selectTab( _id, _pos );
                }
        }

        public void sendBroadcast( string _msg, string _value )
        {
            foreach ( IQuadContent content in myContentList )
            {
                try
                {
                    content.onBroadcast( _msg, _value );
                }
                catch ( Exception ex )
                {
                    CLog.logError( ex.ToString() );
                }
            }
        }

        public void sendAbortAction()
        {
            foreach ( IQuadContent content in myContentList )
            {
                try
                {
                    content.onAbortAction();
                }
                catch ( Exception ex )
                {
                    CLog.logError( ex.ToString() );
                }
            }
        }

        /// <summary>
        /// Failures while halting are swallowed without logging, unlike the other send methods.
        /// </summary>
        public void sendHaltPlugin()
        {
            foreach ( IQuadContent content in myContentList )
            {
                try
                {
                    content.onHaltPlugin();
                }
                catch { }
            }
        }

        public void setConfigState( bool _state )
        {
            foreach ( IQuadContent content in myContentList )
            {
                try
                {
                    content.onSetConfigState( _state );
                }
                catch ( Exception ex )
                {
                    CLog.logError( ex.ToString() );
                }
            }
        }

        /// <summary>
        /// Contents must be registered before run, which starts and shows only the contents already
        /// in the list. The list add comes before the dictionary add, so a duplicate _id makes
        /// Dictionary.Add throw after the content is already in the list; the exception is logged.
        /// </summary>
        public void registerContent( IQuadContent _quadContent )
        {
            try
            {
                myContentList.Add( _quadContent );
                myContentDict.Add( _quadContent._id, _quadContent );
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        public bool containsPlugin( IQuadContent _quadContent )
        {
            try
            {
                return myContentList.Contains( _quadContent );
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
            return false;
        }

        public void run()
        {
            try
            {
                // Keeps content that reaches outside the panel rectangle from being drawn.
                ClipToBounds = true;
                myContentPosList.Clear();

                // The display is added before the control, so the control is drawn above it in
                // this canvas.
                myDisplay = new CQuadDisplay( myWidth, myHeight, myPanelQuadData.myIcoBgName );
                Children.Add( myDisplay );
                myDisplay.run();

                myControl = new CQuadControl( this, myContentList );
                Children.Add( myControl );
                myControl.run();

                // Each content starts on the display layer in its own try block, so one failing
                // start still lets the rest run.
                foreach ( IQuadContent content in myContentList )
                {
                    try
                    {
                        content.run( myDisplay );
                    }
                    catch ( Exception ex )
                    {
                        CLog.logError( ex.ToString() );
                    }
                }

                // The first registered content becomes the active one at position 0; with no
                // contents, nothing is shown.
                if ( myContentList.Count > 0 )
                {
                    myAktContent = myContentList[0];
                    myAktContent.show( 0 );
                }
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        /// <summary>
        /// Clears the active content, then shows the content at list index _key at position _pos.
        /// An index at or beyond Count leaves no content active. A negative index passes the check,
        /// throws in the indexer and is logged, which also leaves no content active.
        /// </summary>
        public void showContent( int _key, int _pos )
        {
            try
            {
                if ( myAktContent != null )
                {
                    myAktContent.clear();
                    myAktContent = null;
                }
                if ( myContentList.Count > _key )
                {
                    myAktContent = myContentList[_key];
                    myAktContent.show( _pos );
                }
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        public void clearContent()
        {
            try
            {
                if ( myAktContent != null )
                {
                    myAktContent.clear();
                    myAktContent = null;
                }
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        /// <summary>
        /// Only a change from a non-visible state pushes the panel's title to the status panel, so
        /// repeated calls do not set it again.
        /// </summary>
        public void doShow()
        {
            try
            {
                if ( Visibility != Visibility.Visible )
                {
                    if ( myTitle != null )
                    {
                        CPanelStatus._item.setTitle( myTitle, true );
                    }
                    Visibility = Visibility.Visible;
                }
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        /// <summary>
        /// When CConfig.designKey is 2, the active content is also cleared on hiding; otherwise it
        /// stays active while the panel is collapsed.
        /// </summary>
        public void doHide()
        {
            if ( CConfig.designKey == 2 )
            {
                clearContent();
            }
            if ( Visibility != Visibility.Collapsed )
            {
                Visibility = Visibility.Collapsed;
            }
        }
    }
}
