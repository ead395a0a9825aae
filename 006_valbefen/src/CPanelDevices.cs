/*
 * Builds and drives a paged list panel that shows the items of one device group. onDesignData
 * reads the layout from design XML: row geometry and templates, buttons, separator lines and
 * scroll bar. run then creates the child controls once, and doShow binds a group and fills the
 * rows. A single index, deviceTopPos, names the group item shown in the first row. Each navigation
 * handler moves that index, clamps it to the list length and calls scrollTo, which redraws all
 * rows, enables the arrow buttons and moves the scroll bar. The panel is reached through a shared
 * instance created on first use.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Controls;

using hs_client_framework;

namespace valbefen
{
    ////////////////////////////////////////////////////////////////////
    public class CDeviceTemplateData
    {
        /// <summary>
        /// Slot index into CDeviceRowData.templateData, which has three slots, so only 0 to 2 can
        /// be stored there.
        /// </summary>
        public int myPos;

        public int myLeft;
        public int myTop;
        public int myWidth;
        public int myHeight;

        /// <summary>
        /// Reads the geometry attributes of a template element without advancing the reader;
        /// int.Parse throws when any attribute is missing or not an integer.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            myPos = int.Parse(_xml.GetAttribute("pos"));

            myTop = int.Parse(_xml.GetAttribute("top"));
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
        }
    }

    ////////////////////////////////////////////////////////////////////
    public class CDeviceRowData
    {
        public int myLeft;
        public int myTop;
        public int myWidth;
        public int myHeight;
        public int myOffset;
        /// <summary>
        /// Number of row controls that run creates; through rowList.Count it is also the page size
        /// used by the navigation handlers.
        /// </summary>
        public int myCount;
        public string myIconMarkName = "";
        public CTextData txtData;
        /// <summary>
        /// Both text colours default to white and are replaced only when the txt element carries
        /// the matching attribute.
        /// </summary>
        public System.Windows.Media.Color txtColorActive = System.Windows.Media.Color.FromRgb(255, 255, 255);
        public System.Windows.Media.Color txtColorInactive = System.Windows.Media.Color.FromRgb(255, 255, 255);
        /// <summary>
        /// Indexed by template pos; slots with no matching template element stay null.
        /// </summary>
        public CDeviceTemplateData[] templateData;

        /// <summary>
        /// Reads the row element's attributes, then walks its child elements until the end tag with
        /// the same name, so the caller's reader is left on that end tag. Each call allocates a
        /// fresh three-slot template array, dropping templates from any earlier call.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            templateData = new CDeviceTemplateData[3];

            myTop = int.Parse(_xml.GetAttribute("top"));
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myOffset = int.Parse(_xml.GetAttribute("offset"));
            myCount = int.Parse(_xml.GetAttribute("count"));
            // Unlike the numeric attributes, a missing ico_mark leaves null here instead of
            // throwing.
            myIconMarkName = _xml.GetAttribute("ico_mark");

            if (!_xml.IsEmptyElement)
            {
                // Captured before reading on, because _xml.Name changes with each Read.
                string name = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == name)
                    {
                        return;
                    }
                    // Text, whitespace and the end tags of nested elements are skipped; only start
                    // elements are dispatched.
                    if (_xml.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    string color;
                    CDeviceTemplateData tmpl;
                    switch (_xml.Name)
                    {
                        case "txt":
                            color = _xml.GetAttribute("color");
                            if (color != null)
                            {
                                txtColorActive = CTools.String2Color(color);
                            }

                            color = _xml.GetAttribute("color_inactive");
                            if (color != null)
                            {
                                txtColorInactive = CTools.String2Color(color);
                            }

                            // CTextData is built from the reader while it is still on the txt
                            // element, after the colour attributes have been read.
                            txtData = new CTextData(_xml);
                            break;

                        case "template":
                            tmpl = new CDeviceTemplateData();
                            tmpl.onDesignData(_xml);
                            // A negative pos, or one of 3 or more, throws IndexOutOfRangeException
                            // out of this method; a repeated pos replaces the earlier template.
                            templateData[tmpl.myPos] = tmpl;
                            break;
                    }
                }
            }
        }
    }

    ////////////////////////////////////////////////////////////////////
    public class CPanelDevices : Canvas
    {
        /// <summary>
        /// Backing field for _item, created on first access and reused afterwards.
        /// </summary>
        private static CPanelDevices myItem;
        public static CPanelDevices _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPanelDevices();
                }

                return myItem;
            }
        }
        /// <summary>
        /// True when the last doShow call passed source 9; doShow also disables the back button in
        /// that case.
        /// </summary>
        public bool _isFavorites
        {
            get
            {
                return myMasterSrc == 9;
            }
        }

        private string hLineIcoBgName = "";
        public int myWidth;
        public int myHeight;
        public int myTop;
        public int myLeft;

        public int viewRows;

        public CSkinItem mySkinItem;
        public string myIcoBgName;
        public CIconVector myIcoBg;
        /// <summary>
        /// Pixel background whose image is swapped for each device group in doShow.
        /// </summary>
        public CIconPixel myJpgBg;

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
        /// Vertical line layouts collected by onDesignData; run turns them into the icons kept in
        /// vLineList.
        /// </summary>
        private List<CIconVectorData> vLineListData;
        private List<CIconVector> vLineList;

        /// <summary>
        /// Starts collapsed; the panel becomes visible only through doShow.
        /// </summary>
        public CPanelDevices()
        {
            rowList = new List<CPanelDeviceLine>();
            Visibility = System.Windows.Visibility.Collapsed;
            vLineListData = new List<CIconVectorData>();
            vLineList = new List<CIconVector>();
        }

        //===============================================================================
        public void onDesignData(XmlReader _xml)
        {
            // Sizes and places the canvas from the element's attributes, then dispatches its child
            // elements. The walk ends on an end tag literally named devices, not on a captured
            // name, so the reader must be on a devices element. A later element of a kind replaces
            // an earlier one, except line_vert, which accumulates.
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myTop = int.Parse(_xml.GetAttribute("top"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));

            myIcoBgName = _xml.GetAttribute("ico_bg");

            Width = myWidth;
            Height = myHeight;
            SetValue(Canvas.LeftProperty, (double)myLeft);
            SetValue(Canvas.TopProperty, (double)myTop);

            if (!_xml.IsEmptyElement)
            {
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == "devices")
                    {
                        return;
                    }
                    if (_xml.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    CIconVectorData vLindeLine;
                    int pos;
                    switch (_xml.Name)
                    {
                        case "scroll":
                            scrollBarData = new CPanelScrollData(_xml);
                            break;

                        case "row":
                            rowData = new CDeviceRowData();
                            rowData.onDesignData(_xml);
                            break;

                        case "line_vert":
                            vLindeLine = new CIconVectorData(_xml);
                            vLineListData.Add(vLindeLine);
                            break;

                        case "line_hor":
                            // Only one horizontal line set is kept: count lines of the same size,
                            // each one offset pixels below the one before.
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
                            // line, 4 next line; any other pos is ignored.
                            pos = int.Parse(_xml.GetAttribute("pos"));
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
        private CDeviceRowData rowData;
        /// <summary>
        /// Row controls created in run, one for each rowData.myCount; its Count is the page size in
        /// all the paging code below.
        /// </summary>
        private List<CPanelDeviceLine> rowList;

        private CDeviceGroup myDeviceGroup;
        /// <summary>
        /// Index in the group of the item shown in the first row; scrollTo keeps it between 0 and
        /// the list length minus the row count.
        /// </summary>
        private int deviceTopPos;
        /// <summary>
        /// Source passed to doShow; onBack and _isFavorites branch on it.
        /// </summary>
        private int myMasterSrc;
        /// <summary>
        /// Item count of the bound group, cached by refreshDisplay and refreshLine for the clamping
        /// maths.
        /// </summary>
        private int myDeviceListLen;

        //===============================================================================
        public void run()
        {
            // Creates every child control once from the design data, so onDesignData must run
            // first. Without a row element, rowData is null and the exception is caught and
            // logged, leaving the panel partly built. No row is filled here; that waits for
            // doShow.
            try
            {
                mySkinItem = CSkins.getSkin(3);

                //---------------------------------------------------
                // background-image
                if (myIcoBgName != null)
                {
                    myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);
                }
                // Created with no image; doShow sets the group's picture. It is added first so
                // that later children draw above it.
                myJpgBg = new CIconPixel(null, 0, 0, myWidth, myHeight);
                Children.Add(myJpgBg);
                myJpgBg.run();

                //---------------------------------------------------
                int i;
                CIconVector horIcon;
                for (i = 0; i < hLineCount; i++)
                {
                    // Line i sits at hLineTop + i * hLineOffset; with top 40, offset 60 and count
                    // 3 the lines are at 40, 100 and 160.
                    horIcon = new CIconVector(hLineIcoBgName, hLineLeft, (hLineTop + (i * hLineOffset)), hLineWidth, hLineHeight);
                    horIcon.run(this);
                }

                // rows
                for (i = 0; i < rowData.myCount; i++)
                {
                    // Each row gets its own index i, its offset from deviceTopPos in the item
                    // list.
                    CPanelDeviceLine line = new CPanelDeviceLine(this, rowData, i);
                    rowList.Add(line);
                    Children.Add(line);
                    line.run();
                }

                //--------------------
                // vertical lines

                foreach (CIconVectorData lineVData in vLineListData)
                {
                    CIconVector vertIcon = new CIconVector(lineVData);
                    vertIcon.run(this);
                    vLineList.Add(vertIcon);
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
                    // Sized for an empty list until a group is bound.
                    scrollBar.calcSize(rowList.Count, 0);
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// Binds a group and shows the panel from its first item. It needs run to have completed,
        /// because it uses the background and back button that run created.
        /// </summary>
        public void doShow(int _src, CDeviceGroup _deviceGroup)
        {
            try
            {
                myMasterSrc = _src;
                myDeviceGroup = _deviceGroup;

                myJpgBg._image = _deviceGroup.myJpgBgName;
                CPanelStatus._item.setTitle(myDeviceGroup.myTitle, true);

                // Back is disabled for source 9; onBack itself acts only for sources 0 and 1.
                btnBack._active = (myMasterSrc != 9);

                // Reset before refreshDisplay so that a newly bound group always opens at its top.
                deviceTopPos = 0;
                refreshDisplay();
                Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// Rereads the group's item count and redraws the current page; scrollTo pulls deviceTopPos
        /// back if the list shrank. Before the first doShow it does nothing.
        /// </summary>
        public void refreshDisplay()
        {
            if (myDeviceGroup != null)
            {
                myDeviceListLen = myDeviceGroup._count;
                if (scrollBar != null)
                {
                    scrollBar.calcSize(rowList.Count, myDeviceListLen);
                }

                scrollTo();
            }
        }

        /// <summary>
        /// Brings item _pos into view and marks its row. Above the page, the top becomes _pos -
        /// rows + 1, floored at 0: with 4 rows, top 5 and _pos 2 that gives -1, so 0, and row 2 is
        /// marked. Below the page, _pos becomes the top, subject to the clamp in scrollTo. It reads
        /// myDeviceGroup directly, so a group must be bound.
        /// </summary>
        public void refreshLine(int _pos)
        {
            myDeviceListLen = myDeviceGroup._count;
            if (scrollBar != null)
            {
                scrollBar.calcSize(rowList.Count, myDeviceListLen);
            }
            if (_pos < deviceTopPos)
            {
                deviceTopPos = _pos - rowList.Count + 1;
                if (deviceTopPos < 0)
                {
                    deviceTopPos = 0;
                }
            }
            else if (_pos >= (deviceTopPos + rowList.Count))
            {
                deviceTopPos = _pos;
            }
            scrollTo();

            // Computed after scrollTo, whose clamp can move the top, so the marked row matches
            // what is drawn. With 4 rows, 10 items and _pos 9, the top becomes 9, scrollTo clamps
            // it to 6, and row 3 is marked.
            int displayLine = _pos - deviceTopPos;
            if (displayLine >= 0 && displayLine < rowList.Count)
            {
                rowList[displayLine].markLine();
            }
        }

        public void doHide()
        {
            Visibility = System.Windows.Visibility.Collapsed;
        }

        //===============================================================================
        public void onBack()
        {
            // Only sources 0 and 1 lead anywhere; for any other source the back action has no
            // effect.
            if (myMasterSrc == 0)
            {
                CMain._item.showRoomList(false);
            }
            else if (myMasterSrc == 1)
            {
                CMain._item.showMenu(false);
            }
        }

        /// <summary>
        /// Moves up one page, stopping at the first item; with 4 rows and top 2 the result is 0.
        /// </summary>
        public void onPagePrev()
        {
            deviceTopPos -= rowList.Count;
            if (deviceTopPos < 0)
            {
                deviceTopPos = 0;
            }
            scrollTo();
        }

        public void onLinePrev()
        {
            deviceTopPos--;
            if (deviceTopPos < 0)
            {
                deviceTopPos = 0;
            }
            scrollTo();
        }

        /// <summary>
        /// Moves down one page but never past the last full page: with 4 rows, 10 items and top 4,
        /// 8 is cut to 6. When the list is shorter than a page the subtraction goes negative and is
        /// floored at 0.
        /// </summary>
        public void onPageNext()
        {
            deviceTopPos += rowList.Count;
            if ((deviceTopPos + rowList.Count) > myDeviceListLen)
            {
                deviceTopPos = myDeviceListLen - rowList.Count;
            }
            if (deviceTopPos < 0)
            {
                deviceTopPos = 0;
            }
            scrollTo();
        }

        /// <summary>
        /// Same clamping as onPageNext, with a step of one item.
        /// </summary>
        public void onLineNext()
        {
            deviceTopPos++;
            if ((deviceTopPos + rowList.Count) > myDeviceListLen)
            {
                deviceTopPos = myDeviceListLen - rowList.Count;
            }
            if (deviceTopPos < 0)
            {
                deviceTopPos = 0;
            }
            scrollTo();
        }

        /// <summary>
        /// Clears the mark on every row, including one set by refreshLine.
        /// </summary>
        public void unmarkLines()
        {
            for (int i = 0; i < rowList.Count; i++)
            {
                rowList[i].unmarkLine();
            }
        }

        //===============================================================================
        private void scrollTo()
        {
            // Clamps the top so the page ends at the list end, then fills every row. With 4 rows
            // and 3 items the top becomes -1 and then 0; rows 0 to 2 show items and row 3 is
            // cleared. The skin icon name is looked up by absolute item index, not by row.
            try
            {
                if ((deviceTopPos + rowList.Count) > myDeviceListLen)
                {
                    deviceTopPos = myDeviceListLen - rowList.Count;
                    if (deviceTopPos < 0)
                    {
                        deviceTopPos = 0;
                    }
                }

                int i;
                int idxDevice;
                string myIconName;
                for (i = 0; i < rowList.Count; i++)
                {
                    idxDevice = deviceTopPos + i;
                    myIconName = null;
                    if (mySkinItem != null)
                    {
                        myIconName = mySkinItem.getIconName(idxDevice);
                    }

                    // Rows past the end of the list, or every row when no group is bound, are
                    // cleared but still receive their skin icon name.
                    if ((myDeviceGroup != null) && (idxDevice < myDeviceListLen))
                    {
                        myDeviceGroup.displayItem(idxDevice, rowList[i], myIconName);
                    }
                    else
                    {
                        rowList[i].clearData(myIconName);
                    }
                }

                // Next is enabled only while items remain below the page, previous only while the
                // top is past the first item; with 4 rows, 10 items and top 6 only previous is
                // enabled.
                bool lineNext = ((deviceTopPos + rowList.Count) < myDeviceListLen);
                bool linePrev = (deviceTopPos > 0);
                btnPrevPage._active = linePrev;
                btnPrev._active = linePrev;
                btnNextPage._active = lineNext;
                btnNext._active = lineNext;

                scrollBar._pos = deviceTopPos;
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }
    }
}
