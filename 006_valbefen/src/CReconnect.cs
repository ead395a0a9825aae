/*
 * Full-size overlay with a centred background box and an optional close button. onDesignData reads
 * the box size, background and button; run builds the overlay for a given display canvas; show and
 * hide attach it to that canvas and detach it again. The close button shuts the application down
 * only when CConfig.systemCanClose is 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
    class CReconnect : Canvas
    {
        private static CReconnect myItem = null;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public static CReconnect _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CReconnect();
                }
                return myItem;
            }
        }

        /// <summary>
        /// left and top are read from XML, but run places the box by centring it instead.
        /// </summary>
        private int myLeft;
        private int myTop;
        private int myWidth;
        private int myHeight;
        private string myIcoBgName;

        private CIconVector myIcoBg;
        private CButtonData closeBtnData;
        private CButton closeBtn;
        private Canvas displayCanvas;
        private Canvas baseCanvas;

        public void onDesignData(XmlReader _xml)
        {
            // int.Parse throws when any of these four attributes is missing.
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myTop = int.Parse(_xml.GetAttribute("top"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myIcoBgName = _xml.GetAttribute("ico_bg");

            if (!_xml.IsEmptyElement)
            {
                string myName = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myName) break;
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "close_btn":
                                closeBtnData = new CButtonData(_xml);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must run before show, because displayCanvas stays null until then and show does nothing.
        /// </summary>
        public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        {
            try
            {
                displayCanvas = _displayCanvas;

                Width = _baseWidth;
                Height = _baseHeight;
                SetValue(Canvas.TopProperty, 0.0);
                SetValue(Canvas.LeftProperty, 0.0);
                // A brush with alpha 0 is invisible, but unlike no background it makes the whole
                // overlay take mouse hits.
                Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                baseCanvas = new Canvas();
                baseCanvas.Width = myWidth;
                baseCanvas.Height = myHeight;
                // The value named myTop is the horizontal centring offset and is set as Left, and
                // myLeft is the vertical one. With base width 1024 and box width 400 it gives 312;
                // integer division drops an odd half pixel.
                double myTop = (_baseWidth - myWidth) / 2;
                double myLeft = (_baseHeight - myHeight) / 2;
                baseCanvas.SetValue(Canvas.TopProperty, myLeft);
                baseCanvas.SetValue(Canvas.LeftProperty, myTop);

                myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, baseCanvas);
                Children.Add(baseCanvas);
                if (closeBtnData != null)
                {
                    closeBtn = CButton.create(closeBtnData, baseCanvas, onCloseClick);
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Adds the overlay to the display canvas on each call. hide removes it, so show and hide
        /// have to alternate: a second show while attached throws and is logged.
        /// </summary>
        public void show()
        {
            try
            {
                if (displayCanvas != null)
                {
                    displayCanvas.Children.Add(this);
                    if (closeBtn != null)
                    {
                        // The close button is active only when closing is allowed.
                        closeBtn._active = (CConfig.systemCanClose == 1);
                    }
                    Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        public void hide()
        {
            try
            {
                Visibility = System.Windows.Visibility.Hidden;
                if (displayCanvas != null && displayCanvas.Children.Contains(this))
                {
                    displayCanvas.Children.Remove(this);
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        private void onCloseClick()
        {
            // The permission is checked again at click time before shutting down.
            if (CConfig.systemCanClose == 1)
            {
                CMain._item.callShutdown(0);
            }
        }
    }
}
