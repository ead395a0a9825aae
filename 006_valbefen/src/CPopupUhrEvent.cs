/*
 * Shows and edits one timer event for a CPopupUhrEdit through one shared popup instance.
 * onDesignData collects the box layout, the texts, the line icons and every click_ element into a
 * dictionary keyed by element name. run turns these into visuals and gives each click area an id
 * taken from fixed name tables. show binds a master and an event, then calcView copies the event's
 * texts and day flags into the view. onKeyDown forwards most presses to the master. Time steps and
 * weekday toggles change the bound event object itself and then redraw.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

using hs_client_framework;

namespace valbefen
{
    /// <summary>
    /// Popup that shows one timer event (time with astro type and random span, weekdays or date,
    /// filter, action) from the CUhrEventData it is given and hands every choice back to the
    /// owning CPopupUhrEdit. Time steps and weekday toggles change the event data in place.
    /// </summary>
    public class CPopupUhrEvent : Canvas, IPopupBase
    {
        /// <summary>
        /// Click-area ids passed to CPopupClickArea.create and returned through onKeyDown; the
        /// weekday ids run from kInputMonday (Monday) to kInputMonday + 6 (Sunday).
        /// </summary>
        private const int kInputOk = 1;
        /// <summary>
        /// Ids 1 to 9 follow the order of clickNames, because run gives clickNames[i] the id
        /// kInputOk + i. Moving a name or a constant sends that area to another action.
        /// </summary>
        private const int kInputEsc = 2;
        private const int kInputTime = 3;
        private const int kInputRandom = 4;
        private const int kInputAstro = 5;
        private const int kInputFilter = 6;
        private const int kInputDateType = 7;
        private const int kInputTimeUp = 8;
        private const int kInputTimeDown = 9;
        /// <summary>
        /// Starting at 11 keeps the seven day ids, 11 to 17, clear of the ids 1 to 9.
        /// </summary>
        private const int kInputMonday = 11;

        private static CPopupUhrEvent myItem;

        /// <summary>
        /// The instance is created on first access. onDesignData must run before run, and run
        /// before show.
        /// </summary>
        public static CPopupUhrEvent _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPopupUhrEvent();
                }
                return myItem;
            }
        }

        public int myTop;
        public int myLeft;
        public int myWidth;
        public int myHeight;
        public string myBgIcon = "";

        private Canvas displayCanvas;
        private Canvas baseCanvas;
        private CIconVector bgIcon;
        /// <summary>
        /// One entry is added per line element, in design order. run creates the icons in that same
        /// order.
        /// </summary>
        private List<CIconVectorData> iconLineData = new List<CIconVectorData>();
        private List<CIconVector> iconLine = new List<CIconVector>();

        // element name -> click data, filled by onDesignData; the areas are built in run
        private Dictionary<string, CPopupClickAreaData> clickData = new Dictionary<string, CPopupClickAreaData>();
        /// <summary>
        /// Holds the areas run has built, keyed by name. A stored name that appears in neither
        /// table is never built. A table name missing from the design gets no entry, which is why
        /// createArea and calcView check with ContainsKey.
        /// </summary>
        private Dictionary<string, CPopupClickArea> clickArea = new Dictionary<string, CPopupClickArea>();
        /// <summary>
        /// The index gives the id: click_ok gets 1, and click_time_down at index 8 gets 9.
        /// </summary>
        private static readonly string[] clickNames = { "click_ok", "click_esc", "click_time", "click_random", "click_astro", "click_filter", "click_datetype", "click_time_up", "click_time_down" };
        /// <summary>
        /// The index is also the day index used by getDays and toggleDay, from Monday at 0 to
        /// Sunday at 6. For example, click_fr at index 4 gets id 15.
        /// </summary>
        private static readonly string[] dayNames = { "click_mo", "click_tu", "click_we", "click_th", "click_fr", "click_sa", "click_su" };

        private CTextData titleData;
        private CText myTitle;
        private CTextData timeData;
        private CText myTime;
        private CTextData randomData;
        private CText myRandom;
        private CTextData dateData;
        private CText myDate;
        private CTextData actionData;
        private CText myAction;

        /// <summary>
        /// Both are set only between show and hide. myEventData is the object passed to show, not a
        /// copy, so changes made here are visible to its owner.
        /// </summary>
        private CPopupUhrEdit myMaster;
        private CUhrEventData myEventData;

        /// <summary>
        /// Reads the popup_uhr_event element; a parse failure is logged and leaves the fields read
        /// so far.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            try
            {
                this.myTop = Int32.Parse(_xml.GetAttribute("top"));
                this.myLeft = Int32.Parse(_xml.GetAttribute("left"));
                this.myWidth = Int32.Parse(_xml.GetAttribute("width"));
                this.myHeight = Int32.Parse(_xml.GetAttribute("height"));
                this.myBgIcon = _xml.GetAttribute("ico");

                if (!_xml.IsEmptyElement)
                {
                    String xel = _xml.Name;
                    // Reads until the end tag of the element the reader started on, and leaves the
                    // reader on that end tag.
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == xel)
                        {
                            break;
                        }
                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "title":
                                    this.titleData = new CTextData(_xml);
                                    break;
                                case "text_time":
                                    this.timeData = new CTextData(_xml);
                                    break;
                                case "text_random":
                                    this.randomData = new CTextData(_xml);
                                    break;
                                case "text_date":
                                    this.dateData = new CTextData(_xml);
                                    break;
                                case "text_action":
                                    this.actionData = new CTextData(_xml);
                                    break;
                                case "line":
                                    this.iconLineData.Add(new CIconVectorData(_xml));
                                    break;
                                default:
                                    // Any other click_ element is stored under its own name, and a
                                    // repeated name keeps the last one read. Unknown elements
                                    // without that prefix are skipped.
                                    if (_xml.Name.StartsWith("click_"))
                                    {
                                        this.clickData[_xml.Name] = new CPopupClickAreaData(_xml);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Full-size transparent canvas, so touches outside the box do not reach the screen below.
        /// </summary>
        public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        {
            try
            {
                this.displayCanvas = _displayCanvas;
                this.Width = _baseWidth;
                this.Height = _baseHeight;
                this.SetValue(Canvas.TopProperty, (double)0);
                this.SetValue(Canvas.LeftProperty, (double)0);
                this.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                // The box sits at myLeft and myTop inside the full-size overlay. All texts, lines
                // and areas are placed on the box.
                this.baseCanvas = new Canvas();
                this.baseCanvas.Width = this.myWidth;
                this.baseCanvas.Height = this.myHeight;
                this.baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
                this.baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);

                this.bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);
                foreach (CIconVectorData isd in iconLineData)
                {
                    iconLine.Add(CIconVector.create(isd, this.baseCanvas));
                }

                this.myTitle = CText.create(this.titleData, this.baseCanvas);
                this.myTime = CText.create(this.timeData, this.baseCanvas);
                this.myRandom = CText.create(this.randomData, this.baseCanvas);
                this.myDate = CText.create(this.dateData, this.baseCanvas);
                this.myAction = CText.create(this.actionData, this.baseCanvas);

                for (int i = 0; i < clickNames.Length; i++)
                {
                    // For example, i = 6 gives click_datetype the id 7, which is kInputDateType.
                    createArea(clickNames[i], kInputOk + i);
                }
                for (int i = 0; i < dayNames.Length; i++)
                {
                    // For example, i = 0 gives click_mo the id 11, and i = 6 gives click_su the id
                    // 17.
                    createArea(dayNames[i], kInputMonday + i);
                }

                this.Children.Add(this.baseCanvas);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        private void createArea(string _name, int _key)
        {
            // A name missing from the design creates nothing, so the design may leave any area
            // out.
            if (clickData.ContainsKey(_name))
            {
                clickArea[_name] = CPopupClickArea.create(this, clickData[_name], this.baseCanvas, _key);
            }
        }

        public void show(CPopupUhrEdit _master, CUhrItem _uhrItem, CUhrEventData _eventData)
        {
            try
            {
                this.myMaster = _master;
                this.myEventData = _eventData;

                // calcView reads myEventData before the popup is attached. With a null event it
                // throws, the catch logs the error, and the popup is not attached.
                this.calcView();

                if (this.displayCanvas != null && !this.displayCanvas.Children.Contains(this))
                {
                    this.displayCanvas.Children.Add(this);
                }
                this.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception exp)
            {
                CLog.logError(exp.ToString());
            }
        }

        /// <summary>
        /// Drops master and event, so a stray click after hiding reaches nothing.
        /// </summary>
        public void hide()
        {
            try
            {
                this.myMaster = null;
                this.myEventData = null;
                this.Visibility = System.Windows.Visibility.Hidden;
                // Because of the Contains check, hiding twice or before show does nothing.
                if (this.displayCanvas != null && this.displayCanvas.Children.Contains(this))
                {
                    this.displayCanvas.Children.Remove(this);
                }
            }
            catch (Exception exp)
            {
                CLog.logError(exp.ToString());
            }
        }

        /// <summary>
        /// The weekday areas are shown only for day type 1 (weekdays); their secondary state marks
        /// an active day.
        /// </summary>
        private void calcView()
        {
            // Each text is filled only when its design element existed. The event supplies the
            // text already formatted.
            if (this.myTime != null)
                this.myTime._text = myEventData._textTime;
            if (this.myRandom != null)
                this.myRandom._text = myEventData._textRandom;
            if (this.myDate != null)
                this.myDate._text = myEventData._textDate;
            if (this.myAction != null)
                this.myAction._text = myEventData._textAction;

            bool[] days = getDays();
            for (int i = 0; i < dayNames.Length; i++)
            {
                if (clickArea.ContainsKey(dayNames[i]))
                {
                    // Every day area is hidden unless _dayType is 1. For example, with Friday
                    // active, days[4] is true, so click_fr shows its secondary state.
                    clickArea[dayNames[i]]._visible = (myEventData._dayType == 1);
                    clickArea[dayNames[i]]._secState = days[i];
                }
            }
        }

        private bool[] getDays()
        {
            // The order, Monday to Sunday, must match dayNames, because calcView pairs them by
            // index.
            return new bool[] { myEventData._activeMonday, myEventData._activeTuesday, myEventData._activeWednesday, myEventData._activeThursday, myEventData._activeFriday, myEventData._activeSaturday, myEventData._activeSunday };
        }

        private void toggleDay(int _day)
        {
            // With any other day type, the day areas are hidden, and a press that still arrives
            // changes nothing.
            if (myEventData._dayType != 1)
                return;
            switch (_day)
            {
                case 0: myEventData._activeMonday = !myEventData._activeMonday; break;
                case 1: myEventData._activeTuesday = !myEventData._activeTuesday; break;
                case 2: myEventData._activeWednesday = !myEventData._activeWednesday; break;
                case 3: myEventData._activeThursday = !myEventData._activeThursday; break;
                case 4: myEventData._activeFriday = !myEventData._activeFriday; break;
                case 5: myEventData._activeSaturday = !myEventData._activeSaturday; break;
                case 6: myEventData._activeSunday = !myEventData._activeSunday; break;
            }
            // Redraws so the toggled area's secondary state follows the flag at once.
            calcView();
        }

        /// <summary>
        /// Primary and secondary presses act alike; the weekday areas toggle their day.
        /// </summary>
        public void onKeyDown(int _key, bool _isPrimary)
        {
            // Ignores presses while no event is bound, such as after hide.
            if (myMaster == null || myEventData == null)
                return;
            switch (_key)
            {
                case kInputOk:
                    // Hands back the same object that the time steps and toggles changed.
                    myMaster.onEventOk(myEventData);
                    break;
                case kInputEsc:
                    myMaster.onEventAbort();
                    break;
                case kInputTime:
                    myMaster.onEventEditTime();
                    break;
                case kInputRandom:
                    myMaster.onEventEditRandom();
                    break;
                case kInputAstro:
                    myMaster.onEventEditAstro();
                    break;
                case kInputFilter:
                    myMaster.onEventEditFilter();
                    break;
                case kInputDateType:
                    myMaster.onEventSelectDateType();
                    break;
                case kInputTimeUp:
                    // The step changes the event in place. calcView then shows its new texts.
                    myEventData.aktTimeUp();
                    calcView();
                    break;
                case kInputTimeDown:
                    myEventData.aktTimeDown();
                    calcView();
                    break;
                default:
                    // For example, key 15 becomes toggleDay(4), which flips Friday. Keys outside
                    // 11 to 17 do nothing.
                    if (_key >= kInputMonday && _key < kInputMonday + 7)
                        toggleDay(_key - kInputMonday);
                    break;
            }
        }

        /// <summary>
        /// Releases are ignored; every action happens on the press.
        /// </summary>
        public void onKeyUp(int _key, bool _isPrimary)
        {
        }
    }
}
