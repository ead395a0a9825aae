/*
 * Holds the parsed description of a popup and answers presses on its click regions. CPopupItem
 * reads a popup element from the template XML and collects click regions (CPopupClick) and display
 * templates, both in document order. Each CPopupClick reads its down and up action lists, an
 * optional slider (CPopupSlide) and an optional numeric input. At run time a press goes to
 * CPopupClick.onDown, which runs the input, the slider and then the down actions. A release goes
 * to onUp together with the press time. Both return true when any action reports that it ran, and
 * the caller then closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using hs_client_framework;
using System.Xml;
using System.Collections.Generic;

namespace valbefen
{
    /// <summary>
    /// Turns a press position inside a click region into tag values, one axis at a time. The
    /// vertical axis maps the top edge to value_top and the bottom edge to value_bottom, snapped to
    /// step_vertical. The horizontal axis does the same from left to right.
    /// </summary>
    public class CPopupSlide
    {
        //Members
        private string myVSlot = null;
        /// <summary>
        /// Range ends for the vertical axis, taken from value_top and value_bottom. They stay 0
        /// when the attributes are missing.
        /// </summary>
        private double myVFrom = 0;
        private double myVTo = 0;
        /// <summary>
        /// Snap size for the vertical axis. While it is 0, onDown never writes the vertical tag.
        /// </summary>
        private double myVStep = 0;

        /// <summary>
        /// Slot name of the horizontal tag. When it is null the horizontal axis is skipped
        /// entirely.
        /// </summary>
        private string myHSlot = null;
        private double myHFrom = 0;
        private double myHTo = 0;
        private double myHStep = 0;


        //XML members
        public void onDown(CDeviceItem _deviceItem, Point _point, int _width, int _height)
        {
            CTagItem tag = null;

            //--Slide vertical
            if (myVSlot != null)
            {
                // The slot name is resolved on the device item each time. If it does not resolve,
                // this axis writes nothing.
                tag = _deviceItem.getSlotTag(myVSlot);

                if (tag != null)
                {
                    // This is the span of the value range, not a pixel size. It is negative when
                    // value_top is larger than value_bottom, and the top edge then still maps to
                    // value_top.
                    double height = this.myVTo - this.myVFrom;

                    // A zero pixel height or a non-positive step skips the write, so the division
                    // by the step can never be by zero.
                    if (_height > 0 && myVStep > 0)
                    {
                        //--calculate slider value in range of from/to 
                        double value = (_point.Y / (double)_height) * height;
                        //--calculate value using steps
                        value = this.myVFrom + Math.Round((double)value / this.myVStep, 0) * this.myVStep;
                        // Worked example: from 0, to 100, step 10, region height 200, Y 73 gives
                        // 73/200*100 = 36.5; 36.5/10 = 3.65 rounds to 4, so the tag gets 40.
                        // Math.Round rounds an exact half to the even neighbour, so 2.5 steps
                        // becomes 2.
                        tag.setValue(value);
                    }
                }
            }

            //--Slide horizontal
            if (myHSlot != null)
            {
                tag = _deviceItem.getSlotTag(myHSlot);

                if (tag != null)
                {
                    // Same mapping along X. Worked example: left -10, right 10, step 5, width 100,
                    // X 60 gives 60/100*20 = 12; 12/5 = 2.4 rounds to 2, so the tag gets -10 + 10
                    // = 0.
                    double width = this.myHTo - this.myHFrom;

                    if (_width > 0 && myHStep > 0)
                    {
                        //--calculate slider value in range of from/to 
                        double value = (_point.X / (double)_width) * width;
                        //--calculate value using steps
                        value = this.myHFrom + Math.Round((double)value / this.myHStep, 0) * this.myHStep;

                        tag.setValue(value);
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the attributes and does not move the reader, so the caller's loop continues
        /// through any child nodes. A missing attribute leaves the field at its earlier value,
        /// which is initially null or 0.
        /// </summary>
        public void onTemplateData(XmlReader _xml)
        {
            myVSlot = _xml.GetAttribute("slot_vertical");
            myHSlot = _xml.GetAttribute("slot_horizontal");


            string strValue = _xml.GetAttribute("value_top");
            if (strValue != null)
            {
                // Every number is parsed with the NumberFormat of CMain._item.cultureInfoGerman.
                // Text that does not parse makes Double.Parse throw, and this method does not
                // catch it.
                myVFrom = Double.Parse(strValue, CMain._item.cultureInfoGerman.NumberFormat);
            }

            strValue = _xml.GetAttribute("value_bottom");
            if (strValue != null)
            {
                myVTo = Double.Parse(strValue, CMain._item.cultureInfoGerman.NumberFormat);
            }

            strValue = _xml.GetAttribute("value_left");
            if (strValue != null)
            {
                myHFrom = Double.Parse(strValue, CMain._item.cultureInfoGerman.NumberFormat);
            }

            strValue = _xml.GetAttribute("value_right");
            if (strValue != null)
            {
                myHTo = Double.Parse(strValue, CMain._item.cultureInfoGerman.NumberFormat);
            }

            strValue = _xml.GetAttribute("step_vertical");
            if (strValue != null)
            {
                myVStep = Double.Parse(strValue, CMain._item.cultureInfoGerman.NumberFormat);
            }

            strValue = _xml.GetAttribute("step_horizontal");
            if (strValue != null)
            {
                myHStep = Double.Parse(strValue, CMain._item.cultureInfoGerman.NumberFormat);
            }
        }
    }

    /// <summary>
    /// One rectangular hit region of a popup together with what it does on press and on release.
    /// CPopupClickCanvas creates one canvas per instance and forwards mouse events here.
    /// </summary>
    public class CPopupClick
    {
        //-Members
        public int myLeft = 0, myTop = 0, myWidth = 0, myHeight = 0;

        /// <summary>
        /// Icon shown while the region is pressed. It is null when down_ico is absent, and then
        /// nothing is drawn.
        /// </summary>
        public string myDownIcon = null;

        public CPopupSlide mySlide = null;
        public CPopupInput myInput = null;
        /// <summary>
        /// Both action lists stay null until a matching element is read, which is why onDown and
        /// onUp check them for null.
        /// </summary>
        public List<CPopupAction> myActionListUp = null;
        public List<CPopupAction> myActionListDown = null;


        //-XML members
        public bool onDown(CDeviceItem _deviceItem, Point _point, CPopupCanvas _popupCanvas)
        {
            // Order on press: numeric input, then slider, then down actions. Every down action
            // runs even after one returns true, and the result is true if any of them did.
            bool actionRun = false;

            //--input direct function, just run
            if (myInput != null)
            {
                myInput.onClick(_popupCanvas, _deviceItem);
            }

            //--slider function, user must drag slider
            if (mySlide != null)
            {
                // The slider gets this region's own size, so the point passed in must be relative
                // to the region for the mapping to reach the full range.
                mySlide.onDown(_deviceItem, _point, this.myWidth, this.myHeight);
            }

            if (myActionListDown != null)
            {
                foreach (CPopupAction clickAction in myActionListDown)
                {
                    if (clickAction.onClick(_deviceItem))
                    {
                        actionRun = true;
                    }
                }                
            }

            return actionRun;
        }

        public bool onUp(CDeviceItem _deviceItem, DateTime _downTime)
        {
            bool actionRun = false;

            if (myActionListUp != null)
            {
                // Hold duration of the press. For example, a press at 10.0 s released at 10.8 s
                // passes 0.8 s to every up action.
                TimeSpan downTime = DateTime.Now - _downTime;

                foreach (CPopupAction clickAction in myActionListUp)
                {
                    if (clickAction.onClick(_deviceItem, downTime))
                    {
                        actionRun = true;
                    }
                }                
            }

            return actionRun;
        }

        public void onTemplateData(XmlReader _xml)
        {
            // For a missing attribute, TryParse receives null, returns false and writes 0, so
            // absent coordinates become 0.
            int.TryParse(_xml.GetAttribute("left"), out myLeft);
            int.TryParse(_xml.GetAttribute("top"), out myTop);
            int.TryParse(_xml.GetAttribute("width"), out myWidth);
            int.TryParse(_xml.GetAttribute("height"), out myHeight);
            myDownIcon = _xml.GetAttribute("down_ico");

            // A self-closing element has no children and no end tag. Reading on would consume
            // content that belongs to the parent.
            if (!_xml.IsEmptyElement)
            {
                string mainTag = _xml.Name;

                while (_xml.Read())
                {
                    // Stops at the end tag that has the same name as the starting element. Child
                    // elements are handed to their parsers while the reader sits on the child's
                    // start tag.
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == mainTag)
                        break;

                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "action_up":
                                {
                                    // Each action_up element appends another action. Document
                                    // order is the order in which onUp runs them.
                                    if (myActionListUp == null)
                                        myActionListUp = new List<CPopupAction>();

                                    CPopupAction popupAction = new CPopupAction();
                                    popupAction.onTemplateData(_xml);
                                    myActionListUp.Add(popupAction);
                                    break;
                                }

                            case "action_down":
                                {
                                    if (myActionListDown == null)
                                        myActionListDown = new List<CPopupAction>();

                                    CPopupAction popupAction = new CPopupAction();
                                    popupAction.onTemplateData(_xml);
                                    myActionListDown.Add(popupAction);
                                    break;
                                }

                            // A later slide element replaces an earlier one.
                            case "slide":
                                {
                                    this.mySlide = new CPopupSlide();
                                    this.mySlide.onTemplateData(_xml);
                                    break;
                                }

                            case "action_num":
                                {
                                    // A later action_num element replaces an earlier one. The
                                    // CPopupInputNum instance is stored through the CPopupInput
                                    // field.
                                    this.myInput = new CPopupInputNum();
                                    this.myInput.onTemplateData(_xml);
                                    break;
                                }
                        }
                    }
                }
            }
        }
    }

    //-Body content
    public class CPopupItem
    {
        //--XML members
        private int myId = 0;
        /// <summary>
        /// Popup size in pixels. CPopupCanvas uses it to centre the popup and to size the
        /// background icon and templates.
        /// </summary>
        public int myWidth = 0;
        public int myHeight = 0;

        public string myBgIcon = "";
        public List<CPopupClick> listClick;
        /// <summary>
        /// Display templates in document order. CPopupCanvas adds them in this order, so later
        /// entries are drawn above earlier ones.
        /// </summary>
        public List<CTemplateStack> myStack;
        /// <summary>
        /// Used only when constructing text_dyn templates.
        /// </summary>
        private string myEncoding;

        public CPopupItem(string _encoding)
        {
            // Both lists are created here, so they are never null, even for a popup element
            // without children.
            listClick = new List<CPopupClick>();
            myStack = new List<CTemplateStack>();

            myEncoding = _encoding;
        }

        //--Properties
        internal int _id
        {
            get { return myId; }
        }

        public void onTemplateData(XmlReader _xml)
        {
            // A missing id, width or height becomes 0 through TryParse.
            int.TryParse(_xml.GetAttribute("id"), out myId);
            int.TryParse(_xml.GetAttribute("width"), out myWidth);
            int.TryParse(_xml.GetAttribute("height"), out myHeight);
            myBgIcon = _xml.GetAttribute("ico");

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
                            case "click":
                                {
                                    CPopupClick click = new CPopupClick();
                                    click.onTemplateData(_xml);
                                    this.listClick.Add(click);
                                    break;
                                }

                            // Element names not listed in this switch are skipped without error.
                            case "icon_dyn":
                                {
                                    CTemplateIconDyn iconDyn = new CTemplateIconDyn();
                                    iconDyn.onTemplateData(_xml);
                                    this.myStack.Add(iconDyn);
                                    break;
                                }

                            case "text_dyn":
                                {
                                    CTemplateTextDyn textDyn = new CTemplateTextDyn(myEncoding);
                                    textDyn.onTemplateData(_xml);
                                    this.myStack.Add(textDyn);
                                    break;
                                }

                            case "text":
                                {
                                    CTemplateText text = new CTemplateText();
                                    text.onTemplateData(_xml);
                                    this.myStack.Add(text);
                                    break;
                                }

                            case "icon":
                                {
                                    CTemplateIcon icon = new CTemplateIcon();
                                    icon.onTemplateData(_xml);
                                    this.myStack.Add(icon);
                                    break;
                                }
                        }
                    }
                }
            }
        }
    }
}
