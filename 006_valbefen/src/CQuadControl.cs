/*
 * Builds the tab bar that sits above the quad content panels. CQuadControlData reads the control's
 * position, size, both scroll buttons and the optional tab strip from XML. CQuadControl.init
 * stores that data statically before any instance is built, and each CQuadControl sizes itself
 * from it. myControlLeft holds the first visible tab and myControlPos the selected one. The scroll
 * buttons move myControlLeft and update their active states. Tab clicks and selectTab change the
 * selection, redraw the tabs and tell CPanelQuad which content to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
    class CQuadControlData
    {
        //--members--//
        internal string myLeft, myTop, myWidth, myHeight;                       //--all absolut pos and size

        //--Data from XML
        internal CButtonData myBtnLeftData = null;
        internal CButtonData myBtnRightData = null;
        internal CQuadControlTabsData myTabsData = null;

        /// <summary>
        /// Parses immediately from the reader's current position. The reader must sit on the
        /// control's start element.
        /// </summary>
        public CQuadControlData(XmlReader _xml)
        {
            this.loadXmlData(_xml);
        }

        //--load data from xml
        private void loadXmlData(XmlReader _xml)
        {
            // Kept as strings and parsed later by CQuadControl.loadData. A missing attribute stays
            // null.
            myLeft = _xml.GetAttribute("left");
            myTop = _xml.GetAttribute("top");
            myWidth = _xml.GetAttribute("width");
            myHeight = _xml.GetAttribute("height");

            if (!_xml.IsEmptyElement)
            {
                string mainTag = _xml.Name;

                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == mainTag)
                        break;

                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        // Only btn_left, btn_right and tabs are read. A later duplicate replaces
                        // an earlier one, and other elements are ignored.
                        switch (_xml.Name)
                        {
                            case "btn_left":
                            {
                                this.myBtnLeftData = new CButtonData(_xml);
                                break;
                            }

                            case "btn_right":
                            {
                                this.myBtnRightData = new CButtonData(_xml);
                                break;
                            }

                            case "tabs":
                            {
                                this.myTabsData = new CQuadControlTabsData(_xml);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
    //////////////////////////////////////////////////////////////////////////
    class CQuadControl : Canvas
    {
        //--methodes--// Delegates
        public delegate void DelegateOnClickBtn();
        public delegate void DelegateOnClickTab(int _key);

        //--members--//
        private int myLeft, myTop, myWidth, myHeight;

        //--logic objects--//
        private CButton myBtnLeft;
        private CButton myBtnRight;
        private CQuadControlTabs myTabs;

        //--acces
        private List<IQuadContent> myContentList;
        private CPanelQuad myPanelQuad;

        //--active
        private int myControlLeft = 0;
        /// <summary>
        /// myControlLeft is the index of the first visible tab, and myControlPos is the index of
        /// the selected content in myContentList.
        /// </summary>
        private int myControlPos = 0;


        //--static initialiser--//
        private static CQuadControlData myControlData;
        
        //-Class methodes--//
        public static void init(CQuadControlData _controlData)
        {
            // Must run before any CQuadControl is constructed, because the constructor and run
            // read this static data.
            myControlData = _controlData;
        }

        public CQuadControl(CPanelQuad _panelQuad, List<IQuadContent> _contentList)
        {
            this.myPanelQuad = _panelQuad;
            this.myContentList = _contentList;

            this.loadData(myControlData);
        }

        //--methodes--//
        private void loadData(CQuadControlData _data)
        {
            try
            {
                // int.Parse throws on a missing or non-numeric value. The catch logs it, and
                // fields after the failing one keep their defaults.
                this.myLeft = int.Parse(_data.myLeft);
                this.myTop = int.Parse(_data.myTop);
                this.myWidth = int.Parse(_data.myWidth);
                this.myHeight = int.Parse(_data.myHeight);

                this.Width = this.myWidth;
                this.Height = this.myHeight;
                SetValue(Canvas.LeftProperty, (double)this.myLeft);
                SetValue(Canvas.TopProperty, (double)this.myTop);
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        //--Control Events--//
        public void onClickLeft()
        {
            //--scroll left possible ?
            if (this.myTabs != null && this.myControlLeft > 0)
            {
                // Worked example: with 5 contents and 3 tab slots, myControlLeft ranges from 0 to
                // 2. Stepping left from 1 to 0 disables the left button, and the right button is
                // enabled because 0 + 3 < 5.
                this.myControlLeft--;
                this.myTabs.drawTabs(myControlLeft, this.myControlPos, myContentList);

                this.myBtnLeft._active = this.myControlLeft > 0;
                this.myBtnRight._active = this.myControlLeft + this.myTabs.Length < this.myContentList.Count;
            }
        }

        public void onClickRight()
        {
            //--scroll right possible ?
            if (this.myTabs != null && this.myControlLeft + this.myTabs.Length < this.myContentList.Count)
            {
                // Allowed only while tabs beyond the visible window remain. At myControlLeft 2
                // with 3 slots and 5 contents, 2 + 3 = 5 is not less than 5, so the right button
                // is disabled.
                this.myControlLeft++;
                this.myTabs.drawTabs(this.myControlLeft, this.myControlPos, myContentList);

                this.myBtnLeft._active = this.myControlLeft > 0;
                this.myBtnRight._active = this.myControlLeft + this.myTabs.Length < this.myContentList.Count;
            }
        }

        public void onClickTab(int _key)
        {
            // _key is a content index, and only its upper bound is checked here. Position 0 is
            // passed, so the content opens at its start.
            if (_key < this.myContentList.Count)
            {
                //--update control poistion
                this.myControlPos = _key;

                this.myTabs.drawTabs(this.myControlLeft, this.myControlPos, this.myContentList);
                //--update panel
                this.myPanelQuad.showContent(_key, 0);
            }
        }

        public void selectTab(int _id, int _pos)
        {
            // Looks up the content by its _id, not its index. When no entry matches, nothing
            // changes.
            for (int ix = 0; ix < this.myContentList.Count; ix++)
            {
                if (this.myContentList[ix]._id == _id)
                {
                    //--set scroll pos
                    int leftNew = ix - 1;

                    if (leftNew > this.myContentList.Count - 2)
                    {
                        leftNew--;
                    }

                    // The selected tab is shown with one tab before it. For example, index 3 gives
                    // myControlLeft 2, and index 0 is clamped to 0.
                    if (leftNew < 0)
                    {
                        leftNew = 0;
                    }

                    this.myControlLeft = leftNew;
                    this.myControlPos = ix;

                    if (this.myTabs != null)
                        this.myTabs.drawTabs(myControlLeft, this.myControlPos, this.myContentList);
                    // Unlike a tab click, this passes the caller's position through to the content
                    // panel.
                    this.myPanelQuad.showContent(this.myControlPos, _pos);

                    this.myBtnLeft._active = this.myControlLeft > 0;
                    this.myBtnRight._active = this.myTabs != null && this.myControlLeft + this.myTabs.Length < this.myContentList.Count;

                    break;
                }
            }
        }

        public void run()
        {
            try
            {
                //--this canvas results to rect
                this.myBtnLeft = CButton.create(myControlData.myBtnLeftData, this, onClickLeft);
                // The buttons call back into onClickLeft and onClickRight. These handlers use the
                // button fields, so they must not fire before run has set them.
                this.myBtnRight = CButton.create(myControlData.myBtnRightData, this, onClickRight);

                //--only create tabs if there they are defined oder neccessary
                if (myControlData.myTabsData != null)
                {
                    // myTabs stays null for a layout without tabs, so its uses below check for it.
                    this.myTabs = new CQuadControlTabs(this, myControlData.myTabsData);

                    this.Children.Add(this.myTabs);
                    this.myTabs.run(onClickTab);
                }

                //-tabs scroll buttons
                this.myBtnLeft._active = false;
                // Scrolling starts at the first tab. The right button is enabled only when there
                // are more contents than visible tab slots.
                this.myBtnRight._active = this.myTabs != null && this.myContentList.Count > this.myTabs.Length;

                //-draw tabs
                if (this.myTabs != null && this.myContentList.Count > 0)
                {
                    //--initial draw
                    this.myTabs.drawTabs(myControlLeft, myControlPos, myContentList);
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
    }
}
