/*
 * Data objects filled from project and design XML. CRooms keeps a static dictionary of CRoomItem
 * objects by id. CColData describes a menu column's position, pressed icon and two text layouts.
 * CMenuItem holds menu texts, an icon and a list of commands, and runs the commands in order on
 * click. The displayItem methods push item data into CPanelRoomLine and CPanelMenuBtn rows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using hs_client_framework;

namespace valbefen {
	class CRoomItem {
		public CRoomItem(int _type) {
			// In displayItem, a type of 1 makes the row selectable; any other type shows it
			// inactive.
			myType = _type;
		}

		public int myId = 0;
		public int myType;
		public string myText = "";

	   	public int myDeviceGroup = 0;


		public void onProjectData(XmlReader _xml) {
			myText = _xml.GetAttribute ("txt");		
			String n = _xml.GetAttribute ("id");
			if (n != null) {
				// The id stays 0 when the attribute is missing; a non-numeric value makes
				// Int32.Parse throw.
				myId = Int32.Parse (n);
			}

			n = _xml.GetAttribute ("device_group");
			if (n != null) {
				myDeviceGroup = Int32.Parse (n);
			}
		}

		public void displayItem(CPanelRoomLine _roomLine, String _skinIcon) {
			_roomLine.setData(
				myType==1,	// Selectable?
				myText,		// Displayed Text
				_skinIcon);
		}
	}

	class CRooms {

		/// <summary>
		/// Created by the first addNewRoom; until then getById returns null for every id.
		/// </summary>
		static Dictionary<int, CRoomItem> roomItemDict = null;

		public static CRoomItem getById(int _id) {

			if((roomItemDict != null) && (roomItemDict.ContainsKey(_id)))
			{
				return roomItemDict[_id];
			}		
			return null;
		}

		public static void addNewRoom(CRoomItem _room) {

			if(roomItemDict == null) {
				roomItemDict = new Dictionary<int, CRoomItem>();
			}

			// Dictionary.Add throws ArgumentException on a duplicate id, for example two rooms
			// that both keep the default id 0.
			roomItemDict.Add(_room.myId, _room);

		}

	}

	public class CColData {

		public void onDesignData(System.Xml.XmlReader _xml) {
			myLeft = Int32.Parse (_xml.GetAttribute ("left"));
			myWidth = Int32.Parse (_xml.GetAttribute ("width"));
			myIconDownName = _xml.GetAttribute ("ico_down");

			if (!_xml.IsEmptyElement)
			{
				// Reads the txt_1 and txt_2 text layouts up to this element's end tag; other child
				// elements are skipped.
				String endTag = _xml.Name;
				while (_xml.Read())
				{
					if ((_xml.NodeType == System.Xml.XmlNodeType.EndElement) && (_xml.Name == endTag))
					{
						break;
					}
					if(_xml.NodeType == System.Xml.XmlNodeType.Element) {
						switch (_xml.Name) {
						case "txt_1": {
								txt1Data = new CTextData(_xml);
								break;
							}
						case "txt_2": {
								txt2Data = new CTextData(_xml);
								break;
							}
						}
					}
				}
			}
		}


		public int myLeft = 0;
		public int myWidth = 0;
		public CTextData txt1Data = null;
		public CTextData txt2Data = null;

		public String myIconDownName = "";

		}

	public class CMenuItem {

		public String myText1 = "";
		public String myText2 = "";
		public String myIconName = "";
		private List<CCmdBase> myCmdList;

		private bool ownsFavorites = false;

		public CMenuItem () {
			myCmdList = new List<CCmdBase>();
		}

		public void onProjectData(XmlReader _xml)
		{
			// GetAttribute returns null for a missing attribute, which replaces the "" default.
			myText1 = _xml.GetAttribute ("txt1");		
			myText2 = _xml.GetAttribute ("txt2");		
			myIconName = _xml.GetAttribute ("ico");		

			if (!_xml.IsEmptyElement)
			{
				String endTag = _xml.Name;
				while (_xml.Read())
				{
					if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == endTag))
					{
						break;
					}


					if (_xml.NodeType == XmlNodeType.Element)          
					{        

						switch(_xml.Name) {
						case "cmd": {
								var myCmd = CCommand.onProjectData(_xml);
								if(myCmd != null) {
									myCmdList.Add(myCmd);

									// Once any command owns favorites, the item keeps the flag,
									// and displayItem then passes it on so the button can show the
									// favorite mark.
									ownsFavorites = ownsFavorites || myCmd._ownsFavorites;
								}
								break;
							}
						}
					}

				}
			}
		}

		public void onClick() {
			try {
				// Commands run in list order; an exception stops the rest and is logged.
				foreach(var cmd in myCmdList) {
					cmd.onClick();
				}
			} catch (System.Exception e) {
				CLog.logError(e.ToString());
			}
		}

		public void displayItem(CPanelMenuBtn _mnuBtn, String _skinIcon) {
			_mnuBtn.setData(
				myIconName,	// ico
				myText1,	// Displayed Text
				myText2,	// Displayed Text
				_skinIcon,	// Symbol Background
				ownsFavorites	// User Data Display favorite mark 
			);
		}
	}
}
