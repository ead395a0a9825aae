/*
 * Indexes device groups by group id. onProjectData builds one CDeviceGroup per device_group child
 * element and stores it under the id that group read for itself, and getById hands groups out by
 * that id. A single shared instance is created lazily through _item.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using hs_client_framework;


namespace valbefen
{
    public class CDeviceGroups
    {
        private static CDeviceGroups myItem = null;


        //########################################################################################
        private Dictionary<int, CDeviceGroup> myGroupDict;



        //########################################################################################
        public static CDeviceGroups _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CDeviceGroups();
                }
                return myItem;
            }
        }



        public CDeviceGroups()
        {
            myGroupDict = new Dictionary<int, CDeviceGroup>();
        }
        
        
        
        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public CDeviceGroup getById(int _id)
        {
            if (myGroupDict != null && myGroupDict.ContainsKey(_id))
            {
                return myGroupDict[_id];

            }
            return null;
        }



        /// <summary>
        /// Reads child elements until the end tag of the element the reader starts on; new groups
        /// are added to those already stored.
        /// </summary>
        public void onProjectData(XmlReader _xml)
        {
            if (!_xml.IsEmptyElement)
            {
                string s = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement)
                    {
                        if (_xml.Name == s)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "device_group":
                                    {
                                        CDeviceGroup group = new CDeviceGroup();
                                        group.onProjectData(_xml);
                                        // Dictionary.Add throws ArgumentException when two groups
                                        // share an id, and every group without an id attribute is
                                        // stored under 0.
                                        myGroupDict.Add(group.myGroupId, group);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
