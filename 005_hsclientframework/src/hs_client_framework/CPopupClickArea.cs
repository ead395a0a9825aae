/*
 * Each click area is a transparent, fixed-size rectangle on a popup canvas that shows up to four
 * state icons and two text labels, and passes presses to its owning IPopupBase as key codes. The
 * constructor parses a CPopupClickAreaData into fields, run then builds the icons and labels and
 * hooks the mouse, and clear undoes all of that; create bundles construction, key assignment and
 * run. Two flags drive the visuals: myIsSecondary picks the primary or secondary icon pair and
 * text, and myIsDown picks the pressed icon within that pair, and calcDownIcon reapplies both. A
 * press sends onKeyDown, and at most one onKeyUp follows, on release or when the pointer leaves.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace hs_client_framework
{
    public class CPopupClickArea : Canvas
    {
        /// <summary>
        /// Key codes that popups give their click areas and get back in onKeyDown, in two forms
        /// with the same values: OK 1, abort 2, left 3, right 4, joker 5, clear 6, digit n 10 + n.
        /// </summary>
        public enum ClickType
        {
            OK = 1,
            ABORT = 2,
            LEFT = 3,
            RIGHT = 4,
            JOKER = 5,
            DIGIT = 10
        }
        public const int except_ok = (int)ClickType.OK;
        public const int except_esc = (int)ClickType.ABORT;
        public const int except_left = (int)ClickType.LEFT;
        public const int except_right = (int)ClickType.RIGHT;
        public const int except_clear = 6;
        public const int except_digit = (int)ClickType.DIGIT;

        #region variables
        /// <summary>
        /// Key code sent to the popup on press and release. It is loaded from the data, and create
        /// or the _key setter can overwrite it.
        /// </summary>
        private int myKey = 0;
        private int myLeft = 0;
        private int myTop = 0;
        private int myWidth = 0;
        private int myHeight = 0;
        private string myUpIconName = null;
        private string myDownIconName = null;
        private string mySecIconName = null;
        private string mySecDownIconName = null;

        /// <summary>
        /// Receiver of onKeyDown and onKeyUp. The mouse handlers call it without a null check.
        /// </summary>
        private IPopupBase popupParent;

        /// <summary>
        /// Each icon exists only if the data gave its name, so any of the four may stay null, and
        /// every visibility change checks for that.
        /// </summary>
        private CIconVector upIcon = null;
        private CIconVector downIcon = null;
        private CIconVector secIcon= null;
        private CIconVector secDownIcon = null;
        /// <summary>
        /// True from a left-button press on this area until the matching release or pointer leave.
        /// </summary>
        private bool myIsDown = false;
        private bool myIsSecondary = false;
        private Canvas myParent = null;
        private CText myText = null;
        private CTextData myTextData = null;

        private CText myExtText = null;
        private CTextData myExtTextData = null;
        /// <summary>
        /// Labels that setSecState swaps into myText. The _text setter writes the same value to
        /// both, so after it a state change no longer alters the text.
        /// </summary>
        private string myPrimeText = null;
        private string mySecText = null;
        private Color myPrimeColor = Color.FromRgb(0, 0, 0);
        private Color mySecColor = Color.FromRgb(0, 0, 0);

        /// <summary>
        /// A colour is applied on a state change only when the data gave it, so the black defaults
        /// are never applied on their own.
        /// </summary>
        private bool hasPrimeColor = false;
        private bool hasSecColor = false;

        /// <summary>
        /// Returns null for null data. Otherwise the given key replaces any key read from the data,
        /// and then run builds the visuals and attaches the area to _parent.
        /// </summary>
        public static CPopupClickArea create(IPopupBase _base, CPopupClickAreaData _data, Canvas _parent, int _key)
        {
            if (_data != null)
            {
                CPopupClickArea popup = new CPopupClickArea(_base, _data);
                popup._key = _key;
                popup.run(_parent);
                return popup;
            }
            return null;
        }
        #endregion variables

        #region accessors

        /// <summary>
        /// Forwarded to the main label only once run has created it; before run or after clear the
        /// value is dropped.
        /// </summary>
        internal bool _isInputText
        {
            set
            {
                if (myText != null)
                {
                    myText._isInputText = value;
                }
            }
        }
        /// <summary>
        /// Copied into the main label on each _text assignment, so it must be set before the text
        /// is assigned.
        /// </summary>
        public bool shouldTranslate = true;
        #endregion accessors
        #region construction

        public CPopupClickArea(IPopupBase _popupParent, CPopupClickAreaData _clickData)
        {
            popupParent = _popupParent;
            loadData(_clickData);
        }

        /// <summary>
        /// Hiding uses Hidden rather than Collapsed, so the area keeps its place in layout.
        /// </summary>
        public bool _visible
        {
            get
            {
                return Visibility == Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    Visibility = Visibility.Visible;
                }
                else
                {
                    Visibility = Visibility.Hidden;
                }
            }
        }

        public int _key
        {
            get
            {
                return myKey;
            }
            set
            {
                myKey = value;
            }
        }

        /// <summary>
        /// Setting the current value again does nothing, because setSecState acts only on a change.
        /// </summary>
        public bool _secState
        {
            get
            {
                return myIsSecondary;
            }
            set
            {
                setSecState(value);
            }
        }

        /// <summary>
        /// Example: _text = "a" sets both the primary and the secondary label to "a", so an area in
        /// secondary state keeps showing "a".
        /// </summary>
        public string _text
        {
            set
            {
                myPrimeText = value;
                mySecText = value;
                if (myText != null)
                {
                    myText.shouldTranslate = shouldTranslate;
                    myText._text = value;
                }
            }
        }

        public string _extText
        {
            set
            {
                if (myExtText != null)
                {
                    myExtText._text = value;
                }
            }
        }

        /// <summary>
        /// Icons and labels are built first and the area is attached to _parent last. myParent is
        /// kept so that clear can detach the area again.
        /// </summary>
        public void run(Canvas _parent)
        {
            myParent = _parent;
            run();
            myParent.Children.Add(this);
        }

        private void run()
        {
            // Only the up icon starts visible; the others stay collapsed until a press or a state
            // change shows them.
            if (myUpIconName != null)
            {
                upIcon = CIconVector.create(myUpIconName, myWidth, myHeight, this);
                upIcon.Visibility = Visibility.Visible;
            }
            if (myDownIconName != null)
            {
                downIcon = CIconVector.create(myDownIconName, myWidth, myHeight, this);
                downIcon.Visibility = Visibility.Collapsed;
            }
            if (mySecIconName != null)
            {
                secIcon = CIconVector.create(mySecIconName, myWidth, myHeight, this);
                secIcon.Visibility = Visibility.Collapsed;
            }
            if (mySecDownIconName != null)
            {
                secDownIcon = CIconVector.create(mySecDownIconName, myWidth, myHeight, this);
                secDownIcon.Visibility = Visibility.Collapsed;
            }
            myText = CText.create(myTextData, this);
            myExtText = CText.create(myExtTextData, this);

            // Size and canvas position come from the parsed data, relative to the parent canvas.
            Width = myWidth;
            Height = myHeight;
            SetValue(Canvas.LeftProperty, (double)myLeft);
            SetValue(Canvas.TopProperty, (double)myTop);
            // A fully transparent brush, rather than no brush, makes WPF hit-test the whole
            // rectangle, so clicks between the drawn parts of an icon still register.
            Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
            MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);
            MouseLeave += new MouseEventHandler(this_MouseLeave);
        }

        /// <summary>
        /// Reverses run: labels and icons are cleared and dropped, the mouse handlers are detached
        /// and the area is removed from its parent. The setters that forward to the labels do
        /// nothing afterwards.
        /// </summary>
        public void clear()
        {
            if (myText != null)
            {
                myText.clear();
                myText = null;
            }
            if (myExtText != null)
            {
                myExtText.clear();
                myExtText = null;
            }
            if (upIcon != null)
            {
                upIcon.clear();
                upIcon = null;
            }
            if (downIcon != null)
            {
                downIcon.clear();
                downIcon = null;
            }
            if (secIcon != null)
            {
                secIcon.clear();
                secIcon = null;
            }
            if (secDownIcon != null)
            {
                secDownIcon.clear();
                secDownIcon = null;
            }
            // Delegates compare equal by target and method, so removing newly created delegates
            // detaches the ones added in run.
            MouseLeftButtonDown -= new MouseButtonEventHandler(this_MouseLeftButtonDown);
            MouseLeftButtonUp -= new MouseButtonEventHandler(this_MouseLeftButtonUp);
            MouseLeave -= new MouseEventHandler(this_MouseLeave);
            
            if (myParent != null)
            {
                myParent.Children.Remove(this);
                myParent = null;
            }
        }

        /// <summary>
        /// On a change, switches to the secondary icon and text (and colour, if given) or restores
        /// the primary ones. calcDownIcon then reapplies the pressed icon for the new pair, so an
        /// area held down while switching shows the pressed icon of the new pair.
        /// </summary>
        private void setSecState(bool _isSecondary)
        {
            if (myIsSecondary != _isSecondary)
            {
                myIsSecondary = _isSecondary;
                if (_isSecondary)
                {
                    if (myText != null)
                    {
                        if (mySecText != null)
                        {
                            myText._text = mySecText;
                        }
                        if (hasSecColor)
                        {
                            myText._fontColor = mySecColor;
                        }
                    }
                    // If the data gave no secondary icon, hiding the up and down icons leaves the
                    // area with no icon in secondary state.
                    if (upIcon != null)
                    {
                        upIcon.Visibility = Visibility.Hidden;
                    }
                    if (downIcon != null)
                    {
                        downIcon.Visibility = Visibility.Hidden;
                    }
                    if (secIcon != null)
                    {
                        secIcon.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (myText != null)
                    {
                        if (myPrimeText != null)
                        {
                            myText._text = myPrimeText;
                        }
                        if (hasPrimeColor)
                        {
                            myText._fontColor = myPrimeColor;
                        }
                    }
                    if (secIcon != null)
                    {
                        secIcon.Visibility = Visibility.Hidden;
                    }
                    if (secDownIcon != null)
                    {
                        secDownIcon.Visibility = Visibility.Hidden;
                    }
                    if (upIcon != null)
                    {
                        upIcon.Visibility = Visibility.Visible;
                    }
                }
                calcDownIcon();
            }
        }

        /// <summary>
        /// All fields are parsed in order inside one try. If a number fails to parse, the error is
        /// logged and every later field keeps its default; for example, a bad width leaves height,
        /// icons and texts unset. The key is parsed only when present and non-empty, so otherwise
        /// it stays 0.
        /// </summary>
        private void loadData(CPopupClickAreaData _data)
        {
            try
            {
                if (_data.myKey != null && _data.myKey.Length > 0)
                {
                    myKey = int.Parse(_data.myKey);
                }
                myLeft = int.Parse(_data.myLeft);
                myTop = int.Parse(_data.myTop);
                myWidth = int.Parse(_data.myWidth);
                myHeight = int.Parse(_data.myHeight);
                myUpIconName = _data.myUpIconName;
                myDownIconName = _data.myDownIconName;
                mySecIconName = _data.mySecIconName;
                mySecDownIconName = _data.mySecDownIconName;
                myTextData = _data.myTextData;
                myExtTextData = _data.myExtTextData;
                myPrimeText = _data.myPrimeText;
                mySecText = _data.mySecText;
                // The flag is set only when the colour attribute was present, so otherwise
                // setSecState leaves the font colour alone.
                if (_data.myColor != null)
                {
                    myPrimeColor = CTools.String2Color(_data.myColor);
                    hasPrimeColor = true;
                }
                if (_data.mySecColor != null)
                {
                    mySecColor = CTools.String2Color(_data.mySecColor);
                    hasSecColor = true;
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }
        #endregion construction

        /// <summary>
        /// isPrimary is the inverse of the secondary state, so the popup can tell which label the
        /// key showed when it was pressed.
        /// </summary>
        private void this_MouseLeftButtonDown(Object sender, MouseEventArgs e)
        {
            myIsDown = true;
            popupParent.onKeyDown(myKey, !myIsSecondary);
            calcDownIcon();
        }

        /// <summary>
        /// Leaving while pressed counts as a release, so the popup still gets its onKeyUp. The
        /// myIsDown check stops leave and button-up from both sending one.
        /// </summary>
        private void this_MouseLeave(Object sender, EventArgs e)
        {
            if (myIsDown)
            {
                myIsDown = false;
                calcDownIcon();
                popupParent.onKeyUp(myKey, !myIsSecondary);
            }
        }

        /// <summary>
        /// As with leave, only a press that started on this area produces onKeyUp; a release
        /// dragged in from elsewhere is ignored.
        /// </summary>
        private void this_MouseLeftButtonUp(Object sender, MouseEventArgs e)
        {
            if (myIsDown)
            {
                myIsDown = false;
                calcDownIcon();
                popupParent.onKeyUp(myKey, !myIsSecondary);
            }
        }
        /// <summary>
        /// Chooses the icon pair by myIsSecondary and the icon within it by myIsDown. The pressed
        /// icon replaces the normal one only when a pressed icon exists, so an area without one
        /// keeps its normal icon while held.
        /// </summary>
        private void calcDownIcon()
        {
            if (myIsSecondary)
            {
                if (myIsDown)
                {
                    if (secDownIcon != null)
                    {
                        if (secIcon != null)
                        {
                            secIcon.Visibility = Visibility.Hidden;
                        }
                        secDownIcon.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // On release the pair's normal icon is shown again and its pressed icon
                    // hidden.
                    if (secIcon != null)
                    {
                        secIcon.Visibility = Visibility.Visible;
                    }
                    if (secDownIcon != null)
                    {
                        secDownIcon.Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                if (myIsDown)
                {
                    if (downIcon != null)
                    {
                        if (upIcon != null)
                        {
                            upIcon.Visibility = Visibility.Hidden;
                        }
                        downIcon.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (upIcon != null)
                    {
                        upIcon.Visibility = Visibility.Visible;
                    }
                    if (downIcon != null)
                    {
                        downIcon.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
    }
}
