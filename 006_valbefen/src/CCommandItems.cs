/*
 * Turns a project XML element into a command object that runs when clicked. CCommand.onProjectData
 * reads the numeric "type" attribute, creates one of six CCmdBase subclasses and lets it read its
 * own attributes from the same reader position. onClick later acts only on the fields stored at
 * that point, so they keep their defaults until onProjectData has run. Each onClick wraps its work
 * in a try and passes any exception to CLog.logError instead of throwing to the caller.
 */
using System;
using System.Xml;
using hs_client_framework;
using System.Windows.Controls;
using System.Windows;

namespace valbefen
{
    class CCommand
    {
        /// <summary>
        /// Returns null when "type" is missing or not a number, because int.Parse throws and the
        /// empty catch swallows it, and also when the type is outside 1 to 6. If the subclass
        /// throws while reading its attributes, that exception is swallowed too. The command
        /// created before the failure is still returned, holding only the fields it set before
        /// then.
        /// </summary>
        public static CCmdBase onProjectData(XmlReader _xml)
        {
            CCmdBase myCmd = null;
            try
            {
                string sType = _xml.GetAttribute("type");
                int type = int.Parse(sType);

                // Mapping: 1 room list, 2 plugin tab, 3 room, 4 device group, 5 tag value, 6
                // browser item; e.g. type="5" yields a CCmdTagValue.
                switch (type)
                {
                    case 1:
                        myCmd = new CCmdRoomList();
                        break;

                    case 2:
                        myCmd = new CCmdPlugin();
                        break;

                    case 3:
                        myCmd = new CCmdRoomItem();
                        break;

                    case 4:
                        myCmd = new CCmdDeviceGroup();
                        break;

                    case 5:
                        myCmd = new CCmdTagValue();
                        break;

                    case 6:
                        myCmd = new CCmdBrowserItem();
                        break;
                }

                if (myCmd != null)
                {
                    myCmd.onProjectData(_xml);
                }
            }
            catch
            {
            }
            return myCmd;
        }
    }

    /// <summary>
    /// onProjectData fills a command from the element it was created from and onClick performs it.
    /// _ownsFavorites is a constant per subclass: true for the room list, room and device group
    /// commands and false for the plugin, tag value and browser commands.
    /// </summary>
    abstract class CCmdBase
    {
        public abstract void onClick();
        public abstract void onProjectData(XmlReader _xml);

        public abstract bool _ownsFavorites { get; }
    }


    class CCmdRoomList : CCmdBase
    {

        public override void onProjectData(XmlReader _xml)
        {
        }

        public override void onClick()
        {

            try
            {
                CMain._item.showRoomList(true);
            }
            catch (Exception e) { CLog.logError(e.ToString()); }


        }

        public override bool _ownsFavorites
        {
            get { return true; }
        }
    }

    class CCmdPlugin : CCmdBase
    {
        /// <summary>
        /// Both stay 0 when their attribute is absent; a present but non-numeric value throws out
        /// of onProjectData.
        /// </summary>
        private int myId;
        private int myPos;

        public override bool _ownsFavorites
        {
            get { return false; }
        }

        public override void onProjectData(XmlReader _xml)
        {
            string value;

            if ((value = _xml.GetAttribute("plugin_id")) != null)
            {
                myId = int.Parse(value);
            }

            if ((value = _xml.GetAttribute("pos")) != null)
            {
                myPos = int.Parse(value);
            }
        }

        public override void onClick()
        {

            try
            {
                // The tab is selected in every design, but only design key 2 also calls showQuad.
                CQuads.selectTab(myId, myPos);
                if (CConfig.designKey == 2)
                {
                    CMain._item.showQuad();
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }


        }
    }

    class CCmdRoomItem : CCmdBase
    {
        private int myRoomId;

        public override void onProjectData(XmlReader _xml)
        {
            string value;

            if ((value = _xml.GetAttribute("room")) != null)
            {
                myRoomId = int.Parse(value);
            }
        }

        public override bool _ownsFavorites
        {
            get { return true; }
        }

        public override void onClick()
        {
            try
            {
                // Resolves in two steps, from room id to room and then from the room's
                // myDeviceGroup to the group. If either lookup returns null, the click does
                // nothing.
                CRoomItem room = CRooms.getById(myRoomId);
                if (room != null)
                {
                    CDeviceGroup group = CDeviceGroups._item.getById(room.myDeviceGroup);
                    if (group != null)
                    {
                        CMain._item.showDeviceGroup(1, group);
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }


        }
    }

    class CCmdDeviceGroup : CCmdBase
    {
        private int myDeviceGroupId;

        public override void onProjectData(XmlReader _xml)
        {
            string value;

            if ((value = _xml.GetAttribute("device_group")) != null)
            {
                myDeviceGroupId = int.Parse(value);
            }
        }

        public override bool _ownsFavorites
        {
            get { return true; }
        }

        public override void onClick()
        {
            try
            {
                // Same result as a room command without the room lookup; an unknown id makes the
                // click do nothing.
                CDeviceGroup myItem = CDeviceGroups._item.getById(myDeviceGroupId);
                if (myItem != null)
                {
                    CMain._item.showDeviceGroup(1, myItem);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }
    }

    class CCmdTagValue:CCmdBase
    {
        /// <summary>
        /// myType holds one of these two codes. It stays 0 when "op" is missing or names another
        /// operation, and then onClick changes nothing.
        /// </summary>
        private const int T_EQUAL = 1;
        private const int T_TOGGLE = 2;
        private int myTagId;
        private int myType;
        private double myValue;

        public override void onProjectData(XmlReader _xml)
        {
            string value;
            if ((value = _xml.GetAttribute("tag")) != null)
            {
                myTagId = int.Parse(value);
            }

            if ((value = _xml.GetAttribute("op")) != null)
            {

                // The comparison is in lower case, so "Set" and "TOGGLE" are accepted too.
                switch (value.ToLower())
                {
                    case "set":
                        myType = T_EQUAL;
                        break;

                    case "toggle":
                        myType = T_TOGGLE;
                        break;
                }
            }

            // Parsed with the German number format and the default style that allows group
            // separators. "12,34" becomes 12.34, but "12.34" becomes 1234 because the dot counts
            // as a thousands separator. A value that cannot be parsed throws out of onProjectData.
            if ((value = _xml.GetAttribute("value")) != null)
            {
                // Format: 1.234,5678 oder 12,34
                myValue = double.Parse(value, CMain._item.cultureInfoGerman.NumberFormat);
            }
        }

        public override bool _ownsFavorites
        {
            get { return false; }
        }

        public override void onClick()
        {
            try
            {
                CTagItem myTag = CTags._item.getTag(myTagId);
                if (myTag != null)
                {
                    switch (myType)
                    {
                        case T_EQUAL:
                            myTag.setValue(myValue);
                            break;

                        case T_TOGGLE:
                            myTag.toggleValue(myValue);
                            break;

                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }
    }

    class CCmdBrowserItem : CCmdBase
    {
        private CBrowserItem myBrowserItem;

        public override bool _ownsFavorites
        {
            get { return false; }
        }

        /// <summary>
        /// Creating the item here also registers it with CPanelBrowser under its key, because
        /// CBrowserItem.onProjectData does that as its last step.
        /// </summary>
        public override void onProjectData(XmlReader _xml)
        {
            myBrowserItem = new CBrowserItem();
            myBrowserItem.onProjectData(_xml);
        }

        public override void onClick()
        {
            try
            {
                CMain._item.showBrowser(myBrowserItem);
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }
    }

}
