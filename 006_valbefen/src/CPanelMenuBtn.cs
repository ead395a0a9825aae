/*
 * A menu button canvas, placed from column data plus a top and height given by the caller. run()
 * builds its layers in order: a blank background icon, a hidden pressed icon, two text lines, a
 * symbol icon and a favorite marker, and then hooks up the mouse handlers. setData and clearData
 * use these layers, so run() must come first. A left press on an active button shows the pressed
 * icon and calls the callback with the stored key; releasing the button or leaving it hides the
 * icon. setData fills in the symbol, the texts, the background and the favorite marker, and
 * clearData blanks them all and makes the button inactive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using hs_client_framework;

namespace valbefen {
	public class CPanelMenuBtn : Canvas

	{
		private DelegateOnClick onClick;
		private int clickKey = 0;
		private int myTop = 0;
		private int myLeft = 0;
		private int myWidth = 0;
		private int myHeight = 0;
		private CPanelMenu myMenu;
		private CIconVector myIconDown = null;
		private CIconVector myBgIcon = null;
		private bool myActive = true;
		private CText myText1;
		private CText myText2;
		private bool myIsDown = false;
		private CColData myColData;
		private CIconVector mySymbol;
		private CIconVector myFavoriteMark = null;

		public CPanelMenuBtn (CPanelMenu _menu, CColData _colData ,int _top, int _height)
		{
			myMenu = _menu;
			// The horizontal position and width come from the column data; the vertical position
			// and height come from the caller.
			myLeft = _colData.myLeft;
			myTop = _top;
			myWidth = _colData.myWidth;
			myHeight = _height;
			myColData = _colData;

			this.Width = (double)myWidth;
			this.Height = (double)myHeight;

			this.SetValue (Canvas.LeftProperty, (double)myLeft);
			this.SetValue (Canvas.TopProperty, (double)myTop);

		}

		public void run ()
		{
			try {
				// Leerer Hintergrund für Animation
				myBgIcon = CIconVector.create ("", myWidth, myHeight, this);

				// Touch Area
				myIconDown = CIconVector.create (myColData.myIconDownName, myWidth, myHeight, this);
				myIconDown.Visibility = Visibility.Hidden; 

				myText1 = new CText(myColData.txt1Data); 
				myText1.run(this);
				myText2 = new CText(myColData.txt2Data); 
				myText2.run(this);

				mySymbol = CIconVector.create ("", myWidth, myHeight, this);
				myFavoriteMark = CIconVector.create(CFavorites._item._markMenuIconData, this);
				// The marker starts hidden; setData decides whether it is shown.
				myFavoriteMark._visible = false;



				this.MouseLeftButtonDown += new MouseButtonEventHandler (btn_MouseLeftButtonDown);
				this.MouseLeftButtonUp += new MouseButtonEventHandler (btn_MouseLeftButtonUp);
				this.MouseLeave += new MouseEventHandler (btn_MouseLeave);
			} catch (Exception e) {
				CLog.logError (e.ToString ()); 
			}
		}

		public void setClick(DelegateOnClick _onClick){
			onClick = _onClick;
		}
		/// <summary>
		/// The key given here is what the callback receives; without it the key stays at 0 by
		/// default.
		/// </summary>
		public void setClick(DelegateOnClick _onClick, int _clickKey){
			onClick = _onClick;
			clickKey = _clickKey;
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
				// A button made inactive by clearData ignores presses until setData makes it
				// active again.
				if (myActive)
				{
					myIconDown.Visibility = Visibility.Visible; 
					myIsDown = true;
					if (onClick != null)
					{
						onClick(clickKey);
					}
				}
			} catch (Exception x) {
				CLog.logError (x.ToString ()); 
			}
		}

		public void setData(String _symbol, String _text1, String _text2, String _bgIcon, bool _ownsFavorites) {
			try {
				this.myIconDown.Visibility = Visibility.Hidden; 
				mySymbol._icon = _symbol;
				myText1._text = _text1;
				myText2._text = _text2;
				myBgIcon._icon = _bgIcon;

				// The mark shows only when the item owns favorites and the system state is 2; an
				// item that owns favorites while the state is 1 shows no mark.
				myFavoriteMark._visible = _ownsFavorites && (CSystem._item._systemState == 2);

				// Only a button with a callback becomes active again. Without one, the previous
				// state stays, so a button that clearData made inactive stays inactive.
				if(onClick != null) {
					myActive = true;
				}
			}catch(Exception e) {
				CLog.logError(e.ToString());
			}
		}

		public void clearData(String _bgIcon) {
			this.myIconDown.Visibility = Visibility.Hidden; 
			mySymbol._icon = "";
			myText1._text = "";
			myText2._text = "";
			myBgIcon._icon = _bgIcon;
			// Presses are ignored after clearing, until setData is called with a callback already
			// set.
			myActive = false;

			myFavoriteMark._visible = false;
		}

		public delegate void DelegateOnClick(int _key);

	}
}
