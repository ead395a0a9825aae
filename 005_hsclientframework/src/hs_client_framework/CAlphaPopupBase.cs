/*
 * Provides a base popup canvas whose geometry and background icon come from shared static defaults
 * read from XML, and which subclasses fill with input fields and click areas. onBaseData parses
 * one configuration element into the static fields. Each constructor then copies the base
 * geometry, so that parsing must happen before any popup is built; otherwise the instance gets
 * zeros and a null icon name. run sizes and positions the canvas, creates the background icon and
 * an empty CAlphaInputList, and attaches mouse handlers. show and hide add the popup to and remove
 * it from the display canvas given to run, and clear releases everything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

namespace hs_client_framework
{
    public class CAlphaPopupBase : Canvas, IPopupBase
    {
        /// <summary>
        /// Defaults parsed from the child elements of the base configuration element. Each stays
        /// null if its element is absent, and each is exposed read-only through the matching
        /// property below so subclasses can build their parts.
        /// </summary>
        private static CAlphaPopupHeaderData defaultHeaderData;
        private static CPopupClickAreaData defaultClickOkData;
        private static CPopupClickAreaData defaultClickEscData;
        private static CPopupClickAreaData defaultClickUpData;
        private static CPopupClickAreaData defaultClickDownData;
        private static CAlphaPopupFieldData defaultInputField1;
        private static CAlphaPopupFieldData defaultInputField2;
        private static CAlphaPopupFieldData defaultInputField3;
        /// <summary>
        /// Geometry and background icon name shared by all instances. They are copied into the my*
        /// fields at construction, so a later onBaseData call does not affect popups already built.
        /// </summary>
        private static int baseTop;
        private static int baseLeft;
        private static int baseWidth;
        private static int baseHeight;
        private static string baseBgIcon;

        protected Canvas displayCanvas;
        protected CAlphaInputList myInputList;

	    /// <summary>
	    /// Per-instance copies that run uses to size, position and paint the canvas.
	    /// </summary>
	    protected int myTop;
	    protected int myLeft;
	    protected int myWidth;
	    protected int myHeight;
	    protected string myBgIcon;
        protected CIconVector bgIcon;

        public static CAlphaPopupHeaderData _defaultHeaderData { get { return defaultHeaderData; } }
        public static CPopupClickAreaData _defaultClickOkData { get { return defaultClickOkData; } }
        public static CPopupClickAreaData _defaultClickEscData { get { return defaultClickEscData; } }
        public static CPopupClickAreaData _defaultClickUpData { get { return defaultClickUpData; } }
        public static CPopupClickAreaData _defaultClickDownData { get { return defaultClickDownData; } }
        public static CAlphaPopupFieldData _defaultInputField1 { get { return defaultInputField1; } }
        public static CAlphaPopupFieldData _defaultInputField2 { get { return defaultInputField2; } }
        public static CAlphaPopupFieldData _defaultInputField3 { get { return defaultInputField3; } }



        public CAlphaPopupBase()
        {
            // Starts hidden; show makes it visible only after adding it to the display canvas.
            Visibility = Visibility.Hidden;
            myTop = baseTop;
	        myLeft = baseLeft;
	        myWidth = baseWidth;
	        myHeight = baseHeight;
	        myBgIcon = baseBgIcon;
        }

        public static void onBaseData(XmlReader _xml)
        {
            // If a numeric attribute is missing or not an integer, int.Parse throws and the error
            // is logged. The child elements are then not read, and values assigned before the
            // failure stay set.
            try
            {
                baseTop = int.Parse(_xml.GetAttribute("top"));
                baseLeft = int.Parse(_xml.GetAttribute("left"));
                baseWidth = int.Parse(_xml.GetAttribute("width"));
                baseHeight = int.Parse(_xml.GetAttribute("height"));
                baseBgIcon = _xml.GetAttribute("ico");

                // A self-closing element has no children to read, so every default keeps its
                // previous value.
                if (!_xml.IsEmptyElement)
                {
                    // Reads forward until the end tag with the same name as the start element.
                    // Each known child element goes to its data class, whose constructor reads
                    // from the same reader. Unknown elements are skipped, and a repeated element
                    // overwrites the earlier default.
                    string endTag = _xml.Name;
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == endTag)
                            break;

                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "header":
                                    defaultHeaderData = new CAlphaPopupHeaderData(_xml);
                                    break;
                                case "click_ok":
                                    defaultClickOkData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_esc":
                                    defaultClickEscData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_up":
                                    defaultClickUpData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_down":
                                    defaultClickDownData = new CPopupClickAreaData(_xml);
                                    break;
                                case "input_field_1":
                                    defaultInputField1 = new CAlphaPopupFieldData(_xml);
                                    break;
                                case "input_field_2":
                                    defaultInputField2 = new CAlphaPopupFieldData(_xml);
                                    break;
                                case "input_field_3":
                                    defaultInputField3 = new CAlphaPopupFieldData(_xml);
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

        public void run(Canvas _displayCanvas)
        {
            // Stored for show and hide; show does nothing until run has set it.
            displayCanvas = _displayCanvas;

            this.Width = myWidth;
		    this.Height = myHeight;
		    this.SetValue(Canvas.TopProperty, (double)myTop);
		    this.SetValue(Canvas.LeftProperty, (double)myLeft);
            // A fully transparent brush, unlike no background at all, lets the whole canvas
            // receive mouse events while only the background icon and children are seen.
            this.Background = new SolidColorBrush(Color.FromArgb((byte)0, (byte)0, (byte)0, (byte)0));

	        bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, this);

            // Fields added through this list are placed on this canvas; show gives focus to the
            // first one.
            myInputList = new CAlphaInputList(this);

            MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
            MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);

            this.MouseLeave += new MouseEventHandler(this_MouseLeave);
        }

        public void show()
        {
            try
            {
                // Without run there is no display canvas, so the popup stays detached and hidden.
                if ((displayCanvas != null))
                {
                    displayCanvas.Children.Add(this);
                    Visibility = Visibility.Visible;

                    // Hands keyboard focus to the first created input field, if any, each time the
                    // popup is shown.
                    myInputList.setFocus();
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
                // Hidden first, so the popup disappears even if it was never added to a canvas.
                // The Contains check lets hide be called when the popup is not a child.
                Visibility = Visibility.Hidden;

                if ((displayCanvas != null))
                {
                    if (displayCanvas.Children.Contains(this))
                        displayCanvas.Children.Remove(this);
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Tears down the popup for subclasses: it detaches from the display canvas, releases the
        /// background icon, clears the input list and removes the mouse handlers. The input list
        /// only exists after run, and clearing it discards its field list, so the popup cannot be
        /// reused afterwards.
        /// </summary>
        protected void clear()
        {
            try
            {
                if ((displayCanvas != null))
                {
                    if (displayCanvas.Children.Contains(this))
                        displayCanvas.Children.Remove(this);
                }

                if ((bgIcon != null))
                {
                    bgIcon.clear();
                    bgIcon = null;
                }

                myInputList.clear();

                // Removing a new delegate instance works because delegates compare equal by target
                // and method.
                MouseLeftButtonDown -= new MouseButtonEventHandler(this_MouseLeftButtonDown);
                MouseLeftButtonUp -= new MouseButtonEventHandler(this_MouseLeftButtonUp);
                MouseLeave -= new MouseEventHandler(this_MouseLeave);
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>Wird aufgerufen, wenn die Maus innerhalb des Canvas geklickt wurde.</summary>
        private void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
        }

        /// <summary>Wird aufgerufen, wenn die Maus nach dem Klick innerhalb des Canvas losgelassen wird.</summary>
        private void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>Für den Fall, dass die Maus den Canvas verlässt.</summary>
        private void this_MouseLeave(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Key hooks from IPopupBase; they do nothing here, so a popup ignores keys unless a
        /// subclass overrides them.
        /// </summary>
        public virtual void onKeyDown(int _key, bool _isPrimary)
        {

        }

        public virtual void onKeyUp(int _key, bool _isPrimary)
        {

        }
    }
}
