/*
 * A canvas that draws one row of a list panel and reports presses on it. The constructor sizes the
 * row and places it from the row data and the row's index. run() must be called next: it creates a
 * blank background icon, a hidden pressed icon and the text, and hooks up the mouse handlers. A
 * left press on an active row shows the pressed icon and calls the registered callback with the
 * stored key; releasing the button or leaving the row hides the icon again. setData and clearData
 * refill the same row object, so it can show different entries over time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using hs_client_framework;

namespace valbefen {
	public class CPanelListLine : Canvas

		{
			private DelegateOnClick onClick;
			private int clickKey = 0;
			private bool myIsDown = false;
			private bool myActive = true;
			private CIconVector myIconDown = null;
			private CIconVector myIconBg = null;
			private int aktLine = 0;
			private CPanelList panelList;
			private CListRowData rowData;
			CText myText = null;

			public CPanelListLine (CPanelList _panelList, CListRowData _rowData, int _aktLine)
			{
				panelList = _panelList;
				rowData = _rowData;
				aktLine = _aktLine;
				int top = rowData.myTop + aktLine * rowData.myOffset;

				this.Width = (double)rowData.myWidth;
				this.Height = (double)rowData.myHeight;

				this.SetValue (Canvas.LeftProperty, (double)rowData.myLeft);
				this.SetValue (Canvas.TopProperty, (double)top);

			}

			public void run ()
			{
				try {
					// Leerer Hintergrund für Animation
					myIconBg = CIconVector.create ("", rowData.myWidth, rowData.myHeight, this);

					// Click Area
					myIconDown = CIconVector.create (rowData.myIconDownName, rowData.myWidth, rowData.myHeight, this);
					// The pressed icon starts hidden. setData and clearData use it, so they only
					// work after run() has created it.
					myIconDown.Visibility = Visibility.Hidden; 

					// Text
					myText = new CText(rowData.txtData); 
					myText.run(this);

					this.MouseLeftButtonDown += new MouseButtonEventHandler (btn_MouseLeftButtonDown);
					this.MouseLeftButtonUp += new MouseButtonEventHandler (btn_MouseLeftButtonUp);
					this.MouseLeave += new MouseEventHandler (btn_MouseLeave);
				} catch (Exception e) {
					CLog.logError (e.ToString ()); 
				}
			}

			/// <summary>
			/// With the one-argument overload the key keeps its current value, which is 0 unless
			/// set before.
			/// </summary>
			public void setClick(DelegateOnClick _onClick, int _clickKey){
				onClick = _onClick;
				clickKey = _clickKey;
			}
			public void setClick(DelegateOnClick _onClick){
				onClick = _onClick;
			}

			public void btn_MouseLeave (object sender, EventArgs e)
			{
				try {
					if (myIsDown)
					{
						myIconDown.Visibility = Visibility.Hidden; 
						myIsDown = false;
					}
				} catch (Exception x) {
					CLog.logError (x.ToString ()); 
				}
			}

			public void btn_MouseLeftButtonUp (object sender, MouseEventArgs e)
			{
				try {
					if (myIsDown)
					{
						myIconDown.Visibility = Visibility.Hidden; 
						myIsDown = false;
					}
				} catch (Exception x) {
					CLog.logError (x.ToString ()); 
				}
			}

			public void btn_MouseLeftButtonDown (object sender, MouseEventArgs e)
			{
				try {
					// An inactive row gives no pressed feedback and does not call back; clearData
					// always leaves the row inactive.
					if (myActive)
					{
						myIconDown.Visibility = Visibility.Visible; 
						myIsDown = true;
						if (onClick != null)
						{
							// The callback fires when the button goes down, not when it is
							// released.
							onClick(clickKey);
						}
					}
				} catch (Exception x) {
					CLog.logError (x.ToString ()); 
				}
			}

			public void setData(bool _isActive, String _text, String _bgIcon) {
				try {
					myActive = _isActive;
					this.myIconDown.Visibility = Visibility.Hidden; 
					if(myActive) {
						// The text colour follows the active flag, so inactive entries look
						// different from selectable ones.
						myText._fontColor = rowData.txtColorActive; 
					}else {
						myText._fontColor = rowData.txtColorInactive; 
					}
					myText._text = _text;
					myIconBg._icon = _bgIcon;
				}catch(Exception e) {
					CLog.logError(e.ToString());
				}
			}

			public void clearData(String _bgIcon) {
				try {
					myActive = false;
					this.myIconDown.Visibility = Visibility.Hidden; 
					// A cleared row always uses the inactive colour and shows empty text.
					myText._fontColor =	rowData.txtColorInactive; 
					myText._text = "";
					myIconBg._icon = _bgIcon;
				}catch(Exception e) {
					CLog.logError(e.ToString());
				}
			}

			public delegate void DelegateOnClick(int _key);

		}
}
