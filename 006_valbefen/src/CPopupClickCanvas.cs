/*
 * Makes one click region of a popup clickable. run places a transparent canvas at the region's
 * rectangle and prepares a hidden down icon. A press shows the icon and calls CPopupClick.onDown
 * with the position relative to this canvas. A release, or leaving the region while pressed, hides
 * the icon and calls onUp once with the press time. Whenever either call returns true, the owning
 * CPopupCanvas is closed.
 */
using System;
using System.Windows.Controls;
using hs_client_framework;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;

namespace valbefen
{
    class CPopupClickCanvas : Canvas
    {
        private CPopupCanvas popupCanvas;
        private CPopupClick popupClick;
        private CDeviceItem deviceItem;

        private CIconVector downIcon;
        /// <summary>
        /// Set on press and cleared on the first release or leave. This makes onUp run exactly once
        /// per press, whichever of the two events comes first.
        /// </summary>
        private bool myIsDown;
        /// <summary>
        /// Time of the last press, used by onUp to measure how long the region was held.
        /// </summary>
        private DateTime myDownTime = DateTime.Now;

        public CPopupClickCanvas(CPopupCanvas _popupCanvas, CPopupClick _popupClick, CDeviceItem _deviceItem)
        {
            this.popupCanvas = _popupCanvas;
            this.popupClick = _popupClick;
            this.deviceItem = _deviceItem;
        } 

        //--class methodes--//
        public void run()
        {
            try
            {
                //--this canvas results to rect
                if (popupClick.myDownIcon != null)
                {
                    // The down icon is drawn inside this canvas at the region's size and stays
                    // hidden until a press.
                    this.downIcon = CIconVector.create(popupClick.myDownIcon, popupClick.myWidth, popupClick.myHeight, this as Canvas);
                    this.downIcon.Visibility = System.Windows.Visibility.Hidden;
                }

                Width = popupClick.myWidth;
                Height = popupClick.myHeight;
                SetValue(Canvas.LeftProperty, (double)popupClick.myLeft);
                SetValue(Canvas.TopProperty, (double)popupClick.myTop);
                // Transparent rather than null, so the whole rectangle takes mouse input even
                // where nothing is drawn.
                this.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

                //--eventhandler
                this.MouseLeftButtonDown += this_MouseLeftButtonDown;
                this.MouseLeftButtonUp += this_MouseLeftButtonUp;
                //-leave-
                this.MouseLeave += this_MouseLeave;
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        public void onClose()
        {
            try
            {
                if (this.downIcon != null)
                {
                    this.downIcon.clear();
                    this.downIcon = null;
                }

                this.MouseLeftButtonDown -= this_MouseLeftButtonDown;
                this.MouseLeftButtonUp -= this_MouseLeftButtonUp;
                this.MouseLeave -= this_MouseLeave;

                this.popupCanvas = null;
                this.popupClick = null;
                this.deviceItem = null;
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        //--events--//
        public void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            try
            {
                myIsDown = true;
                myDownTime = DateTime.Now;

                if (this.downIcon != null)
                {
                    this.downIcon.Visibility = System.Windows.Visibility.Visible;
                }

                // The position is relative to this canvas, which matches the slider mapping that
                // runs from 0 to the region's width and height.
                if (this.popupClick.onDown(this.deviceItem, e.GetPosition(this), this.popupCanvas))
                {
                    popupCanvas.doClose();
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        public void this_MouseLeave(object sender, System.EventArgs e)
        {
            try
            {
                // Dragging off the region while pressed counts as a release, so up actions still
                // run and the icon is hidden.
                if (myIsDown)
                {
                    myIsDown = false;

                    if (this.downIcon != null)
                    {
                        this.downIcon.Visibility = System.Windows.Visibility.Hidden;
                    }

                    // A true result closes the whole popup, which also calls onClose on this
                    // canvas.
                    if (this.popupClick.onUp(this.deviceItem, this.myDownTime))
                    {
                        popupCanvas.doClose();
                    }
                }

            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        public void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (myIsDown)
                {
                    myIsDown = false;

                    if (this.downIcon != null)
                    {
                        this.downIcon.Visibility = System.Windows.Visibility.Hidden;
                    }

                    if (this.popupClick.onUp(this.deviceItem, this.myDownTime))
                    {
                        popupCanvas.doClose();
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
    }
}
