/*
 * Shows vector icons, built from XAML files kept in zip archives, as positioned WPF canvases.
 * CIconVectorData holds position, size and icon id as raw strings from XML attributes, and
 * CIconVector parses them into integers. All CIconVector instances share one static archive, so
 * init must run before addArchiv or before any icon is displayed. Each displayed icon canvas is
 * borrowed from the archive's depot and handed back on clear or on an icon change. Size changes
 * rescale the borrowed canvas, and clip insets cut a rectangle out of the control.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace hs_client_framework
{
	public class CIconVectorData
	{
		internal string myLeft;
		internal string myTop;
		internal string myWidth;
		internal string myHeight;
		internal string myId;

		/// <summary>
		/// Write-only; sets the same field that the "id" and "ico" attributes fill.
		/// </summary>
		public string _icon {set{myId = value;}}

		private void loadXmlData (XmlReader _xml)
		{
			string val;

			val = _xml.GetAttribute("left");
			if (val != null) {
				myLeft = val;
			}
			val = _xml.GetAttribute("top");
			if (val != null) {
				myTop = val;
			}
			val = _xml.GetAttribute("width");
			if (val != null) {
				myWidth = val;
			}
			val = _xml.GetAttribute("height");
			if (val != null) {
				myHeight = val;
			}
			val = _xml.GetAttribute("id");
			if (val != null) {
				myId = val;
			}
			// Read after "id", so when both attributes are present "ico" wins.
			val = _xml.GetAttribute("ico");
			if (val != null) {
				myId = val;
			}
		}

		public CIconVectorData ()
		{
		}

		public CIconVectorData (XmlReader _xml)
		{
			loadXmlData (_xml);
		}
	}

	public class CIconVector : Canvas
	{
		/// <summary>
		/// If construction throws, the error is logged and iconArchiv stays null, so every later
		/// archive call throws.
		/// </summary>
		public static void init ()
		{
			try{
				iconArchiv = new CIconVectorArchiv ();
			}catch(Exception e){
				CLog.logError (e.ToString());
			}
		}

		public static void addArchiv (Stream _archData)
		{
			iconArchiv.addArchiv (_archData);
		}

		public static void addArchiv (string _archFile)
		{
			iconArchiv.addArchiv (_archFile);
		}

		/// <summary>
		/// Null data returns null without creating a control; callers such as CQuadListeLine
		/// null-check the result.
		/// </summary>
		public static CIconVector create (CIconVectorData _data, Canvas _parent)
		{
			if (_data != null) {
				CIconVector res = new CIconVector (_data);
				res.run (_parent);
				return res;
			}
			return null;
		}

		public static CIconVector create (string _iconName, int _width, int _height, Canvas _parent)
		{
			CIconVector res = new CIconVector (_iconName, 0, 0, _width, _height);
			res.run (_parent);
			return res;
		}

		private string myIconName = "";
		private int myTop;
		private int myLeft;
		private int myWidth;
		private int myHeight;

		private int myClipLeft;
		private int myClipTop;
		private int myClipRight;
		private int myClipBottom;
		private Canvas icoCanvas;
		private Canvas myParent;

		private static CIconVectorArchiv iconArchiv;



		public CIconVector (CIconVectorData _data)
		{
			onLoadData (_data);
		}

		public CIconVector (string _iconName, int _left, int _top, int _width, int _height)
		{
			myLeft = _left;
			myTop = _top;
			myWidth = _width;
			myHeight = _height;
			myIconName = _iconName;
		}

		/// <summary>
		/// The control is added to the parent before run() because run() reads Parent's size when
		/// width and height are both zero.
		/// </summary>
		public void run (Canvas _parent)
		{
			myParent = _parent;
			_parent.Children.Add (this);
			run ();
		}

		public void run ()
		{
			try {
				// Only when both are zero does the control fill its parent, rounded; a 99.6 x 40
				// parent gives 100 x 40. A single zero dimension stays zero.
				if (myWidth == 0 && myHeight == 0) {
					myWidth = (int)System.Math.Round (((Canvas)this.Parent).Width);
					myHeight = (int)System.Math.Round (((Canvas)this.Parent).Height);
				} 
				Width = myWidth;
				Height = myHeight;
				SetValue (Canvas.LeftProperty, (double)myLeft);
				SetValue (Canvas.TopProperty, (double)myTop);
				// An empty or null name leaves an empty positioned canvas, which can receive an
				// icon later through _icon.
				if (myIconName != null && myIconName.Length > 0) {
					displayIcon ();
				}
			}
			catch (Exception e)
			{
				CLog.logError (e.ToString());
			}
		}

		public void clear ()
		{
			try{
				// The canvas leaves this control before going back to the depot, because a WPF
				// element can have only one visual parent and the depot may hand it to another
				// control.
				if (icoCanvas != null) {
					Children.Remove (icoCanvas);
					iconArchiv.returnDepotIcon (
						myIconName, 
						icoCanvas);
					icoCanvas = null;
				}
				if (myParent != null) {
					myParent.Children.Remove (this);
					myParent = null;
				}
			}catch(Exception e){
				CLog.logError (e.ToString());
			}
		}

		/// <summary>
		/// Hidden keeps the control's layout space, unlike Collapsed.
		/// </summary>
		public bool _visible {
			set {
				if(value)
					Visibility = Visibility.Visible;
				else
					Visibility = Visibility.Hidden;
			}
				get { return Visibility == Visibility.Visible; }
		}

		public string _icon {
			set {
				try {
					if (myIconName != value) {
						// The old canvas is returned under the old name before myIconName changes;
						// reversing the order would file it under the new key.
						if (icoCanvas != null) {
							Children.Remove (icoCanvas);
							iconArchiv.returnDepotIcon (
								myIconName, 
								icoCanvas);
							icoCanvas = null;
						}
						myIconName = value;
						if (myIconName != null && myIconName.Length > 0) {
							displayIcon ();
						}
					}
				}
				catch (Exception e)
				{
					CLog.logError (e.ToString());
				}
			}
			get { return myIconName; }
		}

		/// <summary>
		/// Resizing rescales an icon already shown, so it always fills the control's current size.
		/// </summary>
		public int _height {
			set {
				try {
					if (myHeight != value) {
						myHeight = value;
						if (icoCanvas != null) {
							scaleIcon ();
						}
						Height = myHeight;
					}
				}
				catch (Exception err)
				{
					CLog.logError (err.ToString());
				}
			}
			get { return myHeight; }
		}

		public int _left {
			set {
				if (myLeft != value) {
					myLeft = value;
					SetValue (Canvas.LeftProperty, (double)myLeft);
				}
			}
			get { return myLeft; }
		}

		public int _top {
			set {
				if (myTop != value) {
					myTop = value;
					SetValue (Canvas.TopProperty, (double)myTop);
				}
			}
			get { return myTop; }
		}

		public int _width {
			set {
				try {
					if (myWidth != value) {
						myWidth = value;
						if (icoCanvas != null) {
							scaleIcon ();
						}
						Width = myWidth;
					}
				}
				catch (Exception err)
				{
					CLog.logError (err.ToString());
				}
			}
			get { return myWidth; }
		}

		/// <summary>
		/// The clip keeps a rectangle inset by the four clip values: with width 100, clipLeft 10
		/// and clipRight 30, the rectangle is x 10, width 60. Insets larger than the size give a
		/// negative width, which Rect rejects, and the resulting error is logged. Visibility is
		/// restored to Visible only if it was Visible beforehand.
		/// </summary>
		private void calcClip ()
		{
			try {
				Clip = null;
				bool was = Visibility == Visibility.Visible;
				Visibility = Visibility.Collapsed;
				RectangleGeometry ortClip = new RectangleGeometry ();
				ortClip.Rect = new Rect (myClipLeft, 
				                         myClipTop, 
				                         myWidth - myClipLeft - myClipRight, 
				                         myHeight - myClipTop - myClipBottom);
				Clip = ortClip;
				if (was) {
					Visibility = Visibility.Visible;
				}
			}
			catch (Exception e)
			{
				CLog.logError (e.ToString());
			}
		}

		/// <summary>
		/// Shows the leftmost value percent by clipping from the right: width 200 and value 25 give
		/// 200 - 50 = 150 clipped. Values above 100 clamp to 0 and values below 0 clamp to the full
		/// width. Integer division truncates.
		/// </summary>
		public int _percentFromLeft {
			set {
				try {
					int value2 = myWidth - ((myWidth * value) / 100);
					if (value2 < 0) {
						value2 = 0;
					} else if (value2 > myWidth) {
						value2 = myWidth;
					}
					_clipRight = value2;
				}
				catch (Exception err)
				{
					CLog.logError (err.ToString());
				}
			}
		}

		public int _clipLeft {
			set {
				if (myClipLeft != value) {
					myClipLeft = value;
					calcClip ();
				}
			}
			get { return myClipLeft; }
		}

		public int _clipRight {
			set {
				if (myClipRight != value) {
					myClipRight = value;
					calcClip ();
				}
			}
			get { return myClipRight; }
		}

		public int _clipTop {
			set {
				if (myClipTop != value) {
					myClipTop = value;
					calcClip ();
				}
			}
			get { return myClipTop; }
		}

		public int _clipBottom {
			set {
				if (myClipBottom != value) {
					myClipBottom = value;
					calcClip ();
				}
			}
			get { return myClipBottom; }
		}

		/// <summary>
		/// Both axes are rescaled from the icon's own size; a 20-wide icon in a 40-wide control gets
		/// ScaleX 2. An icon shown at its own size gets no transform.
		/// </summary>
		private void scaleIcon ()
		{
			if (myWidth != icoCanvas.Width || myHeight != icoCanvas.Height) {
				// myWidth is promoted to double, so the ratio keeps its fraction.
				double scaleWidth = myWidth / icoCanvas.Width;
				double scaleHeight = myHeight / icoCanvas.Height;
				ScaleTransform transform = new ScaleTransform ();
				transform.ScaleX = scaleWidth;
				transform.ScaleY = scaleHeight;
				icoCanvas.RenderTransform = transform;
			} else {
				icoCanvas.RenderTransform = null;
			}
		}

		/// <summary>
		/// If the archive returns null, scaleIcon throws, the error is logged, and no icon is
		/// added.
		/// </summary>
		private void displayIcon ()
		{
			try {
				icoCanvas = iconArchiv.getDepotIcon (myIconName);
				scaleIcon ();
				Children.Add (icoCanvas);
			}
			catch (Exception err)
			{
				CLog.logError (err.ToString());
			}
		}

		/// <summary>
		/// Null strings keep the defaults of zero. int.Parse stops at the first bad number, so a
		/// bad width also leaves the height and icon name unset.
		/// </summary>
		private  void onLoadData (CIconVectorData _data)
		{
			try {
				if (_data.myLeft != null) {
					myLeft = int.Parse (_data.myLeft);
				}
				if (_data.myTop != null) {
					myTop = int.Parse (_data.myTop);
				}
				if (_data.myWidth != null) {
					myWidth = int.Parse (_data.myWidth);
				}
				if (_data.myHeight != null) {
					myHeight = int.Parse (_data.myHeight);
				}
				if (_data.myId != null && _data.myId.Length > 0) {
					myIconName = _data.myId;
				}
			}
			catch (Exception e)
			{
				CLog.logError (e.ToString());
			}
		}
	}
}
