/*
 * Shows one popup as a full-client overlay with the popup body centred over the device panel. The
 * constructor closes any popup that is still open and registers the new one as the current
 * instance. run builds the view: a background icon, then one CPopupTemplateCache per display
 * template, then one CPopupClickCanvas per click region. doClose tears these down in reverse,
 * unmarks the device line and clears the current instance. Click canvases call doClose when their
 * actions report that they ran.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using hs_client_framework;

namespace valbefen
{
    public class CPopupCanvas : Canvas
    {
        //--singleton
        private static CPopupCanvas myItem;

        /// <summary>
        /// The popup that is currently open, or null after doClose.
        /// </summary>
        public static CPopupCanvas _item
        {
            get { return CPopupCanvas.myItem; }
        }

        //--members--//
        private CPopupItem popupItem;
        private CDeviceItem deviceItem;

        private Canvas baseCanvas;
        private CIconVector bgIcon;
        private List<CPopupClickCanvas> clickCanvasList;
        private List<CPopupTemplateCache> myTemplateCache;
        private CPanelDeviceLine myDeviceLine;

        //--class methodes--//
        public CPopupCanvas(CPopupItem _popupItem, CDeviceItem _deviceItem, CPanelDeviceLine _deviceLine)
        {
            // Closing the previous popup here keeps at most one popup registered. doClose sets
            // myItem to null, and the next line then replaces it.
            if (myItem != null)
            {
                //--close last popup, if not automatic closed
                myItem.doClose();
            }

            myItem = this;  

            this.popupItem = _popupItem;
            this.deviceItem = _deviceItem;
            this.myDeviceLine = _deviceLine;

            this.clickCanvasList = new List<CPopupClickCanvas>();
            this.myTemplateCache = new List<CPopupTemplateCache>();
        }

        public void onHide()
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        public void onShow()
        {
            this.Visibility = System.Windows.Visibility.Visible;
        }

        //--class methodes--//
        public void run()
        {
            try
            {
                // The overlay covers the whole client area, so presses outside the popup body also
                // land on it.
                this.Width = CMain._item._baseWidth;
                this.Height = CMain._item._baseHeight;

                this.SetValue(Canvas.TopProperty, 0.0);
                this.SetValue(Canvas.LeftProperty, 0.0);
                // A fully transparent brush, unlike a null Background, makes WPF hit-test the
                // whole overlay. Clicks outside the popup are therefore caught here, and the empty
                // handlers below discard them.
                this.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                //--base canvas - centered on device panel
                this.baseCanvas = new Canvas();
                this.baseCanvas.Width = popupItem.myWidth;
                this.baseCanvas.Height = popupItem.myHeight;

                // Worked example: panel left 100, panel width 600 and popup width 400 give 100 +
                // (600 - 400)/2 = 200.
                double left = CPanelDevices._item.myLeft + ((CPanelDevices._item.myWidth - popupItem.myWidth) / 2);
                double top = CPanelDevices._item.myTop + ((CPanelDevices._item.myHeight - popupItem.myHeight) / 2);

                this.baseCanvas.SetValue(Canvas.TopProperty, top);
                this.baseCanvas.SetValue(Canvas.LeftProperty, left);

                //--icon vector - grund
                this.bgIcon = CIconVector.create(popupItem.myBgIcon, popupItem.myWidth, popupItem.myHeight, this.baseCanvas);
                
                //--add base canvas to view
                this.Children.Add(this.baseCanvas);

                //--eventhandler
                this.MouseLeftButtonDown += this_MouseLeftButtonDown;
                this.MouseLeftButtonUp += this_MouseLeftButtonUp;
                this.MouseLeave += this_MouseLeave;

                //--icon dyn - stack
                foreach (CTemplateStack templateStack in this.popupItem.myStack)
                {
                    // Templates are added before the click canvases. Later children draw above
                    // earlier ones, so the click regions stay on top and receive the mouse.
                    CPopupTemplateCache templateCache = new CPopupTemplateCache();
                    this.baseCanvas.Children.Add(templateCache);
                    templateCache.run(templateStack, popupItem.myWidth, popupItem.myHeight, deviceItem);
                    this.myTemplateCache.Add(templateCache);
                }

                //--icon click - stack
                foreach (CPopupClick click in this.popupItem.listClick)
                {
                    CPopupClickCanvas clickCanvas = new CPopupClickCanvas(this, click, deviceItem);
                    clickCanvas.run();
                    this.clickCanvasList.Add(clickCanvas);
                    this.baseCanvas.Children.Add(clickCanvas);
                }

                //--add this canvas
                CMain._item.clientCanvas.Children.Add(this);
            }
            catch (Exception ex)
            {
                // Any failure is logged only. Steps after the failing one do not run, so the
                // overlay may not have been added to the client canvas.
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Closes the popup in the same way as a click action does.
        /// </summary>
        public void abort()
        {
            doClose();
        }

        public void doClose()
        {
            try
            {
                // Each click canvas first drops its handlers and references through onClose and is
                // then removed from the view.
                foreach (CPopupClickCanvas clickCanvas in this.clickCanvasList)
                {
                    clickCanvas.onClose();
                    this.baseCanvas.Children.Remove(clickCanvas);
                }
                this.clickCanvasList.Clear();

                foreach (CPopupTemplateCache templateCache in this.myTemplateCache)
                {
                    templateCache.onClose();
                    this.baseCanvas.Children.Remove(templateCache);
                }
                this.myTemplateCache.Clear();

                //--eventhandler
                this.MouseLeftButtonDown -= this_MouseLeftButtonDown;
                this.MouseLeftButtonUp -= this_MouseLeftButtonUp;
                this.MouseLeave -= this_MouseLeave;

                this.bgIcon.clear();
                this.bgIcon = null;
                this.Children.Remove(this.baseCanvas);
                this.baseCanvas = null;

                CMain._item.clientCanvas.Children.Remove(this);

                // Unmarks the device line passed to the constructor.
                myDeviceLine.unmarkLine();
                this.myDeviceLine = null;

                // Clearing the singleton lets the next constructor see that no popup is open.
                myItem = null;
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        //--events--//
        public void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            //--nothing
        }

        public void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            //--nothing
        }

        public void this_MouseLeave(object sender, System.EventArgs e)
        {
            //--nothing
        }
    }
}
