/*
 * Defines a clickable image button on a WPF canvas. CButtonData reads geometry, the up, down and
 * inactive icon names, and an optional label with active and inactive colours from one XML
 * element. CButton parses the geometry into its own size and position, adds itself to a parent
 * canvas, and creates the icons collapsed plus the label. setBtnState then shows the one icon that
 * fits the pressed and active state. The click callback fires on mouse press, not on release;
 * release, leave and re-entry only change the look. clear detaches the handlers, releases the
 * parts and removes the button from its parent.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace hs_client_framework
{
    public class CButtonData
    {
        /// <summary>
        /// Geometry is kept as raw strings and parsed later by CButton.loadData; a missing
        /// attribute stays null until then.
        /// </summary>
        internal string myLeft;
        internal string myTop;
        internal string myWidth;
        internal string myHeight;
        /// <summary>
        /// Icon data exists only for non-empty icon names; a null entry means the button has no
        /// image for that state.
        /// </summary>
        internal CIconVectorData iconUpData;
        internal CTextData textData;
        internal CIconVectorData iconDownData;
        internal CIconVectorData iconInactiveData;
        /// <summary>
        /// Label colours default to white; setBtnState only recolours the text when these two
        /// differ.
        /// </summary>
        internal Color txtColorActive = Color.FromRgb(255, 255, 255);
        internal Color txtColorInactive = Color.FromRgb(255, 255, 255);

        public CButtonData(XmlReader _xml)
        {
            loadXmlData(_xml);
        }

        /// <summary>
        /// Replaces the up icon data after loading; a null or empty name leaves the current one in
        /// place. run creates the icons from this data, so the setters only take effect on buttons
        /// run afterwards.
        /// </summary>
        public string _upIcon
        {
            set
            {
                if (value != null && value.Length > 0)
                {
                    iconUpData = new CIconVectorData();
                    iconUpData._icon = value;
                }
            }
        }

        public string _downIcon
        {
            set
            {
                if (value != null && value.Length > 0)
                {
                    iconDownData = new CIconVectorData();
                    iconDownData._icon = value;
                }
            }
        }

        public string _inactiveIcon
        {
            set
            {
                if (value != null && value.Length > 0)
                {
                    iconInactiveData = new CIconVectorData();
                    iconInactiveData._icon = value;
                }
            }
        }

        private void loadXmlData(XmlReader _xml)
        {
            myLeft = _xml.GetAttribute("left");
            myTop = _xml.GetAttribute("top");
            myWidth = _xml.GetAttribute("width");
            myHeight = _xml.GetAttribute("height");

            string tmpActiveIcon = _xml.GetAttribute("ico_up");
            if (tmpActiveIcon != null && tmpActiveIcon.Length > 0)
            {
                iconUpData = new CIconVectorData();
                iconUpData._icon = tmpActiveIcon;
            }

            tmpActiveIcon = _xml.GetAttribute("ico_down");
            if (tmpActiveIcon != null && tmpActiveIcon.Length > 0)
            {
                iconDownData = new CIconVectorData();
                iconDownData._icon = tmpActiveIcon;
            }

            tmpActiveIcon = _xml.GetAttribute("ico_inactive");
            if (tmpActiveIcon != null && tmpActiveIcon.Length > 0)
            {
                iconInactiveData = new CIconVectorData();
                iconInactiveData._icon = tmpActiveIcon;
            }

            // Child elements are only scanned for a btn_text label. Other children are passed
            // over, and a repeated btn_text replaces the earlier label data.
            if (!_xml.IsEmptyElement)
            {
                string endTag = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == endTag)
                        break;
                    if (_xml.NodeType == XmlNodeType.Element)
                        switch (_xml.Name)
                        {
                            case "btn_text":
                                tmpActiveIcon = _xml.GetAttribute("color");
                                if (tmpActiveIcon != null)
                                    txtColorActive = CTools.String2Color(tmpActiveIcon);

                                // Without color_inactive, the inactive colour copies the active
                                // one. With only color set, both match, and the text keeps one
                                // colour in every state.
                                tmpActiveIcon = _xml.GetAttribute("color_inactive");
                                if (tmpActiveIcon != null)
                                    txtColorInactive = CTools.String2Color(tmpActiveIcon);
                                else
                                    txtColorInactive = txtColorActive;

                                textData = new CTextData(_xml);
                                break;
                        }
                }
            }
        }
    }

    public class CButton : Canvas
    {
        /// <summary>
        /// Two callback forms: one takes no arguments, and one receives the integer key given at
        /// creation, so one handler can serve several buttons.
        /// </summary>
        public delegate void DelegateOnClick();
        public delegate void DelegateOnClickKey(int _key);

        private DelegateOnClickKey onClickKey;
        private DelegateOnClick onClick;
        private int clickKey;

        private int myLeft;
        private int myTop;
        private int myWidth;
        private int myHeight;
        private bool isDown;
        /// <summary>
        /// Buttons start active; isDown only tracks the pressed look and is not a click state.
        /// </summary>
        private bool isActive = true;
        private CButtonData myButtonData;
        private CIconVector iconUp;
        private CText btnText;
        private CIconVector iconDown;
        private CIconVector iconInactive;
        private Canvas myParent;

        /// <summary>
        /// Creates and runs a button in one step, returning null instead of a button when no data
        /// is given.
        /// </summary>
        public static CButton create(CButtonData _data, Canvas _parent, DelegateOnClick _onClick)
        {
            if (_data != null)
            {
                CButton button = new CButton(_data);
                button.run(_parent, _onClick);
                return button;
            }

            return null;
        }

        public static CButton create(CButtonData _data, Canvas _parent, DelegateOnClickKey _onClick, int _key)
        {
            if (_data != null)
            {
                CButton button = new CButton(_data);
                button.run(_parent, _onClick, _key);
                return button;
            }

            return null;
        }

        public CButton(CButtonData _btnData)
        {
            // A transparent brush, rather than none, makes the whole button area hit-testable, so
            // presses between icon pixels still reach the handlers.
            Background = new SolidColorBrush(Color.FromArgb((byte)0, (byte)0, (byte)0, (byte)0));
            loadData(_btnData);
        }

        private void loadData(CButtonData _data)
        {
            try
            {
                // myButtonData is only stored after all four values parse and the canvas is
                // placed; run depends on it for the icons, label and handlers.
                myLeft = int.Parse(_data.myLeft);
                myTop = int.Parse(_data.myTop);
                myWidth = int.Parse(_data.myWidth);
                myHeight = int.Parse(_data.myHeight);

                Width = myWidth;
                Height = myHeight;
                SetValue(Canvas.LeftProperty, (double)myLeft);
                SetValue(Canvas.TopProperty, (double)myTop);

                myButtonData = _data;
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        public void run(Canvas _parent, DelegateOnClick _onClick)
        {
            onClick = _onClick;

            run(_parent);
        }

        /// <summary>
        /// Stores the key passed to the callback on every press.
        /// </summary>
        public void run(Canvas _parent, DelegateOnClickKey _onClick, int _key)
        {
            onClickKey = _onClick;
            clickKey = _key;

            run(_parent);
        }

        private void run(Canvas _parent)
        {
            myParent = _parent;
            // The button joins the parent before its parts are created, so it is a child even when
            // creating them fails.
            myParent.Children.Add(this);

            try
            {
                // Each state icon starts collapsed; setBtnState below decides which one becomes
                // visible.
                iconUp = CIconVector.create(myButtonData.iconUpData, this);
                if (iconUp != null)
                    iconUp.Visibility = Visibility.Collapsed;

                iconDown = CIconVector.create(myButtonData.iconDownData, this);
                if (iconDown != null)
                    iconDown.Visibility = Visibility.Collapsed;

                iconInactive = CIconVector.create(myButtonData.iconInactiveData, this);
                if (iconInactive != null)
                    iconInactive.Visibility = Visibility.Collapsed;

                btnText = CText.create(myButtonData.textData, this);

                setBtnState();

                // Handlers are attached last, so a button whose parts failed to build never reacts
                // to the mouse.
                MouseLeftButtonDown += new MouseButtonEventHandler(btn_MouseLeftButtonDown);
                MouseLeftButtonUp += new MouseButtonEventHandler(btn_MouseLeftButtonUp);
                MouseLeave += new MouseEventHandler(btn_MouseLeave);
                MouseEnter += new MouseEventHandler(btn_MouseEnter);
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Reverses run. Handlers go first, so no event reaches parts being released; then the
        /// icons and label are cleared, and finally the button leaves its parent. Removing new
        /// delegate instances works because delegates compare equal by target and method.
        /// </summary>
        public void clear()
        {
            try
            {
                MouseLeftButtonDown -= new MouseButtonEventHandler(btn_MouseLeftButtonDown);
                MouseLeftButtonUp -= new MouseButtonEventHandler(btn_MouseLeftButtonUp);
                MouseLeave -= new MouseEventHandler(btn_MouseLeave);
                MouseEnter -= new MouseEventHandler(btn_MouseEnter);

                if (iconUp != null)
                {
                    iconUp.clear();
                    iconUp = null;
                }

                if (iconDown != null)
                {
                    iconDown.clear();
                    iconDown = null;
                }

                if (iconInactive != null)
                {
                    iconInactive.clear();
                    iconInactive = null;
                }

                if (btnText != null)
                {
                    btnText.clear();
                    btnText = null;
                }

                if (myParent != null)
                {
                    myParent.Children.Remove(this);
                    myParent = null;
                }

                myButtonData = null;
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        private void btn_MouseLeave(object sender, System.EventArgs e)
        {
            try
            {
                // Leaving with the button held restores the up look. No click is raised, since the
                // click already fired on press.
                if (isDown)
                {
                    isDown = false;
                    setBtnState();
                }
            }
            catch (System.Exception err)
            {
                CLog.logError(err.ToString());
            }
        }

        /// <summary>Wird aufgerufen, wenn die Maustaste innerhalb des Buttons losgelassen wird.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void btn_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Marking the event handled stops it from bubbling to the containing canvas.
                e.Handled = true;

                if (isDown)
                {
                    isDown = false;
                    setBtnState();
                }
            }
            catch (System.Exception err)
            {
                CLog.logError(err.ToString());
            }
        }

        /// <summary>Wird aufgerufen, wenn die Maus innerhalb des Buttons geklickt wurde.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void btn_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            try
            {
                e.Handled = true;

                // An inactive button shows no pressed look and raises no callback. The pressed
                // look is set before the callbacks run, and each callback that is set is called,
                // the keyed one first.
                if (isActive)
                {
                    isDown = true;
                    setBtnState();

                    if(onClickKey != null)
                        onClickKey(clickKey);
                    if(onClick != null)
                        onClick();
                }
            }
            catch (System.Exception err)
            {
                CLog.logError(err.ToString());
            }
        }

        private void btn_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                e.Handled = true;

                // Re-entering with the left button still held restores the pressed look but raises
                // no second click.
                if (isActive && e.LeftButton == MouseButtonState.Pressed)
                {
                    isDown = true;
                    setBtnState();
                }
            }
            catch (System.Exception err)
            {
                CLog.logError(err.ToString());
            }
        }

        /// <summary>
        /// Hides all three icons, then shows at most one of those present. An active button shows
        /// the down icon when pressed and the up icon otherwise; an inactive button shows the
        /// inactive icon, falling back to the up icon. For example, an active pressed button
        /// without a down icon shows its up icon.
        /// </summary>
        private void setBtnState()
        {
            try
            {
                if (iconUp != null)
                    iconUp.Visibility = Visibility.Hidden;
                if (iconDown != null)
                    iconDown.Visibility = Visibility.Hidden;
                if (iconInactive != null)
                    iconInactive.Visibility = Visibility.Hidden;

                if (isActive)
                {
                    if (isDown && iconDown != null)
                        iconDown.Visibility = Visibility.Visible;
                    else if (iconUp != null)
                        iconUp.Visibility = Visibility.Visible;
                }
                else
                    if (iconInactive != null)
                        iconInactive.Visibility = Visibility.Visible;
                    else if (iconUp != null)
                        iconUp.Visibility = Visibility.Visible;


                // The label colour only changes when the active and inactive colours differ;
                // otherwise the colour CText set stays.
                if (btnText != null)
                    if (myButtonData.txtColorActive != myButtonData.txtColorInactive)
                    {
                        if (isActive)
                            btnText._fontColor = myButtonData.txtColorActive;
                        else
                            btnText._fontColor = myButtonData.txtColorInactive;
                    }
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        public bool _visible
        {
            get
            {
                // Only Visible counts as visible; a collapsed button reports false.
                return (Visibility == Visibility.Visible);
            }
            set
            {
                if (value)
                    Visibility = Visibility.Visible;
                else
                    Visibility = Visibility.Hidden;
            }
        }

        public bool _active
        {
            get
            {
                return isActive;
            }
            set
            {
                try
                {
                    // Only a real change redraws, and the pressed state is kept across the change.
                    if (isActive != value)
                    {
                        isActive = value;
                        setBtnState();
                    }
                }
                catch (System.Exception e)
                {
                    CLog.logError(e.ToString());
                }
            }
        }

        /// <summary>
        /// Returns null and ignores writes when there is no label, such as before run.
        /// </summary>
        public string _text
        {
            get
            {
                if(btnText != null)
                    return btnText._text;
                return null;
            }
            set
            {
                if (btnText != null)
                    btnText._text = value;
            }
        }
    }
}
