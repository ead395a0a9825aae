/*
 * Shows a date entry popup with six digit positions for day, month and two-digit year, any of
 * which can be -1 and is then shown as "*". onDesignData reads the layout and hotspots from design
 * XML, and run turns them into child controls once; each later show reuses those controls and
 * places the popup on the display canvas. Clicks arrive through onKeyDown as ClickType codes.
 * Digit and joker keys go through setDigit, which edits aktVal, moves the cursor and calls
 * checkDate and calcView to revalidate and redraw. OK and abort hand aktVal to the callback given
 * to show, and hide detaches the popup and drops that callback. onDesignData must run before run,
 * and run before show.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Input;
using hs_client_framework;
using System.Collections.Generic;
using System.Globalization;

namespace valbefen
{
    public class CPopupUhrDate : Canvas, IPopupBase
    {
        /// <summary>
        /// Single shared instance, created on first access to _item; all callers share its layout,
        /// cursor and value state.
        /// </summary>
        private static CPopupUhrDate myItem = null;
        public static CPopupUhrDate _item
        {
            get
            {
                if ( myItem == null )
                {
                    myItem = new CPopupUhrDate();
                }
                return myItem;
            }
        }
        /// <summary>
        /// Position and size of the popup body inside the area that run gives this canvas, read
        /// from the design XML and applied to baseCanvas in run.
        /// </summary>
        private int myTop = 0;
        private int myLeft = 0;
        private int myWidth = 0;
        private int myHeight = 0;

        private Canvas baseCanvas = null;

        private string myBgIcon = "";
        private CIconVector bgIcon = null;

        private CPopupClickAreaData clickOkData = null;
        private CPopupClickArea clickOk = null;

        private CPopupClickAreaData clickEscData = null;
        private CPopupClickArea clickEsc = null;

        private CTextData titleData = null;
        private CText myTitle = null;

        /// <summary>
        /// Indexed by digit value 0 to 9; entries whose click_digit element was absent or invalid
        /// stay null.
        /// </summary>
        private CPopupClickAreaData[] clickDigitData = new CPopupClickAreaData[10];
        private CPopupClickArea[] clickDigit = new CPopupClickArea[10];

        private CPopupClickAreaData clickLeftData = null;
        private CPopupClickArea clickLeft = null;

        private CPopupClickAreaData clickRightData = null;
        private CPopupClickArea clickRight = null;

        private CPopupClickAreaData clickJokerData = null;
        private CPopupClickArea clickJoker = null;

        private CIconVectorData icoDisplayData = null;
        private CIconVector icoDisplay = null;
        /// <summary>
        /// Index 0 to 5 matches the aktVal positions; calcView makes only the icon at myPos visible
        /// to mark the cursor.
        /// </summary>
        private CIconVectorData[] icoCursorData = new CIconVectorData[6];
        private CIconVector[] icoCursor = new CIconVector[6];

        /// <summary>
        /// Eight text slots; calcView writes aktVal into slots 0, 1, 3, 4, 6 and 7 and leaves slots
        /// 2 and 5 untouched.
        /// </summary>
        private CTextData[] displayValueData = new CTextData[8];
        private CText[] displayValue = new CText[8];

        private Canvas displayCanvas = null;

        private dlgOnFinish myOnFinish = null;

        /// <summary>
        /// Day tens, day units, month tens, month units, year tens, year units; a negative entry is
        /// a wildcard. After show is given a six-element array, this field refers to the caller's
        /// array itself, so edits are visible to the caller and the callback receives that same
        /// array.
        /// </summary>
        private int[] aktVal = new int[6];
        /// <summary>
        /// Highest digit setDigit accepts at each position, e.g. the day tens digit is capped at 3
        /// and the month tens digit at 1; combined values such as 39 are caught later by checkDate.
        /// </summary>
        private int[] maxDigit = { 3, 9, 1, 9, 9, 9 };

        /// <summary>
        /// Cursor index into aktVal, kept between 0 and 5 by onLeft, onRight and setDigit.
        /// </summary>
        private int myPos = 0;
        /// <summary>
        /// German culture used by checkDate to parse the assembled "dd.MM.yy" string.
        /// </summary>
        private System.IFormatProvider culture = new System.Globalization.CultureInfo("de-DE", true);

        /// <summary>
        /// Reads the popup's attributes and child elements, starting from the reader positioned on
        /// the popup's start element. A missing or non-numeric top, left, width or height makes
        /// int.Parse throw; the exception is logged and no child elements are read. A repeated
        /// element overwrites the earlier one.
        /// </summary>
        public void onDesignData( XmlReader _xml )
        {
            try
            {
                myTop = int.Parse( _xml.GetAttribute( "top" ) );
                myLeft = int.Parse( _xml.GetAttribute( "left" ) );
                myWidth = int.Parse( _xml.GetAttribute( "width" ) );
                myHeight = int.Parse( _xml.GetAttribute( "height" ) );

                myBgIcon = _xml.GetAttribute( "ico" );
                 // Shared by the ico_cursor and text_display cases to hold the 1-based pos
                 // attribute.
                 int num = 0;
                if ( !_xml.IsEmptyElement )
                {
                    string name = _xml.Name;
                    while ( _xml.Read() )
                    {
                        // Reaching the popup's own end element ends parsing and leaves the reader
                        // on that end element for the caller.
                        if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == name))
                        {
                            return;
                        }
                        if ( _xml.NodeType == XmlNodeType.Element )
                        {
                            switch ( _xml.Name )
                            {
                                case "title":
                                    titleData = new CTextData( _xml );
                                    break;

                                case "click_ok":
                                    clickOkData = new CPopupClickAreaData( _xml );
                                    break;

                                case "click_esc":
                                    clickEscData = new CPopupClickAreaData( _xml );
                                    break;

                                case "click_left":
                                    clickLeftData = new CPopupClickAreaData( _xml );
                                    break;

                                case "click_right":
                                    clickRightData = new CPopupClickAreaData( _xml );
                                    break;

                                case "click_joker":
                                    clickJokerData = new CPopupClickAreaData( _xml );
                                    break;

                                case "click_digit":
                                    int nr = -1;
                                    // Digits are 0-based; a missing, non-numeric or out-of-range
                                    // digit attribute skips the element.
                                    if ( !int.TryParse( _xml.GetAttribute( "digit" ), out nr ) || nr < 0 || nr > 9 )
                                    {
                                        break;
                                    }
                                    clickDigitData[nr] = new CPopupClickAreaData( _xml );
                                    break;

                                case "ico_display":
                                    icoDisplayData = new CIconVectorData( _xml );
                                    break;

                                case "ico_cursor":
                                    // Cursor positions are 1-based in the XML (1 to 6) and stored
                                    // 0-based, so pos 1 lands in icoCursorData[0].
                                    if ( !int.TryParse( _xml.GetAttribute( "pos" ), out num ) || num < 1 || num > 6 )
                                    {
                                        break;
                                    }
                                    icoCursorData[num - 1] = new CIconVectorData( _xml );
                                    break;

                                case "text_display":
                                    // The eight display slots use the same 1-based mapping.
                                    if ( !int.TryParse( _xml.GetAttribute( "pos" ), out num ) || num < 1 || num > 8 )
                                    {
                                        break;
                                    }
                                    displayValueData[num - 1] = new CTextData( _xml );
                                    break;
                            }
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        /// <summary>
        /// Builds the visual tree from the parsed design data. This canvas spans the whole base
        /// area and holds baseCanvas, which carries the background icon, title, click areas,
        /// display icon, cursor icons and text slots. Each click area is created with this popup as
        /// owner and a ClickType code that later comes back through onKeyDown. Array entries with
        /// no design data are skipped and stay null.
        /// </summary>
        public void run( Canvas _displayCanvas, int _baseWidth, int _baseHeight )
        {
            try
            {
                displayCanvas = _displayCanvas;
                Width = _baseWidth;
                Height = _baseHeight;
                SetValue(Canvas.TopProperty, 0.0);
                SetValue(Canvas.LeftProperty, 0.0);
                // A fully transparent brush, rather than no background, makes WPF hit-test this
                // canvas over its whole area, so clicks outside baseCanvas still hit this canvas
                // instead of the controls behind it.
                Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                baseCanvas = new Canvas();
                baseCanvas.Width = myWidth;
                baseCanvas.Height = myHeight;
                baseCanvas.SetValue( Canvas.TopProperty, (double)myTop );
                baseCanvas.SetValue( Canvas.LeftProperty, (double)myLeft );

                bgIcon = CIconVector.create( myBgIcon, myWidth, myHeight, baseCanvas );

                myTitle = CText.create( titleData, baseCanvas );

                clickOk = CPopupClickArea.create( this, clickOkData, baseCanvas, (int)CPopupClickArea.ClickType.OK );

                clickEsc = CPopupClickArea.create( this, clickEscData, baseCanvas, (int)CPopupClickArea.ClickType.ABORT );

                for ( int i = 0; i <= 9; i++ )
                {
                    if ( clickDigitData[i] != null )
                    {
                        // Digit areas report DIGIT plus their digit, and onKeyDown subtracts DIGIT
                        // to get the digit back.
                        clickDigit[i] = CPopupClickArea.create( this, clickDigitData[i], baseCanvas, (int)CPopupClickArea.ClickType.DIGIT + i );
                    }
                }

                clickLeft = CPopupClickArea.create( this, clickLeftData, baseCanvas, (int)CPopupClickArea.ClickType.LEFT );
                clickRight = CPopupClickArea.create( this, clickRightData, baseCanvas, (int)CPopupClickArea.ClickType.RIGHT );
                clickJoker = CPopupClickArea.create( this, clickJokerData, baseCanvas, (int)CPopupClickArea.ClickType.JOKER );

                icoDisplay = CIconVector.create( icoDisplayData, baseCanvas );

                for ( int i = 0; i < 6; i++ )
                {
                    if ( icoCursorData[i] != null )
                    {
                        icoCursor[i] = CIconVector.create( icoCursorData[i], baseCanvas );
                    }
                }

                for ( int i = 0; i < 8; i++ )
                {
                    if ( displayValueData[i] != null )
                    {
                         displayValue[i] = CText.create( displayValueData[i], baseCanvas );
                    }
                }

                Children.Add(baseCanvas);

                // The three mouse handlers have empty bodies; input is handled through onKeyDown.
                this.MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
                this.MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);
                this.MouseLeave += new MouseEventHandler(this_MouseLeave);
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        /// <summary>
        /// Prepares and displays the popup. The cursor returns to the day tens digit and the
        /// callback is stored. A six-element _value replaces aktVal by reference; any other length
        /// keeps the previous values, which start as all zeros. checkDate and calcView run before
        /// the popup is added, so the OK state and the display already match the values. A null
        /// _value throws on Length and is logged, and the popup is then not shown.
        /// </summary>
        public void show( dlgOnFinish _onFinish, int[] _value )
        {
            try
            {
                myPos = 0;
                myOnFinish = _onFinish;
                if ( _value.Length == 6 )
                {
                    aktVal = _value;
                }
                checkDate();
                calcView();
                
                if ( displayCanvas != null )
                {
                    displayCanvas.Children.Add( this );
                    Visibility = Visibility.Visible;
                }
                
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        /// <summary>
        /// Clearing the callback first means a later OK or abort click does nothing until show is
        /// called again. The Contains guard means calling hide twice, or before show, does not try
        /// to remove a child that is not there.
        /// </summary>
        public void hide()
        {
            try
            {
                myOnFinish = null;
                Visibility = Visibility.Hidden;
                if ( displayCanvas != null && displayCanvas.Children.Contains( this ) )
                {
                    displayCanvas.Children.Remove( this );
                }
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        /// <summary>
        /// Copies aktVal into the display text slots, using "*" for any negative digit. It then
        /// shows the cursor icon at myPos and sets the secondary state of the left arrow at
        /// position 0 and of the right arrow at position 5. Text slots 0, 1, 3, 4, 6 and 7, all six
        /// cursor icons and both arrow areas must exist; a missing one throws, is logged, and the
        /// remaining updates are skipped.
        /// </summary>
        private void calcView()
        {
            try
            {
                if ( aktVal[0] < 0 )
                {
                    displayValue[0]._text = "*";
                }
                else
                {
                    displayValue[0]._text = aktVal[0].ToString();
                }
                if ( aktVal[1] < 0 )
                {
                    displayValue[1]._text = "*";
                }
                else
                {
                    displayValue[1]._text = aktVal[1].ToString();
                }
                if ( aktVal[2] < 0 )
                {
                    displayValue[3]._text = "*";
                }
                else
                {
                    displayValue[3]._text = aktVal[2].ToString();
                }
                if ( aktVal[3] < 0 )
                {
                    displayValue[4]._text = "*";
                }
                else
                {
                    displayValue[4]._text = aktVal[3].ToString();
                }
                if ( aktVal[4] < 0 )
                {
                    displayValue[6]._text = "*";
                }
                else
                {
                    displayValue[6]._text = aktVal[4].ToString();
                }
                if ( aktVal[5] < 0 )
                {
                    displayValue[7]._text = "*";
                }
                else
                {
                    displayValue[7]._text = aktVal[5].ToString();
                }
                for ( int i = 0; i < 6; i++ )
                {
                    if ( myPos == i )
                    {
                        icoCursor[i]._visible = true;
                    }
                    else
                    {
                        icoCursor[i]._visible = false;
                    }
                }
                clickLeft._secState = ( myPos == 0 );
                clickRight._secState = ( myPos == 5 );
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
        }

        /// <summary>
        /// Passes true and the live aktVal array to the callback; the popup stays shown until hide
        /// is called.
        /// </summary>
        private void onOk()
        {
            if ( myOnFinish != null )
            {
                myOnFinish( true, aktVal );
            }
        }

        /// <summary>
        /// Passes false with the current aktVal; like onOk, it neither hides the popup nor clears
        /// the callback.
        /// </summary>
        private void onAbort()
        {
            if ( myOnFinish != null )
            {
                myOnFinish( false, aktVal );
            }
        }

        /// <summary>
        /// Moves the cursor one digit left, stopping at 0, and redraws.
        /// </summary>
        private void onLeft()
        {
            if ( myPos > 0 )
            {
                myPos--;
            }
            calcView();
        }

        /// <summary>
        /// Moves the cursor one digit right, stopping at 5, and redraws.
        /// </summary>
        private void onRight()
        {
            if ( myPos < 5 )
            {
                myPos++;
            }
            calcView();
        }

        /// <summary>
        /// Sets the OK area's secondary state to true when the digits do not form an acceptable
        /// date and to false when they do. If the tens digit of day, month or year is a wildcard,
        /// each pair must be either fully wildcard or fully set, with day in 1 to 31, month in 1 to
        /// 12 and any year. Otherwise the six digits must parse as a real calendar date.
        /// </summary>
        private void checkDate()
        {
            bool good;
            if ( aktVal[0] < 0 || aktVal[2] < 0 || aktVal[4] < 0 )
            {
                good = false;
                if ( aktVal[0] < 0 )
                {
                    // Example: day digits -1 and -1 pass, while -1 followed by 5 fails because the
                    // pair is only half wildcard.
                    good = ( aktVal[1] < 0 );
                }
                else if ( aktVal[1] >= 0 )
                {
                    // Example: digits 0 and 7 give day 7 and pass; 0 and 0 give 0 and fail.
                    int day = aktVal[0] * 10 + aktVal[1];
                    good = ( day > 0 && day <= 31 );
                }

                if ( good )
                {
                    good = false;
                    if ( aktVal[2] < 0 )
                    {
                        good = ( aktVal[3] < 0 );
                    }
                    else if ( aktVal[3] >= 0 )
                    {
                        int month = aktVal[2] * 10 + aktVal[3];
                        good = ( month > 0 && month <= 12 );
                    }
                }

                if ( good )
                {
                    good = false;
                    if ( aktVal[4] < 0 )
                    {
                        good = ( aktVal[5] < 0 );
                    }
                    else if ( aktVal[5] >= 0 )
                    {
                        good = true;
                    }
                }
                clickOk._secState = !good;
            }
            else
            {
                DateTime dz = DateTime.MinValue;
                // Example: 3,1,0,2,2,4 becomes "31.02.24", which TryParseExact rejects because
                // February has no 31st, so OK gets its secondary state. A negative units digit, as
                // in "3-1.05.24", also fails to parse.
                String s = aktVal[0] + "" + aktVal[1] + "." + aktVal[2] + aktVal[3] + "." + aktVal[4] + aktVal[5];
                if ( DateTime.TryParseExact( s, "dd.MM.yy", culture, System.Globalization.DateTimeStyles.AllowLeadingWhite, out dz ) )
                {
                    clickOk._secState = false;
                }
                else
                {
                    clickOk._secState = true;
                }
            }
        }

        /// <summary>
        /// Applies one keypad entry at myPos. A negative value is the joker: it sets the whole pair
        /// that holds the cursor to wildcards and jumps to the start of the next pair, e.g. myPos 1
        /// clears both day digits and moves to 2; in the year pair the cursor stops at 5. A digit
        /// above maxDigit for the current position is ignored and the cursor stays. Otherwise the
        /// digit is stored and the cursor advances, staying at 5 at the end. Each accepted change
        /// is checked by checkDate before calcView redraws.
        /// </summary>
        private void setDigit( int _value )
        {
            if ( _value < 0 )
            {
                if ( myPos <= 1 )
                {
                    aktVal[0] = -1;
                    aktVal[1] = -1;
                    myPos = 2;
                }
                else if ( myPos <= 3 )
                {
                    aktVal[2] = -1;
                    aktVal[3] = -1;
                    myPos = 4;
                }
                else if ( myPos <= 5 )
                {
                    aktVal[4] = -1;
                    aktVal[5] = -1;
                    myPos = 5;
                }
                checkDate();
                calcView();
            }
            else
            {
                if ( _value <= maxDigit[myPos] )
                {
                    aktVal[myPos] = _value;
                    if ( myPos < 5 )
                    {
                        myPos++;
                    }
                    checkDate();
                    calcView();
                }
            }
        }

        /// <summary>
        /// Dispatches click codes from the click areas and acts only on primary events. DIGIT plus
        /// n becomes setDigit(n), and JOKER becomes setDigit(-1).
        /// </summary>
        public void onKeyDown( int _key, bool _isPrimary )
        {
            if ( _isPrimary )
            {
                switch ( _key )
                {
                    case (int)CPopupClickArea.ClickType.OK:
                        onOk();
                        break;

                    case (int)CPopupClickArea.ClickType.ABORT:
                        onAbort();
                        break;

                    case (int)CPopupClickArea.ClickType.LEFT:
                        onLeft();
                        break;

                    case (int)CPopupClickArea.ClickType.RIGHT:
                        onRight();
                        break;

                    case (int)CPopupClickArea.ClickType.JOKER:
                        setDigit( -1 );
                        break;

                    case (int)CPopupClickArea.ClickType.DIGIT + 0:
                    case (int)CPopupClickArea.ClickType.DIGIT + 1:
                    case (int)CPopupClickArea.ClickType.DIGIT + 2:
                    case (int)CPopupClickArea.ClickType.DIGIT + 3:
                    case (int)CPopupClickArea.ClickType.DIGIT + 4:
                    case (int)CPopupClickArea.ClickType.DIGIT + 5:
                    case (int)CPopupClickArea.ClickType.DIGIT + 6:
                    case (int)CPopupClickArea.ClickType.DIGIT + 7:
                    case (int)CPopupClickArea.ClickType.DIGIT + 8:
                    case (int)CPopupClickArea.ClickType.DIGIT + 9:
                        setDigit( _key - (int)CPopupClickArea.ClickType.DIGIT );
                        break;
                }
            }
        }

        public void onKeyUp( int _key, bool _isPrimary )
        {
        }

        public void this_MouseLeftButtonDown( object sender, MouseEventArgs e )
        {
        }

        public void this_MouseLeftButtonUp( object sender, MouseEventArgs e )
        {
        }

        public void this_MouseLeave( object sender, EventArgs e )
        {
        }

        /// <summary>
        /// Callback given to show: _ok is true for the OK area and false for abort, and _val is the
        /// popup's aktVal array.
        /// </summary>
        public delegate void dlgOnFinish( bool _ok, int[] _val );
    }
}
