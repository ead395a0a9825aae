/*
 * Keeps one registry of all clocks parsed from project data and routes home server updates to
 * them. Each clock is indexed twice: by its string id for getUhrItem and by its numeric key for
 * updates. Only keys above 0 go into the key index, so a clock without a key receives no updates
 * through these methods. Updates for unknown keys are ignored.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using hs_client_framework;


namespace valbefen
{
    class CUhren
    {
        private static CUhren myItem = null;

        private Dictionary<string, CUhrItem> dictUhren;
        private Dictionary<int, CUhrItem> dictUhrenKey;

        public static CUhren _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CUhren();
                }
                return myItem;
            }
        }

        public CUhren()
        {
            dictUhren = new Dictionary<string, CUhrItem>();
            dictUhrenKey = new Dictionary<int, CUhrItem>();
        }

        /// <summary>
        /// Reads "uhr" children up to this element's end tag. A repeated id or key replaces the
        /// earlier clock in that index. A clock without an id makes the string dictionary throw,
        /// and that exception is not caught here.
        /// </summary>
        public void onProjectData(XmlReader _xml)
        {
            if (!_xml.IsEmptyElement)
            {
                string endCheck = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == endCheck) break;
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "uhr":
                                CUhrItem myClock = new CUhrItem();
                                myClock.onProjectData(_xml);
                                dictUhren[myClock._id] = myClock;

                                if (myClock._key > 0)  // downwardkmpatibilität mit 1.2.4
                                {
                                    dictUhrenKey[myClock._key] = myClock;
                                }

                                break;
                        }
                    }
                }
            }
        }

        public void setHeaderFromHS(int _key, bool _isAktiv, int _anzEvents, int _maxEventId)
        {

            try
            {
                // An unknown key does nothing; the same lookup guards the two event methods below.
                if (dictUhrenKey.ContainsKey(_key))
                {
                    dictUhrenKey[_key].setHeaderFromHS(_isAktiv, _anzEvents, _maxEventId);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public void setEventFromHS(int _key, int _eventId, string _binData)
        {
            try
            {
                if (dictUhrenKey.ContainsKey(_key))
                {
                    dictUhrenKey[_key].setEventFromHS(_eventId, _binData);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public void changeEventFromHS(int _type, int _key, int _eventId, string _binData)
        {
            try
            {
                if (dictUhrenKey.ContainsKey(_key))
                {
                    dictUhrenKey[_key].changeEventFromHS(_type, _eventId, _binData);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Returns null for a null or unknown id instead of throwing.
        /// </summary>
        public CUhrItem getUhrItem(string _id)
        {
            try
            {
                if (_id != null && dictUhren.ContainsKey(_id))
                {
                    return dictUhren[_id];
                }
            }
            catch { }
            return null;
        }
    }
}
