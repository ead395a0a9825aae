/*
 * Builds and drives a paged list of floors and rooms read from project data, and opens a room's
 * device group when its row is clicked. onDesignData reads the layout, and onProjectData collects
 * the entries that the current user's group may see. run then creates the controls, sizes the
 * scroll bar from the collected entries and draws the first page, so onProjectData belongs before
 * it. roomTopPos names the entry in the first row; the navigation handlers move and clamp it and
 * then call scrollTo to redraw rows, arrow buttons and scroll bar. The panel is reached through a
 * shared instance created on first use.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Controls;

using hs_client_framework;



namespace valbefen
{
    ////////////////////////////////////////////////////////////////////
    public class CPanelRooms : Canvas
    {
        /// <summary>
        /// Backing field for _item, created on first access and reused afterwards.
        /// </summary>
        private static CPanelRooms myItem;
        public static CPanelRooms _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPanelRooms();
                }

                return myItem;
            }
        }

        public int myWidth;
        public int myHeight;
        public int myTop;
        public int myLeft;

        public string myIcoBgName;
        public CIconVector myIcoBg;

        /// <summary>
        /// Set from bg_img in project data; when it is absent, run creates no pixel background.
        /// </summary>
        public string myJpgBgName;
        public CIconPixel myJpgBg;

        private string hLineIcoBgName = "";

        private CButtonData btnBackData;
        private CButtonData btnPrevData;
        private CButtonData btnNextData;
        private CButtonData btnPrevPageData;
        private CButtonData btnNextPageData;

        private CButton btnBack;
        private CButton btnPrev;
        private CButton btnNext;
        private CButton btnPrevPage;
        private CButton btnNextPage;

        private CPanelScroll scrollBar;
        private CPanelScrollData scrollBarData;
        private int hLineLeft;
        private int hLineTop;
        private int hLineWidth;
        private int hLineHeight;
        private int hLineOffset;
        private int hLineCount;

        /// <summary>
        /// Starts collapsed; doShow makes it visible.
        /// </summary>
        public CPanelRooms()
        {
            rowList = new List<CPanelRoomLine>();
            roomItemList = new List<CRoomItem>();
            Visibility = System.Windows.Visibility.Collapsed;
        }

        //===============================================================================
        public void onDesignData(XmlReader _xml)
        {
            // Reads the panel's geometry, background and title, then dispatches child elements up
            // to the end tag with the element's own name; a later element of a kind replaces an
            // earlier one.
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myTop = int.Parse(_xml.GetAttribute("top"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));

            myIcoBgName = _xml.GetAttribute("ico_bg");
            // Passed to CPanelStatus by doShow when the panel becomes visible.
            myTitle = _xml.GetAttribute("title");

            Width = myWidth;
            Height = myHeight;
            SetValue(Canvas.LeftProperty, (double)myLeft);
            SetValue(Canvas.TopProperty, (double)myTop);

            if (!_xml.IsEmptyElement)
            {
                string name = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == name)
                    {
                        return;
                    }
                    if (_xml.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    switch (_xml.Name)
                    {
                        case "scroll":
                            scrollBarData = new CPanelScrollData(_xml);
                            break;

                        case "row":
                            rowData = new CRoomRowData();
                            rowData.onDesignData(_xml);
                            break;

                        case "line_hor":
                            hLineTop = int.Parse(_xml.GetAttribute("top"));
                            hLineLeft = int.Parse(_xml.GetAttribute("left"));
                            hLineWidth = int.Parse(_xml.GetAttribute("width"));
                            hLineHeight = int.Parse(_xml.GetAttribute("height"));
                            hLineOffset = int.Parse(_xml.GetAttribute("offset"));
                            hLineCount = int.Parse(_xml.GetAttribute("count"));
                            hLineIcoBgName = _xml.GetAttribute("ico_bg");
                            break;

                        case "btn":
                            // Button slot by pos: 0 back, 1 previous page, 2 next page, 3 previous
                            // line, 4 next line; other values are ignored.
                            int pos = int.Parse(_xml.GetAttribute("pos"));
                            switch (pos)
                            {
                                case 0:
                                    btnBackData = new CButtonData(_xml);
                                    break;

                                case 1:
                                    btnPrevPageData = new CButtonData(_xml);
                                    break;

                                case 2:
                                    btnNextPageData = new CButtonData(_xml);
                                    break;

                                case 3:
                                    btnPrevData = new CButtonData(_xml);
                                    break;

                                case 4:
                                    btnNextData = new CButtonData(_xml);
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        //===============================================================================
        private CRoomRowData rowData;
        private List<CPanelRoomLine> rowList;
        /// <summary>
        /// Floors and rooms in document order; a row shows roomItemList[roomTopPos + row].
        /// </summary>
        private List<CRoomItem> roomItemList;
        /// <summary>
        /// Index of the entry in the first row.
        /// </summary>
        private int roomTopPos;
        public int viewRows;
        public CSkinItem mySkinItem;
        private string myTitle;

        //===============================================================================
        public void onProjectData(XmlReader _xml)
        {
            // Collects the floor and room children of the project element in document order and
            // reads the background picture. The list is never cleared, so a second call appends to
            // it.
            long myGroupFilter = 0;
            myJpgBgName = _xml.GetAttribute("bg_img");

            if (!_xml.IsEmptyElement)
            {
                string name = _xml.Name;

                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == name)
                    {
                        return;
                    }
                    if (_xml.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    switch (_xml.Name)
                    {
                        case "floor":
                            // TryParse yields 0 for a missing or non-numeric group, and an entry
                            // with group 0 is hidden.
                            long.TryParse(_xml.GetAttribute("group"), out myGroupFilter);
                            // An entry is kept only when its group mask shares a bit with the
                            // user's group; continue here moves the outer while loop on to the
                            // next node. Group 6 with user group 4 gives 4, so the entry is kept;
                            // group 1 gives 0, so it is skipped. A result with the sign bit set is
                            // negative and is skipped as well.
                            if ((myGroupFilter & CHomeServer._item._extUserGroup) <= 0)
                            {
                                continue;
                            }

                            CRoomItem myRoomItem = new CRoomItem(0);
                            myRoomItem.onProjectData(_xml);
                            roomItemList.Add(myRoomItem);
                            break;

                        case "room":
                            long.TryParse(_xml.GetAttribute("group"), out myGroupFilter);
                            if ((myGroupFilter & CHomeServer._item._extUserGroup) <= 0)
                            {
                                continue;
                            }

                            myRoomItem = new CRoomItem(1);
                            myRoomItem.onProjectData(_xml);
                            roomItemList.Add(myRoomItem);
                            // Rooms are also registered with CRooms; floors are only listed.
                            CRooms.addNewRoom(myRoomItem);
                            break;
                    }
                }
            }
        }

        //===============================================================================
        public void run()
        {
            // Creates the controls once from the design data, then draws the first page. A missing
            // row element leaves rowData null, and the resulting exception is caught and logged,
            // with the panel partly built.
            try
            {
                mySkinItem = CSkins.getSkin(2);

                //---------------------------------------------------
                // background-image
                if (myIcoBgName != null)
                {
                    myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);
                }
                if (myJpgBgName != null)
                {
                    myJpgBg = new CIconPixel(myJpgBgName, 0, 0, myWidth, myHeight);
                    Children.Add(myJpgBg);
                    myJpgBg.run();
                }

                int i;
                CIconVector horIcon;
                for (i = 0; i < hLineCount; i++)
                {
                    horIcon = new CIconVector(hLineIcoBgName, hLineLeft, (hLineTop + (i * hLineOffset)), hLineWidth, hLineHeight);
                    horIcon.run(this);
                }

                for (i = 0; i < rowData.myCount; i++)
                {
                    CPanelRoomLine line = new CPanelRoomLine(this, rowData, i);
                    rowList.Add(line);
                    Children.Add(line);
                    // Each row reports its own index i to onClick, which adds roomTopPos to find
                    // the entry.
                    line.setClick(onClick, i);
                    line.run();
                }

                //---------------------------------------------------
                // buttons
                btnBack = CButton.create(btnBackData, this, onBack);
                btnPrevPage = CButton.create(btnPrevPageData, this, onPagePrev);
                btnNextPage = CButton.create(btnNextPageData, this, onPageNext);
                btnPrev = CButton.create(btnPrevData, this, onLinePrev);
                btnNext = CButton.create(btnNextData, this, onLineNext);

                //---------------------------------------------------
                // scroll bar
                if (scrollBarData != null)
                {
                    scrollBar = new CPanelScroll(scrollBarData);
                    Children.Add(scrollBar);
                    scrollBar.run();
                    // Sized once from the entry count that onProjectData has already fixed.
                    scrollBar.calcSize(rowList.Count, roomItemList.Count);
                }

                roomTopPos = 0;
                scrollTo();
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// Maps a clicked row to its entry: with top 3, row 2 is entry 5. Rows past the last entry,
        /// and entries whose myType is not 1, are ignored. A group id unknown to CDeviceGroups
        /// opens nothing. Source 0 makes the device panel's back action call showRoomList.
        /// </summary>
        public void onClick(int _clickKey)
        {
            int deviceItemIdx = roomTopPos + _clickKey;
            if (deviceItemIdx >= roomItemList.Count)
            {
                return;
            }

            CRoomItem roomItem = roomItemList[deviceItemIdx];
            if (roomItem.myType != 1)
            {
                return;
            }

            CDeviceGroup deviceGroup = CDeviceGroups._item.getById(roomItem.myDeviceGroup);
            if (deviceGroup != null)
            {
                CMain._item.showDeviceGroup(0, deviceGroup);
            }
        }

        /// <summary>
        /// Jumps to the first entry only when asked and not already there, so no redraw happens
        /// otherwise. The title is set only when the panel is not yet visible.
        /// </summary>
        public void doShow(bool _goTop)
        {
            try
            {
                if (_goTop && roomTopPos != 0)
                {
                    roomTopPos = 0;
                    scrollTo();
                }
                if (Visibility != System.Windows.Visibility.Visible)
                {
                    CPanelStatus._item.setTitle(myTitle, true);
                    Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        public void doHide()
        {
            if (Visibility != System.Windows.Visibility.Collapsed)
            {
                Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        //===============================================================================
        public void onBack()
        {
            CMain._item.showMenu(false);
        }

        /// <summary>
        /// Moves up one page, floored at the first entry; with 4 rows and top 2 the result is 0.
        /// </summary>
        public void onPagePrev()
        {
            roomTopPos -= rowList.Count;
            if (roomTopPos < 0)
            {
                roomTopPos = 0;
            }
            scrollTo();
        }

        public void onLinePrev()
        {
            roomTopPos--;
            if (roomTopPos < 0)
            {
                roomTopPos = 0;
            }
            scrollTo();
        }

        /// <summary>
        /// Moves down one page without passing the last full page: with 4 rows, 10 entries and top
        /// 4, 8 is cut to 6; with fewer entries than rows the top is floored at 0.
        /// </summary>
        public void onPageNext()
        {
            roomTopPos += rowList.Count;
            if ((roomTopPos + rowList.Count) > roomItemList.Count)
            {
                roomTopPos = roomItemList.Count - rowList.Count;
            }
            if (roomTopPos < 0)
            {
                roomTopPos = 0;
            }
            scrollTo();
        }

        /// <summary>
        /// Same clamping as onPageNext, with a step of one entry.
        /// </summary>
        public void onLineNext()
        {
            roomTopPos++;
            if ((roomTopPos + rowList.Count) > roomItemList.Count)
            {
                roomTopPos = roomItemList.Count - rowList.Count;
            }
            if (roomTopPos < 0)
            {
                roomTopPos = 0;
            }
            scrollTo();
        }

        /// <summary>
        /// Fills every row from roomTopPos without clamping it first, so the callers above keep it
        /// in range. Rows past the last entry are cleared but still receive the skin icon name
        /// looked up by absolute index.
        /// </summary>
        public void scrollTo()
        {
            try
            {

                int i;
                int idxRoom;
                string myIconName;
                for (i = 0; i < rowList.Count; i++)
                {
                    idxRoom = roomTopPos + i;
                    myIconName = null;
                    if (mySkinItem != null)
                    {
                        myIconName = mySkinItem.getIconName(idxRoom);
                    }

                    if (idxRoom < roomItemList.Count)
                    {
                        roomItemList[idxRoom].displayItem(rowList[i], myIconName);
                    }
                    else
                    {
                        rowList[i].clearData(myIconName);
                    }
                }

                // With 4 rows, 10 entries and top 6 only the previous buttons are enabled; with 3
                // entries neither pair is.
                bool lineNext = ((roomTopPos + rowList.Count) < roomItemList.Count);
                bool linePrev = (roomTopPos > 0);
                btnPrevPage._active = linePrev;
                btnPrev._active = linePrev;
                btnNextPage._active = lineNext;
                btnNext._active = lineNext;

                scrollBar._pos = roomTopPos;
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }
    }
}
