/*
 * Builds a user-configurable touch page. CMyTouchItem holds the design and project settings for
 * one slot, and CPanelMyTouch is a lazily created shared canvas with five such slots. Design XML
 * passed to onDesignData supplies the geometry, colour, icons and per-slot layouts. Project XML
 * passed to onProjectData is accepted only once, and only when its group bits match the current
 * user group; it fills the slot settings and marks the page as defined. run() is called after
 * both: it adds an optional image background, then draws either slots 1 to 4 (multi mode) or slot
 * 0, or a default icon when no project data was accepted, and leaves the panel collapsed until
 * doShow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using hs_client_framework;

namespace valbefen {

	/// <summary>
	/// One slot of the page: the button and text layouts come from design data, while the icons,
	/// text, close flag and commands come from project data.
	/// </summary>
	public class CMyTouchItem {
		CButtonData myBtnData = null;
		CTextData myTextData = null;
		String myIcoName = null;
		String myIcoDownName = null;
		String myTextValue = null;
		bool myClose = false;
		CButton myBtn = null;
		CText myText = null;
		List<CCmdBase> myCmdList;

		public CMyTouchItem () {
			myCmdList = new List<CCmdBase>();
		}

		public void onDesignBtnData(System.Xml.XmlReader _xml) {
			myBtnData = new CButtonData(_xml);
		}

		public void onDesignTextData(System.Xml.XmlReader _xml) {
			myTextData = new CTextData(_xml);
		}

		public void onProjectData(System.Xml.XmlReader _xml)
		{
			myIcoName = _xml.GetAttribute ("ico_up");
			myIcoDownName = _xml.GetAttribute ("ico_down");
			myTextValue = _xml.GetAttribute ("text");
			String n = _xml.GetAttribute("close");
			if(n!=null) {
				// The close flag is set only when the attribute is exactly "1"; any other value
				// clears it, and a missing attribute keeps false.
				myClose = (n=="1");
			}

			// Child elements are read up to this element's own end tag, so the caller's reader
			// loop carries on after this element.
			if (!_xml.IsEmptyElement)
			{
				String endTag = _xml.Name;
				while (_xml.Read())
				{
					if ((_xml.NodeType == System.Xml.XmlNodeType.EndElement) && (_xml.Name == endTag))
					{
						break;
					}


					if (_xml.NodeType == System.Xml.XmlNodeType.Element)          
					{        

						switch(_xml.Name) {
							case "cmd": {
								var myCmd = CCommand.onProjectData(_xml);
								if(myCmd != null) {
									myCmdList.Add(myCmd);
								}
								break;
						}
					}

				}
			}
		}

		}

		/// <summary>
		/// Text is created only when both a text layout and a text value exist, and the button only
		/// when a button layout and an up icon exist. A slot missing either part leaves that part
		/// out.
		/// </summary>
		public void run(Canvas _canvas) {
			if(myTextData != null && myTextValue != null) {
				myText = CText.create(myTextData, _canvas);
				myText._text = myTextValue;
			}
			if(myBtnData!= null && myIcoName != null) {
				// The project icons are written into the design data object before the button is
				// created from it.
				myBtnData._upIcon = myIcoName; 
				myBtnData._downIcon = myIcoDownName; 

				myBtn = CButton.create(myBtnData, _canvas, new CButton.DelegateOnClick(onClick));
			}

		}

		public void onClick() {
			try {
				// A close slot first returns to the quad view, then runs its commands in order. An
				// exception stops the remaining commands and is logged.
				if(myClose) {
					CMain._item.showQuad();
				}
				foreach(var cmd in myCmdList) {
					cmd.onClick();
				}
			} catch (System.Exception e) {
				CLog.logError(e.ToString());
			}
		}
	}
public class CPanelMyTouch : Canvas
	{
		/// <summary>
		/// Backing field for the shared instance, created on first access through _item.
		/// </summary>
		private static CPanelMyTouch myItem = null;

		private int myLeft = 0;
		private int myTop = 0;
		private int myWidth = 0;
		private int myHeight = 0;


		private String myIcoBgName = null;
		private CIconVector myIcoBg = null; 
		CMyTouchItem[] aMyTouchItem;

		private String myIcoDefaultName = null;
		private Color myBgColor = Color.FromArgb(0,0,0,0);
		private CIconVector myIcoDefault = null; 

		/// <summary>
		/// 1 selects multi mode (slots 1 to 4); any other value draws only slot 0.
		/// </summary>
		private int myMulti = 0;
		private String myTitle;

		private String myJpgBgName = null;
		private CIconPixel myJpgBg = null; 

		private bool isDefined = false;


	public static CPanelMyTouch _item 
	{ 
		get { 
			if (myItem == null) 
			{ 
				myItem = new CPanelMyTouch(); 
			} 
			return myItem; 
		} 

	} 


		public CPanelMyTouch ()
		{
			// Five slots, indices 0 to 4. The pos attributes in the XML index into this array, and
			// out-of-range positions are skipped.
			aMyTouchItem = new CMyTouchItem[5];
			for(int i = 0; i < 5; i++) {
				aMyTouchItem[i] = new CMyTouchItem();
			}
		}


	public void run ()
		{
			try 
			{
				this.Width = myWidth;
				this.Height = myHeight;
				this.SetValue(Canvas.LeftProperty, (double)myLeft);
				this.SetValue(Canvas.TopProperty, (double)myTop);

				this.Background = new SolidColorBrush(myBgColor);

				if((myJpgBgName!=null)&&(myJpgBgName.Length>0)) {
					myJpgBg = new CIconPixel(myJpgBgName, 0, 0, myWidth, myHeight);
					this.Children.Add(myJpgBg);
					myJpgBg.run();
				}


				if(isDefined) {
					if(myMulti == 1) {
						if(myIcoBgName != null) {
							// Icon-Background
							myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);
						}
						// The loop starts at 1, so slot 0 is not drawn in multi mode.
						for(int i = 1;i < 5; i++) {
							aMyTouchItem[i].run(this);
						}
					}else {
						aMyTouchItem[0].run(this);
					}

				}else {
					if(myIcoDefaultName != null) {
						myIcoDefault = CIconVector.create(myIcoDefaultName, myWidth, myHeight, this);
					}
				}

				// The panel stays collapsed after building and appears only through doShow.
				this.Visibility = Visibility.Collapsed;
			} catch (Exception e) 
			{
				CLog.logError (e.ToString ()); 
			}
		}

		public void doShow() {
			// The status title is set only when the panel actually becomes visible, so repeated
			// calls do not set it again.
			if(this.Visibility != Visibility.Visible) {
				CPanelStatus._item.setTitle(myTitle, false);
				this.Visibility = Visibility.Visible;
			}
		}

		public void doHide() {
			if(this.Visibility != Visibility.Hidden) {
				this.Visibility = Visibility.Collapsed;
			}
		}

		public void onDesignData(System.Xml.XmlReader _xml) {
			// A missing or non-numeric geometry attribute makes Int32.Parse throw, and this method
			// does not catch it.
			myLeft = Int32.Parse (_xml.GetAttribute ("left"));
			myTop = Int32.Parse (_xml.GetAttribute ("top"));
			myWidth = Int32.Parse (_xml.GetAttribute ("width"));
			myHeight = Int32.Parse (_xml.GetAttribute ("height"));
			myIcoBgName = _xml.GetAttribute("ico_bg");
			myTitle = _xml.GetAttribute("title");
			myIcoDefaultName= _xml.GetAttribute("ico_default");
			String c = _xml.GetAttribute("color");
			if(c != null) {
				myBgColor = CMain.String2Color(c);
			}

			if (!_xml.IsEmptyElement)
			{
				String endTag = _xml.Name;
   				while (_xml.Read())
					{
					if ((_xml.NodeType == System.Xml.XmlNodeType.EndElement) && (_xml.Name == endTag))
   					{
					break;
						}
					if(_xml.NodeType == System.Xml.XmlNodeType.Element) {
						switch (_xml.Name) {
							case "ico_btn": {
								int pos = Int32.Parse(_xml.GetAttribute("pos"));
								if(pos < 0 || pos >= aMyTouchItem.Length) {
									break;
								}
								aMyTouchItem[pos].onDesignBtnData(_xml);
								break;
							}
							case "txt_btn": {
								int pos = Int32.Parse(_xml.GetAttribute("pos"));
								if(pos < 0 || pos >= aMyTouchItem.Length) {
									break;
								}
								aMyTouchItem[pos].onDesignTextData(_xml);
								break;
							}
						}
					}
				}
			}
		}



		public void onProjectData(System.Xml.XmlReader _xml)
		{
			// Only the first accepted block counts; later blocks are ignored once isDefined is
			// set.
			if(!isDefined) {
				long group = 0;
				// A missing or unparsable group leaves 0, which never matches. For example, group
				// 6 with user group 4 gives 6 & 4 = 4, so the block is accepted.
				Int64.TryParse(_xml.GetAttribute("group"), out group);
				if((group & CHomeServer._item._extUserGroup) > 0) {

					String multi = _xml.GetAttribute("multi");
					if (multi != null)
					{
						myMulti = Int32.Parse(multi);
					}

					myJpgBgName = _xml.GetAttribute("bg_img");

					if (!_xml.IsEmptyElement)
					{
						while (_xml.Read())
						{
							// Reading stops at a "mytouch" end tag, looked up by name rather than
							// by the tag this method started on.
							if ((_xml.NodeType == System.Xml.XmlNodeType.EndElement) && (_xml.Name == "mytouch"))
							{
								break;
							}

							if (_xml.NodeType == System.Xml.XmlNodeType.Element)          
							{        

								switch(_xml.Name) {
									case "btn": {

										int pos = Int32.Parse(_xml.GetAttribute("pos"));
										if(pos < 0 || pos >= aMyTouchItem.Length) {
											break;
										}


										aMyTouchItem[pos].onProjectData(_xml);
										break;
									}
								}
							}
					
						}
					}

					// isDefined is set only for a matching group; unmatched blocks leave the page
					// undefined, so run() shows the default icon.
					isDefined = true;
				}
			}

		}

}

}
