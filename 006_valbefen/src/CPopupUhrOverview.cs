/*
 * Shows a popup that pages through a CUhrItem's events two rows at a time, with OK, cancel,
 * paging, activate and new-event controls. onDesignData reads the layout from XML. run builds the
 * controls once on a full-size overlay. show fills the rows and attaches the overlay to the
 * display canvas, and hide later detaches it. Every click area reports a fixed key to onKeyDown,
 * which sends most actions to the owning CPopupUhrEdit. The popup itself only tracks which event
 * sits in each row and redraws through calcView whenever the scroll position or the item changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

using hs_client_framework;

namespace valbefen
{
    public class CPopupUhrOverview : Canvas, IPopupBase
    {
        private static CPopupUhrOverview myItem;

        /// <summary>
        /// Creates the popup on the first read; every later read returns that same instance.
        /// </summary>
        public static CPopupUhrOverview _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPopupUhrOverview();
                }

                return myItem;
            }
        }

        // Layout

        public int myTop;
        /// <summary>
        /// Position and size of the inner popup box relative to the overlay, taken from design
        /// data.
        /// </summary>
        public int myLeft;
        public int myWidth;
        public int myHeight;

        /// <summary>
        /// Inner box that holds all visible controls; the popup canvas itself is only the overlay
        /// around it.
        /// </summary>
        private Canvas baseCanvas;

        private CIconVector bgIcon;

        private CPopupClickAreaData clickOkData;
        private CPopupClickArea clickOk;

        private CPopupClickAreaData clickEscData;
        private CPopupClickArea clickEsc;

        private CPopupClickAreaData clickNextData;
        private CPopupClickArea clickNext;

        private CPopupClickAreaData clickPrevData;
        private CPopupClickArea clickPrev;

        private CPopupClickAreaData clickAktivData;
        private CPopupClickArea clickAktiv;

        private CPopupClickAreaData clickNewData;
        private CPopupClickArea clickNew;

        private CPopupClickAreaData clickLine1EditData;
        private CPopupClickArea clickLine1Edit;

        private CPopupClickAreaData clickLine1DelData;
        private CPopupClickArea clickLine1Del;

        private CPopupClickAreaData clickLine2EditData;
        private CPopupClickArea clickLine2Edit;

        private CPopupClickAreaData clickLine2DelData;
        private CPopupClickArea clickLine2Del;

        private CTextData titleData;
        private CText myTitle;

        private CTextData line1Text1Data;
        private CText line1Text1;

        private CTextData line1Text2Data;
        private CText line1Text2;

        private CTextData line1Text3Data;
        private CText line1Text3;

        private CTextData line2Text1Data;
        private CText line2Text1;

        private CTextData line2Text2Data;
        private CText line2Text2;

        private CTextData line2Text3Data;
        private CText line2Text3;

        /// <summary>
        /// Canvas that show adds the popup to; set by run, so show displays nothing before run has
        /// been called.
        /// </summary>
        private Canvas displayCanvas;


        /// <summary>
        /// Owner passed to show. It receives OK, abort, new, edit and delete, and it supplies the
        /// item whose events are read. hide clears it.
        /// </summary>
        private CPopupUhrEdit myMaster;
        private CUhrItem myUhrItem;
        /// <summary>
        /// Events currently in row 1 and row 2; edit and delete do nothing while the matching field
        /// is null.
        /// </summary>
        private CUhrEventItem uhrEvent1 = null;
        private CUhrEventItem uhrEvent2 = null;

        /// <summary>
        /// Scroll position: the back-counted index of the event in row 2. At 0, row 1 holds the
        /// navigation controls; otherwise row 1 holds the event at topLine - 1.
        /// </summary>
        private int topLine;



        public string myBgIcon = "";
        /// <summary>
        /// One entry per line element, in document order. calcView toggles iconLine[0] as the
        /// navigation row's background, so at least one line element is needed or that indexing
        /// throws.
        /// </summary>
        List<CIconVectorData> iconLineData = new List<CIconVectorData>();
        List<CIconVector> iconLine = new List<CIconVector>();

        /// <summary>
        /// Reads the current element's attributes, then its child elements up to that element's own
        /// end tag. Unknown children are skipped. A repeated child replaces the earlier data,
        /// except line, which appends. A parse error is logged and leaves all later fields unset.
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
                    // The element name is saved before reading on, because Read moves the reader
                    // and changes Name.
                    String xel = _xml.Name;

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
                                    {
                                        this.titleData = new CTextData(_xml);
                                        break;
                                    }
                                case "click_ok":
                                    {
                                        this.clickOkData = new CPopupClickAreaData(_xml);
                                        break;
                                    }

                                case "click_esc":
                                    {
                                        this.clickEscData = new CPopupClickAreaData(_xml);
                                        break;
                                    }

                                case "click_next":
                                    {
                                        this.clickNextData = new CPopupClickAreaData(_xml);
                                        break;
                                    }

                                case "click_prev":
                                    {
                                        this.clickPrevData = new CPopupClickAreaData(_xml);
                                        break;
                                    }

                                case "click_aktiv":
                                    {
                                        this.clickAktivData = new CPopupClickAreaData(_xml);
                                        break;
                                    }

                                case "click_new":
                                    {
                                        this.clickNewData = new CPopupClickAreaData(_xml);
                                        break;
                                    }



                                case "text_line1_1":
                                    {
                                        this.line1Text1Data = new CTextData(_xml);
                                        break;
                                    }

                                case "text_line1_2":
                                    {
                                        this.line1Text2Data = new CTextData(_xml);
                                        break;
                                    }

                                case "text_line1_3":
                                    {
                                        this.line1Text3Data = new CTextData(_xml);
                                        break;
                                    }

                                case "text_line2_1":
                                    {
                                        this.line2Text1Data = new CTextData(_xml);
                                        break;
                                    }

                                case "text_line2_2":
                                    {
                                        this.line2Text2Data = new CTextData(_xml);
                                        break;
                                    }

                                case "text_line2_3":
                                    {
                                        this.line2Text3Data = new CTextData(_xml);
                                        break;
                                    }

                                case "click_line1_edit":
                                    {
                                        this.clickLine1EditData = new CPopupClickAreaData(_xml);
                                        break;
                                    }

                                case "click_line1_del":
                                    {
                                        this.clickLine1DelData = new CPopupClickAreaData(_xml);
                                        break;
                                    }

                                case "click_line2_edit":
                                    {
                                        this.clickLine2EditData = new CPopupClickAreaData(_xml);
                                        break;
                                    }

                                case "click_line2_del":
                                    {
                                        this.clickLine2DelData = new CPopupClickAreaData(_xml);
                                        break;
                                    }


                                case "line":
                                    {
                                        this.iconLineData.Add(new CIconVectorData(_xml));
                                        break;
                                    }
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
        /// Must follow onDesignData and come before show. The keys 1 to 10 given to the click areas
        /// here are the values onKeyDown switches on, so a new control needs a matching key in both
        /// places.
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

                
                // The brush is fully transparent but not null, so the whole overlay area can
                // receive mouse hits, not just the inner box.
                this.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                this.baseCanvas = new Canvas();
                this.baseCanvas.Width = this.myWidth;
                this.baseCanvas.Height = this.myHeight;

                // The inner box is offset inside the overlay by the design-data top and left.
                this.baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
                this.baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);

                this.bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);

                foreach (CIconVectorData isd in iconLineData)
                {
                    iconLine.Add(CIconVector.create(isd, this.baseCanvas));
                }

                this.myTitle = CText.create(this.titleData, this.baseCanvas);
                this.clickOk = CPopupClickArea.create(this, clickOkData, this.baseCanvas, 1);
                this.clickEsc = CPopupClickArea.create(this, clickEscData, this.baseCanvas, 2);
                this.clickNext = CPopupClickArea.create(this, clickNextData, this.baseCanvas, 3);
                this.clickPrev = CPopupClickArea.create(this, clickPrevData, this.baseCanvas, 4);
                this.clickAktiv = CPopupClickArea.create(this, clickAktivData, this.baseCanvas, 5);
                this.clickNew = CPopupClickArea.create(this, clickNewData, this.baseCanvas, 6);

                this.line1Text1 = CText.create(this.line1Text1Data, this.baseCanvas);
                this.line1Text2 = CText.create(this.line1Text2Data, this.baseCanvas);
                this.line1Text3 = CText.create(this.line1Text3Data, this.baseCanvas);

                this.line2Text1 = CText.create(this.line2Text1Data, this.baseCanvas);
                this.line2Text2 = CText.create(this.line2Text2Data, this.baseCanvas);
                this.line2Text3 = CText.create(this.line2Text3Data, this.baseCanvas);

                this.clickLine1Edit = CPopupClickArea.create(this, clickLine1EditData, this.baseCanvas, 7);
                this.clickLine1Del = CPopupClickArea.create(this, clickLine1DelData, this.baseCanvas, 8);
                this.clickLine2Edit = CPopupClickArea.create(this, clickLine2EditData, this.baseCanvas, 9);
                this.clickLine2Del = CPopupClickArea.create(this, clickLine2DelData, this.baseCanvas, 10);

                this.Children.Add(this.baseCanvas);

                // These handlers have empty bodies; input is handled through the click areas and
                // onKeyDown.
                this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonDown);
                this.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonUp);
                this.MouseLeave += new System.Windows.Input.MouseEventHandler(this_MouseLeave);

            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// _aktTopLine is the scroll position to restore, such as the value this popup passed to
        /// the master with an edit or delete. calcView clamps it to the event count.
        /// </summary>
        public void show(CPopupUhrEdit _master, CUhrItem _uhrItem, int _aktTopLine)
        {
            try
            {
                this.myMaster = _master;
                this.myUhrItem = _uhrItem;
                this.topLine = _aktTopLine;

                this.calcView();

                if (this.displayCanvas != null)
                {
                    this.displayCanvas.Children.Add(this);
                    this.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception exp)
            {
                CLog.logError(exp.ToString());
            }
        }

        /// <summary>
        /// Drops the item, owner and row events so a later show starts fresh. The Contains check
        /// makes a repeated hide harmless.
        /// </summary>
        public void hide()
        {
            try
            {
                this.myUhrItem = null;
                this.myMaster = null;
                this.uhrEvent1 = null;
                this.uhrEvent2 = null;

                this.Visibility = System.Windows.Visibility.Hidden;

                if (this.displayCanvas != null)
                {
                    if (this.displayCanvas.Children.Contains(this))
                    {
                        this.displayCanvas.Children.Remove(this);
                    }
                }
            }
            catch (Exception exp)
            {
                CLog.logError(exp.ToString());
            }
        }

        /// <summary>
        /// Recomputes visibility, row texts and button states from topLine and the event count. The
        /// count is read through myUhrItem, but events are fetched through myMaster._uhrItem.
        /// Nothing here catches exceptions, so a failure reaches the caller, for example
        /// onUhrChanged.
        /// </summary>
        private void calcView()
        {
            CUhrEventItem evt = null;
            CUhrEventData evtData = null;

            int evtCount = myUhrItem._eventCount;

            // Only positive values are clamped. With 3 events a topLine of 5 becomes 2; with 0
            // events any positive value becomes -1 and then 0.
            if (topLine > 0)
            {
                if (topLine >= evtCount)
                {
                    topLine = evtCount - 1;
                }

                if (topLine < 0)
                {
                    topLine = 0;
                }
            }

            // Row 1 switches between the navigation row (line icon, activate, new) and the older
            // event of the displayed pair.
            if (topLine == 0)
            { // Nav Zeile anzeigen

                if (this.iconLine[0] != null)
                {
                    this.iconLine[0]._visible = true;
                }

                if (this.clickAktiv != null)
                {
                    this.clickAktiv._visible = true;
                }

                if (this.clickNew != null)
                {
                    this.clickNew._visible = true;
                }

                if (this.line1Text1 != null)
                {
                    this.line1Text1._visible = false;
                }
                if (this.line1Text2 != null)
                {
                    this.line1Text2._visible = false;
                }
                if (this.line1Text3 != null)
                {
                    this.line1Text3._visible = false;
                }

                if (this.clickLine1Edit != null)
                {
                    this.clickLine1Edit._visible = false;
                }
                if (this.clickLine1Del != null)
                {
                    this.clickLine1Del._visible = false;
                }                
            }
            else
            { // Event Zeile anzeigen

                if (this.iconLine[0] != null)
                {
                    this.iconLine[0]._visible = false;
                }

                if (this.clickAktiv != null)
                {
                    this.clickAktiv._visible = false;
                }

                if (this.clickNew != null)
                {
                    this.clickNew._visible = false;
                }


                if (this.line1Text1 != null)
                {
                    this.line1Text1._visible = true;
                }
                if (this.line1Text2 != null)
                {
                    this.line1Text2._visible = true;
                }
                if (this.line1Text3 != null)
                {
                    this.line1Text3._visible = true;
                }

                if (this.clickLine1Edit != null)
                {
                    this.clickLine1Edit._visible = true;
                }
                if (this.clickLine1Del != null)
                {
                    this.clickLine1Del._visible = true;
                }
            }

            // Row 2 is hidden only when there are no events. Otherwise it stays visible, and its
            // texts are cleared if no event is found.
            if (evtCount == 0)
            { // Event Zeile verstecken
                if (this.line2Text1 != null)
                {
                    this.line2Text1._visible = false;
                }
                if (this.line2Text2 != null)
                {
                    this.line2Text2._visible = false;
                }
                if (this.line2Text3 != null)
                {
                    this.line2Text3._visible = false;
                }

                if (this.clickLine2Edit != null)
                {
                    this.clickLine2Edit._visible = false;
                }
                if (this.clickLine2Del != null)
                {
                    this.clickLine2Del._visible = false;
                }
            }
            else
            {
                if (this.line2Text1 != null)
                {
                    this.line2Text1._visible = true;
                }
                if (this.line2Text2 != null)
                {
                    this.line2Text2._visible = true;
                }
                if (this.line2Text3 != null)
                {
                    this.line2Text3._visible = true;
                }

                if (this.clickLine2Edit != null)
                {
                    this.clickLine2Edit._visible = true;
                }
                if (this.clickLine2Del != null)
                {
                    this.clickLine2Del._visible = true;
                }
            }

            uhrEvent1 = null;
            uhrEvent2 = null;

            // Events are counted from the back. At topLine 0 with 3 events, row 2 shows
            // getEventFromBack(0). At topLine 2, row 1 shows index 1 and row 2 shows index 2.
            if (topLine == 0)
            {
                if (evtCount > 0)
                {
                    evt = this.myMaster._uhrItem.getEventFromBack(0);
                    uhrEvent2 = evt;
                    if (evt != null)
                    {
                        evtData = new CUhrEventData(evt._binData);
                        line2Text1._text = evtData._textAction;
                        line2Text2._text = evtData._textDate;
                        line2Text3._text = evtData._textTime;
                    }
                    else
                    {
                        line2Text1._text = null;
                        line2Text2._text = null;
                        line2Text3._text = null;
                    }
                }
            }
            else
            {

                evt = this.myMaster._uhrItem.getEventFromBack(topLine-1);
                uhrEvent1 = evt;
                if (evt != null)
                {
                    evtData = new CUhrEventData(evt._binData);
                    line1Text1._text = evtData._textAction;
                    line1Text2._text = evtData._textDate;
                    line1Text3._text = evtData._textTime;
                }
                else
                {
                    line1Text1._text = null;
                    line1Text2._text = null;
                    line1Text3._text = null;
                }

                evt = this.myMaster._uhrItem.getEventFromBack(topLine);
                uhrEvent2 = evt;
                if (evt != null)
                {
                    evtData = new CUhrEventData(evt._binData);
                    line2Text1._text = evtData._textAction;
                    line2Text2._text = evtData._textDate;
                    line2Text3._text = evtData._textTime;
                }
                else
                {
                    line2Text1._text = null;
                    line2Text2._text = null;
                    line2Text3._text = null;
                }
            }

            // secState marks the paging ends. At topLine 0, prev is set. next is set once topLine
            // reaches evtCount - 1, which is also true with no events (0 >= -1).
            this.clickPrev._secState = (topLine == 0);
            this.clickNext._secState = (topLine >= evtCount - 1);

            // Shows the activation state inverted from _isAktiv. onKeyDown sends false for a
            // primary press on key 5 and true for a non-primary press.
            this.clickAktiv._secState = !myUhrItem._isAktiv;


        }


        /// <summary>
        /// Redraws with the current topLine, which is clamped again if the event count has dropped
        /// below it.
        /// </summary>
        public void onUhrChanged()
        {
            this.calcView();
        }

        private void onOk()
        {
            this.myMaster.onOverviewOk();
        }

        private void onAbort()
        {
            this.myMaster.onOverviewAbort();
        }

        /// <summary>
        /// Advances only while another event exists past row 2: with 3 events, topLine goes from 0
        /// to 1 to 2 and stops there.
        /// </summary>
        private void onNext()
        {
            int evtCount = this.myMaster._uhrItem._eventCount;
            if (evtCount > (this.topLine + 1))
            {
                this.topLine++;
                this.calcView();
            }            
        }

        /// <summary>
        /// Stops at 0, where row 1 shows the navigation controls again.
        /// </summary>
        private void onPrev()
        {
            if (this.topLine > 0)
            {        
                this.topLine --;
                this.calcView();
            }
        }

        /// <summary>
        /// Only sends the requested state with the item key to the home server; the view is not
        /// recalculated here.
        /// </summary>
        private void onSetAktiv(bool _aktiv)
        {
            CHomeServer._item.sendUhrHeader(myUhrItem._key, _aktiv);
        }

        /// <summary>
        /// Passes topLine so the master can later give it back to show.
        /// </summary>
        private void onNewEvent()
        {
            this.myMaster.onOverviewNew(topLine);
        }

        /// <summary>
        /// Row 1 holds an event only when topLine is above 0 and the lookup found one; otherwise
        /// nothing happens.
        /// </summary>
        private void onLine1Edit()
        {
            if (uhrEvent1 != null)
            {
                this.myMaster.onOverviewEdit(uhrEvent1, topLine);
            }
        }

        private void onLine1Delete()
        {
            if (uhrEvent1 != null)
            {
                this.myMaster.onOverviewDelete(uhrEvent1, topLine);
            }
        }

        private void onLine2Edit()
        {
            if (uhrEvent2 != null)
            {
                this.myMaster.onOverviewEdit(uhrEvent2, topLine);
            }
        }

        private void onLine2Delete()
        {
            if (uhrEvent2 != null)
            {
                this.myMaster.onOverviewDelete(uhrEvent2, topLine);
            }
        }



        /// <summary>
        /// Keys match those assigned in run. Only key 5 acts on a non-primary press, sending
        /// activation true, while a primary press on it sends false.
        /// </summary>
        public void onKeyDown(int _key, bool _isPrimary)
        {
            if (_isPrimary)
            {
                switch (_key)
                {
                    case 1:
                        {// click_ok
                            this.onOk();
                            break;
                        }
                    case 2:
                        {// click_esc
                            this.onAbort();
                            break;
                        }
                    case 3:
                        {// click_next
                            this.onNext();
                            break;
                        }
                    case 4:
                        {// click_prev
                            this.onPrev();
                            break;
                        }
                    case 5:
                        {// set Akt
                            this.onSetAktiv(false);
                            break;
                        }
                    case 6:
                        {// new Event
                            this.onNewEvent();
                            break;
                        }
                    case 7:
                        {// line1 edit
                            this.onLine1Edit();
                            break;
                        }
                    case 8:
                        {// line1 del
                            this.onLine1Delete();
                            break;
                        }
                    case 9:
                        {// line2 edit
                            this.onLine2Edit();
                            break;
                        }
                    case 10:
                        {// line2 del
                            this.onLine2Delete();
                            break;
                        }
                }
            }
            else
            {
                switch (_key)
                {
                    case 5:
                        {
                            this.onSetAktiv(true);
                            break;
                        }
                }
            }
            
        }

        /// <summary>
        /// Key releases have no effect.
        /// </summary>
        public void onKeyUp(int _key, bool _isPrimary)
        {

        }

        public void this_MouseLeftButtonDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        public void this_MouseLeftButtonUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        public void this_MouseLeave(object sender, System.EventArgs e)
        {
        }
    }
}
