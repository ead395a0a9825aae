/*
 * Manages the favorites list as a singleton: a CDeviceGroup of device ids with names chosen by the
 * user, edited through the toolbox, confirm and edit popups and the on-screen keyboard. Adding
 * goes addDevice, then the edit popup, then onInsertEditFinish. Editing starts at showToolbox, and
 * its callbacks rename, delete after confirmation, or move the device. The device being worked on
 * is passed from the opening call to the later callback through myDeviceID. Edits set hasChanged,
 * and saveChanges writes the group as favorites XML to the home server only when that flag is set;
 * readFavorites replaces the group from a stream.
 */
using System;
using System.Linq;
using hs_client_framework;
using System.Xml;
using System.IO;

namespace valbefen
{
  public class CFavorites
  {
    private static CFavorites myItem = null;
    private string myTitle = "";
    private CIconVectorData myMarkMenuIconData = null;

    public static CFavorites _item
    {
      get
      {
        if (myItem == null)
        {
          myItem = new CFavorites();
        }
        return myItem;
      }
    }

    private CDeviceGroup favoriteGroup;
    /// <summary>
    /// Id of the device the current popup flow acts on; callbacks read it, so it must be set before
    /// the popup opens.
    /// </summary>
    private int myDeviceID;
    /// <summary>
    /// Set by every editing path and cleared by saveChanges once saveFavoritesToHS returns.
    /// </summary>
    private bool hasChanged;

    public CFavorites()
    {
      favoriteGroup = new CDeviceGroup();
    }

    internal CDeviceGroup _deviceGroup
    {
      get { return favoriteGroup; }
    }

    internal CIconVectorData _markMenuIconData
    {
      get { return myMarkMenuIconData; }
    }

    /// <summary>
    /// Hides every popup of the favorites flows; myDeviceID is left as it is.
    /// </summary>
    internal void abort()
    {
      CPopupFavoriteToolbox._item.hide();
      CPopupConfirm._item.hide();
      CPopupFavoriteEdit._item.hide();
      CTastatur._item.hide();
    }

    internal void onDesignData(XmlReader _xml)
    {
      myTitle = _xml.GetAttribute("title");
      if (!_xml.IsEmptyElement)
      {
        String aktElement = _xml.Name;
        while (_xml.Read())
        {
          if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == aktElement)
          {
            break;
          }
          else
          {
            if (_xml.NodeType == XmlNodeType.Element)
            {
              switch (_xml.Name)
              {
                case "mark_mnu_icon":
                  myMarkMenuIconData = new CIconVectorData(_xml);
                  break;
              }
            }
          }
        }
      }
      // Copied after the loop so the group gets the title even when the element has no children.
      favoriteGroup._title = myTitle;
    }

    /// <summary>
    /// The answer is ignored; this only closes the "already a favorite" notice.
    /// </summary>
    internal void onConfirm(bool _ok)
    {
      CPopupConfirm._item.hide();
      CPanelDevices._item.unmarkLines();
    }

    internal void onInsertEditFinish(String _name)
    {
      // A null or empty name counts as cancel: nothing is added, but the popups still close and
      // myDeviceID is reset.
      if (_name != null && _name.Length > 0)
      {
        favoriteGroup.addDevice(myDeviceID, _name);
        hasChanged = true;
      }

      myDeviceID = 0;
      CPopupFavoriteEdit._item.hide();
      CTastatur._item.hide();
      CPanelDevices._item.unmarkLines();
    }

    /// <summary>
    /// Ids already in the group are refused, so this path adds each device at most once.
    /// </summary>
    internal void addDevice(CDeviceItem _deviceItem, String _text)
    {
      if (favoriteGroup.containsDevice(_deviceItem._id))
      {
        CPopupConfirm._item.show("#HintFavoriteExistsHeader", "#HintFavoriteExistsBody", onConfirm, false);
      }
      else
      {
        myDeviceID = _deviceItem._id;
        CTastatur._item.show();
        CPopupFavoriteEdit._item.show(onInsertEditFinish, _text);
      }
    }

    internal void showToolbox(CDeviceItem _deviceItem)
    {
      myDeviceID = _deviceItem._id;
      CPopupFavoriteToolbox._item.show();
    }

    internal void onToolboxFinish()
    {
      CPopupFavoriteToolbox._item.hide();
      CPanelDevices._item.unmarkLines();
      hasChanged = true;
    }

    internal void onToolboxEdit()
    {
      CPopupFavoriteToolbox._item.hide();
      CTastatur._item.show();
      CPopupFavoriteEdit._item.show(onToolboxEditFinish, favoriteGroup.getDeviceName(myDeviceID));
    }

    /// <summary>
    /// Null means cancel and returns to the toolbox; any other string, including an empty one,
    /// becomes the new name.
    /// </summary>
    internal void onToolboxEditFinish(String _name)
    {
      if (_name == null)
      {
        CPopupFavoriteToolbox._item.show();
      }
      else
      {
        favoriteGroup.setDeviceName(myDeviceID, _name);
        CPanelDevices._item.refreshDisplay();
        hasChanged = true;
      }
      CPopupFavoriteEdit._item.hide();
      CTastatur._item.hide();
    }

    internal void onToolboxDelete()
    {
      CPopupFavoriteToolbox._item.hide();
      CPopupConfirm._item.show("#ConfirmFavoriteDeleteHeader", "#ConfirmFavoriteDeleteBody", onToolboxConfirmDelete, true);
    }
    /// <summary>
    /// On cancel the toolbox reopens, so the user goes on with the same device.
    /// </summary>
    internal void onToolboxConfirmDelete(bool _ok)
    {
      CPopupConfirm._item.hide();
      if (_ok)
      {
        favoriteGroup.deleteDevice(myDeviceID);
        CPanelDevices._item.refreshDisplay();
        hasChanged = true;
      }
      else
      {
        CPopupFavoriteToolbox._item.show();
      }
    }

    internal void onToolboxMoveUp()
    {
      // A negative index means nothing moved, so no line is refreshed.
      int _index = favoriteGroup.moveDeviceUp(myDeviceID);
      if (_index >= 0)
      {
        CPanelDevices._item.refreshLine(_index);
      }
    }
    internal void onToolboxMoveDown()
    {
      int _index = favoriteGroup.moveDeviceDown(myDeviceID);
      if (_index >= 0)
      {
        CPanelDevices._item.refreshLine(_index);
      }
    }

    internal Boolean onToolboxCanMoveUp()
    {
      return favoriteGroup.canDeviceMoveUp(myDeviceID);
    }
    internal Boolean onToolboxCanMoveDown()
    {
      return favoriteGroup.canDeviceMoveDown(myDeviceID);
    }

    internal void saveChanges()
    {
      try
      {

        if (hasChanged)
        {
          saveFavoritesToHS();
          hasChanged = false;
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
    /// <summary>
    /// Wraps the group's own XML in a favorites root element; the writer is closed before ToArray
    /// so all buffered output is in the stream.
    /// </summary>
    private void saveFavoritesToHS()
    {
      try
      {
        XmlWriterSettings _settings = new XmlWriterSettings();
        _settings.Indent = false;

        MemoryStream _memoryStream = new MemoryStream();
        XmlWriter _writer = XmlWriter.Create(_memoryStream);

        _writer.WriteStartDocument();
        _writer.WriteStartElement("favorites");

        favoriteGroup.saveToXml(_writer);

        _writer.WriteFullEndElement();
        _writer.WriteEndDocument();

        _writer.Close();
        Byte[] _xmlData = _memoryStream.ToArray();
        CHomeServer._item.saveFavorites(_xmlData);
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    public void readFavorites(Stream _xmlStream)
    {
      try
      {
        XmlReader _xmlReader = XmlReader.Create(_xmlStream);
        
        // Cleared first; if loading fails part way, the group keeps the devices read before the
        // error.
        favoriteGroup.clear();
        loadXmlData(_xmlReader);

        CPanelDevices._item.refreshDisplay();
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
    private void loadXmlData(XmlReader _xml)
    {
      try
      {
        if (_xml != null)
        {
          // MoveToContent skips the XML declaration and lands on the root; the loop then collects
          // device elements at any depth until the end of the stream.
          _xml.MoveToContent();
          if (!_xml.IsEmptyElement)
          {
            while (_xml.Read())
            {
              if (_xml.NodeType == XmlNodeType.Element)
              {
                switch (_xml.Name)
                {
                  case "device":
                    // A missing or non-numeric id throws, and the catch below stops loading the
                    // rest.
                    int myId = int.Parse(_xml.GetAttribute("id"));
                    String myText = _xml.GetAttribute("text");
                    favoriteGroup.addDevice(myId, myText);
                    break;
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
  }
}
