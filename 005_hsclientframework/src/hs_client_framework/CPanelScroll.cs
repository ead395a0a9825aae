using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace hs_client_framework
{
    /// <summary>
    /// Scroll bar layout kept as raw attribute strings (left, top, width, height, ico_bg for the
    /// track, ico for the bar); they are parsed only when a CPanelScroll is built. Child elements
    /// are not read.
    /// </summary>
    public class CPanelScrollData
    {
        internal string myLeft;
        internal string myTop;
        internal string myWidth;
        internal string myHeight;
        internal string myIcoBgName;
        internal string myIcoBarName;

        public CPanelScrollData(XmlReader _xml)
        {
            loadXmlData(_xml);
        }

        private void loadXmlData(XmlReader _xml)
        {
            myLeft = _xml.GetAttribute("left");
            myTop = _xml.GetAttribute("top");
            myWidth = _xml.GetAttribute("width");
            myHeight = _xml.GetAttribute("height");
            myIcoBgName = _xml.GetAttribute("ico_bg");
            myIcoBarName = _xml.GetAttribute("ico");
        }
    }

    /// <summary>
    /// Vertical position bar of a list: the bar's height shows which share of the items is visible
    /// and its top where the first visible item sits. The owner adds it to its canvas, calls run,
    /// then calcSize whenever the item count changes and _pos whenever it scrolls.
    /// </summary>
    public class CPanelScroll : Canvas
    {
        private int myLeft;
        private int myTop;
        private int myWidth;
        private int myHeight;
        private string myIcoBgName;
        private string myIcoBarName;

        private CIconVector myIconBg;
        private CIconVector myIconBar;

        private int myVisibleRows;
        private int myTotalItems;
        private int myPos;

        public CPanelScroll(CPanelScrollData _data)
        {
            loadData(_data);
        }

        /// <summary>
        /// A bad size or position is only logged and leaves the rest at 0.
        /// </summary>
        private void loadData(CPanelScrollData _data)
        {
            try
            {
                myIcoBgName = _data.myIcoBgName;
                myIcoBarName = _data.myIcoBarName;
                myLeft = int.Parse(_data.myLeft);
                myTop = int.Parse(_data.myTop);
                myWidth = int.Parse(_data.myWidth);
                myHeight = int.Parse(_data.myHeight);

                Width = myWidth;
                Height = myHeight;
                SetValue(Canvas.LeftProperty, (double)myLeft);
                SetValue(Canvas.TopProperty, (double)myTop);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        public void run()
        {
            try
            {
                myIconBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);
                myIconBar = CIconVector.create(myIcoBarName, myWidth, myHeight, this);
                calcBar();
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// _visibleRows is how many items the list shows at once, _totalItems how many it holds.
        /// </summary>
        public void calcSize(int _visibleRows, int _totalItems)
        {
            myVisibleRows = _visibleRows;
            myTotalItems = _totalItems;
            calcBar();
        }

        /// <summary>
        /// Index of the first visible item.
        /// </summary>
        public int _pos
        {
            set
            {
                myPos = value;
                calcBar();
            }
        }

        /// <summary>
        /// When all items fit, the bar fills the track. Otherwise 4 of 20 items on a 200 high track
        /// give a bar of 40, and first item 10 puts it at 100; the bar never leaves the track.
        /// </summary>
        private void calcBar()
        {
            try
            {
                if (myIconBar != null)
                {
                    int barHeight = myHeight;
                    int barTop = 0;
                    if (myVisibleRows > 0 && myTotalItems > myVisibleRows)
                    {
                        barHeight = (myHeight * myVisibleRows) / myTotalItems;
                        barTop = (myHeight * myPos) / myTotalItems;
                        if (barTop > myHeight - barHeight)
                        {
                            barTop = myHeight - barHeight;
                        }
                        if (barTop < 0)
                        {
                            barTop = 0;
                        }
                    }
                    myIconBar._height = barHeight;
                    myIconBar._top = barTop;
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }
}
