/*
 * Holds ordered lists of device entries read from project XML; each entry pairs a device id with a
 * display text. CDeviceGroup.onProjectData fills its list from nested device elements. It keeps
 * only those whose group bitmask shares a bit with the current user group, and each
 * CDeviceGroupItem reads its own id and text. The list can then be edited by id (rename, remove,
 * reorder, append), written back with saveToXml, and shown row by row through displayItem, which
 * resolves the id via CDevices. clear, deleteDevice, the move methods, addDevice and saveToXml
 * lock on myList, and every lookup by id scans from the front, so the first entry with a given id
 * is the one acted on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;

using hs_client_framework;


namespace valbefen
{
    /// <summary>
    /// One row of a device group: a device id, or zero for a row that shows only text, plus the
    /// text shown for it.
    /// </summary>
    public class CDeviceGroupItem
    {
        private int myDeviceId;
        private string myText;


        //########################################################################################
        internal int _deviceId
        {
            get
            {
                return myDeviceId;
            }
            set
            {
                myDeviceId = value;
            }
        }



        internal string _text
        {
            get
            {
                return myText;
            }
            set
            {
                myText = value;
            }
        }



        /// <summary>
        /// Reads the id and text attributes of the current element. A missing id leaves the
        /// previous id (zero for a new item), and int.Parse throws on a non-numeric one. A missing
        /// text attribute sets myText to null.
        /// </summary>
        public void onProjectData(XmlReader _xml)
        {
            string f;
            f = _xml.GetAttribute("id");
            if (f != null)
            {
                myDeviceId = int.Parse(f);
            }
            myText = _xml.GetAttribute("text");
        }



        /// <summary>
        /// Id zero renders a plain text line with no device state. Otherwise the device draws the
        /// line itself using this row's text, and an id that CDevices cannot resolve leaves the
        /// line untouched.
        /// </summary>
        public void displayItem(CPanelDeviceLine _deviceLine, string _skinIcon)
        {
            if (myDeviceId == 0)
            {
                _deviceLine.setData(false, myText, _skinIcon, null, null);
            }
            else
            {
                CDeviceItem item = CDevices.getById(myDeviceId);
                if (item != null)
                {
                    item.displayItem(myText, _deviceLine, _skinIcon);
                }
            }
        }
    }


    /// <summary>
    /// Ordered list of device rows for one group id, with the title and background image name taken
    /// from the project data.
    /// </summary>
    public class CDeviceGroup
    {
        //########################################################################################
        public int myGroupId;
        /// <summary>
        /// Row order is display order; the move methods change it and the _pos argument of
        /// displayItem indexes it.
        /// </summary>
        public List<CDeviceGroupItem> myList;
        public string myTitle;
        public string myJpgBgName;
        //########################################################################################



        public CDeviceGroup()
        {
            myList = new List<CDeviceGroupItem>();
        }
        
        
        
        public void clear()
        {
            lock (myList)
            {
                myList.Clear();
            }
        }



        /// <summary>
        /// Returns 0 when myList is null; the constructor always sets it, so that case only arises
        /// if the public field is reassigned.
        /// </summary>
        public int _count
        {
            get
            {
                if (myList != null)
                {
                    return myList.Count;
                }
                return 0;
            }
        }



        internal string _title
        {
            get
            {
                return myTitle;
            }
            set
            {
                myTitle = value;
            }
        }



        /// <summary>
        /// Writes one device element per row with its id and text, in list order, into whatever
        /// element the caller has open; no group element or title is written here.
        /// </summary>
        public void saveToXml(XmlWriter _xml)
        {
            lock (myList)
            {
                foreach (CDeviceGroupItem item in myList)
                {
                    _xml.WriteStartElement("device");
                    _xml.WriteAttributeString("id", item._deviceId.ToString());
                    _xml.WriteAttributeString("text", item._text);
                    _xml.WriteEndElement();
                }
            }
        }



        /// <summary>
        /// _pos is a list index, not a device id; an index outside 0 to _count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void displayItem(int _pos, CPanelDeviceLine _deviceLine, string _skinIcon)
        {
            myList[_pos].displayItem(_deviceLine, _skinIcon);
        }



        /// <summary>
        /// Linear scan by id that stops at the first match.
        /// </summary>
        public bool containsDevice(int _id)
        {
            bool ret = false;
            foreach (CDeviceGroupItem item in myList)
            {
                if (item._deviceId == _id)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }



        /// <summary>
        /// Returns the text of the first row with this id, or an empty string when none matches.
        /// </summary>
        public string getDeviceName(int _id)
        {
            string ret = "";
            foreach (CDeviceGroupItem item in myList)
            {
                if (item._deviceId == _id)
                {
                    ret = item._text;
                    break;
                }
            }
            return ret;
        }



        /// <summary>
        /// Renames only the first row with this id; no match changes nothing.
        /// </summary>
        public void setDeviceName(int _id, string _name)
        {
            foreach (CDeviceGroupItem item in myList)
            {
                if (item._deviceId == _id)
                {
                    item._text = _name;
                    break;
                }
            }
        }



        /// <summary>
        /// The search and the removal happen under one lock, so no other locked edit can shift the
        /// list between them; only the first matching row is removed.
        /// </summary>
        public void deleteDevice(int _id)
        {
            CDeviceGroupItem removeItem = null;
            lock (myList)
            {
                foreach (CDeviceGroupItem item in myList)
                {
                    if (item._deviceId == _id)
                    {
                        removeItem = item;
                        break;
                    }
                }
                if (removeItem != null)
                {
                    myList.Remove(removeItem);
                }
            }
        }



        /// <summary>
        /// Swaps the row with its predecessor and returns its new index. Example: ids [5,7,9],
        /// moving 9 finds pos 2, removes it and inserts at 1, giving [5,9,7] and returning 1.
        /// Returns -1 when the id is absent or already first.
        /// </summary>
        public int moveDeviceUp(int _id)
        {
            CDeviceGroupItem itemFind = null;
            lock (myList)
            {
                foreach (CDeviceGroupItem item in myList)
                {
                    if (item._deviceId == _id)
                    {
                        itemFind = item;
                        break;
                    }
                }
                if (itemFind != null)
                {
                    int pos = myList.IndexOf(itemFind);
                    if (pos > 0)
                    {
                        myList.Remove(itemFind);
                        myList.Insert(pos - 1, itemFind);
                        return (pos - 1);
                    }
                }
            }
            return -1;
        }



        /// <summary>
        /// Mirror of moveDeviceUp. Example: ids [5,7,9], moving 5 gives [7,5,9] and returns 1;
        /// returns -1 when the id is absent or already last.
        /// </summary>
        public int moveDeviceDown(int _id)
        {
            CDeviceGroupItem itemFind = null;
            lock (myList)
            {
                foreach (CDeviceGroupItem item in myList)
                {
                    if (item._deviceId == _id)
                    {
                        itemFind = item;
                        break;
                    }
                }
                if (itemFind != null)
                {
                    int pos = myList.IndexOf(itemFind);
                    if (pos >= 0 && pos < myList.Count - 1)
                    {
                        myList.Remove(itemFind);
                        myList.Insert(pos + 1, itemFind);
                        return (pos + 1);
                    }
                }
            }
            return -1;
        }



        /// <summary>
        /// Compares only the last row's id, so an id that is not in the list also yields true; an
        /// empty list yields false.
        /// </summary>
        public bool canDeviceMoveDown(int _id)
        {
            return myList.Count > 0 && myList[myList.Count - 1]._deviceId != _id;
        }



        /// <summary>
        /// Compares only the first row's id, so an id that is not in the list also yields true; an
        /// empty list yields false.
        /// </summary>
        public bool canDeviceMoveUp(int _id)
        {
            return myList.Count > 0 && myList[0]._deviceId != _id;
        }



        /// <summary>
        /// The row is added only if CDevices knows the id at this moment; an unknown id is dropped
        /// without notice.
        /// </summary>
        public void addDevice(int _id, string _text)
        {
            CDeviceItem d = CDevices.getById(_id);
            if (d != null)
            {
                CDeviceGroupItem i = new CDeviceGroupItem();
                i._deviceId = _id;
                i._text = _text;
                lock (myList)
                {
                    myList.Add(i);
                }
            }
        }



        /// <summary>
        /// Reads the group attributes from the current element, then walks its children up to the
        /// matching end tag.
        /// </summary>
        public void onProjectData(XmlReader _xml)
        {
            string f;
            f = _xml.GetAttribute("id");
            if (f != null)
            {
                myGroupId = int.Parse(f);
            }
            myTitle = _xml.GetAttribute("title");
            myJpgBgName = _xml.GetAttribute("bg_img");


            if (!_xml.IsEmptyElement)
            {
                // Keeps the element's own name so the loop stops at its end tag and leaves the
                // reader there for the caller.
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
                                case "device":
                                    {
                                        // A missing or non-numeric group attribute makes TryParse
                                        // yield 0, so that row is skipped. Example: group 6
                                        // (binary 110) with user group 2 gives 2, which is above
                                        // 0, so the row is kept; with user group 1 it gives 0 and
                                        // the row is dropped.
                                        long groupId;
                                        long.TryParse(_xml.GetAttribute("group"), out groupId);
                                        if ((groupId & CHomeServer._item._extUserGroup) > 0)
                                        {
                                            CDeviceGroupItem item = new CDeviceGroupItem();
                                            item.onProjectData(_xml);
                                            myList.Add(item);
                                        }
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
