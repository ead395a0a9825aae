/*
 * Renders one line of text inside a fixed width, with an optional drop shadow, from CTextData
 * strings or from properties. CText is a Canvas holding one TextBlock for the text and, when a
 * shadow offset is set at run time, a second TextBlock behind it. Property setters only store
 * values until run has built the blocks, and after that they update the visuals. calcText puts the
 * full trimmed text in place, and each layout pass then calls onLayoutUpdated, which shortens the
 * text while it is wider than the box, adding " ..." in normal mode, and finally reports the shown
 * text to a one-shot callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;

using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace hs_client_framework
{
    /// <summary>
    /// Stores raw attribute strings that are null when absent; CText.loadData turns them into
    /// numbers and colours.
    /// </summary>
    public class CTextData
    {
        // from xml
        internal string myLeft;
        internal string myTop;
        internal string myWidth;
        internal string myAlign;
        internal string myFont;
        internal string myColor;
        internal string myText;
        internal string mySize;

        internal string myShadowColor;
        internal string myShadowX;
        internal string myShadowY;

        public CTextData( XmlReader _xml )
        {
            loadXmlData( _xml );
        }

        private void loadXmlData( XmlReader _xml )
        {            
            myLeft = _xml.GetAttribute( "left" );
            myTop = _xml.GetAttribute( "top" );
            myWidth = _xml.GetAttribute( "width" );
            myAlign = _xml.GetAttribute( "align" );
            myFont = _xml.GetAttribute( "font" );

            myColor = _xml.GetAttribute( "color" );
            myText = _xml.GetAttribute( "text" );
            mySize = _xml.GetAttribute( "size" );

            myShadowColor = _xml.GetAttribute( "shadow_color" );
            myShadowX = _xml.GetAttribute( "shadow_x" );
            myShadowY = _xml.GetAttribute( "shadow_y" );
        }
    }

    public class CText : Canvas
    {
        // from xml            
        private int myLeft = 0;
        private int myTop = 0;
        private int myWidth = 0;
        private int mySize = 0;

        /// <summary>
        /// A value of 1 centres the text, 2 aligns it right, and any other value aligns it left.
        /// </summary>
        private int myAlign = 0;
        private int myShadowX = 0;
        private int myShadowY = 0;

        /// <summary>
        /// When this is true, _text passes values through CTranslate, which replaces only keys
        /// starting with "#".
        /// </summary>
        public bool shouldTranslate = true;

        /// <summary>
        /// Controls whether truncated text gets " ..." appended. setMultilineText turns it off, and
        /// a changed _text turns it back on.
        /// </summary>
        private bool withDots = true;
        private string myText = "";
        private Color myFontColor = Color.FromRgb( 255, 255, 255 );
        private Color myShadowColor = Color.FromRgb( 0, 0, 0 );


        /// <summary>
        /// Sets the family that run reads from the static field, so only texts run afterwards use
        /// it; texts already running keep their family.
        /// </summary>
        public static void setFontFamily( string _fontFamily )
        {
            try
            {
                baseFontFamily = new FontFamily( _fontFamily );
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }


        public CText()
        {
        }

        public CText( CTextData _textData )
        {
            loadData( _textData );
        }


        public delegate void DelegateOnLineComplete( string _text );

        /// <summary>
        /// Shows the text without dots and, once layout has cut it at word boundaries to fit the
        /// width, calls the callback once with the part that fits. When the text equals what is
        /// already shown, calcText is skipped and the callback runs at once. The text is not
        /// translated, and run must have been called first because tbText is read.
        /// </summary>
        public void setMultilineText( string _text, DelegateOnLineComplete _onLineComplete )
        {
            try
            {
                onLineComplete = _onLineComplete;
                withDots = false;

                if( _text == null )
                    _text = "";

                if( tbText.Text != _text )
                {
                    myText = _text;
                    calcText();
                }
                else
                {
                    if( onLineComplete != null )
                    {
                        onLineComplete( tbText.Text );
                        onLineComplete = null;
                    }
                }
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        /// <summary>
        /// Switches truncation to dropping characters from the start. It recalculates at once, so
        /// the text must already be running.
        /// </summary>
        public bool _isInputText
        {
            set
            {
                isInputText = value;
                calcText();
            }
        }

        public string _text
        {
            get { return myText; }
            // A null value becomes an empty string. A change made while running goes back to
            // dotted mode and drops any pending multiline callback before recomputing.
            set
            {
                string transText = "";
                if( value != null )
                {
                    if( shouldTranslate )
                    {
                        transText = CTranslate.translate( value );
                    }
                    else
                    {
                        transText = value;
                    }
                }

                if( myText != transText )
                {
                    myText = transText;
                    if( isRunning )
                    {
                        onLineComplete = null;
                        withDots = true;
                        calcText();
                    }
                }
            }
        }

        public int _left
        {
            get { return myLeft; }
            set
            {
                myLeft = value;               
                if( isRunning )
                {
                    this.SetValue( Canvas.LeftProperty, ( double )myLeft );
                }
            }
        }

        public int _top
        {
            get { return myTop; }
            set
            {
                myTop = value;
                if( isRunning )
                {
                    this.SetValue( Canvas.TopProperty, ( double )myTop );                    
                }
            }
        }

        public int _width
        {
            get { return myWidth; }
            set
            {
                myWidth = value;
                if( isRunning )
                {
                    calcText();
                }
            }        
        }

        public int _size
        {
            get { return mySize; }
            set
            {
                mySize = value;
                if( isRunning )
                {
                    calcDesign();
                }
            }
        }
                
        public int _align
        {
            get { return myAlign; }
            set
            {
                myAlign = value;
                if( isRunning )
                {
                    calcText();
                }
            }
        }               

        /// <summary>
        /// Copies the size, colours and shadow offsets from a loaded CFontItem. An id that CFonts
        /// has not loaded makes getFont throw rather than return null.
        /// </summary>
        public int _font
        {
            set
            {
                CFontItem fontItem = CFonts.getFont( value );
                if( fontItem!= null )
                {
                    mySize = fontItem.mySize;
                    myFontColor = fontItem.myColor;
                    myShadowColor = fontItem.myShadowColor;
                    myShadowX = fontItem.myShadowX;
                    myShadowY = fontItem.myShadowY;

                    // Shadow offsets set here do not create a shadow block; only run creates one.
                    if( isRunning )
                    {
                        calcDesign();
                    }
                }
            }
        }

        public Color _fontColor
        {
            get { return myFontColor; }
            set
            {
                myFontColor = value;
                if( isRunning )
                    tbText.Foreground = new SolidColorBrush( myFontColor );
            }
        }

        public Color _shadowColor
        {
            set
            {
                myShadowColor = value;
                if( isRunning )
                {
                    if( tbShadow != null )
                    {
                        tbShadow.Foreground = new SolidColorBrush( myShadowColor );
                    }
                }
            }
        }

        public int _shadowX
        {
            set
            {
                myShadowX = value;
                if( isRunning )
                {
                    if( this.tbShadow != null )
                    {
                        tbShadow.SetValue( Canvas.LeftProperty, ( double )myShadowX );                            
                    }
                }
            }
        }

        public int _shadowY
        {
            set
            {
                myShadowY = value;
                if( isRunning )
                {
                    if( this.tbShadow != null )
                    {
                        tbShadow.SetValue( Canvas.TopProperty, ( double )myShadowY );
                    }
                }
            }
        }

        /// <summary>
        /// Builds, attaches and starts a text in one step. Null data returns null and adds nothing
        /// to the parent.
        /// </summary>
        public static CText create( CTextData _data, Canvas _parent )
        {
            if( _data != null )
            {
                CText newText = new CText( _data );                
                newText.run( _parent );
                return newText;                
            }
            return null;
        }


        /// <summary>
        /// Shared by every CText and set through setFontFamily; run copies it into the blocks.
        /// </summary>
        private static FontFamily baseFontFamily;
        private TextBlock tbText;
        private TextBlock tbShadow;
        private bool isRunning = false;

        /// <summary>
        /// A one-shot callback that is cleared after it runs and whenever _text changes while
        /// running.
        /// </summary>
        DelegateOnLineComplete onLineComplete = null;

        /// <summary>
        /// The canvas is added to the parent before its children are built, and the parent is
        /// remembered for clear.
        /// </summary>
        public void run( Canvas _parent )
        {
            myParent = _parent;
            _parent.Children.Add( this );
            run();
        }

        public void run()
        {
            try
            {
                // This is set first, so property setters used afterwards go straight to the
                // visuals.
                isRunning = true;
                tbText = new TextBlock();
                // Each layout pass of the text block runs the truncation step in onLayoutUpdated.
                tbText.LayoutUpdated += new EventHandler( onLayoutUpdated );                

                tbText.FontFamily = baseFontFamily;
                tbText.FontSize = ( double )mySize;

                // The shadow block exists only when an offset is non-zero at this point. It is
                // added before tbText, so the text is drawn on top of it.
                if( myShadowX != 0 || myShadowY != 0 )
                {
                    tbShadow = new TextBlock();                
                    tbShadow.FontFamily = baseFontFamily;
                    tbShadow.FontSize = ( double )mySize;
                    tbShadow.Foreground = new SolidColorBrush( myShadowColor );
                    tbShadow.SetValue( Canvas.TopProperty, ( double )myShadowY );
                    tbShadow.SetValue( Canvas.LeftProperty, ( double )myShadowX );
                    this.Children.Add( tbShadow );
                }
                
                this.SetValue( Canvas.TopProperty, ( double )myTop );
                this.SetValue( Canvas.LeftProperty, ( double )myLeft );
                
                // The text sits at the canvas origin, and the shadow is offset from it by
                // myShadowX and myShadowY.
                tbText.SetValue( Canvas.TopProperty, ( double )0 );
                tbText.SetValue( Canvas.LeftProperty, ( double )0 );
                
                tbText.Foreground = new SolidColorBrush( myFontColor );   
              
                this.Children.Add( tbText );

                calcText();             
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        public void clear()
        {
            try
            {
                if( tbShadow != null )
                {
                    this.Children.Remove( tbShadow );
                    tbShadow = null;
                }
                if( tbText != null )
                {
                    // A new delegate for the same instance method compares equal, so this removes
                    // the handler that run added.
                    tbText.LayoutUpdated -= new EventHandler( onLayoutUpdated );
                    this.Children.Remove( tbText );
                    tbText = null;
                }
                if( myParent != null )
                {
                    myParent.Children.Remove( this );
                    myParent = null;
                }
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }            

        public bool _visible
        {
            get { return this.Visibility == Visibility.Visible; }
            set
            {
                if( value )
                {
                    // Showing the text recalculates it, so truncation starts again from the full
                    // text.
                    this.Visibility = Visibility.Visible;
                    calcText();
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                }
            }
        }      

        /// <summary>
        /// Runs before run, so the setters only store values. _font is applied before _fontColor
        /// and _size, so explicit colour and size attributes override the font's values, and the
        /// text comes last and is translated. A parse error or an unknown font id stops at that
        /// field, and the remaining fields keep their defaults.
        /// </summary>
        private void loadData( CTextData _data )
        {
            try
            {              
                if( _data.myLeft != null)
                {
                    _left = int.Parse( _data.myLeft );
                }
                if( _data.myTop != null )
                {
                    _top = int.Parse( _data.myTop );
                }
                if( _data.myWidth != null )
                {
                    _width = int.Parse( _data.myWidth );
                }
                if( _data.myAlign != null )
                {
                    _align = int.Parse( _data.myAlign );
                }
                if( _data.myFont != null )
                {
                    _font = int.Parse( _data.myFont );
                }
                if( _data.myColor != null )
                {
                    _fontColor = CTools.String2Color( _data.myColor );
                }
                if( _data.mySize != null )
                {
                    _size = int.Parse( _data.mySize );
                }
                if( _data.myShadowColor != null )
                {
                    _shadowColor = CTools.String2Color( _data.myShadowColor );
                }
                if( _data.myShadowX != null )
                {
                    _shadowX = int.Parse( _data.myShadowX );
                }
                if( _data.myShadowY != null )
                {
                    _shadowY = int.Parse( _data.myShadowY );
                }
                if( _data.myText != null )
                {
                    _text = _data.myText;
                }
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        /// <summary>
        /// Shortens calcTmpText by one step per layout pass while the text block is wider than
        /// myWidth. Setting the new Text brings another pass, so the steps repeat until the text
        /// fits or nothing is left. bOk is cleared only when a cut leaves text to try again;
        /// otherwise the pending callback fires with the text as shown.
        /// </summary>
        internal void onLayoutUpdated( Object obj, EventArgs e )
        {
            bool bOk = true;
            try
            {
                double width = tbText.ActualWidth;
                if( width > myWidth )
                {
                    // Input mode drops the first three characters, which keeps the end of the text
                    // visible.
                    if( isInputText )
                    {
                        if( calcTmpText != null && calcTmpText.Length > 0 )
                        {
                           calcTmpText = calcTmpText.Substring( 3, calcTmpText.Length - 3 );
                           bOk = false;
                           tbText.Text = calcTmpText;
                           if( tbShadow != null )
                           {
                               tbShadow.Text = calcTmpText;
                           }
                        }
                    }
                    else
                    {
                        // Normal mode cuts at the last space, for example "aa bb cc" becomes "aa
                        // bb" and then "aa". Without a space it drops the last three characters,
                        // and with three or fewer left it empties the text and keeps bOk true.
                        if( calcTmpText != null && calcTmpText.Length > 0 )
                        {
                            int lastSpace = calcTmpText.LastIndexOf( ' ' );
                            if( lastSpace >= 0 )
                            {
                                calcTmpText = calcTmpText.Substring( 0, lastSpace );
                                bOk = false;
                            }
                            else if( calcTmpText.Length > 3 )
                            {
                                calcTmpText = calcTmpText.Substring( 0, calcTmpText.Length - 3 );
                                bOk = false;
                            }
                            else
                                calcTmpText = "";

                            // The dots are added only to what is shown and not to calcTmpText, so
                            // each later cut works on the text alone.
                            if( withDots )
                            {
                                tbText.Text = calcTmpText + " ...";
                                if( tbShadow != null )
                                {
                                    tbShadow.Text = calcTmpText + " ...";
                                }
                            }
                            else
                            {
                                tbText.Text = calcTmpText;
                                if( tbShadow != null )
                                {
                                    tbShadow.Text = calcTmpText;
                                }
                            }
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }

            if( bOk )
            {
                if( onLineComplete != null )
                {
                    onLineComplete( tbText.Text );
                    onLineComplete = null;
                }
            }
        }

        /// <summary>
        /// Resets both blocks to the full trimmed text, the width and the alignment. It also resets
        /// calcTmpText, so the next layout passes truncate from the start. It reads tbText, so run
        /// must have built the blocks first.
        /// </summary>
        private void calcText()
        {
            try
            {
                string text = null;
                if( myText != null )
                {
                    text = myText.Trim();
                }

                if( tbShadow != null )
                {
                    tbShadow.Text = text;
                    tbShadow.Width = ( double )myWidth;
                    tbShadow.VerticalAlignment = VerticalAlignment.Top;
                    if( myAlign == 1 )
                    {
                        tbShadow.TextAlignment = TextAlignment.Center;
                    }
                    else if( myAlign == 2 )
                    {
                        tbShadow.TextAlignment = TextAlignment.Right;
                    }
                    else
                    {
                        tbShadow.TextAlignment = TextAlignment.Left;
                    }
                }

                tbText.Text = text;
                tbText.Width = ( double )myWidth;
                tbText.VerticalAlignment = VerticalAlignment.Top;
                if( myAlign == 1 )
                {
                    tbText.TextAlignment = TextAlignment.Center;
                }
                else if( myAlign == 2 )
                {
                    tbText.TextAlignment = TextAlignment.Right;
                }
                else
                {
                    tbText.TextAlignment = TextAlignment.Left;
                }

                calcTmpText = text;                
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }

        }

        private void calcDesign()
        {
            try
            {
                tbText.FontSize = ( double )mySize;
                tbText.Foreground = new SolidColorBrush( myFontColor );

                if( myShadowX != 0 || myShadowY != 0 )
                {
                    tbShadow.FontSize = ( double )mySize;
                    tbShadow.Foreground = new SolidColorBrush( myShadowColor );
                }
                calcText();
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        /// <summary>
        /// The text currently being fitted, without any " ..." suffix that may be on screen.
        /// </summary>
        private string calcTmpText;
        private Canvas myParent;
        private bool isInputText = false;

    }

}
