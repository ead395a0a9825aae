/*
 * A canvas that draws one row of the rooms panel and reports presses on it. The constructor sizes
 * the row and places it at the row data's top plus one offset for each row index. run() must be
 * called next: it creates a blank background icon, a hidden pressed icon and the text, and hooks
 * up the mouse handlers. A left press on an active row shows the pressed icon and invokes the
 * callback with the stored key; releasing the button or leaving the row hides the icon. setData
 * and clearData change the row's content and active state, and CRoomItem.displayItem drives
 * setData.
 */
using System;
using System.Windows.Controls;
using hs_client_framework;


namespace valbefen
{
    class CPanelRoomLine : Canvas
    {

        /// <summary>
        /// The callback receives the key that was set with setClick.
        /// </summary>
        public delegate void DelegateOnClick(int _key);


        DelegateOnClick onClick;

        /// <summary>
        /// Stays 0 when only the one-argument setClick is used.
        /// </summary>
        int clickKey;
        private bool myIsDown = false;
        /// <summary>
        /// The row starts active; setData and clearData change this flag.
        /// </summary>
        private bool myActive = true;

        private CIconVector myIconDown;
        private CIconVector myIconBg;

        private int aktLine;
        private CPanelRooms panelRooms;
        private CRoomRowData rowData;

        private CText myText;


        public CPanelRoomLine(CPanelRooms _panelRooms,CRoomRowData _rowData, int _aktLine)
        {
            this.panelRooms = _panelRooms;
            this.rowData = _rowData;
            this.aktLine = _aktLine;

            // For example, myTop 20, myOffset 50 and aktLine 3 give aktY = 20 + 3*50 = 170.
            int aktY = rowData.myTop + aktLine * rowData.myOffset;

            this.Width = rowData.myWidth;
            this.Height = rowData.myHeight;

            this.SetValue(Canvas.LeftProperty, (double)rowData.myLeft);
            this.SetValue(Canvas.TopProperty, (double)aktY);

        }

        public void run()
        {
            try
            {
                // An empty icon name gives a blank background, whose icon setData and clearData
                // later replace.
                myIconBg = CIconVector.create("", this.rowData.myWidth, this.rowData.myHeight, this);
                myIconDown = CIconVector.create(rowData.myIconDownName, this.rowData.myWidth, this.rowData.myHeight, this);

                // The pressed icon stays hidden until a left press on an active row.
                this.myIconDown.Visibility = System.Windows.Visibility.Hidden;

                this.myText = new CText(this.rowData.txtData);
                this.myText.run(this);

                this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(btn_MouseLeftButtonDown);
                this.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(btn_MouseLeftButtonUp);
                this.MouseLeave += new System.Windows.Input.MouseEventHandler(btn_MouseLeave);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        public void setClick(DelegateOnClick _onClick)
        {
            onClick = _onClick;
        }

        /// <summary>
        /// This overload replaces both the callback and the key.
        /// </summary>
        public void setClick(DelegateOnClick _onClick, int _clickKey)
        {
            onClick = _onClick;
            this.clickKey = _clickKey;
        }


        #region Buttonaktion

        public void btn_MouseLeave(object sender, System.EventArgs e)
        {
            try
            {
                // The icon is reset only when a press began on this row, so passing over the row
                // without pressing does nothing.
                if (this.myIsDown)
                {
                    this.myIconDown.Visibility = System.Windows.Visibility.Hidden;
                    this.myIsDown = false;
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        public void btn_MouseLeftButtonUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                if (this.myIsDown)
                {
                    this.myIconDown.Visibility = System.Windows.Visibility.Hidden;
                    this.myIsDown = false;
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        public void btn_MouseLeftButtonDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // Inactive rows show no pressed feedback and never invoke the callback.
                if (this.myActive)
                {
                    this.myIconDown.Visibility = System.Windows.Visibility.Visible;
                    this.myIsDown = true;
                    // The callback fires on button down, so it runs even if the pointer then
                    // leaves the row.
                    if (onClick != null)
                        onClick.Invoke(this.clickKey);
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
        }

        #endregion



        public void setData(bool _isActive, String _text, String _bgIcon)
        {
            try
            {

                this.myActive = _isActive;
                // Changing the content removes any pressed feedback still showing.
                this.myIconDown.Visibility = System.Windows.Visibility.Hidden;

                // Active rows use the active text colour and inactive rows the inactive one.
                if (myActive)
                {
                    this.myText._fontColor = this.rowData.txtColorActive;
                }
                else
                {
                    this.myText._fontColor = this.rowData.txtColorInactive;
                }

                myText._text = _text;

                this.myIconBg._icon = _bgIcon;
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }

        }

        public void clearData(String _bgIcon)
        {
            try
            {

                // A cleared row ignores presses until setData is called with true.
                this.myActive = false;
                this.myIconDown.Visibility = System.Windows.Visibility.Hidden;
                myText._fontColor = rowData.txtColorInactive;
                myText._text = "";
                this.myIconBg._icon = _bgIcon;
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }

        }
    }
}
