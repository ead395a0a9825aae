/*
 * Numeric entry popup: a keypad whose display edits a value as a string and returns it through a
 * callback only when it lies within a configured range. CPopupNum is a lazily created single
 * instance. onDesignData reads its layout from design XML, run builds the visuals once on a
 * display canvas, and show then adds the popup to that canvas for each edit, with a CPopupNumData
 * giving unit, precision, length and range. Key presses arrive through onKeyDown as codes 1 to 16
 * and edit the digit string aktAnzeige and the sign aktSign. displayValue refreshes the text and
 * the OK key state after every change. endOk and endAbort hide the popup and call the caller's
 * delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using hs_client_framework;

namespace valbefen  //clientAppDesign
{
    /// <summary>
    /// Per-field entry limits and captions read from template XML; attributes that are absent keep
    /// the defaults below.
    /// </summary>
    class CPopupNumData
    {
        public string myUnit;
        /// <summary>
        /// Number of digits allowed after the decimal separator; zero makes the separator key do
        /// nothing.
        /// </summary>
        public int myPrec = 0;
        /// <summary>
        /// Number of digits allowed before the decimal separator.
        /// </summary>
        public int myLen = 0;
        public double myMin = 0;
        public double myMax = 0;
        public string myTitle = "";
        /// <summary>
        /// min and max are parsed in the German number format, so attribute values use a comma, as
        /// in -10,5. A missing title leaves myTitle null.
        /// </summary>
        public void onTemplateData(XmlReader _xml)
        {
            myUnit = _xml.GetAttribute("unit");
            myTitle = _xml.GetAttribute("title");
            string val = _xml.GetAttribute("prec");
            if (val != null)
            {
                myPrec = int.Parse(val);
            }
            val = _xml.GetAttribute("len");
            if (val != null)
            {
                myLen = int.Parse(val);
            }
            val = _xml.GetAttribute("min");
            if (val != null)
            {
                myMin = double.Parse(val, CMain._item.cultureInfoGerman.NumberFormat);
            }
            val = _xml.GetAttribute("max");
            if (val != null)
            {
                myMax = double.Parse(val, CMain._item.cultureInfoGerman.NumberFormat);
            }
        }
    }

    class CPopupNum : Canvas, IPopupBase
    {
        /// <summary>
        /// Backing field for _item, created on first access.
        /// </summary>
        private static CPopupNum myItem;
        private Canvas baseCanvas;
        public int myWidth;
        public int myHeight;
        public string myBgIcon = "";
        CIconVector bgIcon;
        public List<CPopupClickArea> listClick;
        public List<CPopupClickAreaData> listClickData;
        /// <summary>
        /// Static text items from design XML; run creates them on baseCanvas.
        /// </summary>
        public List<CTextData> myStack;
        private DelegateOnValue onValue;
        private DelegateOnAbort onAbort;
        private object myParent;
        private CDeviceItem deviceItem;
        private Canvas displayCanvas;
        private CTextData myTitleData;
        private CText myTitle;
        private CTextData myDisplayData;
        private CText myDisplay;

        /// <summary>
        /// Click area with key code 16, found in run; its secondary state marks an out-of-range
        /// value.
        /// </summary>
        private CPopupClickArea myOkClick;
        /// <summary>
        /// Digits of the current entry without sign, using the German decimal separator, such as
        /// 12,5.
        /// </summary>
        private string aktAnzeige = "0";
        /// <summary>
        /// Either empty or "- ". It is kept apart from aktAnzeige so the digit length checks and
        /// parsing never see the sign.
        /// </summary>
        private string aktSign = "";
        /// <summary>
        /// True right after show, so the first digit or separator replaces the prefilled value
        /// instead of extending it.
        /// </summary>
        private bool isFirstKey = true;

        private CPopupNumData popupNumData;
        /// <summary>
        /// Set at the end of run. addDigit and addKomma split on it, so key input before run fails.
        /// </summary>
        char[] decSep;

        /******************************
         * 
         * ****************************/
        public delegate void DelegateOnValue(double _value, object _parent, CDeviceItem _deviceItem);
        public delegate void DelegateOnAbort(object _parent, CDeviceItem _deviceItem);

        /******************************
        * 
        * ****************************/
        public static CPopupNum _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPopupNum();
                }
                return (myItem);
            }
        }
        /******************************
         * 
         * ****************************/
        public CPopupNum()
        {
            listClick = new List<CPopupClickArea>();
            listClickData = new List<CPopupClickAreaData>();
            myStack = new List<CTextData>();
            Visibility = Visibility.Hidden;
        }
        public void show(object _parent, CDeviceItem _deviceItem, DelegateOnValue _onValue, DelegateOnAbort _onAbort, double _value, CPopupNumData _popupNumData)
        {
            try
            {
                // show does nothing until run has set displayCanvas.
                if (displayCanvas != null)
                {
                    displayCanvas.Children.Add(this);
                    myParent = _parent;
                    deviceItem = _deviceItem;
                    onValue = _onValue;
                    onAbort = _onAbort;
                    // Resets per-edit state; the title and display text objects built in run are
                    // reused on every show.
                    isFirstKey = true;
                    popupNumData = _popupNumData;
                    aktSign = "";
                    // Example: -3.46 with precision 1 rounds to -3.5 and formats as "-3,5", which
                    // the lines below split into sign "- " and digits "3,5".
                    aktAnzeige = Math.Round(_value, popupNumData.myPrec).ToString(CMain._item.cultureInfoGerman.NumberFormat);
                    if (aktAnzeige.StartsWith("-"))
                    {
                        aktSign = "- ";
                        aktAnzeige = aktAnzeige.Substring(1);
                    }
                    if (myTitle != null)
                    {
                        myTitle._text = _popupNumData.myTitle;
                    }
                    displayValue();
                    Visibility = Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
        /******************************
         * 
         * ****************************/
        public void hide()
        {
            try
            {
                Visibility = Visibility.Hidden;
                if (displayCanvas != null)
                {
                    // The Contains check lets hide run even when the popup is not on the canvas.
                    if (displayCanvas.Children.Contains(this))
                    {
                        displayCanvas.Children.Remove(this);
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
        /*****************************
        * 
        * ***************************/
        public void onDesignData(XmlReader _xml)
        {
            // width and height are required; without them int.Parse throws to the caller, as this
            // method has no catch.
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myBgIcon = _xml.GetAttribute("ico");
            if (!_xml.IsEmptyElement)
            {
                // Reads child elements until the closing tag of this element, leaving the reader
                // on that tag for the caller.
                string suptag = _xml.Name;
                while (_xml.Read())
                {
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == suptag))
                    {
                        break;
                    }
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "click":
                                CPopupClickAreaData click = new CPopupClickAreaData(_xml);
                                listClickData.Add(click);
                                break;
                            case "text":
                                CTextData txt = new CTextData(_xml);
                                myStack.Add(txt);
                                break;
                            case "title":
                                // Only one title and one display element are kept; a later one
                                // replaces an earlier one.
                                myTitleData = new CTextData(_xml);
                                break;
                            case "display":
                                myDisplayData = new CTextData(_xml);
                                break;
                        }
                    }
                }
            }
        }
        /*****************************
        * 
        * **************************/
        private void clearDigit()
        {

            // Backspace removes the last character and leaves the sign alone. Example: "12,5"
            // becomes "12,", then "12", then "1", then "0".
            if (aktAnzeige.Length > 1)
            {
                aktAnzeige = aktAnzeige.Substring(0, aktAnzeige.Length - 1);
            }
            else
            {
                aktAnzeige = "0";
            }
            displayValue();
            isFirstKey = false;
        }
        private void clearAll()
        {
            // Clears the digits but keeps the sign.
            aktAnzeige = "0";
            displayValue();
            isFirstKey = false;
        }
        private void toggleSign()
        {
            if (aktSign == "")
            {
                // A minus sign is only offered when the range allows negatives. With myMin at 0 or
                // more the key just clears isFirstKey.
                if (popupNumData.myMin < 0)
                {
                    aktSign = "- ";
                }
            }
            else
            {
                aktSign = "";
            }
            displayValue();
            isFirstKey = false;
        }
        private void addKomma()
        {
            // On the first key the separator starts a fresh "0," entry. A second separator is
            // refused because the split already gives two parts.
            if (popupNumData.myPrec > 0)
            {
                if (isFirstKey)
                {
                    aktAnzeige = "0";
                }
                string[] parts = aktAnzeige.Split(decSep);
                if (parts.Length == 1)
                {
                    aktAnzeige = aktAnzeige + decSep[0];
                }
            }
            displayValue();
            isFirstKey = false;
        }
        private void addDigit(string _digit)
        {
            if (isFirstKey)
            {
                aktAnzeige = "0";
            }
            // A lone "0" is replaced rather than extended, so leading zeros never build up.
            if (aktAnzeige == "0")
            {
                aktAnzeige = _digit;
            }
            else
            {
                string[] parts = aktAnzeige.Split(decSep);
                if (parts.Length == 1)
                {
                    // The integer part is capped at myLen digits and the fraction at myPrec.
                    // Example: with myLen 3 and precision 1, "123" refuses a fourth digit and
                    // "12,3" refuses a second decimal.
                    if (parts[0].Length < popupNumData.myLen)
                    {
                        aktAnzeige += _digit;
                    }
                }
                else if (parts.Length == 2)
                {
                    if (parts[1].Length < popupNumData.myPrec)
                    {
                        aktAnzeige += _digit;
                    }
                }
            }
            displayValue();
            isFirstKey = false;
        }
        /// <summary>
        /// The OK key is shown in its secondary state while the value is outside [myMin, myMax].
        /// Parsing uses the German format, as does the separator used in the input.
        /// </summary>
        private void displayValue()
        {
            // The sign and unit are shown but kept out of the parsed string; a null myUnit
            // concatenates as empty text.
            myDisplay._text = aktSign + aktAnzeige + popupNumData.myUnit;
            double val = double.Parse(aktAnzeige, CMain._item.cultureInfoGerman.NumberFormat);
            if (aktSign != "")
            {
                // The sign is applied here because aktAnzeige never holds it.
                val *= -1.0;
            }
            if (myOkClick!=null)
            {
                // Example: range 0 to 100 with entry "- 5" sets the secondary state, and so does
                // 150; 42 clears it.
                myOkClick._secState = !(val >= popupNumData.myMin) || !(val <= popupNumData.myMax);
            }
        }
        /************************
        * 
        * ***********************/
        public void onKeyDown(int _key, bool _isPrimary)
        {
            // Only primary key events act. 1 to 9 and 11 are digits, 10 is sign, 12 separator, 13
            // clear, 14 backspace, 15 abort and 16 OK.
            if (_isPrimary)
            {
                switch (_key)
                {
                    case 1:
                        addDigit("1");
                        break;
                    case 2:
                        addDigit("2");
                        break;
                    case 3:
                        addDigit("3");
                        break;
                    case 4:
                        addDigit("4");
                        break;
                    case 5:
                        addDigit("5");
                        break;
                    case 6:
                        addDigit("6");
                        break;
                    case 7:
                        addDigit("7");
                        break;
                    case 8:
                        addDigit("8");
                        break;
                    case 9:
                        addDigit("9");
                        break;
                    case 10:
                        toggleSign();
                        break;
                    case 11:
                        addDigit("0");
                        break;
                    case 12:
                        addKomma();
                        break;
                    case 13:
                        clearAll();
                        break;
                    case 14:
                        clearDigit();
                        break;
                    case 15:
                        endAbort();
                        break;
                    case 16:
                        endOk();
                        break;
                }
            }
        }
        private void endAbort()
        {
            hide();
            // Calls the abort delegate after hiding, with the parent and device item given to
            // show.
            onAbort(myParent, deviceItem);
        }
        private void endOk()
        {
            try
            {
                double val = double.Parse(aktAnzeige, CMain._item.cultureInfoGerman.NumberFormat);
                if (aktSign != "")
                {
                    val *= -1.0;
                }
                // An out-of-range value leaves the popup open, which matches the OK key's
                // secondary state. Parse errors are swallowed the same way.
                if ((val >= popupNumData.myMin) && (val <= popupNumData.myMax))
                {
                    hide();
                    onValue(val, myParent, deviceItem);
                }
            }
            catch
            {

            }
        }

        /**************************
        * 
        * *************************/
        public void onKeyUp(int _key, bool _isPrimary)
        {
        }
        /**********************************************
       * 
       * 
       * *******************************************/
        public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        {
            try
            {
                // Meant to be called once, after onDesignData: each call adds another baseCanvas
                // and another set of mouse handlers.
                displayCanvas = _displayCanvas;
                Width = _baseWidth;
                Height = _baseHeight;
                SetValue(Canvas.TopProperty, (double)0);
                SetValue(Canvas.LeftProperty, (double)0);
                // A fully transparent brush, unlike a null background, makes the whole base area
                // hit-testable in WPF.
                Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                baseCanvas = new Canvas();
                baseCanvas.Width = myWidth;
                baseCanvas.Height = myHeight;
                // Centres the keypad on the device panel. Example: panel left 100, panel width 800
                // and popup width 400 give a left of 100 + 200 = 300.
                double left = CPanelDevices._item.myLeft + (CPanelDevices._item.myWidth - myWidth) / 2;
                double top = CPanelDevices._item.myTop + (CPanelDevices._item.myHeight - myHeight) / 2;
                baseCanvas.SetValue(Canvas.TopProperty, (double)top);
                baseCanvas.SetValue(Canvas.LeftProperty, (double)left);
                bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);
                Children.Add(baseCanvas);
                MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonDown);
                MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonUp);
                MouseLeave += new System.Windows.Input.MouseEventHandler(this_MouseLeave);
                foreach (CTextData td in myStack)
                {
                    CText.create(td, baseCanvas);
                }
                // Display and title are built from the data onDesignData read; displayValue needs
                // myDisplay set here.
                myDisplay = CText.create(myDisplayData, baseCanvas);
                myTitle = CText.create(myTitleData, baseCanvas);
                CPopupClickArea click;
                foreach (CPopupClickAreaData cd in listClickData)
                {
                    click = new CPopupClickArea(this, cd);
                    listClick.Add(click);
                    click.run(baseCanvas);
                    // Code 16 is also the OK code in onKeyDown.
                    if (click._key == 16)   // ok-cklick
                    {
                        myOkClick = click;
                    }
                }
                // The decimal separator comes from the German format used for parsing and is used
                // both to build and to split the input.
                decSep = CMain._item.cultureInfoGerman.NumberFormat.NumberDecimalSeparator.ToCharArray();
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
        /***********************************************
        * 
        * *****************************************/
        public void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        /*************************************************
         * 
         * ***********************************************/
        public void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        /********************************************
        * 
        * **********************************/
        public void this_MouseLeave(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
    }
}
