/*
 * An on-screen keyboard is kept as a singleton canvas that serves as the popup parent of its own
 * click areas. loadDesign reads the keyboard frame and key areas, and addKeyboardLayout loads key
 * labels for one or two languages with four pages each; run then builds the areas from that data.
 * show resets the modifiers and picks a page, which relabels every key. onKeyDown, called by the
 * areas, toggles caps lock, shift, special characters or language, sends editing commands to the
 * focused IAlphaField, or types the current page's label for the key, and any character key turns
 * shift off again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace hs_client_framework
{
    internal class CTastaturLayoutPage
    {
        /// <summary>
        /// Maps a key id to its label on one page. An id maps to null when its key element has no
        /// text attribute.
        /// </summary>
        private Dictionary<int, string> keyDict = null;

        internal CTastaturLayoutPage()
        {
            keyDict = new Dictionary<int, string>();
        }
        /// <summary>
        /// A later key element with the same id replaces the earlier one. A parse error stops
        /// loading this page's remaining keys and is logged.
        /// </summary>
        internal void load(XmlReader _xml)
        {
            try
            {
                if (_xml.IsEmptyElement == false)
                {
                    string myNodeName = _xml.Name;
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement)
                        {
                            if (_xml.Name == myNodeName)
                            {
                                break;
                            }
                        }
                        else if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "key":
                                    {
                                        int id = int.Parse(_xml.GetAttribute("id"));
                                        string text = _xml.GetAttribute("text");
                                        keyDict[id] = text;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }
        /// <summary>
        /// An id missing from the page gives an empty string, which blanks the area's label and
        /// types nothing.
        /// </summary>
        internal string getText(int _id)
        {
            if (keyDict.ContainsKey(_id))
            {
                return keyDict[_id];
            }
            return "";
        }
    }
    internal class CTastaturLayout
    {
        /// <summary>
        /// Pages are stored at indexes 0 to 3 while the XML numbers them 1 to 4, so page id 1 goes
        /// to index 0.
        /// </summary>
        private CTastaturLayoutPage[] aPages = new CTastaturLayoutPage[4];
        
        internal CTastaturLayout()
        {

        }

        internal void load(XmlReader _xml)
        {
            try
            {
                if (_xml.IsEmptyElement == false)
                {
                    // Reads up to this element's own end tag, so the caller's reader carries on
                    // after the layout.
                    string myNodeName = _xml.Name;
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement)
                        {
                            if (_xml.Name == myNodeName)
                            {
                                break;
                            }
                        }
                        else if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "page":
                                    {
                                        int page = int.Parse(_xml.GetAttribute("id"));
                                        // Page ids outside 1 to 4 are skipped. Their key children
                                        // then reach this loop's default case and are ignored.
                                        if (page >= 1 && page <= 4)
                                        {
                                            CTastaturLayoutPage myPage = new CTastaturLayoutPage();
                                            myPage.load(_xml);
                                            aPages[page - 1] = myPage;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        /// <summary>
        /// Takes a zero-based index, unlike the ids in the XML. Returns null for an index out of
        /// range or a page that was never loaded.
        /// </summary>
        internal CTastaturLayoutPage getPage(int _page)
        {
            if (_page >= 0 && _page <= 3)
            {
                 return aPages[_page];
            }
            return null;
        }
    }

    public class CTastatur : Canvas, IPopupBase
    { 
        #region CapsLAyout
        /// <summary>
        /// Ids of control keys that onKeyDown handles itself instead of typing; any other key id is
        /// looked up in the current page.
        /// </summary>
        public const int keyCapsLock = 901;
        public const int keyToogleLanguage = 902;
        public const int keyToogleSpecial = 903;
        public const int keyShift = 904;
        public const int keyTabLeft = 905;
        public const int keyTabRight = 906;
        public const int keyBackSpace = 907;
        public const int keyClearAll = 908;
        public const int keyReturn = 909;
        #endregion CapsLAyout

        #region variables
        /// <summary>
        /// Single instance, created on first use by _item; the constructor is private.
        /// </summary>
        private static CTastatur myItem = null;
        private string myBgIcon = "";
        /// <summary>
        /// Index 0 holds the first language and index 1 the second; setLayoutPage chooses between
        /// them from isSecondLanguage.
        /// </summary>
        private CTastaturLayout[] myLayout = new CTastaturLayout[2];
        private string myPath = null;
        private string myLang1 = null;
        private string myLang2 = null;
        private int myTop = 0;
        private int myLeft = 0;
        private int myWidth = 0;
        private int myHeight = 0;
        private CTastaturLayout aktLayout = null;
        /// <summary>
        /// Key data collected by loadDesign stays here until run turns it into areas.
        /// </summary>
        private List<CPopupClickAreaData> clickListData = null;
        private List<CPopupClickArea> clickList = null;
        /// <summary>
        /// Looks up areas by key code for relabelling. A duplicate code replaces the earlier area
        /// here, while clickList keeps both.
        /// </summary>
        private Dictionary<int, CPopupClickArea> clickDict = null;
        
        private Canvas displayCanvas = null;
        private CIconVector bgIcon = null;
        private CTastaturLayoutPage aktPage = null;

        /// <summary>
        /// Modifier flags, all reset by show; together they select one of the four pages.
        /// </summary>
        bool isCapsLock = false;
        bool isSpecialCharacter = false;
        bool isSecondLanguage = false;
        bool isShift = false;

        /// <summary>
        /// Areas with the shift and caps lock codes; their secondary state mirrors the matching
        /// flag.
        /// </summary>
        CPopupClickArea shiftArea = null;
        CPopupClickArea capsArea = null;
        private Canvas baseCanvas = null;

        /// <summary>
        /// Field that receives typed text and editing commands. While it is null, key presses
        /// change only the modifiers.
        /// </summary>
        IAlphaField myFocus = null;
        #endregion variables

        #region accessors
        public static CTastatur _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CTastatur();
                }
                return myItem;
            }
        }
        #endregion accessors

        #region construction
        /// <summary>
        /// Starts collapsed; show makes it visible after attaching it.
        /// </summary>
        private CTastatur()
        {
            clickListData = new List<CPopupClickAreaData>();
            clickList = new List<CPopupClickArea>();
            clickDict = new Dictionary<int, CPopupClickArea>();
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The previous field is told it lost focus before the new one is told it has it. Errors
        /// from the old field are swallowed, so they do not stop the switch.
        /// </summary>
        public IAlphaField _focus
        {
            get
            {
                return myFocus;
            }
            set
            {
                try
                {
                    if (myFocus != null)
                    {
                        myFocus._focus = false;
                    }
                }
                catch { }
                myFocus = value;
                if (myFocus != null)
                {
                    myFocus._focus = true;
                }
            }
        }

        /// <summary>
        /// _case selects the language slot, 0 or 1; a later call for the same slot replaces it.
        /// </summary>
        public void addKeyboardLayout(int _case, XmlReader _xml)
        {
            myLayout[_case] = new CTastaturLayout();
            myLayout[_case].load(_xml);
        }

        /// <summary>
        /// Must come after loadDesign, because the key areas are built from the data it collected.
        /// The outer canvas covers the full base size, and the keyboard itself sits on baseCanvas
        /// at the designed position.
        /// </summary>
        public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        {
            try
            {
                displayCanvas = _displayCanvas;


                Width = _baseWidth;
                Height = _baseHeight;
                SetValue(Canvas.TopProperty, (double)0);
                SetValue(Canvas.LeftProperty, (double)0);
                // Transparent rather than null, so WPF hit-tests the whole base area and presses
                // outside the keyboard land on this canvas instead of on what lies beneath.
                Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                baseCanvas = new Canvas();
                baseCanvas.Width = myWidth;
                baseCanvas.Height = myHeight;
                baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
                baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);
                baseCanvas.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);
                Children.Add(baseCanvas);

                MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
                MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);
                MouseLeave += new MouseEventHandler(this_MouseLeave);

                // Areas are built directly rather than through create, so each keeps the key code
                // from its own data.
                foreach (CPopupClickAreaData data in clickListData)
                {
                    CPopupClickArea popup = new CPopupClickArea(this, data);
                    clickList.Add(popup);
                    clickDict[popup._key] = popup;
                    popup.run(baseCanvas);
                    if (popup._key == keyShift)
                    {
                        shiftArea = popup;
                    }
                    if (popup._key == keyCapsLock)
                    {
                        capsArea = popup;
                    }
                }
                CAlphaPopupError._item.run(displayCanvas, _baseWidth, _baseHeight);
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        /// <summary>
        /// Caps lock and shift cancel each other. With both equal and no special characters it is
        /// page 0, with them differing page 1, and with special characters pages 2 and 3 the same
        /// way; for example, caps lock on with shift on gives page 0. If the chosen language has no
        /// layout, aktPage keeps its last value.
        /// </summary>
        private void setLayoutPage()
        {
            try
            {
                if (isSecondLanguage)
                {
                    aktLayout = myLayout[1];
                }
                else
                {
                    aktLayout = myLayout[0];
                }
                if (aktLayout != null)
                {
                    if (isCapsLock == isShift && !isSpecialCharacter)
                    {
                        aktPage = aktLayout.getPage(0);
                    }
                    else if (isShift != isCapsLock && !isSpecialCharacter)
                    {
                        aktPage = aktLayout.getPage(1);
                    }
                    else if (isCapsLock == isShift && isSpecialCharacter)
                    {
                        aktPage = aktLayout.getPage(2);
                    }
                    else if (isShift != isCapsLock && isSpecialCharacter)
                    {
                        aktPage = aktLayout.getPage(3);
                    }
                    // Every area gets the label for its id, or an empty one if the page lacks it.
                    // Translation is turned off first because _text passes that flag on to the
                    // label.
                    if (aktPage != null)
                    {
                        foreach (int _id in clickDict.Keys)
                        {
                            string text = aktPage.getText(_id);
                            clickDict[_id].shouldTranslate = false;
                            clickDict[_id]._text = text;
                        }
                    }
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }
        #endregion construction   

        #region section_management

        /// <summary>
        /// Acts only once run has stored a display canvas. It attaches the keyboard and starts
        /// unshifted, in the first language and without special characters, updating the shift and
        /// caps lock areas before relabelling.
        /// </summary>
        public void show()
        {
            try
            {
                CQuadEnvironment._item.forgroundChanged(false);
                if (displayCanvas != null)
                {
                    displayCanvas.Children.Add(this);
                    isCapsLock = false;
                    isSpecialCharacter = false;
                    isSecondLanguage = false;
                    isShift = false;

                    if (capsArea != null)
                    {
                        capsArea._secState = isCapsLock;
                    }
                    if (shiftArea != null)
                    {
                        shiftArea._secState = isShift;
                    }
                    setLayoutPage();
                    Visibility = Visibility.Visible;
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        /// <summary>
        /// Detaches from the display canvas only if attached, then calls forgroundChanged with
        /// true, the counterpart of show's false.
        /// </summary>
        public void hide()
        {
            try
            {
                Visibility = Visibility.Hidden;
                if (displayCanvas != null)
                {
                    if (displayCanvas.Children.Contains(this))
                    {
                        displayCanvas.Children.Remove(this);
                    }
                }
                CQuadEnvironment._item.forgroundChanged(true);

            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        #endregion section_management

        /// <summary>
        /// Reads position, size and background icon from the element's attributes and collects its
        /// click children. Attributes are read only when the element has content, and a parse
        /// failure is logged and leaves the rest unread.
        /// </summary>
        public void loadDesign(XmlReader _xml)
        {
            try
            {
                if (_xml.IsEmptyElement == false)
                {
                    myTop = int.Parse(_xml.GetAttribute("top"));
                    myLeft = int.Parse(_xml.GetAttribute("left"));
                    myWidth = int.Parse(_xml.GetAttribute("width"));
                    myHeight = int.Parse(_xml.GetAttribute("height"));
                    myBgIcon = _xml.GetAttribute("ico");

                    string myNodeName = _xml.Name;
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement)
                        {
                            if (_xml.Name == myNodeName)
                            {
                                break;
                            }
                        }
                        else if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "click":
                                    {
                                        CPopupClickAreaData data = new CPopupClickAreaData(_xml);
                                        clickListData.Add(data);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }
        
        #region key_input
        /// <summary>
        /// Called by the key areas when pressed; _isPrimary is not used here.
        /// </summary>
        public void onKeyDown(int _id, bool _isPrimary)
        {
            switch (_id)
            {
                // Caps lock stays on until pressed again, unlike shift, which one character key
                // turns off.
                case keyCapsLock:
                    isCapsLock = !isCapsLock;
                    setLayoutPage();
                    if (capsArea != null)
                    {
                        capsArea._secState = isCapsLock;
                    }
                    break;
                // The language and special-character toggles relabel the keys, but no area shows
                // their state.
                case keyToogleLanguage:
                    isSecondLanguage = !isSecondLanguage;
                    setLayoutPage();
                    break;
                case keyToogleSpecial:
                    isSpecialCharacter = !isSpecialCharacter;
                    setLayoutPage();
                    break;
                case keyShift:
                    isShift = !isShift;
                    setLayoutPage();
                    if (shiftArea != null)
                    {
                        shiftArea._secState = isShift;
                    }
                    break;
                // Editing command codes go to the focused field unchanged, without any text.
                case keyTabLeft:
                case keyTabRight:
                case keyBackSpace:
                case keyClearAll:
                case keyReturn:
                    if (myFocus != null)
                    {
                        myFocus.onKeyboardCmd(_id);
                    }
                    break;
                // A character key types the current page's label for its id, and an empty or
                // missing label types nothing. Shift is then turned off even when no field has
                // focus, so it applies to one key only.
                default:
                    if (myFocus != null)
                    {
                        string inputText = aktPage != null ? aktPage.getText(_id) : "";
                        if (inputText != null && inputText.Length > 0)
                        {
                            myFocus.onKeyboardChar(inputText);
                        }
                    }
                    if (isShift)
                    {
                        isShift = false;
                        setLayoutPage();
                        if (shiftArea != null)
                        {
                            shiftArea._secState = isShift;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Releases need no handling, since keys act on press.
        /// </summary>
        public void onKeyUp(int _id, bool _isPrimary)
        {
        }

        /// <summary>
        /// These handlers do nothing, so a press on the keyboard background triggers no key.
        /// </summary>
        private void this_MouseLeftButtonDown(Object sender, MouseEventArgs e)
        {
        }

        private void this_MouseLeftButtonUp(Object sender, MouseEventArgs e)
        {
        }
        private void this_MouseLeave(Object sender, EventArgs e)
        {
        }
        #endregion key_input
    }
}
