using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

namespace hs_client_framework
{
    /// <summary>
    /// Singleton error popup covering the whole display; the inner canvas holds the background
    /// icon, the title, the body text and the OK area. Pressing OK hides the popup and then calls
    /// the handler given to show.
    /// </summary>
    public class CAlphaPopupError : Canvas, IPopupBase
    {
        public delegate void dlgOnConfirm();

        #region variables
        private static CAlphaPopupError myItem = null;

        private int myTop = 0;
        private int myLeft = 0;
        private int myWidth = 0;
        private int myHeight = 0;
        private string myBgIcon = "";
        private CTextData titleData = null;
        private CTextData bodyData = null;
        private CPopupClickAreaData clickOkData = null;

        private Canvas displayCanvas = null;
        private Canvas baseCanvas = null;
        private CIconVector bgIcon = null;
        private CText myTitle = null;
        private CText myBody = null;
        private CPopupClickArea clickOk = null;
        private dlgOnConfirm myOnConfirm = null;
        #endregion variables

        public static CAlphaPopupError _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CAlphaPopupError();
                }
                return myItem;
            }
        }

        private CAlphaPopupError()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads the popup_alpha_error element: geometry and ico, then the children title, body
        /// and click_ok. The reader ends on the element's end tag.
        /// </summary>
        public void loadDesign(XmlReader _xml)
        {
            try
            {
                myTop = int.Parse(_xml.GetAttribute("top"));
                myLeft = int.Parse(_xml.GetAttribute("left"));
                myWidth = int.Parse(_xml.GetAttribute("width"));
                myHeight = int.Parse(_xml.GetAttribute("height"));
                myBgIcon = _xml.GetAttribute("ico");

                if (!_xml.IsEmptyElement)
                {
                    string myNodeName = _xml.Name;
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myNodeName)
                            break;

                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "title":
                                    titleData = new CTextData(_xml);
                                    break;
                                case "body":
                                    bodyData = new CTextData(_xml);
                                    break;
                                case "click_ok":
                                    clickOkData = new CPopupClickAreaData(_xml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        /// <summary>
        /// Must follow loadDesign and be called once.
        /// </summary>
        public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        {
            try
            {
                displayCanvas = _displayCanvas;
                Width = _baseWidth;
                Height = _baseHeight;
                SetValue(Canvas.TopProperty, (double)0);
                SetValue(Canvas.LeftProperty, (double)0);
                // A fully transparent brush makes the whole display hit-testable, so touches
                // outside the inner canvas do not reach the pages below.
                Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                baseCanvas = new Canvas();
                baseCanvas.Width = myWidth;
                baseCanvas.Height = myHeight;
                baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
                baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);

                bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);
                myTitle = CText.create(titleData, baseCanvas);
                myBody = CText.create(bodyData, baseCanvas);
                clickOk = CPopupClickArea.create(this, clickOkData, baseCanvas, CPopupClickArea.except_ok);

                Children.Add(baseCanvas);
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        /// <summary>
        /// Title and body are text keys, translated by the texts. The popup is put on top of
        /// everything shown so far, also when it is already open.
        /// </summary>
        public void show(string _title, string _body, dlgOnConfirm _onConfirm)
        {
            try
            {
                myOnConfirm = _onConfirm;
                if (displayCanvas != null)
                {
                    if (displayCanvas.Children.Contains(this))
                    {
                        displayCanvas.Children.Remove(this);
                    }
                    displayCanvas.Children.Add(this);
                    if (myTitle != null)
                    {
                        myTitle._text = _title;
                    }
                    if (myBody != null)
                    {
                        myBody._text = _body;
                    }
                    Visibility = Visibility.Visible;
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        public void hide()
        {
            try
            {
                Visibility = Visibility.Hidden;
                myOnConfirm = null;
                if (displayCanvas != null)
                {
                    if (displayCanvas.Children.Contains(this))
                    {
                        displayCanvas.Children.Remove(this);
                    }
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        /// <summary>
        /// Only a primary press of OK counts; the handler is taken before hide clears it.
        /// </summary>
        public void onKeyDown(int _key, bool _isPrimary)
        {
            if (_isPrimary && _key == CPopupClickArea.except_ok)
            {
                dlgOnConfirm onConfirm = myOnConfirm;
                hide();
                if (onConfirm != null)
                {
                    onConfirm();
                }
            }
        }

        public void onKeyUp(int _key, bool _isPrimary)
        {
        }
    }
}
