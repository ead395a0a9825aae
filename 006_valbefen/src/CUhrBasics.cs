/*
 * Holds the client-side state of clocks and their events as reported by the home server. A
 * CUhrItem takes its id and numeric key from project data. It then receives a header with an
 * active flag and counts, and individual events, each a CUhrEventItem holding an id and a data
 * string. Events are kept both in a dictionary by event id and in a list in arrival order. Every
 * update from the home server calls the two optional change callbacks afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
    /// <summary>
    /// One event: the home server's id plus its data string, which this code stores and passes
    /// along without interpreting it.
    /// </summary>
    public class CUhrEventItem
    {
        private int myId;
        private string binData;

        internal int _id
        {
            get { return myId; }
        }

        internal string _binData
        {
            get { return binData; }
            set { binData = value; }
        }

        /// <summary>
        /// mit Default liste füllen
        /// </summary>
        public CUhrEventItem()
        {
            this.myId = 0;
            this.binData = "10000000000000100000000000";
        }

        /// <summary>
        /// Event von HS
        /// </summary>
        public CUhrEventItem(int _id, string _binData)
        {

            this.myId = _id;
            this.binData = _binData;
        }

    }

    public class CUhrItem
    {
        private string myId;
        /// <summary>
        /// Two separately settable callbacks; each update invokes both when they are set, the plain
        /// one first.
        /// </summary>
        private DelegateOnUhrChanged myOnUhrChanged;
        private DelegateOnUhrChanged myOnUhrChangedEdit;

        int myKey;
        bool isAktiv;
        int anzEvents;
        int maxEventId;

        /// <summary>
        /// Both collections hold the same events: the dictionary finds them by event id and the
        /// list keeps insertion order for positional access.
        /// </summary>
        private Dictionary<int, CUhrEventItem> dictEvents;
        private List<CUhrEventItem> listEvents;

        public CUhrItem()
        {
            dictEvents = new Dictionary<int, CUhrEventItem>();
            listEvents = new List<CUhrEventItem>();
        }

        internal string _id
        {
            get { return this.myId; }
        }

        internal int _key
        {
            get { return this.myKey; }
        }

        internal int _eventCount
        {
            get { return this.listEvents.Count; }
        }

        internal bool _isAktiv
        {
            get { return this.isAktiv; }
        }

        internal DelegateOnUhrChanged _onUhrChangedEdit
        {
            get
            {
                return myOnUhrChangedEdit;
            }
            set
            {
                myOnUhrChangedEdit = value;
            }
        }

        /// <summary>
        /// Returns null when _pos is at or past the end. A negative _pos makes the list indexer
        /// throw; that is logged and null is returned too.
        /// </summary>
        internal CUhrEventItem getEvent(int _pos)
        {
            try
            {
                if (_pos < listEvents.Count)
                {
                    return listEvents[_pos];
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            return null;
        }

        /// <summary>
        /// Counts from the end: with 3 events, 0 gives index 2 and 2 gives index 0. A negative _pos
        /// produces an index past the end; the indexer throws, the exception is logged, and null is
        /// returned.
        /// </summary>
        internal CUhrEventItem getEventFromBack(int _pos)
        {
            try
            {
                if (_pos < listEvents.Count)
                {
                    int index = listEvents.Count - _pos - 1;
                    return listEvents[index];
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            return null;
        }

        /// <summary>
        /// A missing key leaves myKey at 0; a non-numeric key is logged and also leaves it
        /// unchanged.
        /// </summary>
        public void onProjectData(XmlReader _xml)
        {
            try
            {
                this.myId = _xml.GetAttribute("id");
                string value = _xml.GetAttribute("key");
                if (value != null)
                {
                    myKey = int.Parse(value);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Returns 0 when no events are known, otherwise 1 if active and 2 if inactive. Two events
        /// with isAktiv false give 2.
        /// </summary>
        public double getStateValue()
        {
            double tmpValue = 0;
            if (this.dictEvents.Count > 0)
            {
                if (this.isAktiv)
                {
                    tmpValue = 1;
                }
                else
                {
                    tmpValue = 2;
                }
            }
            return tmpValue;
        }

        /// <summary>
        /// Daten aus HS setzen
        /// </summary>
        internal void setHeaderFromHS(bool _isAktiv, int _anzEvents, int _maxEventId)
        {
            try
            {
                // The counts are only stored; they do not resize or clear the event collections.
                this.isAktiv = _isAktiv;
                this.anzEvents = _anzEvents;
                this.maxEventId = _maxEventId;

                if (myOnUhrChanged != null)
                {
                    myOnUhrChanged();
                }

                if (myOnUhrChangedEdit != null)
                {
                    myOnUhrChangedEdit();
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Eventdata setzen
        /// </summary>
        internal void setEventFromHS(int _eventId, string _binData)
        {

            try
            {
                // An event id seen before keeps its list position and only gets new data; a new id
                // is appended at the end.
                if (dictEvents.ContainsKey(_eventId))
                {
                    dictEvents[_eventId]._binData = _binData;
                }
                else
                {
                    CUhrEventItem eventElement = new CUhrEventItem(_eventId, _binData);
                    dictEvents[_eventId] = eventElement;
                    listEvents.Add(eventElement);
                }

                if (myOnUhrChanged != null)
                {
                    myOnUhrChanged();
                }

                if (myOnUhrChangedEdit != null)
                {
                    myOnUhrChangedEdit();
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        internal void changeEventFromHS(int _type, int _eventId, string _binData)
        {
            try
            {
                // Type 3 deletes the event from both collections; any other type behaves like
                // setEventFromHS. The callbacks fire even when the deleted id was unknown.
                if (_type == 3)
                {
                    if (dictEvents.ContainsKey(_eventId))
                    {
                        CUhrEventItem evItem = dictEvents[_eventId];
                        dictEvents.Remove(_eventId);
                        listEvents.Remove(evItem);
                    }
                }
                else if (dictEvents.ContainsKey(_eventId))
                {
                    dictEvents[_eventId]._binData = _binData;
                }
                else
                {
                    CUhrEventItem evItem = new CUhrEventItem(_eventId, _binData);
                    dictEvents[_eventId] = evItem;
                    listEvents.Add(evItem);
                }

                if (myOnUhrChanged != null)
                {
                    myOnUhrChanged();
                }

                if (myOnUhrChangedEdit != null)
                {
                    myOnUhrChangedEdit();
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public DelegateOnUhrChanged _onUhrChanged
        {
            get
            {
                return myOnUhrChanged;
            }
            set
            {
                myOnUhrChanged = value;
            }
        }



        /// <summary>
        /// Signature of both change callbacks; they take no arguments, so listeners read the new
        /// state from the item.
        /// </summary>
        public delegate void DelegateOnUhrChanged();
    }
}
