/*
 * Shows a fixed number of row controls as a sliding window over a longer list of data items, moved
 * by line and page buttons and mirrored in an optional scroll bar. onDesignData reads the layout
 * from an XML design element, and run then builds the background, horizontal lines, rows, buttons
 * and scroll bar from it, so run has to follow onDesignData. doShow swaps in a data list and click
 * callback and makes the panel visible. Every navigation method changes listTopPos and then calls
 * scrollTo, which repaints the rows and sets which buttons are active. _item gives one lazily
 * created shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
    public class CPanelList : Canvas
    {

        /// <summary>
        /// Receives the clicked item's _id and its index in the data list, as passed by onClick.
        /// </summary>
        public delegate void dlgOnLineClick(int _id, int _line);

        private static CPanelList myItem = null;
        /// <summary>
        /// Created on first read and reused afterwards; the constructor leaves the panel collapsed
        /// until doShow makes it visible.
        /// </summary>
        public static CPanelList _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPanelList();
                }
                return myItem;
            }
        }
        public int myWidth;
        public int myHeight;
        public int myTop;
        public int myLeft;
        public int viewRows;
        public CSkinItem mySkinItem;

        public string myIcoBgName;
        public CIconVector myIcoBg;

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

        private CPanelScroll scrollBar = null;
        private CPanelScrollData scrollBarData = null;

        private string hLineIcoBgName = "";
        private int hLineLeft;
        private int hLineTop;
        private int hLineWidth;
        private int hLineHeight;
        private int hLineOffset;
        /// <summary>
        /// Number of horizontal separator lines drawn by run; it stays 0 when the design has no
        /// line_hor element, and then no lines are drawn.
        /// </summary>
        private int hLineCount;

        private CListRowData rowData;
        /// <summary>
        /// One entry per visible row; its Count is the page size used by the page buttons and the
        /// clamping in the next methods.
        /// </summary>
        private List<CPanelListLine> rowList;
        /// <summary>
        /// The full data set; it starts empty and is replaced by doShow.
        /// </summary>
        private List<CListDataItem> dataItemList;

        /// <summary>
        /// Index in dataItemList of the item shown in row 0. The prev methods keep it at least 0;
        /// the next methods also cap it at data count minus row count.
        /// </summary>
        private int listTopPos;

        private dlgOnLineClick myOnLineClick;

        public CPanelList()
        {
            rowList = new List<CPanelListLine>();
            dataItemList = new List<CListDataItem>();
            Visibility = System.Windows.Visibility.Collapsed;
        }

        public void onDesignData(XmlReader _xml)
        {
            // int.Parse throws when an attribute is missing, so left, top, width and height are
            // required. A missing ico_bg leaves myIcoBgName null, and run then creates no
            // background.
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myTop = int.Parse(_xml.GetAttribute("top"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myIcoBgName = _xml.GetAttribute("ico_bg");

            Width = myWidth;
            Height = myHeight;
            SetValue(Canvas.LeftProperty, (double)myLeft);
            SetValue(Canvas.TopProperty, (double)myTop);

            // Reads child elements only up to this element's own end tag, so the caller's reader
            // continues after this element.
            if (!_xml.IsEmptyElement)
            {
                string myName = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myName)
                    {
                        break;
                    }
                    else if (_xml.NodeType == XmlNodeType.Element)
                    {
                        int myPos;
                        switch (_xml.Name)
                        {
                            case "scroll":
                                scrollBarData = new CPanelScrollData(_xml);
                                break;
                            case "row":
                                rowData = new CListRowData();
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
                                // pos picks the slot: 0 back, 1 previous page, 2 next page, 3
                                // previous line, 4 next line; any other value is ignored.
                                myPos = int.Parse(_xml.GetAttribute("pos"));
                                switch (myPos)
                                {
                                    case 0: btnBackData = new CButtonData(_xml); break;
                                    case 1: btnPrevPageData = new CButtonData(_xml); break;
                                    case 2: btnNextPageData = new CButtonData(_xml); break;
                                    case 3: btnPrevData = new CButtonData(_xml); break;
                                    case 4: btnNextData = new CButtonData(_xml); break;
                                }
                                break;
                        }
                    }
                }
            }
        }

        public void run()
        {
            try
            {
                // This skin supplies the per-position row icon names used by scrollTo.
                mySkinItem = CSkins.getSkin(2);

                if (myIcoBgName != null)
                {
                    myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);
                }
                // Lines are spaced by hLineOffset from hLineTop; for example top 10, offset 40 and
                // count 3 place lines at 10, 50 and 90.
                for (int i = 0; i < hLineCount; i++)
                {
                    CIconVector hLine = new CIconVector(hLineIcoBgName, hLineLeft, hLineTop + i * hLineOffset, hLineWidth, hLineHeight);
                    hLine.run(this);
                }
                // rowData comes from a row element. Without one, the exception here is logged and
                // the buttons, scroll bar and first paint are skipped. The row index i goes to
                // setClick so that onClick gets it back as _clickKey.
                for (int i = 0; i < rowData.myCount; i++)
                {
                    CPanelListLine line = new CPanelListLine(this, rowData, i);
                    rowList.Add(line);
                    Children.Add(line);
                    line.setClick(onClick, i);
                    line.run();
                }
                // The back button gets no handler.
                btnBack = CButton.create(btnBackData, this, null);
                btnPrevPage = CButton.create(btnPrevPageData, this, onPagePrev);
                btnNextPage = CButton.create(btnNextPageData, this, onPageNext);
                btnPrev = CButton.create(btnPrevData, this, onLinePrev);
                btnNext = CButton.create(btnNextData, this, onLineNext);
                if (scrollBarData != null)
                {
                    scrollBar = new CPanelScroll(scrollBarData);
                    Children.Add(scrollBar);
                    scrollBar.run();
                    // The scroll bar is sized from the counts as they stand here. Data set later
                    // by doShow resizes it again.
                    scrollBar.calcSize(rowList.Count, dataItemList.Count);
                }
                // Starts at the first item before the first paint.
                listTopPos = 0;
                scrollTo();
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        public void onClick(int _clickKey)
        {
            // Maps the clicked row to a data index. With listTopPos 6, row 2 is item 8. Clicks on
            // rows past the end of the data do nothing.
            int myPos = listTopPos + _clickKey;
            if (myPos < dataItemList.Count)
            {
                if (myOnLineClick != null)
                {
                    myOnLineClick(dataItemList[myPos]._id, myPos);
                }
            }
        }

        public void doShow(CListDataGroup _listDataGroup, dlgOnLineClick _onLineClick, bool _goTop)
        {
            try
            {
                myOnLineClick = _onLineClick;
                // The list object returned by _list is stored as it is, so later changes to it
                // appear after refreshDisplay.
                dataItemList = _listDataGroup._list;
                if (scrollBar != null)
                {
                    scrollBar.calcSize(rowList.Count, dataItemList.Count);
                }
                // Without _goTop the old position is kept even if the new list is shorter.
                // scrollTo then clears the rows past the end.
                if (_goTop)
                {
                    listTopPos = 0;
                }
                scrollTo();
                // The back button is disabled on every show.
                btnBack._active = false;
                if (Visibility != System.Windows.Visibility.Visible)
                {
                    Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Repaints the current window without moving it, for when the items' contents change.
        /// </summary>
        public void refreshDisplay()
        {
            scrollTo();
        }

        public void doHide()
        {
            if (Visibility != System.Windows.Visibility.Collapsed)
            {
                Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void onBack()
        {
        }

        public void onPagePrev()
        {
            // Moves back one page and stops at 0. With 5 rows, top 7 becomes 2, and top 3 becomes
            // 0.
            listTopPos -= rowList.Count;
            if (listTopPos < 0)
            {
                listTopPos = 0;
            }
            scrollTo();
        }

        public void onLinePrev()
        {
            listTopPos -= 1;
            if (listTopPos < 0)
            {
                listTopPos = 0;
            }
            scrollTo();
        }

        public void onPageNext()
        {
            // Moves forward one page but never past the last full page. With 23 items and 5 rows,
            // top 15 becomes 20, then is capped to 18. With 3 items the cap gives -2, and the next
            // check lifts it to 0.
            listTopPos += rowList.Count;
            if (listTopPos + rowList.Count > dataItemList.Count)
            {
                listTopPos = dataItemList.Count - rowList.Count;
            }
            if (listTopPos < 0)
            {
                listTopPos = 0;
            }
            scrollTo();
        }

        public void onLineNext()
        {
            // Same capping as onPageNext, but with a step of one line.
            listTopPos += 1;
            if (listTopPos + rowList.Count > dataItemList.Count)
            {
                listTopPos = dataItemList.Count - rowList.Count;
            }
            if (listTopPos < 0)
            {
                listTopPos = 0;
            }
            scrollTo();
        }

        /// <summary>
        /// Each row gets its skin icon by absolute data position, so the icon follows the item and
        /// not the row. Rows past the end of the data are cleared but still given an icon name.
        /// </summary>
        private void scrollTo()
        {
            try
            {
                for (int i = 0; i < rowList.Count; i++)
                {
                    int myPos = listTopPos + i;
                    string iconName = null;
                    if (mySkinItem != null)
                    {
                        iconName = mySkinItem.getIconName(myPos);
                    }
                    if (myPos < dataItemList.Count)
                    {
                        dataItemList[myPos].displayItem(rowList[i], iconName);
                    }
                    else
                    {
                        rowList[i].clearData(iconName);
                    }
                }
                // Next is active only while items remain below the window. Top 18 with 5 rows and
                // 23 items gives 23 < 23, so it is false. Prev is active whenever the window is
                // not at the top.
                bool nextState = (listTopPos + rowList.Count < dataItemList.Count);
                bool prevState = (listTopPos > 0);

                btnPrevPage._active = prevState;
                btnPrev._active = prevState;
                btnNextPage._active = nextState;
                btnNext._active = nextState;

                if (scrollBar != null)
                {
                    // Keeps the scroll bar thumb in step with the window position.
                    scrollBar._pos = listTopPos;
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

    }
}
