/*
 * Main window that creates the application core and, once, resizes itself so its content matches
 * the configured client size. Initialization builds CMain on the parentCanvas and starts it.
 * Activation and bring-into-view requests run calcScreen, and closing halts the client through
 * CMain._item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using hs_client_framework;


namespace valbefen
{
    public partial class Window1 : Window
    {
        private CMain myMain;
        /// <summary>
        /// Cleared after the first successful resize so later activations do not resize again.
        /// </summary>
        private bool mustCheck = true;



        //########################################################################################
        public Window1()
        {
            // Handlers are attached before InitializeComponent because the Initialized event is
            // raised while it runs.
            this.Closing += new System.ComponentModel.CancelEventHandler(window_closing);
            this.Initialized += new EventHandler(window_initialized);
            this.Activated += new System.EventHandler(window_activated);
            this.RequestBringIntoView += new RequestBringIntoViewEventHandler(window_toForeground);
            InitializeComponent();
        }



        //########################################################################################
        private void window_toForeground(object sender, EventArgs e)
        {
            calcScreen();
        }



        //########################################################################################
        private void window_activated(object sender, EventArgs e)
        {
            calcScreen();
        }



        //########################################################################################
        private void calcScreen()
        {
            try
            {
                if (myMain._clientBorder && this.mustCheck)
                {
                    bool change = false;
                    // The window's first visual child is the content area, whose actual size
                    // excludes the border and title bar, so the difference from the configured
                    // size is added to the window size. Example: a client width of 800 and a
                    // content width of 784 give deltaWidth 16, and Width grows by 16.
                    FrameworkElement c = (FrameworkElement)VisualTreeHelper.GetChild(this, 0);
                    if (myMain._clientWidth > 0)
                    {
                        int deltaWidth = myMain._clientWidth - (int)Math.Round(c.ActualWidth);
                        if (deltaWidth != 0)
                        {
                            change = true;
                            this.Width += deltaWidth;
                        }
                    }

                    if (myMain._clientHeight > 0)
                    {

                        int deltaHeight = myMain._clientHeight - (int)Math.Round(c.ActualHeight);
                        if (deltaHeight != 0)
                        {
                            change = true;
                            this.Height += deltaHeight;
                        }
                    }
                    // Recenters on the desktop work area only when a size changed and the window
                    // is set to start centered.
                    if (change && this.WindowStartupLocation == System.Windows.WindowStartupLocation.CenterScreen)
                    {
                        Rect area = SystemParameters.WorkArea;
                        this.Left = (area.Width - this.ActualWidth) / 2;
                        this.Top = (area.Height - this.ActualHeight) / 2;
                    }

                    // Reached only when no exception occurred; an exception is swallowed by the
                    // empty catch and the check runs again on the next activation.
                    this.mustCheck = false;
                }


            }
            catch
            {
            }
        }


        //########################################################################################
        private void window_initialized(object sender, EventArgs e)
        {
            // The core receives the canvas defined in XAML and the window itself.
            Canvas canvas = this.parentCanvas;
            myMain = new CMain(canvas, this);
            myMain.run();
        }



        //########################################################################################
        private void window_closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CMain._item.haltClient();
        }
    }
}
