/*
 * Holds one action configured on a panel device line and runs it when the line is clicked.
 * onDesignData fills the fields from an XML element; onClick filters by the clicked sector and, in
 * the timed overload, by press duration, and then doWork performs the action. An action either
 * changes the slot's tag, sends sequence or scene commands for the slot id, opens a popup, the
 * numeric editor or the timer editor for the device, or selects a plugin tab. Opening a popup or
 * editor marks the device line, and the callbacks from the numeric and timer editors unmark it
 * again.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using hs_client_framework;

namespace valbefen
{
    public class CTemplateAction
    {
        //type 1: set			value
        //type 2: toggle		value
        //type 3: step_up		value		[border]
        //type 4: step_down		value		[border]
        //type 5: copy			[src]
        //type 99: show popup	id
        //type 101: show number popup
        //type 102: show timer- Popup
        //type 201: plugin
        //type 2001: seq_start
        //type 2002: seq_stop
        //type 2101: sc_learn
        //type 2102: sc_recall
        //type 2103: sc_ofset_up
        //type 2104: sc_ofset_down
        //type 2105: sc_list_up
        //type 2106: sc_list_down

        private int myClick;
        private string mySlot;
        private string mySrc;
        private int myType;
        private double myValue;
        private double myBorder;
        /// <summary>
        /// Popup number that type 99 looks up in the device's template.
        /// </summary>
        private int myId;
        /// <summary>
        /// Press duration window in milliseconds. A 0 on either side disables that bound, and both
        /// bounds are inclusive.
        /// </summary>
        private int myFromTime;
        private int myToTime;
        /// <summary>
        /// Created only for type popup_num, from the same element as the action.
        /// </summary>
        private CPopupNumData popupNumData;

        public CTemplateAction()
        {
        }

        public void onClick(CDeviceItem _deviceItem, int _sector, CPanelDeviceLine _deviceLine)
        {
            // myClick 1 accepts a click in any sector; any other value must equal the clicked
            // sector. Without a click attribute, myClick stays 0 and matches only sector 0.
            if (myClick == 1 || myClick == _sector)
            {
                doWork(_deviceItem, _deviceLine);
            }
        }

        public void onClick(CDeviceItem _deviceItem, int _sector, TimeSpan _clickDuration, CPanelDeviceLine _deviceLine)
        {
            if (myClick == 1 || myClick == _sector)
            {
                // Example: from_time 1000 and to_time 0 make this a long-press action, which runs
                // for a 1200 ms press but not for a 400 ms one.
                if (myFromTime == 0 || _clickDuration.TotalMilliseconds >= myFromTime)
                {
                    if (myToTime == 0 || _clickDuration.TotalMilliseconds <= myToTime)
                    {
                        doWork(_deviceItem, _deviceLine);
                    }
                }
            }
        }

        private void createPopupNum(CDeviceItem _deviceItem, CPanelDeviceLine _deviceLine)
        {
            // The line stays marked while the numeric editor is open; onNumValue or onNumAbort
            // unmarks it.
            _deviceLine.markLine();
            double val;
            val = _deviceItem.getSlotValue(mySlot);
            // The device line is passed as the editor's parent and comes back as _parent in both
            // callbacks.
            CPopupNum._item.show(_deviceLine, _deviceItem, onNumValue, onNumAbort, val, popupNumData);
        }

        private void createPopupTimer(CDeviceItem _deviceItem, CPanelDeviceLine _deviceLine)
        {
            CUhrItem uhr;
            uhr = _deviceItem.getUhrItem();
            CTemplateItem template;
            template = _deviceItem._templateItem;
            // Without a clock item or a template, no editor opens and the line is not marked.
            if (uhr != null && template != null)
            {
                _deviceLine.markLine();
                // onTimerFinish receives the device line back and unmarks it.
                CPopupUhrEdit._item.start(uhr, template, _deviceLine, onTimerFinish);
            }
        }

        public void onTimerFinish(object _parent)
        {
            (_parent as CPanelDeviceLine).unmarkLine();
        }

        public void onNumValue(double _value, object _parent, CDeviceItem _deviceItem)
        {

            CTagItem tag;
            tag = _deviceItem.getSlotTag(mySlot);
            if (tag != null)
            {
                // A missing tag skips the write, but the line is unmarked either way.
                tag.setValue(_value);
            }
            (_parent as CPanelDeviceLine).unmarkLine();
        }

        public void onNumAbort(object _parent, CDeviceItem _deviceItem)
        {
            (_parent as CPanelDeviceLine).unmarkLine();
        }

        private void createPopup(CDeviceItem _deviceItem, CPanelDeviceLine _deviceLine)
        {
            try
            {
                _deviceLine.markLine();
                CTemplateItem template;
                template = _deviceItem._templateItem;
                if (template != null)
                {
                    CPopupItem popupItem;
                    popupItem = template.getPopupItem(myId);
                    // An unknown myId gives no popup item, and nothing is opened.
                    if (popupItem != null)
                    {
                        CPopupCanvas popupCanvas = new CPopupCanvas(popupItem, _deviceItem, _deviceLine);
                        popupCanvas.run();
                    }
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        private void showPlugin(CDeviceItem _deviceItem)
        {
            double id;
            id = _deviceItem.getSlotId(mySlot);
            CQuads.selectTab((int)id, 0);
            if (CConfig.designKey == 2)
            {
                CMain._item.showQuad();
            }
        }

        /// <summary>
        /// Returns myType in every case, including when nothing ran or an exception was logged.
        /// </summary>
        public int doWork(CDeviceItem _deviceItem, CPanelDeviceLine _deviceLine)
        {
            try
            {
                // For command types the slot id must be above 0, otherwise nothing is sent. The
                // mode is the last digit of the type; for example, 2002 gives cmdSequenz(id, 2)
                // and 2105 gives cmdSzene(id, 5).
                if (myType > 2000)
                {
                    int id;
                    id = 0;
                    if (mySlot != null)
                    {
                        id = _deviceItem.getSlotId(mySlot);
                    }
                    if (id > 0)
                    {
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
                    return myType;
                }

                CTagItem tag = null;
                if (mySlot != null)
                {
                    // The tag is looked up whenever a slot is set, including for popup and plugin
                    // types that do not use it.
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
                        // Copies from the tag of the slot named by src into this slot's tag.
                        tag.copyValue(_deviceItem.getSlotTag(mySrc));
                        break;
                    case 99:
                        createPopup(_deviceItem, _deviceLine);
                        break;
                    case 101:
                        createPopupNum(_deviceItem, _deviceLine);
                        break;
                    case 102:
                        createPopupTimer(_deviceItem, _deviceLine);
                        break;
                    case 201:
                        showPlugin(_deviceItem);
                        break;
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(e.ToString());
            }
            return myType;
        }

        /// <summary>
        /// Reads only the current element's attributes; absent attributes leave their fields as
        /// they were. Unlike CPopupAction, this accepts popup, popup_num, timer and plugin but not
        /// close. A malformed number makes int.Parse or double.Parse throw out of this method.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            mySlot = _xml.GetAttribute("slot");           
            string str;
            str = _xml.GetAttribute("click");
            if (str != null)
            {
                myClick = int.Parse(str);
            }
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
                // Type names are matched after ToLower. An unknown name leaves myType unchanged,
                // and type 0 does nothing in doWork.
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
                    case "copy":
                        myType = 5;
                        break;
                    case "popup":
                        myType = 99;
                        break;
                    case "popup_num":
                        myType = 101;
                        popupNumData = new CPopupNumData();
                        popupNumData.onTemplateData(_xml);
                        break;
                    case "timer":
                        myType = 102;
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
                    case "plugin":
                        myType = 201;
                        break;
                }
            }
            str = _xml.GetAttribute("value");
            if (str != null)
            {
                // value and border are parsed with the number format of CMain's cultureInfoGerman.
                myValue = double.Parse(str, CMain._item.cultureInfoGerman.NumberFormat);
            }
            str = _xml.GetAttribute("border");
            if (str != null)
            {
                myBorder = double.Parse(str, CMain._item.cultureInfoGerman.NumberFormat);
            }
            str = _xml.GetAttribute("id");
            if (str != null)
            {
                myId = int.Parse(str);
            }
            mySrc = _xml.GetAttribute("src");
        }
    }
}
