/*
 * Models one device loaded from project XML. onProjectData fills its text, id, optional clock,
 * template, a slot-to-tag map and an optional slot-to-control-id map from the nested connect
 * elements. The slot accessors read through those maps, except "#timer_state", which goes to the
 * clock instead of a tag. Value-change callbacks are passed on to every connected tag, while the
 * clock holds a single callback. myConnectTags is created only in onProjectData, so that method
 * has to run before the register and slot methods.
 */
using System;
using System.Collections.Generic;
using hs_client_framework;
using System.Xml;

namespace valbefen
{
  public class CDeviceItem
  {
    public int myId = 0;
    public String myText = "";
    private CTemplateItem myTemplateItem;
    private Dictionary<String,CTagItem> myConnectTags;
    /// <summary>
    /// Created only when a connect element carries a non-empty id, so it can stay null; getSlotId
    /// checks for that.
    /// </summary>
    private Dictionary<String, int> myConnectIds;
    /// <summary>
    /// Null when the device element had no uhr attribute; _hasUhr and the clock methods test this.
    /// </summary>
    private CUhrItem myUhr;

    public CDeviceItem() { }

    internal int _id
    {
      get { return myId; }
    }
    internal Boolean _hasUhr
    {
      get { return myUhr == null ? false : true; }
    }

    internal CTemplateItem _templateItem
    {
      get { return myTemplateItem; }
    }

    public void registerValueChanged(CTagItem.DelegateOnValueChanged _onValueChanged)
    {
      foreach (CTagItem _tag in myConnectTags.Values)
      {
        _tag.registerValueChanged(_onValueChanged);
      }
    }

    public void unregisterValueChanged(CTagItem.DelegateOnValueChanged _onValueChanged)
    {
      foreach (CTagItem _tag in myConnectTags.Values)
      {
        _tag.unregisterValueChanged(_onValueChanged);
      }
    }

    /// <summary>
    /// The clock stores one callback, so registering replaces any earlier one instead of adding to
    /// it; nothing happens when there is no clock.
    /// </summary>
    public void registerUhrChanged(CUhrItem.DelegateOnUhrChanged _onUhrChanged)
    {
      if (myUhr != null)
      {
        myUhr._onUhrChanged = _onUhrChanged;
      }
    }

    /// <summary>
    /// Clears the callback only if it is the one currently set, so a stale caller cannot remove a
    /// newer caller's callback.
    /// </summary>
    public void unregisterUhrChanged(CUhrItem.DelegateOnUhrChanged _onUhrChanged)
    {
      if (myUhr != null && myUhr._onUhrChanged == _onUhrChanged)
      {
        myUhr._onUhrChanged = null;
      }
    }

    internal void addToFavorites(String _text)
    {
      CFavorites._item.addDevice(this, _text);
    }
    public void onProjectData(XmlReader _xml)
    {
      myText = _xml.GetAttribute("txt");

      String _val = _xml.GetAttribute("id");
      if (_val != null)
      {
        // int.Parse throws on a non-numeric id and nothing here catches it, so the exception
        // reaches the caller.
        myId = int.Parse(_val);
      }

      _val = _xml.GetAttribute("uhr");
      if (_val != null)
      {
        myUhr = CUhren._item.getUhrItem(_val);
      }

      myTemplateItem = CTemplates._item.getTemplate(_xml.GetAttribute("template"));

      // Recreated on every call, so reading again replaces the tag connections read earlier.
      myConnectTags = new Dictionary<string, CTagItem>();
      if (!_xml.IsEmptyElement)
      {
        // Reads until the matching device end tag, so the caller's reader continues right after
        // this device.
        while (_xml.Read())
        {
          if (_xml.NodeType == XmlNodeType.EndElement && "device" == _xml.Name)
          {
            break;
          }
          else
          {
            if (_xml.NodeType == XmlNodeType.Element)
            {
              String _slot;
              switch (_xml.Name)
              {
                case "connect":
                  _slot = _xml.GetAttribute("slot");

                  _val = _xml.GetAttribute("tag");
                  // A tag id that CTags cannot resolve is skipped and leaves the slot absent; a
                  // slot listed twice keeps its last tag.
                  if (_val != null && _val.Length > 0)
                  {
                    Int32 _tagId = int.Parse(_val);
                    CTagItem _tag = CTags._item.getTag(_tagId);
                    if (_tag != null)
                    {
                      myConnectTags[_slot] = _tag;
                    }
                  }
                  _val = _xml.GetAttribute("id");
                  if (_val != null && _val.Length > 0)
                  {
                    Int32 _controlId = int.Parse(_val);
                    if (myConnectIds == null)
                    {
                      myConnectIds = new Dictionary<String, int>();
                    }
                    myConnectIds[_slot] = _controlId;
                  }
                  break;
              }
            }
          }
        }
      }
    }

    public CUhrItem getUhrItem()
    {
      return myUhr;
    }
    /// <summary>
    /// Yields 0 for unknown slots, and for "#timer_state" on a device without a clock.
    /// </summary>
    public double getSlotValue(String _slot)
    {
      double _val = 0;
      if (_slot == "#timer_state")
      {
        if (myUhr != null)
        {
          _val = myUhr.getStateValue();
        }
      }
      else if (myConnectTags.ContainsKey(_slot))
      {
        CTagItem _tagItem = myConnectTags[_slot];
        _val = _tagItem._numValue;
      }
      return _val;
    }

    /// <summary>
    /// Returns null for "#timer_state" and for unconnected slots, because only tags carry text.
    /// </summary>
    public String getSlotValueText(String _slot)
    {
      String _val = null;
      if (_slot != "#timer_state")
      {
        if (myConnectTags.ContainsKey(_slot))
        {
          CTagItem _tagItem = myConnectTags[_slot];

          _val = _tagItem._textValue;
        }
      }
      return _val;
    }

    public CTagItem getSlotTag(String _slot)
    {
      CTagItem _tagItem = null;
      if (_slot != null && myConnectTags.ContainsKey(_slot))
      {
        _tagItem = myConnectTags[_slot];
      }
      return _tagItem;
    }

    /// <summary>
    /// 0 means the slot has no control id, either because none was read or because the map was
    /// never created.
    /// </summary>
    public int getSlotId(String _slot)
    {
      int _controlId = 0;
      if (myConnectIds != null && myConnectIds.ContainsKey(_slot))
      {
        _controlId = myConnectIds[_slot];
      }
      return _controlId;
    }

    /// <summary>
    /// A non-empty _text, such as a favorite's own name, takes the place of the device text; errors
    /// are logged and not rethrown.
    /// </summary>
    public void displayItem(String _text, CPanelDeviceLine _deviceLine, String _skinIcon)
    {
      try
      {
        if (_text != null && _text.Length > 0)
        {
          _deviceLine.setData(true, _text, _skinIcon, myTemplateItem, this);
        }
        else
        {
          _deviceLine.setData(true, myText, _skinIcon, myTemplateItem, this);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
  }

}
