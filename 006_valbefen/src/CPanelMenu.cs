/*
 * Builds a menu panel as a grid of buttons that pages through a longer list of menu items.
 * onDesignData reads the layout (position, columns, row geometry, divider lines, scroll buttons
 * and scroll bar), and onProjectData reads the menu items the user's group mask allows; both must
 * run before run. run creates one button per row and column, adds scroll controls only when the
 * items exceed the grid, and shows the first page. The paging handlers change mnuTopPos, the index
 * of the item in the top-left button. scrollTo redraws every button from that index and enables or
 * disables the arrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
    public class CPanelMenu : Canvas
    {
        /// <summary>
        /// Backing field for _item, created on first access and then reused for every later call.
        /// </summary>
        private static CPanelMenu myItem;
        public static CPanelMenu _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPanelMenu();
                }
                return myItem;
            }
        }

        /// <summary>
        /// Layout values read by onDesignData; run uses myWidth and myHeight as the size of the
        /// background images.
        /// </summary>
        public int myWidth;
        public int myHeight;
        public int myTop;
        public int myLeft;
        /// <summary>
        /// No method in this class reads or writes viewRows or viewCols.
        /// </summary>
        public int viewRows;
        public int viewCols;

        /// <summary>
        /// Skin 1, set in run; scrollTo asks it for an icon name for each menu position.
        /// </summary>
        public CSkinItem mySkinItem = null;
        public string myIcoBgName = null;
        public string myTitle = null;
        public string myJpgBgName;

        //display-data
        public CIconVector myIcoBg;
        /// <summary>
        /// Pixel background image, created in run only when the project data named one.
        /// </summary>
        public CIconPixel myJpgBg;

        /// <summary>
        /// One button per grid cell, ordered row by row; the button at index i shows menu item
        /// mnuTopPos + i.
        /// </summary>
        private List<CPanelMenuBtn> btnList;

        /// <summary>
        /// Button rows: row n starts at rowTop + n * rowOffset and is rowHeight tall, for rowCount
        /// rows.
        /// </summary>
        private int rowTop;
        private int rowHeight;
        private int rowOffset;
        private int rowCount;

        /// <summary>
        /// Horizontal divider lines: line n is placed at hLineTop + n * hLineOffset, for hLineCount
        /// lines.
        /// </summary>
        private int hLineLeft;
        private int hLineTop;
        private int hLineWidth;
        private int hLineHeight;
        private int hLineOffset;
        private int hLineCount;
        private string hLineIcoBgName;

        /// <summary>
        /// Vertical divider lines: line n is placed at vLineLeft + n * vLineOffset, for vLineCount
        /// lines.
        /// </summary>
        private int vLineLeft;
        private int vLineTop;
        private int vLineWidth;
        private int vLineHeight;
        private int vLineOffset;
        private int vLineCount;
        private string vLineIcoBgName;

        /// <summary>
        /// Button layouts read from the design XML, keyed by the btn element's pos attribute; any
        /// of them stays null if its pos never appears.
        /// </summary>
        private CButtonData btnDummyData = null;
        private CButtonData btnPrevData = null;
        private CButtonData btnNextData = null;
        private CButtonData btnPrevPageData = null;
        private CButtonData btnNextPageData = null;
        /// <summary>
        /// Created in run only when the items overflow the grid, so scrollTo checks each of these
        /// for null.
        /// </summary>
        private CButton btnDummy;
        private CButton btnPrev;
        private CButton btnNext;
        private CButton btnPrevPage;
        private CButton btnNextPage;

        /// <summary>
        /// One entry per grid column; its count is the column count and the amount one row scroll
        /// moves mnuTopPos.
        /// </summary>
        private List<CColData> colDataList;

        /// <summary>
        /// Only the menu items whose group mask matched the user's group.
        /// </summary>
        private List<CMenuItem> mnuItemList;

        private CPanelScroll scrollBar;
        private CPanelScrollData scrollBarData = null;
        /// <summary>
        /// Index of the first shown item. It changes only by whole rows or is reset to 0, so it
        /// stays a multiple of the column count.
        /// </summary>
        private int mnuTopPos;

        public CPanelMenu()
        { 
            colDataList = new List<CColData>();
            btnList = new List<CPanelMenuBtn>();
            mnuItemList = new List<CMenuItem>();
        }

        /// <summary>
        /// Reads the panel's layout from the current design element and its children. A missing or
        /// non-numeric attribute makes int.Parse throw out of this method.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myTop = int.Parse(_xml.GetAttribute("top"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myIcoBgName = _xml.GetAttribute("ico_bg");
            myTitle = _xml.GetAttribute("title");

            Width = myWidth;
            Height = myHeight;

            SetValue(Canvas.LeftProperty, (double)myLeft);
            SetValue(Canvas.TopProperty, (double)myTop);

            // Reading stops at the end tag with this element's name; an empty element has no
            // children or end tag, so no reading is done.
            if (_xml.IsEmptyElement == false)
            {
                String rootName = _xml.Name;

                while (_xml.Read())
                {
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == rootName))
                    {
                        break;
                    }

                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {

                            // The scroll bar is only built in run if this element was present.
                            case "scroll":
                                scrollBarData = new CPanelScrollData(_xml);
                                break;

                            // Columns add up in document order; all other child elements replace
                            // earlier values when repeated.
                            case "col":
                                {
                                    CColData colData = new CColData();
                                    colData.onDesignData(_xml);
                                    colDataList.Add(colData);
                                }
                                break;

                            case "row":
                                rowTop = int.Parse(_xml.GetAttribute("top"));
                                rowHeight = int.Parse(_xml.GetAttribute("height"));
                                rowOffset = int.Parse(_xml.GetAttribute("offset"));
                                rowCount = int.Parse(_xml.GetAttribute("count"));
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

                            case "line_vert":
                                vLineTop = int.Parse(_xml.GetAttribute("top"));
                                vLineLeft = int.Parse(_xml.GetAttribute("left"));
                                vLineWidth = int.Parse(_xml.GetAttribute("width"));
                                vLineHeight = int.Parse(_xml.GetAttribute("height"));
                                vLineOffset = int.Parse(_xml.GetAttribute("offset"));
                                vLineCount = int.Parse(_xml.GetAttribute("count"));
                                vLineIcoBgName = _xml.GetAttribute("ico_bg");
                                break;

                            case "btn":
                                {
                                    // The pos value picks which navigation button this layout
                                    // belongs to; values outside 0 to 4 are ignored.
                                    int myPos = int.Parse(_xml.GetAttribute("pos"));

                                    switch (myPos)
                                    {
                                        case 0://Dummy
                                            btnDummyData = new CButtonData(_xml);
                                            break;

                                        case 1://Prev-Page
                                            btnPrevPageData = new CButtonData(_xml);
                                            break;

                                        case 2://Next-Page
                                            btnNextPageData = new CButtonData(_xml);
                                            break;

                                        case 3://Prev
                                            btnPrevData = new CButtonData(_xml);
                                            break;

                                        case 4://Next
                                            btnNextData = new CButtonData(_xml);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the background image name and the menu items from the project element, keeping
        /// only items the current user's group may see.
        /// </summary>
        public void onProjectData(XmlReader _xml)
        {
            myJpgBgName = _xml.GetAttribute("bg_img");

            if (_xml.IsEmptyElement == false)
            {
                String rootName = _xml.Name;

                while (_xml.Read())
                {
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == rootName))
                    {
                        break;
                    }

                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {

                            case "mnu_item":
                                {
                                    long myGrpMask;
                                    // An item with a missing or non-numeric group attribute is
                                    // left out.
                                    if (long.TryParse(_xml.GetAttribute("group"), out myGrpMask))
                                    {
                                        // The item is kept when its mask shares at least one bit
                                        // with the user's group mask; for example group 6 against
                                        // user group 2 gives 2 and is kept, against user group 1
                                        // it gives 0 and is dropped.
                                        if ((myGrpMask & CHomeServer._item._extUserGroup) > 0)
                                        {
                                            CMenuItem myMenuItem = new CMenuItem();
                                            myMenuItem.onProjectData(_xml);
                                            mnuItemList.Add(myMenuItem);
                                        }
                                    }
                                    
                                }
                                break;


                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds the visible controls from the data read earlier and shows the first page. Any
        /// exception is logged and ends the build at that point.
        /// </summary>
        public void run()
        {
            try
            {
                //set Skin
                mySkinItem = CSkins.getSkin(1);

                // CIconVector.create is given this panel as the parent, while the pixel image
                // below is added to Children here.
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

                // Each horizontal line is shifted down by one offset; for example top 10 and
                // offset 40 put three lines at 10, 50 and 90.
                for(int myRowNo=0; myRowNo<hLineCount; myRowNo++)
                {
                    CIconVector iconVector = new CIconVector(hLineIcoBgName, hLineLeft, hLineTop + (myRowNo * hLineOffset), hLineWidth, hLineHeight);
                    iconVector.run(this);
                }
                for (int myColNo = 0; myColNo < vLineCount; myColNo++)
                {
                    CIconVector iconVector = new CIconVector(vLineIcoBgName, vLineLeft + (myColNo * vLineOffset), vLineTop, vLineWidth, vLineHeight);
                    iconVector.run(this);
                }


                //set my buttons
                for (int myRowNo = 0; myRowNo < rowCount; myRowNo++)
                {
                    // Buttons are created row by row, left to right, so their list order matches
                    // the click keys below.
                    for (int myColNo = 0; myColNo < colDataList.Count; myColNo++)
                    {
                        CColData colData = colDataList[myColNo];

                        // Each column supplies its own horizontal placement; the row supplies top
                        // and height.
                        CPanelMenuBtn newBtn = new CPanelMenuBtn(this, colData, rowTop + (myRowNo * rowOffset), rowHeight);
                        btnList.Add(newBtn);
                        Children.Add(newBtn);
                        // The click key is the cell index in the grid; with 3 columns, row 1
                        // column 2 gets key 1 * 3 + 2 = 5.
                        newBtn.setClick(onClick, (myRowNo * colDataList.Count) + myColNo);
                        newBtn.run();
                    }
                }

                //scroll-buttons + scroll-bar
                if (mnuItemList.Count > colDataList.Count * rowCount)
                {
                    // Scroll controls are created only when there are more items than buttons; for
                    // example 2 columns and 3 rows give 6 buttons, so 7 items turn them on.
                    btnDummy = CButton.create(btnDummyData, this, null);
                    btnPrevPage = CButton.create(btnPrevPageData, this, onPagePrev);
                    btnNextPage = CButton.create(btnNextPageData, this, onPageNext);
                    btnPrev = CButton.create(btnPrevData, this, onLinePrev);
                    btnNext = CButton.create(btnNextData, this, onLineNext);

                    // The scroll bar's range is computed once from the page step (all rows but
                    // one) and the total number of items.
                    if (scrollBarData != null)
                    {
                        scrollBar = new CPanelScroll(scrollBarData);
                        Children.Add(scrollBar);
                        scrollBar.run();
                        scrollBar.calcSize(btnList.Count - colDataList.Count,  mnuItemList.Count);
                    }
                }

                // Starts at the first item and fills every button, including the empty ones.
                mnuTopPos = 0;
                scrollTo();
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Turns a grid cell key into a menu item index by adding the current scroll position;
        /// cells past the end of the list do nothing.
        /// </summary>
        public void onClick(int _clickKey)
        {
            int myItemPos = mnuTopPos + _clickKey;
            if (myItemPos < mnuItemList.Count)
            {
                CMenuItem myMenuItem = mnuItemList[myItemPos];
                myMenuItem.onClick();
            }
        }

        /// <summary>
        /// A panel that is already collapsed stays collapsed; in any other state it becomes hidden.
        /// </summary>
        public void doHide()
        {
            if (Visibility != System.Windows.Visibility.Collapsed)
            {
                this.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Shows the panel and puts its title in the status panel, going back to the first item
        /// first if _goTop asks for it and the list is scrolled.
        /// </summary>
        public void doShow(
            bool _goTop
            )
        {
            if ((_goTop == true) && (mnuTopPos != 0))
            {
                mnuTopPos = 0;
                scrollTo();
            }

            CPanelStatus._item.setTitle(myTitle, true);
            this.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Moves back by all rows but one, so the old top row is still shown at the bottom; with 3
        /// rows and 2 columns that is 4 items, and a position of 2 becomes -2 and is clamped to 0.
        /// </summary>
        public void onPagePrev()
        {
            mnuTopPos -= (btnList.Count - colDataList.Count);
            if (mnuTopPos < 0)
            {
                mnuTopPos = 0;
            }
            scrollTo();
        }

        /// <summary>
        /// Moves back one row, stopping at the start of the list.
        /// </summary>
        public void onLinePrev()
        {
            mnuTopPos -= colDataList.Count;
            if (mnuTopPos < 0)
            {
                mnuTopPos = 0;
            }
            scrollTo();
        }

        /// <summary>
        /// Moves forward one row at a time, at most rowCount - 1 rows, and stops as soon as the
        /// items in all rows but the last already reach the end of the list.
        /// </summary>
        public void onPageNext()
        {
            for (int myRow = 0; myRow < rowCount - 1; myRow++)
            {
                // For example with 2 columns, 3 rows and 9 items starting at 0: 0 + 4 < 9 moves to
                // 2, 2 + 4 < 9 moves to 4, and the loop ends after two rows.
                if (mnuTopPos + btnList.Count - colDataList.Count >= mnuItemList.Count)
                {
                    break;
                }
                mnuTopPos += colDataList.Count;
            }
            scrollTo();
        }

        /// <summary>
        /// Moves forward one row, only while some item lies beyond the first rowCount - 1 rows
        /// shown.
        /// </summary>
        public void onLineNext()
        {
            if (mnuTopPos + btnList.Count - colDataList.Count < mnuItemList.Count)
            { 
                mnuTopPos += colDataList.Count;
            }
            scrollTo();
        }

        /// <summary>
        /// Redraws every button for the current mnuTopPos and updates the arrow and scroll bar
        /// state.
        /// </summary>
        public void scrollTo()
        {
            try
            {
                for (int myItemNo = 0; myItemNo < btnList.Count; myItemNo++)
                {
                    // The icon name is looked up by the item's position in the whole list, so a
                    // button's icon changes as the list scrolls.
                    int myMenuItemNo = mnuTopPos + myItemNo;

                    string myIconName = null;
                    if (mySkinItem != null)
                    {
                        myIconName = mySkinItem.getIconName(myMenuItemNo);
                    }

                    // Buttons past the last item are emptied but still get the icon for their
                    // position.
                    if (myMenuItemNo < mnuItemList.Count)
                    {
                        mnuItemList[myMenuItemNo].displayItem(btnList[myItemNo], myIconName);
                    }
                    else
                    {
                        btnList[myItemNo].clearData(myIconName);
                    }
                }


                // Forward is allowed on the same test onLineNext uses; back is allowed whenever
                // the list is not at the top.
                bool myTestNext = ((mnuTopPos + btnList.Count - colDataList.Count) < mnuItemList.Count);
                bool myTestPrev = ((mnuTopPos) > 0);
                if (btnPrevPage != null) btnPrevPage._active = myTestPrev;
                if (btnPrev != null) btnPrev._active = myTestPrev;
                if (btnNextPage != null) btnNextPage._active = myTestNext;
                if (btnNext != null) btnNext._active = myTestNext;

                // Keeps the scroll bar in step with the scroll position.
                if (scrollBar != null)
                {
                    scrollBar._pos = mnuTopPos;
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
    }
}
