/*
 * Carries one configured popup action, filled from an XML element by onTemplateData and run on a
 * click by doWork. Types above 2000 send sequence or scene commands to CHomeServer for the numeric
 * id of the configured slot, and lower types act on the slot's CTagItem. The timed onClick
 * overload runs the action only when the press duration falls inside the from_time/to_time window.
 * The bool result tells the caller whether the action was the close type 99.
 */
using System;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
    public class CPopupAction
    {
        //type 1: set		value
        //type 2: toggle		value
        //type 3: step_up		value		[border]
        //type 4: step_down	value		[border]
        //type 5: copy		src
        //type 99: close
        //type 2001: seq_start
        //type 2002: seq_stop
        //type 2101: sc_learn
        //type 2102: sc_recall
        //type 2103: sc_ofset_up
        //type 2104: sc_ofset_down
        //type 2105: sc_list_up
        //type 2106: sc_list_down

        private string mySlot;
        /// <summary>
        /// Action code set by onTemplateData from the type attribute, using the numbers listed
        /// above. It stays 0 when no type or an unknown one was read, and doWork then does nothing.
        /// </summary>
        private int myType;
        private double myValue;
        /// <summary>
        /// Limit handed to stepUp and stepDown together with myValue; it stays 0 when no border
        /// attribute is given.
        /// </summary>
        private double myBorder;
        private string mySrc;
        /// <summary>
        /// Press duration window in milliseconds; 0 on either side means no limit on that side.
        /// </summary>
        private int myFromTime;
        private int myToTime;

        public bool onClick(CDeviceItem _deviceItem)
        {
            // Untimed clicks skip the duration window and run the action directly.
            return doWork(_deviceItem);
        }

        public bool onClick(CDeviceItem _deviceItem, TimeSpan _clickDuration)
        {
            // Both bounds are inclusive. Example: from_time 500 and to_time 0 accept a 700 ms
            // press and reject a 300 ms one.
            if (myFromTime == 0 || _clickDuration.TotalMilliseconds >= myFromTime)
            {
                if (myToTime == 0 || _clickDuration.TotalMilliseconds <= myToTime)
                {
                    return doWork(_deviceItem);
                }
            }
            // Outside the window nothing runs and false is returned, the same result as any
            // non-close action.
            return false;
        }

        /// <summary>
        /// Returns true only for type 99, so the caller can tell a close action apart. Every other
        /// type, and any exception (which is logged), ends in false.
        /// </summary>
        public bool doWork(CDeviceItem _deviceItem)
        {
            try
            {
                // Command types need the slot's numeric id rather than its tag.
                if (myType > 2000)
                {
                    int id;
                    id = 0;
                    if (mySlot != null)
                    {
                        id = _deviceItem.getSlotId(mySlot);
                    }
                    // An id of 0 or less, or a missing slot attribute, sends no command.
                    if (id > 0)
                    {
                        // The second argument is the last digit of the type: 2001 and 2002 give
                        // sequence modes 1 and 2, and 2101 to 2106 give scene modes 1 to 6. For
                        // example, 2103 sends cmdSzene(id, 3).
                        switch (myType)
                        {
                            case 2001:
                                CHomeServer._item.cmdSequenz(id, 1);
                                break;
                            case 2002:
                                CHomeServer._item.cmdSequenz(id, 2);
                                break;
                            case 2101:
                                CHomeServer._item.cmdSzene(id, 1);
                                break;
                            case 2102:
                                CHomeServer._item.cmdSzene(id, 2);
                                break;
                            case 2103:
                                CHomeServer._item.cmdSzene(id, 3);
                                break;
                            case 2104:
                                CHomeServer._item.cmdSzene(id, 4);
                                break;
                            case 2105:
                                CHomeServer._item.cmdSzene(id, 5);
                                break;
                            case 2106:
                                CHomeServer._item.cmdSzene(id, 6);
                                break;
                        }
                    }
                }
                else
                {
                    CTagItem tag = null;
                    if (mySlot != null)
                    {
                        // The tag is fetched before the switch even for type 99, which then
                        // ignores it.
                        tag = _deviceItem.getSlotTag(mySlot);
                    }
                    switch (myType)
                    {
                        case 1:
                            tag.setValue(myValue);
                            break;
                        case 2:
                            tag.toggleValue(myValue);
                            break;
                        case 3:
                            tag.stepUp(myValue, myBorder);
                            break;
                        case 4:
                            tag.stepDown(myValue, myBorder);
                            break;
                        case 5:
                            // Copy reads the tag of the slot named in the src attribute and copies
                            // it into this slot's tag.
                            tag.copyValue(_deviceItem.getSlotTag(mySrc));
                            break;
                        case 99:
                            return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }           
            return false;
        }

        /// <summary>
        /// Reads only the attributes of the current element and does not move the reader; absent
        /// attributes leave the field at its previous value. int.Parse and double.Parse are not
        /// guarded here, so a malformed number throws out of this method.
        /// </summary>
        public void onTemplateData(XmlReader _xml)
        {
            mySlot = _xml.GetAttribute("slot");           
            string str;
            str = _xml.GetAttribute("from_time");
            if (str != null)
            {
                myFromTime = int.Parse(str);
            }
            str = _xml.GetAttribute("to_time");
            if (str != null)
            {
                myToTime = int.Parse(str);
            }
            str = _xml.GetAttribute("type");
            if (str != null)
            {
                // Names are matched case-insensitively through ToLower; an unmatched name leaves
                // myType unchanged.
                switch (str.ToLower())
                {
                    case "set":
                        myType = 1;
                        break;
                    case "toggle":
                        myType = 2;
                        break;
                    case "step_up":
                        myType = 3;
                        break;
                    case "step_down":
                        myType = 4;
                        break;
                    case "close":
                        myType = 99;
                        break;
                    case "copy":
                        myType = 5;
                        break;
                    case "seq_start":
                        myType = 2001;
                        break;
                    case "seq_stop":
                        myType = 2002;
                        break;
                    case "sc_learn":
                        myType = 2101;
                        break;
                    case "sc_recall":
                        myType = 2102;
                        break;
                    case "sc_ofset_up":
                        myType = 2103;
                        break;
                    case "sc_ofset_down":
                        myType = 2104;
                        break;
                    case "sc_list_up":
                        myType = 2105;
                        break;
                    case "sc_list_down":
                        myType = 2106;
                        break;
                }
            }
            str = _xml.GetAttribute("value");
            if (str != null)
            {
                // Numbers are parsed with the number format of CMain's cultureInfoGerman, not with
                // the current culture.
                myValue = double.Parse(str, CMain._item.cultureInfoGerman.NumberFormat);
            }
            str = _xml.GetAttribute("border");
            if (str != null)
            {
                myBorder = double.Parse(str, CMain._item.cultureInfoGerman.NumberFormat);
            }
            mySrc = _xml.GetAttribute("src");
        }
    }
}
