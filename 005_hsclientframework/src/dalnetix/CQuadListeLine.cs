/*
 * Draws one row of a list as a canvas placed at the row's top plus its line index times the row
 * offset. The call order is constructor, then run, then setData or clearData any number of times,
 * then clear. run builds a background icon, a pressed overlay, an optional action button, up to
 * two texts and an optional status icon, and it wires the mouse handlers. setData fills the row
 * and its active state, and clearData blanks it. clear unhooks the handlers, releases every child
 * and drops both callbacks. Calling setData before run fails on the null overlay and only logs the
 * error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace hs_client_framework
{
	internal class CQuadListeLine : Canvas
	{
		internal delegate void DelegateOnClick (int _key);

		private DelegateOnClick myOnLineClick;
		private DelegateOnClick myOnActionClick;
		private int myLineClickKey;
		private int myActionClickKey;
		private bool myIsDown;
		private CIconVector myIconDown; 
		private CIconVector myIconBg; 
		private bool myActive = true;
		private int aktLine;
		private CListeRowData rowData;
		private CButtonData dataBtnAction;
		private CText myText1;
		private CText myText2;
		private CIconVector myIconStatus;
		private CButton myBtnAction;
		private DateTime lastActionClick = new DateTime(0);

		internal CQuadListeLine (CListeRowData _rowData, int _aktLine, CButtonData _dataBtnAction)
		{
			rowData = _rowData;
			aktLine = _aktLine;
			dataBtnAction = _dataBtnAction;
			int top = rowData.myTop + aktLine * rowData.myOffset;

			Width = rowData.myWidth;
			Height = rowData.myHeight;
			SetValue (Canvas.LeftProperty, (double)rowData.myLeft);
			SetValue (Canvas.TopProperty, (double)top);
		}

		internal void run ()
		{
			try
			{
				// Created with an empty name, so it shows nothing until setData or clearData sets
				// the background.
				myIconBg = CIconVector.create ("", 
				                               rowData.myWidth, rowData.myHeight, this);
				myIconDown = CIconVector.create (rowData.myIconDownName, 
				                                 rowData.myWidth, rowData.myHeight, this);
				// The pressed overlay stays hidden until a mouse press on an active row.
				myIconDown.Visibility = Visibility.Collapsed;
				if (dataBtnAction != null) {
					myBtnAction = CButton.create (dataBtnAction, 
					                              this, onActionClick);
				}
				if (rowData.myText1Data != null) {
					myText1 = rowData.myText1Data.createText (dataBtnAction != null);
					myText1.run (this);
				}
				if (rowData.myText2Data != null) {
					myText2 = rowData.myText2Data.createText (dataBtnAction != null);
					myText2.run (this);
				}
				// Null when the row data has no status icon; setData, clearData and clear check
				// for this.
				myIconStatus = CIconVector.create (rowData.myIconStatusData, this);
				MouseLeftButtonDown += btn_MouseLeftButtonDown;
				MouseLeftButtonUp += btn_MouseLeftButtonUp;
				MouseLeave += btn_MouseLeave;
			}
			catch (Exception e)
			{
				CLog.logError (e.ToString());
			}
		}

		internal void clear ()
		{
			try {
				MouseLeftButtonDown -= btn_MouseLeftButtonDown;
				MouseLeftButtonUp -= btn_MouseLeftButtonUp;
				MouseLeave -= btn_MouseLeave;
				if (myIconBg != null) {
					myIconBg.clear ();
					myIconBg = null;
				}
				if (myIconDown != null) {
					myIconDown.clear ();
					myIconDown = null;
				}
				if (myText1 != null) {
					myText1.clear ();
					myText1 = null;
				}
				if (myText2 != null) {
					myText2.clear ();
					myText2 = null;
				}
				if (myIconStatus != null) {
					myIconStatus.clear ();
					myIconStatus = null;
				}
				if (myBtnAction != null) {
					myBtnAction.clear ();
					myBtnAction = null;
				}
				myOnLineClick = null;
				myOnActionClick = null;
			}
			catch (Exception e)
			{
				CLog.logError (e.ToString());
			}
		}

		/// <summary>
		/// The one-argument overload keeps the previously stored key, which starts at 0.
		/// </summary>
		internal void setLineClick (DelegateOnClick _onClick)
		{
			myOnLineClick = _onClick;
		}

		internal void setLineClick (DelegateOnClick _onClick, 
		                            int _clickKey)
		{
			myOnLineClick = _onClick;
			myLineClickKey = _clickKey;
		}

		internal void setActionClick (DelegateOnClick _onClick)
		{
			myOnActionClick = _onClick;
		}

		internal void setActionClick (DelegateOnClick _onClick, 
		                              int _clickKey)
		{
			myOnActionClick = _onClick;
			myActionClickKey = _clickKey;
		}

		/// <summary>
		/// The time is recorded so that btn_MouseLeftButtonDown ignores a row press within 300 ms
		/// of an action click.
		/// </summary>
		private void onActionClick ()
		{
			lastActionClick = DateTime.Now;
			if (myOnActionClick != null) {
				myOnActionClick (myActionClickKey);
			}
		}

		/// <summary>
		/// Leaving the row only resets the overlay; the line click has already fired on the press.
		/// </summary>
		private void btn_MouseLeave (object sender, EventArgs e)
		{
			try {
				if (myIsDown) {
					myIconDown.Visibility = Visibility.Collapsed;
					myIsDown = false;
				}
			}
			catch (Exception err)
			{
				CLog.logError (err.ToString());
			}
		}

		private void btn_MouseLeftButtonUp (
			object sender, 
			System.Windows.Input.MouseEventArgs e)
		{
			try {
				if (myIsDown) {
					myIconDown.Visibility = Visibility.Collapsed;
					myIsDown = false;
				}
			}
			catch (Exception err)
			{
				CLog.logError (err.ToString());
			}
		}

		/// <summary>
		/// The line callback fires on the press, not on release, and inactive rows ignore presses.
		/// </summary>
		private void btn_MouseLeftButtonDown (
			object sender, 
			System.Windows.Input.MouseEventArgs e)
		{
			try{
				if (myActive) {
					if ((DateTime.Now - lastActionClick).TotalMilliseconds > 300) {
						myIconDown.Visibility = Visibility.Visible;
						myIsDown = true;
						if (myOnLineClick != null) {
							myOnLineClick (myLineClickKey);
						}
					}
				}
			}
			catch (Exception err)
			{
				CLog.logError (err.ToString());
			}
		}

		/// <summary>
		/// Text colours follow _isActive. Setting _icon swaps the status and background canvases,
		/// returning the old ones to the depot. The action button is shown again after clearData
		/// hid it.
		/// </summary>
		internal void setData (
			bool _isActive,
			CListeDataItem _data,
			string _bgIcon)
		{
			try{
				myActive = _isActive;
				myIconDown.Visibility = Visibility.Collapsed;
				if (myActive) {
					if (myText1 != null) {
						myText1._fontColor = rowData.myText1Data.txtColorActive;
					}
					if (myText2 != null) {
						myText2._fontColor = rowData.myText2Data.txtColorActive;
					}
				}else{
					if (myText1 != null) {
						myText1._fontColor = rowData.myText1Data.txtColorInactive;
					}
					if (myText2 != null) {
						myText2._fontColor = rowData.myText2Data.txtColorInactive;
					}
				}
				if (myText1 != null) {
					myText1._text = _data.myText1;
				}
				if (myText2 != null) {
					myText2._text = _data.myText2;
				}
				if (myIconStatus != null) {
					myIconStatus._icon = _data.myIcon;
				}
				myIconBg._icon = _bgIcon;
				if (myBtnAction != null) {
					myBtnAction.Visibility = Visibility.Visible;
				}
			}
			catch (Exception e)
			{
				CLog.logError (e.ToString());
			}
		}

		/// <summary>
		/// Marks the row inactive, empties the texts, removes the status icon by setting a null
		/// name and hides the action button.
		/// </summary>
		internal void clearData (string _bgIcon)
		{
			try{
				myActive = false;
				myIconDown.Visibility = Visibility.Collapsed;
				if (myText1 != null) {
					myText1._fontColor = rowData.myText1Data.txtColorInactive;
					myText1._text = "";
				}
				if (myText2 != null) {
					myText2._fontColor = rowData.myText2Data.txtColorInactive;
					myText2._text = "";
				}
				if (myIconStatus != null) {
					myIconStatus._icon = null;
				}
				myIconBg._icon = _bgIcon;
				if (myBtnAction != null) {
					myBtnAction.Visibility = Visibility.Collapsed;
				}
			}
			catch (Exception e)
			{
				CLog.logError (e.ToString());
			}
		}
	}
}
