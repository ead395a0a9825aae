/*
 * Keeps every tag value of the project and routes value changes between local code, the quad
 * environment and the HomeServer. CTags reads the tag list, indexes tags by id and by HomeServer
 * object number, and relays values arriving from the server to the matching tag. A change to a
 * CTagItem goes through sendValueChanged. That method forwards the value to the server unless it
 * came from there, then calls the tag's own listeners, then the id-based listeners held by CTags.
 * Quad code writes tags by id through CTags and receives every change, including its own writes,
 * back through onTagChanged.
 */
using System.Collections.Generic;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
    /// <summary>
    /// One project tag with separate numeric and text values. Setting one of them leaves the other
    /// unchanged.
    /// </summary>
    public class CTagItem
    {
        //--members--//
        private int myId;
        private double myNumValue;
        private string myTextValue;
        private List<DelegateOnValueChanged> myEventList;

        //--HomeServer members--//
        private int myKO = 0;

        /// <summary>
        /// Listener for changes to this tag. It receives no arguments and reads the tag's values
        /// itself.
        /// </summary>
        public delegate void DelegateOnValueChanged();

        public CTagItem()
        {
            this.myEventList = new List<DelegateOnValueChanged>();
        }

        //--properties--//
        internal int _ko
        {
            get
            {
                return this.myKO;
            }
        }

        internal int _id { get { return this.myId; } }
        internal double _numValue { get { return this.myNumValue; } }
        internal string _textValue { get { return this.myTextValue; } }

        //--Project.xml/data.xml
        public void onProjectData(XmlReader _xml)
        {
            // The id attribute is required, and int.Parse throws when it is missing. The ko
            // attribute is optional and stays 0, meaning no server object.
            this.myId = int.Parse(_xml.GetAttribute("id"));
            string ko = _xml.GetAttribute("ko");
            
            if (ko != null)
                this.myKO = int.Parse(ko);
        }

        public void toggleValue(double _value)
        {
            // Any non-zero value switches to 0, and 0 switches to _value. For example, toggling
            // with 1 goes 0 -> 1 -> 0.
            if (this.myNumValue != 0)
            {
                this.myNumValue = 0;
            }
            else
            {
                this.myNumValue = _value;
            }
            this.sendValueChanged(false, false);
        }

        public void setValueFromHS(string _value)
        {
            try
            {
                // Server updates are passed on with _fromHS true, so they are not sent back to the
                // server. Any exception from a listener is discarded here.
                this.myTextValue = _value;
                this.sendValueChanged(true, true);
            }
            catch
            {
            }
        }

        public void setValueFromHS(double _value)
        {
            try
            {
                this.myNumValue = _value;
                this.sendValueChanged(false, true);
            }
            catch
            {
            } 
        }

        /// <summary>
        /// Copies only the numeric value and sends it on as a local change. A null source does
        /// nothing.
        /// </summary>
        public void copyValue(CTagItem _tag)
        {
            if (_tag != null)
            {
                myNumValue = _tag._numValue;
                sendValueChanged(false, false);
            }
        }

        public void setValue(double _value)
        {
            this.myNumValue = _value;
            this.sendValueChanged(false, false);
        }

        public void setValue(string _value)
        {
            this.myTextValue = _value;
            this.sendValueChanged(true, false);
        }

        /// <summary>
        /// Adds and clamps at the upper bound. For example, a value of 8 stepped up by 5 with
        /// border 10 becomes 10, not 13.
        /// </summary>
        public void stepUp(double _value, double _border)
        {
            this.myNumValue += _value;

            if (this.myNumValue > _border)
            {
                this.myNumValue = _border;
            }

            this.sendValueChanged(false, false);
        }

        /// <summary>
        /// Subtracts and clamps at the lower bound. For example, 2 stepped down by 5 with border 0
        /// becomes 0.
        /// </summary>
        public void stepDown(double _value, double _border)
        {
            this.myNumValue -= _value;

            if (this.myNumValue < _border)
            {
                this.myNumValue = _border;
            }

            this.sendValueChanged(false, false);
        }

        /// <summary>
        /// Fan-out in a fixed order: the HomeServer object (only for local changes to tags with a
        /// KO), then this tag's listeners, then the CTags listeners for its id. The last stage
        /// always receives both values.
        /// </summary>
        private void sendValueChanged(bool _asText, bool _fromHS)
        {
            //-----------------------------------------------------------------//
            //--HomeServer object
            if (myKO > 0 && !_fromHS)
            {
                // _asText chooses which of the two values is sent to the server.
                if (_asText)
                {
                    CHomeServer._item.sendTagValue(myKO, this.myTextValue);
                }
                else
                {
                    CHomeServer._item.sendTagValue(myKO, this.myNumValue);
                }
            }

            //-----------------------------------------------------------------//
            //--Class events
            foreach (DelegateOnValueChanged _onValueChanged in this.myEventList)
            {
                // Listeners run in registration order. An exception from one of them skips the
                // rest and propagates to the setter's caller.
                _onValueChanged.Invoke();
            }

            //-----------------------------------------------------------------//
            //--Quad environment
            CTags._item.onTagChanged(myId, myNumValue, myTextValue);
        }

        public void registerValueChanged(DelegateOnValueChanged _onValueChanged)
        {
            try
            {
                // Adding the same delegate twice makes it run twice per change.
                this.myEventList.Add(_onValueChanged);
            }
            catch (System.Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        public void unregisterValueChanged(DelegateOnValueChanged _onValueChanged)
        {
            try
            {
                // Removes only the first matching registration. A delegate that is not registered
                // is a no-op.
                this.myEventList.Remove(_onValueChanged);
            }
            catch (System.Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
    }

    /// <summary>
    /// Project-wide tag registry that bridges the HomeServer connection and the quad environment.
    /// </summary>
    public class CTags
    {
        //-Singleton
        private static CTags myItem = null;
        /// <summary>
        /// Created on first access, so the registry always exists when it is read.
        /// </summary>
        public static CTags _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CTags();
                }
                return myItem;
            }
        }

        /// <summary>
        /// hTags maps tag id to tag. hKoTags maps HomeServer object number to the same tag object,
        /// for tags that have one.
        /// </summary>
        private Dictionary<int, CTagItem> hTags;
        private Dictionary<int, CTagItem> hKoTags;

        //--Quad environment events
        private Dictionary<int, List<CQuadEnvironment.DelegateOnTagChanged>> dictChangeEvents;

        public CTags()
        {
            this.hTags = new Dictionary<int, CTagItem>();
            this.hKoTags = new Dictionary<int, CTagItem>();

            //--net -> quad events
            this.dictChangeEvents = new Dictionary<int, List<CQuadEnvironment.DelegateOnTagChanged>>();
        }

        //--XML load methodes--//
        public void onProjectData(XmlReader _xml)
        {
            if (!_xml.IsEmptyElement)
            {
                string mainTag = _xml.Name;

                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == mainTag)
                        break;

                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "tag":
                            {
                                CTagItem tag = new CTagItem();
                                tag.onProjectData(_xml);
                                // A repeated id, or a repeated KO below, overwrites the earlier
                                // tag in that map.
                                this.hTags[tag._id] = tag;

                                //--generate tagKO-list, if tag has HomeServer object
                                if (tag._ko > 0)
                                {
                                    this.hKoTags[tag._ko] = tag;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        public CTagItem getTag(int _id)
        {
            try
            {
                // Id 0 and unknown ids both return null.
                if (_id != 0)
                {
                    if (this.hTags.ContainsKey(_id))
                    {
                        return this.hTags[_id];
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        public void setValueFromHS(int _ko, string _value)
        {
            try
            {
                // Values for object numbers without a tag are ignored.
                if (this.hKoTags.ContainsKey(_ko))
                {
                    this.hKoTags[_ko].setValueFromHS(_value);
                }
            }
            catch (System.Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        public void setValueFromHS(int _ko, double _value)
        {
            try
            {
                if (this.hKoTags.ContainsKey(_ko))
                {
                    this.hKoTags[_ko].setValueFromHS(_value);
                }
            }
            catch (System.Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        //--Quad environment handling--//
        public void registerChangeEvents(int _tagId, CQuadEnvironment.DelegateOnTagChanged _onTagChanged)
        {
            // A null callback is ignored. Registering for an id that has no tag is stored and only
            // fires if such a change ever reaches onTagChanged.
            if (_onTagChanged != null)
            {
                if (this.dictChangeEvents.ContainsKey(_tagId))
                {
                    this.dictChangeEvents[_tagId].Add(_onTagChanged);
                }
                else
                {
                    List<CQuadEnvironment.DelegateOnTagChanged> lstEvents = new List<CQuadEnvironment.DelegateOnTagChanged>();
                    lstEvents.Add(_onTagChanged);
                    this.dictChangeEvents[_tagId] = lstEvents;
                }

                //--start value
                if (this.hTags.ContainsKey(_tagId))
                {
                    // The new listener is called once right away with the current values, so it
                    // starts in sync without waiting for a change.
                    CTagItem tag = this.hTags[_tagId];
                    _onTagChanged(_tagId, tag._numValue, tag._textValue);
                }
            }
        }

        public void onTagChanged(int _tagId, double _numValue, string _textValue)
        {
            try
            {
                if (this.dictChangeEvents.ContainsKey(_tagId))
                {
                    // An exception in one listener skips the remaining listeners for this change
                    // and is logged.
                    foreach (CQuadEnvironment.DelegateOnTagChanged _onTagChanged in this.dictChangeEvents[_tagId])
                    {
                        _onTagChanged(_tagId, _numValue, _textValue);
                    }
                }
            }
            catch (System.Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        //--Quad environment write tag values
        public void writeTagNum(int _tagId, double _numValue)
        {
            try
            {
                if (this.hTags.ContainsKey(_tagId))
                {
                    CTagItem actTag = this.hTags[_tagId];
                    // Goes through setValue, so the value is sent to the server if the tag has a
                    // KO and comes back to this class's listeners, including the writer's own.
                    actTag.setValue(_numValue);
                }
            }
            catch (System.Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        public void writeTagString(int _tagId, string _stringValue)
        {
            try
            {
                if (this.hTags.ContainsKey(_tagId))
                {
                    CTagItem actTag = this.hTags[_tagId];
                    actTag.setValue(_stringValue);
                }
            }
            catch (System.Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        public void toggleTagNum(int _tagId, double _numValue)
        {
            try
            {
                //--save to instance container
                if (this.hTags.ContainsKey(_tagId))
                {
                    CTagItem actTag = this.hTags[_tagId];
                    // Zero becomes _numValue and anything else becomes 0, following
                    // CTagItem.toggleValue.
                    actTag.toggleValue(_numValue);
                }
            }
            catch (System.Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
    }
}
