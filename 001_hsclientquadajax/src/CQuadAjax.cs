/*
 * Shows a web page inside a WPF canvas by hosting a Windows Forms WebBrowser control. Call init
 * first, then onProjectData, which reads the start URL and two flags from the project XML, then
 * run, which builds the canvas and the browser and registers for foreground changes. After that,
 * show and clear make the canvas visible or hidden, and while a quad is shown, foregroundChanged
 * follows the window going to the front or back. The refresh-on-show flag decides whether the page
 * loads once in run or is reloaded on every show and blanked on every clear. onHaltPlugin disposes
 * the browser and removes the canvas.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Xml;

using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace hs_client_quad_ajax
{
    public class CQuadAjax : hs_client_framework.IQuadContent
    {
        public int _id
        {
            get
            {
                return myId;
            }
            set
            {
                myId = value;
            }
        }
        public string _title
        {
            get
            {
                return myTitel;
            }
            set
            {
                myTitel = value;
            }
        }

        public CQuadAjax()
        {
            // do nothing
        }

        /// <summary>
        /// Stores the id and title. Until this runs, the title is null and the id is 0.
        /// </summary>
        public void init(int _id, string _titel)
        {
            myTitel = _titel;
            myId = _id;
        }

        public void onBroadcast(string _msg, string _value)
        {
            // do nothing
        }

        public void onSetConfigState(bool _state)
        {
            // do nothing
        }

        public void onDesignData(byte[] _data)
        {
            // do nothing
        }

        /// <summary>
        /// Parses the whole document down to the root's closing tag, so a settings element at any
        /// depth is read, and when there are several, the last one wins.
        /// </summary>
        public void onProjectData(byte[] _data)
        {
            try
            {
                // xml
                XmlReader xr = XmlReader.Create(new System.IO.MemoryStream(_data));
                xr.MoveToContent();

                string sCurrentRoot;

                // A self-closing root such as <project/> has no end tag for the loop to stop on,
                // so it is skipped and the defaults stay.
                if (xr.IsEmptyElement == false)
                {
                    sCurrentRoot = xr.Name;

                    while (xr.Read() && (xr.NodeType != XmlNodeType.EndElement || xr.Name != sCurrentRoot))
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                // general
                                case "settings":

                                    // A missing starturl attribute sets the field back to null,
                                    // and a null URL later stops any navigation.
                                    myStartURL = xr.GetAttribute("starturl");
                                    
                                    // A missing or non-numeric attribute makes TryParse fail and
                                    // leaves value at 0, which means false. For example, "2" gives
                                    // true and "abc" gives false.
                                    int value = 0;
                                    Int32.TryParse(xr.GetAttribute("scrollbars"), out value);
                                    scrollbars = !(value == 0);

                                    value = 0;
                                    Int32.TryParse(xr.GetAttribute("refreshonshow"), out value);
                                    refreshOnShow = !(value == 0);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On malformed XML, the settings read before the error are kept, and the rest keep
                // their earlier values.
                hs_client_framework.CLog.logError(e.ToString());
            }
        }

        public void onUserDefData(byte[] _data)
        {
            // do nothing
        }

        /// <summary>
        /// Reads the parsed settings, so onProjectData must have run first.
        /// </summary>
        public void run(System.Windows.Controls.Canvas _display)
        {
            try
            {
                // Registered before the canvas exists, so foregroundChanged checks myCamCanvas for
                // null.
                hs_client_framework.CQuadEnvironment._item.registerForegroundChange(foregroundChanged);

                myDisplay = _display;

                myCamCanvas = new Canvas();

                // Leaves a 39-unit band at the top of the display. For example, a display 600 tall
                // gives a canvas 561 tall starting at y = 39.
                myCamCanvas.SetValue(Canvas.TopProperty, (Double)39);
                myCamCanvas.SetValue(Canvas.LeftProperty, (Double)0);
                myCamCanvas.SetValue(Canvas.WidthProperty, myDisplay.Width);
                myCamCanvas.SetValue(Canvas.HeightProperty, myDisplay.Height - 39);
                myCamCanvas.Background = Brushes.Beige;

                myDisplay.Children.Add(myCamCanvas);
                myCamCanvas.ClipToBounds = true;
                // Stays hidden until show is called.
                myCamCanvas.Visibility = Visibility.Hidden;

                // web browser host
                WindowsFormsHost host = new WindowsFormsHost();
                myCamCanvas.Children.Add(host);
                host.Background = Brushes.Aqua;
                host.Width = myCamCanvas.Width;
                host.Height = myCamCanvas.Height;
                host.Visibility = Visibility.Visible;

                // web browser content
                webBrowser = new System.Windows.Forms.WebBrowser();
                webBrowser.Dock = DockStyle.Fill;

                // Without refresh-on-show, the real page loads once here. With it, the browser
                // starts on a blank page and show loads the URL.
                if (refreshOnShow == false)
                {
                    if (myStartURL != null)
                    {
                        try
                        {
                            // A string that is not a valid URI makes the Uri constructor throw,
                            // and the empty catch leaves the browser without a page.
                            webBrowser.Url = new Uri(myStartURL);
                        }
                        catch {}
                    }
                }
                else
                {
                    if (myStartURL != null)
                    {
                        try
                        {
                            webBrowser.Url = new Uri("about:blank");
                        }
                        catch { }
                    }
                }
                
                webBrowser.ScrollBarsEnabled = !scrollbars;

                host.Child = webBrowser;
            }
            catch (Exception e)
            {
                hs_client_framework.CLog.logError(e.ToString());
            }
        }

        private void myTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                webBrowser.Refresh(WebBrowserRefreshOption.Normal);
            }
            catch (Exception _e)
            {
                hs_client_framework.CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// _pos is not used. show needs run to have built the canvas and browser; otherwise the
        /// exception is caught and logged.
        /// </summary>
        public void show(int _pos)
        {
            try
            {
                // Set first so that foregroundChanged knows the quad is on screen.
                isVisible = true;

                if (refreshOnShow == true)
                {
                    if (myStartURL != null)
                    {
                        try
                        {
                            webBrowser.Url = new Uri(myStartURL);
                        }
                        catch { }
                    }
                }

                myCamCanvas.Visibility = Visibility.Visible;
            }
            catch (Exception _e)
            {
                hs_client_framework.CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// Blanks the page when refresh-on-show is set, so the next show loads the start URL again
        /// instead of showing a stale page.
        /// </summary>
        public void clear()
        {
            try
            {
                isVisible = false;

                // Skips the work when run has not built the canvas yet.
                if (myCamCanvas != null)
                {
                    myCamCanvas.Visibility = Visibility.Hidden;

                    if (refreshOnShow == true)
                    {
                        if (myStartURL != null)
                        {
                            try
                            {
                                webBrowser.Url = new Uri("about:blank");
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                hs_client_framework.CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Acts only while the quad is shown, so a window that comes to the front does not reveal a
        /// quad that was cleared.
        /// </summary>
        public void foregroundChanged(bool _isFront)
        {
            try
            {
                if (myCamCanvas != null && isVisible == true)
                {
                    if (_isFront == true)
                    {
                        myCamCanvas.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        myCamCanvas.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception e)
            {
                hs_client_framework.CLog.logError(e.ToString());
            }
        }

        public void onAbortAction()
        {
            // do nothing
        }

        /// <summary>
        /// Disposes the browser before the canvas that holds it is removed from the display.
        /// </summary>
        public void onHaltPlugin()
        {
            try
            {
                if (webBrowser != null)
                {
                    webBrowser.Dispose();
                    webBrowser = null;
                }

                if (myDisplay != null)
                {
                    myDisplay.Children.Remove(myCamCanvas);
                    myCamCanvas = null;
                }
            }
            catch (Exception e)
            {
                hs_client_framework.CLog.logError(e.ToString());
            }
        }

        private string myTitel = null;
        private int myId = 0;

        private Canvas myDisplay = null;
        private Canvas myCamCanvas = null;

        private System.Windows.Forms.WebBrowser webBrowser = null;
        /// <summary>
        /// Stays null when the settings have no starturl, and then the browser never navigates.
        /// </summary>
        private string myStartURL = null;
        /// <summary>
        /// When true, the page loads on each show and is blanked on each clear.
        /// </summary>
        private bool refreshOnShow = false;
        private bool scrollbars = false;
        /// <summary>
        /// Set by show and cleared by clear. foregroundChanged reads it.
        /// </summary>
        private bool isVisible = false;
    }
}
