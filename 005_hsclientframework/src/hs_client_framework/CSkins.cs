/*
 * Skin definitions, and the skin chosen for each of three screen areas, are kept in static state.
 * onDesignData parses a list of skin elements into CSkinItem objects keyed by id. onDesignLayout
 * reads which skin id the menu, rooms and devices areas use, and getSkin combines both to return
 * the active skin for an area. A CSkinItem then turns a button position into an icon file name by
 * cycling through its colours.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Xml;

namespace hs_client_framework
{
    public class CSkinItem
    {
        internal int myId = 0;
        string myName = "";
        string myBtnType = "";
        List<string> myColorList = null;

        /// <summary>
        /// Positions wrap around the colour list. Example: btn_type "round" with colours red and
        /// blue gives "skin_round_blue.xaml" for position 3, since 3 % 2 = 1.
        /// </summary>
        public string getIconName(int _pos)
        {
            string iconName = "skin_dummy.xaml";
            int c = _pos % myColorList.Count;
            iconName = "skin_" + myBtnType + "_" + myColorList[c] + ".xaml";
            return iconName;
        }
        /// <summary>
        /// Reads id, name and btn_type from the skin element itself, then reads child color
        /// elements up to the closing skin tag, which leaves the reader there for the caller's
        /// loop. The colour list is recreated on each call, and color elements without an id
        /// attribute are skipped.
        /// </summary>
        internal void onDesignData(XmlReader _xml)
        {
            myId = int.Parse(_xml.GetAttribute("id"));
            myName = _xml.GetAttribute("name");
            myBtnType = _xml.GetAttribute("btn_type");
            myColorList = new List<string>();
            if (_xml.IsEmptyElement == false)
            {
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement)
                    {
                        if (_xml.Name == "skin")
                        {
                            break;
                        }
                    }
                    else if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "color":
                                string id = _xml.GetAttribute("id");
                                if (id != null)
                                {
                                    myColorList.Add(id);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }

    public class CSkins
    {
        /// <summary>
        /// Area codes for getSkin; its switch matches the same values, 1 to 3.
        /// </summary>
        public const int kMenu = 1;
        public const int kRooms = 2;
        public const int kDevices = 3;

        static Dictionary<int, CSkinItem> hSkins = null;
        /// <summary>
        /// Skin id for each area. 0 means unset, and getSkin then returns null for that area.
        /// </summary>
        static int layoutMenu = 0;
        static int layoutRooms = 0;
        static int layoutDevices = 0;

        /// <summary>
        /// A layout set before onDesignLayout runs takes precedence, because the XML fills only
        /// layouts that are still 0.
        /// </summary>
        public static int _layoutMenu
        {
            set
            {
                layoutMenu = value;
            }
        }
        public static int _layoutRooms
        {
            set
            {
                layoutRooms = value;
            }
        }
        public static int _layoutDevices
        {
            set
            {
                layoutDevices = value;
            }
        }

        public CSkins()
        {

        }

        /// <summary>
        /// Returns null for an unknown area code or an unset layout. It also returns null, after
        /// logging, when the skin id is not in the table or no skin data has been loaded.
        /// </summary>
        public static CSkinItem getSkin(int _type)
        {
            try
            {
                switch (_type)
                {
                    case 1:
                        if (layoutMenu > 0)
                        {
                            return hSkins[layoutMenu];
                        }
                        break;
                    case 2:
                        if (layoutRooms > 0)
                        {
                            return hSkins[layoutRooms];
                        }
                        break;
                    case 3:
                        if (layoutDevices > 0)
                        {
                            return hSkins[layoutDevices];
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exep)
            {
                CLog.logError(exep.ToString());
            }
            return null;
        }
        public static void onDesignData(XmlReader _xml)
        {
            // Each call replaces the whole table. A later skin with an id already seen replaces
            // the earlier one.
            hSkins = new Dictionary<int, CSkinItem>();
            if (_xml.IsEmptyElement == false)
            {
                // Reading stops at the end tag with this element's own name, so the caller's
                // reader continues after the list.
                string myNodeName = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement)
                    {
                        if (_xml.Name == myNodeName)
                        {
                            break;
                        }
                    }
                    else if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "skin":
                                {
                                    CSkinItem skin = new CSkinItem();
                                    skin.onDesignData(_xml);
                                    hSkins[skin.myId] = skin;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        //		<menu id="1" skin="1"/>
        //		<rooms id="2" skin="2"/>
        //		<devices id="3" skin="3"/>

        public static void onDesignLayout(XmlReader _xml)
        {
            // Each area keeps the first non-empty skin value it gets, whether from a setter or an
            // earlier element. Example: _layoutMenu = 3 followed by menu skin="1" leaves 3. A
            // value that int.Parse rejects is not caught here and reaches the caller.
            if (_xml.IsEmptyElement == false)
            {
                string myNodeName = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement)
                    {
                        if (_xml.Name == myNodeName)
                        {
                            break;
                        }
                    }
                    else if (_xml.NodeType == XmlNodeType.Element)
                    {
                        string s = null;
                        switch (_xml.Name)
                        {
                            case "menu":
                                s = _xml.GetAttribute("skin");
                                if (s != null)
                                {
                                    if (s.Length > 0 && layoutMenu == 0)
                                    {
                                        layoutMenu = int.Parse(s);
                                    }
                                }
                                break;
                            case "rooms":
                                s = _xml.GetAttribute("skin");
                                if (s != null)
                                {
                                    if (s.Length > 0 && layoutRooms == 0)
                                    {
                                        layoutRooms = int.Parse(s);
                                    }
                                }
                                break;
                            case "devices":
                                s = _xml.GetAttribute("skin");
                                if (s != null)
                                {
                                    if (s.Length > 0 && layoutDevices == 0)
                                    {
                                        layoutDevices = int.Parse(s);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }
}
