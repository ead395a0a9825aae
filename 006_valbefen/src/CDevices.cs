/*
 * Keeps a static registry of devices keyed by id, rebuilt from a devices element. Each device
 * element is passed to CDeviceItem.onProjectData, which reads it up to its own end tag.
 */
using System.Collections.Generic;
using hs_client_framework;
using System.Xml;

namespace valbefen
{
  internal class CDevices
  {
    private static Dictionary<int, CDeviceItem> myDeviceDict;

    /// <summary>
    /// Returns null before any project data is loaded or when the id is unknown.
    /// </summary>
    public static CDeviceItem getById(int _id)
    {
      if (myDeviceDict != null && myDeviceDict.ContainsKey(_id))
      {
        return myDeviceDict[_id];
      }
      return null;
    }

    public static void onProjectData(XmlReader _xml)
    {
      myDeviceDict = new Dictionary<int, CDeviceItem>();
      if (!_xml.IsEmptyElement)
      {
        while (_xml.Read())
        {
          if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == "devices")
          {
            break;
          }
          else
          {
            if (_xml.NodeType == XmlNodeType.Element)
            {
              switch (_xml.Name)
              {
                case "device":
                  CDeviceItem _device = new CDeviceItem();
                  _device.onProjectData(_xml);
                  // Add throws on a duplicate id, and nothing here catches it.
                  myDeviceDict.Add(_device.myId, _device);
                  break;
              }
            }
          }
        }
      }
    }
  }
}
