using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
    /// <summary>
    /// Layout of the tab row (element tabs inside quad_control): its own position and size, and
    /// one child tab (a button) per tab place. The selected tab shows the button's inactive look.
    /// </summary>
    class CQuadControlTabsData
    {
        internal string myLeft, myTop, myWidth, myHeight;
        internal List<CButtonData> myTabData = new List<CButtonData>();

        public CQuadControlTabsData(XmlReader _xml)
        {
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
                    if (_xml.NodeType == XmlNodeType.Element && _xml.Name == "tab")
                        myTabData.Add(new CButtonData(_xml));
                }
            }
        }
    }

    /// <summary>
    /// The tab row over the plugin tiles: one tab per visible plugin with its title, the selected
    /// one marked; a press hands the absolute index into the content list to the delegate.
    /// </summary>
    class CQuadControlTabs : Canvas
    {
        private CQuadControlTabsData myData;
        private List<CButton> myTabs = new List<CButton>();
        private CQuadControl.DelegateOnClickTab myOnClickTab;
        private int myFirstVisible = 0;

        public CQuadControlTabs(CQuadControl _control, CQuadControlTabsData _data)
        {
            myData = _data;
            try
            {
                Width = int.Parse(_data.myWidth);
                Height = int.Parse(_data.myHeight);
                SetValue(Canvas.LeftProperty, (double)int.Parse(_data.myLeft));
                SetValue(Canvas.TopProperty, (double)int.Parse(_data.myTop));
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Number of tab places.
        /// </summary>
        public int Length
        {
            get { return myTabs.Count; }
        }

        public void run(CQuadControl.DelegateOnClickTab _onClickTab)
        {
            myOnClickTab = _onClickTab;
            for (int i = 0; i < myData.myTabData.Count; i++)
            {
                CButton tab = CButton.create(myData.myTabData[i], this, onClickPlace, i);
                tab._visible = false;
                myTabs.Add(tab);
            }
        }

        /// <summary>
        /// Place i shows the content at _firstVisible + i; places past the end of the list are hidden.
        /// </summary>
        public void drawTabs(int _firstVisible, int _selected, List<IQuadContent> _contentList)
        {
            myFirstVisible = _firstVisible;
            for (int i = 0; i < myTabs.Count; i++)
            {
                int ix = _firstVisible + i;
                if (ix < _contentList.Count)
                {
                    myTabs[i]._text = _contentList[ix]._title;
                    myTabs[i]._active = (ix != _selected);
                    myTabs[i]._visible = true;
                }
                else
                {
                    myTabs[i]._visible = false;
                }
            }
        }

        private void onClickPlace(int _place)
        {
            if (myOnClickTab != null)
            {
                myOnClickTab(myFirstVisible + _place);
            }
        }
    }
}
