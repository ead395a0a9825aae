/*
 * Provides a small canvas control with a left button, a right button, a text and a background
 * icon, placed from design XML. CQuadSubControlData reads the position, size and child element
 * data. CQuadSubControl sizes and places itself from that data when constructed, builds its
 * children in run, and tears them down in clear. Button clicks reach the handlers given to run
 * through private wrappers, so clearing those handlers turns later clicks into no-ops.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace hs_client_framework
{
    public class CQuadSubControlData
    {
        internal int myTop;
        internal int myLeft;
        internal int myWidth;
        internal int myHeight;
        internal CButtonData btnLeftData;
        internal CButtonData btnRightData;
        internal CTextData textData;
        internal CIconVectorData bgIconData;
        public CQuadSubControlData(XmlReader _xml)
        {
            loadXmlData(_xml);
        }
        /// <summary>
        /// All four attributes are optional and stay 0 when absent. Child elements are read until
        /// this element's end tag, and other names are skipped.
        /// </summary>
        private void loadXmlData(XmlReader _xml)
        {
            string value = _xml.GetAttribute("top");
            if (value != null)
            {
                myTop = Convert.ToInt32(value);
            }

            value = _xml.GetAttribute("left");
            if (value != null)
            {
                myLeft = Convert.ToInt32(value);
            }

            value = _xml.GetAttribute("width");
            if (value != null)
            {
                myWidth = Convert.ToInt32(value);
            }

            value = _xml.GetAttribute("height");
            if (value != null)
            {
                myHeight = Convert.ToInt32(value);
            }

            if (_xml.IsEmptyElement == false)
            {
                string thisXml = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == thisXml)
                    {
                        return;
                    }
                    else if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "btn_left":
                                btnLeftData = new CButtonData(_xml);
                                break;
                            case "btn_right":
                                btnRightData = new CButtonData(_xml);
                                break;
                            case "txt":
                                textData = new CTextData(_xml);
                                break;
                            case "ico_bg":
                                bgIconData = new CIconVectorData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }
    public class CQuadSubControl : Canvas
    {
        /// <summary>
        /// Shared template for the parameterless constructor, set through loadDefaultData.
        /// </summary>
        private static CQuadSubControlData defaultData;
        private CQuadSubControlData myData;
        private CButton myBtnLeft;
        private CButton myBtnRight;
        private CIconVector myBgIcon;
        private CText myText;

        private DelegateOnClick myOnClickLeft;
        private DelegateOnClick myOnClickRight;
        
        public static void loadDefaultData(XmlReader _xml)
        {
            defaultData = new CQuadSubControlData(_xml);
        }
        /// <summary>
        /// loadDefaultData must run first: while defaultData is still null, loadData throws a
        /// NullReferenceException.
        /// </summary>
        public CQuadSubControl()
        {
            loadData(defaultData);
        }
        public CQuadSubControl(CQuadSubControlData _data)
        {
            loadData(_data);
        }
        /// <summary>
        /// Applies only the size and the Canvas.Left and Canvas.Top values; the children described
        /// by the data are not created until run.
        /// </summary>
        private void loadData(CQuadSubControlData _data)
        {
            myData = _data;
            Width = myData.myWidth;
            Height = myData.myHeight;
            SetValue(Canvas.LeftProperty,(double)(myData.myLeft));
            SetValue(Canvas.TopProperty, (double)(myData.myTop));
        }
        /// <summary>
        /// Creates the children, each with this canvas as its parent argument, and keeps the click
        /// handlers. Exceptions are logged, not rethrown, so children created before a failure stay
        /// set. After clear, myData is null, and run only logs the resulting exception.
        /// </summary>
        public void run(DelegateOnClick _onClickLeft, DelegateOnClick _onClickRight)
        {
            try
            {
                myOnClickLeft = _onClickLeft;
                myOnClickRight = _onClickRight;
                myBgIcon = CIconVector.create(myData.bgIconData, this);
                myText = CText.create(myData.textData, this);
                myBtnLeft = CButton.create(myData.btnLeftData,
                                           this,
                                           onBtnLeftClick);
                myBtnRight = CButton.create(myData.btnRightData,
                                           this,
                                           onBtnRightClick);
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        /// <summary>
        /// Releases the children first, then the handlers and data. Each null check lets this run
        /// after a partial run or a second time.
        /// </summary>
        public void clear()
        {
            try
            {
                if (myBtnLeft != null)
                {
                    myBtnLeft.clear();
                    myBtnLeft = null;
                }
                if (myBtnRight != null)
                {
                    myBtnRight.clear();
                    myBtnRight = null;
                }
                if (myBgIcon != null)
                {
                    myBgIcon.clear();
                    myBgIcon = null;
                }
                if (myText != null)
                {
                    myText.clear();
                    myText = null;
                }
                myOnClickLeft = null;
                myOnClickRight = null;
                myData = null;
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        /// <summary>
        /// These setters do nothing before run has created the button or text, or after clear.
        /// </summary>
        public bool _leftActive
        {
            set
            {
                if (myBtnLeft != null)
                {
                    myBtnLeft._active = value;
                }
            }
        }
        public bool _rightActive
        {
            set
            {
                if (myBtnRight != null)
                {
                    myBtnRight._active = value;
                }
            }
        }
        public string _text
        {
            set
            {
                if (myText != null)
                {
                    myText._text = value;
                }
            }
        }
        /// <summary>
        /// This is the wrapper given to the button, so a click after clear finds a null handler and
        /// does nothing.
        /// </summary>
        private void onBtnLeftClick()
        {
            if (myOnClickLeft != null)
            {
                myOnClickLeft();
            }
        }
        private void onBtnRightClick()
        {
            if (myOnClickRight != null)
            {
                myOnClickRight();
            }
        }
        public delegate void DelegateOnClick();
    }
}
