/*
 * Provides a shared popup for entering a date range as twelve digits: two dates in day, month,
 * year order, with two digits for each part. onDesignData reads the layout from XML, run builds
 * the controls once on a base canvas, and show fills the digits, resets the cursor and adds the
 * popup to the display canvas; hide removes it again. Digit, left, right, OK and Esc presses
 * arrive through onKeyDown, and setDigit, checkDate and calcView keep the digits, the OK state and
 * the display in step. OK and Esc hand the digits to the callback given to show.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using hs_client_framework;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Threading;

namespace valbefen
{
    ///////////////////////////////////////////////////////
    // Page - Timer
    public class CPopupUhrRange : Canvas, IPopupBase
    {
        /// <summary>
        /// Single instance created lazily on first access to _item; it holds the layout read by
        /// onDesignData and the controls built by run.
        /// </summary>
        private static CPopupUhrRange myItem;
        public static CPopupUhrRange _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPopupUhrRange();
                }
                return myItem;
            }
        }

        private int myTop;
        private int myLeft;
        private int myWidth;
        private int myHeight;
        private Canvas baseCanvas;
        private CIconVector bgIcon;
        private string myBgIcon = "";
        private CPopupClickAreaData clickOkData;
        private CPopupClickArea clickOk;
        private CPopupClickAreaData clickEscData;
        private CPopupClickArea clickEsc;
        /// <summary>
        /// Indexed by digit value 0 to 9; a digit with no click_digit element gets no area.
        /// </summary>
        private CPopupClickAreaData[] clickDigitData = new CPopupClickAreaData[10];
        private CPopupClickArea[] clickDigit = new CPopupClickArea[10];
        private CPopupClickAreaData clickLeftData;
        private CPopupClickArea clickLeft;
        private CPopupClickAreaData clickRightData;
        private CPopupClickArea clickRight;
        private CIconVectorData icoDisplayData;
        private CIconVector icoDisplay;
        /// <summary>
        /// One cursor marker per digit position 0 to 11, read from ico_cursor elements with pos 1
        /// to 12.
        /// </summary>
        private CIconVectorData[] icoCursorData = new CIconVectorData[12];
        private CIconVector[] icoCursor = new CIconVector[12];
        private CTextData titleData;
        private CText myTitle;
        /// <summary>
        /// Text slots read from text_display elements with pos 1 to 16; calcView writes the twelve
        /// digits into twelve of them.
        /// </summary>
        private CTextData[] displayValueData = new CTextData[16];
        private CText[] displayValue = new CText[16];

        private Canvas displayCanvas;
        private dlgOnFinish myOnFinish;
        /// <summary>
        /// Cursor position 0 to 11 within aktVal: positions 0 to 5 hold the start date and 6 to 11
        /// the end date.
        /// </summary>
        private int myPos;

        private int[] aktVal = new int[12];
        /// <summary>
        /// Highest digit allowed at each position: 3 for day tens, 1 for month tens and 9
        /// elsewhere, repeated for both dates. This only bounds single digits; an impossible date
        /// such as 39 is caught later by checkDate.
        /// </summary>
        private int[] maxDigit = { 3, 9, 1, 9, 9, 9, 3, 9, 1, 9, 9, 9 };
        /// <summary>
        /// Culture used by checkDate to parse the two dates.
        /// </summary>
        private IFormatProvider culture = new CultureInfo("de-DE", true);

        /// <summary>
        /// Expects the reader on the popup's element. top, left, width and height are required: a
        /// missing or non-numeric one makes int.Parse throw, the error is logged, and no child
        /// elements are read.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            try
            {
                myTop = int.Parse(_xml.GetAttribute("top"));
                myLeft = int.Parse(_xml.GetAttribute("left"));
                myWidth = int.Parse(_xml.GetAttribute("width"));
                myHeight = int.Parse(_xml.GetAttribute("height"));

                myBgIcon = _xml.GetAttribute("ico");

                int pos;
                pos = 0;
                if (!_xml.IsEmptyElement)
                {
                    string endName;
                    endName = _xml.Name;
                    // Children are read up to the end tag that has the element's own name; unknown
                    // element names are skipped.
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == endName)
                        {
                            break;
                        }
                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "title":
                                    titleData = new CTextData(_xml);
                                    break;
                                case "click_ok":
                                    clickOkData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_esc":
                                    clickEscData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_digit":
                                    int digit;
                                    digit = -1;
                                    // A digit outside 0 to 9, or one that is not a number, is
                                    // ignored, which leaves that key without a click area.
                                    if (int.TryParse(_xml.GetAttribute("digit"), out digit))
                                    {
                                        if (digit >= 0 && digit <= 9)
                                        {
                                            clickDigitData[digit] = new CPopupClickAreaData(_xml);
                                        }
                                    }
                                    break;
                                case "click_left":
                                    clickLeftData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_right":
                                    clickRightData = new CPopupClickAreaData(_xml);
                                    break;
                                case "ico_display":
                                    icoDisplayData = new CIconVectorData(_xml);
                                    break;
                                case "ico_cursor":
                                    if (int.TryParse(_xml.GetAttribute("pos"), out pos))
                                    {
                                        // pos is 1-based in the XML and stored 0-based;
                                        // out-of-range positions are dropped.
                                        if (pos >= 1 && pos <= 12)
                                        {
                                            icoCursorData[pos - 1] = new CIconVectorData(_xml);
                                        }
                                    }
                                    break;
                                case "text_display":
                                    if (int.TryParse(_xml.GetAttribute("pos"), out pos))
                                    {
                                        if (pos >= 1 && pos <= 16)
                                        {
                                            displayValueData[pos - 1] = new CTextData(_xml);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Builds every control onto baseCanvas, which is placed at myLeft/myTop inside this
        /// full-size canvas. onDesignData has to run first, since every size and data object comes
        /// from it. run also stores displayCanvas, which show needs before it can display the
        /// popup.
        /// </summary>
        public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        {
            try
            {
                displayCanvas = _displayCanvas;
                Width = _baseWidth;
                Height = _baseHeight;
                SetValue(Canvas.TopProperty, double.Parse("0"));
                SetValue(Canvas.LeftProperty, double.Parse("0"));
                // A transparent brush, unlike no brush, lets the full-size canvas receive mouse
                // input outside baseCanvas.
                Background = new SolidColorBrush(Color.FromArgb(0,0,0,0));

                baseCanvas = new Canvas();
                baseCanvas.Width = myWidth;
                baseCanvas.Height = myHeight;
                baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
                baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);
                bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);

                myTitle = CText.create(titleData, baseCanvas);
                // Each click area gets a key code from CPopupClickArea, and onKeyDown switches on
                // these codes; digit areas use except_digit plus the digit.
                clickOk = CPopupClickArea.create(this, clickOkData, baseCanvas, CPopupClickArea.except_ok);
                clickEsc = CPopupClickArea.create(this, clickEscData, baseCanvas, CPopupClickArea.except_esc);
                for (int i = 0; i <= 9; i++)
                {
                    if (clickDigitData[i] != null)
                    {
                        clickDigit[i] = CPopupClickArea.create(this, clickDigitData[i], baseCanvas, CPopupClickArea.except_digit + i);
                    }
                }
                clickLeft = CPopupClickArea.create(this, clickLeftData, baseCanvas, CPopupClickArea.except_left);
                clickRight = CPopupClickArea.create(this, clickRightData, baseCanvas, CPopupClickArea.except_right);
                icoDisplay = CIconVector.create(icoDisplayData, baseCanvas);
                for (int i = 0; i < 12; i++)
                {
                    if (icoCursorData[i] != null)
                    {
                        icoCursor[i] = CIconVector.create(icoCursorData[i], baseCanvas);
                    }
                }
                for (int i = 0; i < 16; i++)
                {
                    if (displayValueData[i] != null)
                    {
                        displayValue[i] = CText.create(displayValueData[i], baseCanvas);
                    }
                }

                Children.Add(baseCanvas);

                MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
                MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);
                MouseLeave += new MouseEventHandler(this_MouseLeave);
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// A value array whose length is not 12 is ignored, and the previous digits are kept. The
        /// cursor always starts at position 0, and checkDate runs before calcView so that the OK
        /// state matches the digits shown.
        /// </summary>
        public void show(dlgOnFinish _onFinish, int[] _value)
        {
            try
            {
                myPos = 0;
                myOnFinish = _onFinish;
                if (_value.Length == 12)
                {
                    aktVal = _value;
                }
                checkDate();
                calcView();
                // Before run has stored a display canvas, the popup is prepared but not shown.
                if(displayCanvas != null)
                {
                    displayCanvas.Children.Add(this);
                    Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        public void hide()
        {
            try
            {
                // Dropping the callback makes later OK or Esc presses do nothing until show is
                // called again.
                myOnFinish = null;
                Visibility = Visibility.Collapsed;
                if (displayCanvas != null)
                {
                    if(displayCanvas.Children.Contains(this))
                    {
                        displayCanvas.Children.Remove(this);
                    }
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Maps each digit to a text slot: start digits go to slots 0, 1, 3, 4, 6 and 7, and end
        /// digits to slots 8, 9, 11, 12, 14 and 15. Slots 2, 5, 10 and 13 are left as the design
        /// set them.
        /// </summary>
        private void calcView()
        {
            try
            {
                displayValue[0]._text = aktVal[0].ToString();
                displayValue[1]._text = aktVal[1].ToString();
                displayValue[3]._text = aktVal[2].ToString();
                displayValue[4]._text = aktVal[3].ToString();
                displayValue[6]._text = aktVal[4].ToString();
                displayValue[7]._text = aktVal[5].ToString();
                displayValue[8]._text = aktVal[6].ToString();
                displayValue[9]._text = aktVal[7].ToString();
                displayValue[11]._text = aktVal[8].ToString();
                displayValue[12]._text = aktVal[9].ToString();
                displayValue[14]._text = aktVal[10].ToString();
                displayValue[15]._text = aktVal[11].ToString();
                for (int i = 0; i < 12; i++)
                {
                    // Only the cursor marker at myPos is visible.
                    icoCursor[i]._visible = (myPos == i);
                }
                // The secondary state on left and right marks the ends of the row, where moving
                // further does nothing.
                clickLeft._secState = (myPos == 0);
                clickRight._secState = (myPos == 11);
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Neither onOk nor onAbort hides the popup itself; the callback gets true or false along
        /// with the current digits.
        /// </summary>
        private void onOk()
        {
            if (myOnFinish != null)
            {
                myOnFinish(true, aktVal);
            }
        }

        private void onAbort()
        {
            if (myOnFinish != null)
            {
                myOnFinish(false, aktVal);
            }
        }

        /// <summary>
        /// Movement stops at 0 and at 11, but calcView still runs to refresh the cursor.
        /// </summary>
        private void onLeft()
        {
            if (myPos > 0)
            {
                myPos--;
            }
            calcView();
        }

        private void onRight()
        {
            if (myPos < 11)
            {
                myPos++;
            }
            calcView();
        }

        /// <summary>
        /// Builds each date as a dd.MM.yy string from its six digits and parses it exactly with
        /// de-DE. Example: digits 3,1,1,2,2,4 and 0,1,0,2,2,5 give 31.12.24 and 01.02.25, which are
        /// both valid and in order, so OK is enabled. Digits 3,0,0,2,2,4 give 30.02.24, which fails
        /// to parse and blocks OK.
        /// </summary>
        private void checkDate()
        {
            bool ok;
            DateTime von;
            DateTime bis;
            string strValue;
            ok = false;
            von = DateTime.MinValue;
            strValue = aktVal[0].ToString() + aktVal[1].ToString() + "." + aktVal[2].ToString() + aktVal[3].ToString() + "." + aktVal[4].ToString() + aktVal[5].ToString();
            if(DateTime.TryParseExact(strValue, "dd.MM.yy", culture, DateTimeStyles.AllowLeadingWhite, out von))
            {
                bis = DateTime.MinValue;
                strValue = aktVal[6].ToString() + aktVal[7].ToString() + "." + aktVal[8].ToString() + aktVal[9].ToString() + "." + aktVal[10].ToString() + aktVal[11].ToString();
                ok = DateTime.TryParseExact(strValue, "dd.MM.yy", culture, DateTimeStyles.AllowLeadingWhite, out bis);
                // The end date must be strictly later than the start date; equal dates count as
                // rejected.
                ok = ok && (von < bis);
            }
            clickOk._secState = !ok;
        }

        /// <summary>
        /// A digit above maxDigit for the cursor position is ignored, and the cursor does not move.
        /// Otherwise the digit is stored and the cursor advances; after the last digit it stays on
        /// position 11, so further digits overwrite that position.
        /// </summary>
        private void setDigit(int _value)
        {
            if (_value <= maxDigit[myPos])
            {
                aktVal[myPos] = _value;
                if (myPos < 11)
                {
                    myPos++;
                }
                checkDate();
                calcView();
            }
        }

        public void onKeyDown(int _key, bool _isPrimary)
        {
            // Only primary presses have any effect; all other presses are ignored.
            if (_isPrimary)
            {
                switch (_key)
                {
                    case CPopupClickArea.except_ok:
                        // OK in the secondary state that checkDate gives a rejected range is no
                        // primary press, so such a range is not taken.
                        onOk();
                        break;
                    case CPopupClickArea.except_esc:
                        onAbort();
                        break;
                    case CPopupClickArea.except_left:
                        onLeft();
                        break;
                    case CPopupClickArea.except_right:
                        onRight();
                        break;
                    case CPopupClickArea.except_digit:
                    case CPopupClickArea.except_digit + 1:
                    case CPopupClickArea.except_digit + 2:
                    case CPopupClickArea.except_digit + 3:
                    case CPopupClickArea.except_digit + 4:
                    case CPopupClickArea.except_digit + 5:
                    case CPopupClickArea.except_digit + 6:
                    case CPopupClickArea.except_digit + 7:
                    case CPopupClickArea.except_digit + 8:
                    case CPopupClickArea.except_digit + 9:
                        // Subtracting the base code gives the digit 0 to 9.
                        setDigit(_key - CPopupClickArea.except_digit);
                        break;
                }
            }
        }

        public void onKeyUp(int _key, bool _isPrimary)
        {
        }

        public void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
        }

        public void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
        }

        public void this_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Callback given to show: _ok is true for OK and false for Esc, and _val carries the
        /// twelve digits.
        /// </summary>
        public delegate void dlgOnFinish(bool _ok, int[] _val);
    }
}
