/*
 * Draws one vector icon for a device and keeps it in step with the device's slot values.
 * onTemplateData reads the fixed icon name, position, size and state from an icon_dyn element. It
 * also reads optional slot mappings for position, size and clip edges, plus a content block of
 * value ranges that choose another icon. draw builds a CIconVector from these and returns it, and
 * the caller passes that object back to update, onDown, onUp and clear. The state value decides
 * whether the icon stays hidden until a press and is shown only for a matching sector.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows; //fuer Point
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;  //fuer ImageSource
using System.Windows.Media.Animation;
using System.Diagnostics; //zu Debugzwecken


using hs_client_framework;


namespace valbefen
{
    class CTemplateIconDyn : CTemplateStack
    {
        private string myIconName;
        /// <summary>
        /// Base position: a left or top slot adds its result to these, while width and height slots
        /// replace myWidth and myHeight.
        /// </summary>
        private int myLeft;
        private int myTop;
        private int myWidth;
        private int myHeight;

        /// <summary>
        /// Name of the device slot whose value picks the icon through myContentList; null means the
        /// icon name never changes.
        /// </summary>
        private string myContentSlot;
        /// <summary>
        /// Checked in file order by calcIconName; the first matching range wins.
        /// </summary>
        private List<CTemplateIconContent> myContentList;

        private CTemplateSlot myLeftSlot = null;
        private CTemplateSlot myTopSlot = null;
        private CTemplateSlot myWidthSlot = null;
        private CTemplateSlot myHeightSlot = null;

        /// <summary>
        /// Clip edges are set on the icon only when a slot is given; otherwise the icon keeps its
        /// own clip values.
        /// </summary>
        private CTemplateSlot myClipLeftSlot;
        private CTemplateSlot myClipRightSlot;
        private CTemplateSlot myClipTopSlot;
        private CTemplateSlot myClipBottomSlot;

        /// <summary>
        /// Compared directly with the sector in onDown; any value above zero hides the icon when it
        /// is drawn and again on release.
        /// </summary>
        int myState; //0 = standard, 1 = always down, 2 = only on down


        public CTemplateIconDyn()
        {
            myContentList = new List<CTemplateIconContent>();
        }



        /// <summary>
        /// Reads case children until the closing content tag, then returns with the reader on that
        /// tag so onTemplateData continues after the block.
        /// </summary>
        public void onContentData(XmlReader _xml)
        {
            this.myContentSlot = _xml.GetAttribute("case_slot");


            if (!_xml.IsEmptyElement)
            {
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement)
                    {
                        if (_xml.Name == "content")
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "case":
                                    {
                                        CTemplateIconContent temp = new CTemplateIconContent();
                                        temp.onDesignData(_xml);
                                        myContentList.Add(temp);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Missing attributes keep their defaults of zero or null, and int.Parse throws on a
        /// non-numeric value.
        /// </summary>
        public void onTemplateData(XmlReader _xml)
        {
            this.myIconName = _xml.GetAttribute("ico");

            string s;
            s = _xml.GetAttribute("left");
            if (s != null)
            {
                this.myLeft = int.Parse(s);
            }

            s = _xml.GetAttribute("top");
            if (s != null)
            {
                this.myTop = int.Parse(s);
            }

            s = _xml.GetAttribute("width");
            if (s != null)
            {
                this.myWidth = int.Parse(s);
            }

            s = _xml.GetAttribute("height");
            if (s != null)
            {
                this.myHeight = int.Parse(s);
            }

            s = _xml.GetAttribute("state");
            if (s != null)
            {
                this.myState = int.Parse(s);
            }





            if (!_xml.IsEmptyElement)
            {
                // Children are handled until the icon_dyn end tag; a slot element replaces any
                // earlier slot of the same name.
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement)
                    {
                        if (_xml.Name == "icon_dyn")
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "content":
                                    this.onContentData(_xml);
                                    break;

                                case "left":
                                    this.myLeftSlot = new CTemplateSlot(_xml);
                                    break;

                                case "top":
                                    this.myTopSlot = new CTemplateSlot(_xml);
                                    break;

                                case "width":
                                    this.myWidthSlot = new CTemplateSlot(_xml);
                                    break;

                                case "height":
                                    this.myHeightSlot = new CTemplateSlot(_xml);
                                    break;

                                case "clip_left":
                                    this.myClipLeftSlot = new CTemplateSlot(_xml);
                                    break;

                                case "clip_right":
                                    this.myClipRightSlot = new CTemplateSlot(_xml);
                                    break;

                                case "clip_top":
                                    this.myClipTopSlot = new CTemplateSlot(_xml);
                                    break;

                                case "clip_bottom":
                                    this.myClipBottomSlot = new CTemplateSlot(_xml);
                                    break;
                            }
                        }
                    }
                }
            }

        }




        /// <summary>
        /// Example: state 2 with sector 2 shows the icon, state 2 with sector 3 hides it, and state
        /// 1 shows it for any sector. State 0 leaves visibility alone unless the sector is also 0,
        /// in which case it shows the icon. A _data that is not a CIconVector throws
        /// InvalidCastException.
        /// </summary>
        public override void onDown(object _data, int _sector)
        {
            if (_data == null)
            {
                return;
            }
            if (this.myState == 1 || this.myState == _sector)
            {
                ((CIconVector)_data).Visibility = Visibility.Visible;
            }
            else
            {
                if (this.myState > 0)
                {
                    ((CIconVector)_data).Visibility = Visibility.Collapsed;
                }
            }
        }



        /// <summary>
        /// Hides the icon again after a press for any state above zero, so such icons are visible
        /// only between onDown and onUp.
        /// </summary>
        public override void onUp(object _data)
        {
            if (this.myState > 0 && _data != null)
            {
                ((CIconVector)_data).Visibility = Visibility.Collapsed;
            }
        }




        /// <summary>
        /// Falls back to the fixed icon name when no range matches or the list is empty.
        /// </summary>
        private string calcIconName(double _value)
        {
            string ret = myIconName;
            foreach (CTemplateIconContent item in myContentList)
            {
                if (item.check(_value))
                {
                    ret = item.myIconName;
                    break;
                }
            }
            return ret;
        }




        /// <summary>
        /// Applies only the values that have a slot; the fixed icon, left, top, width and height
        /// are not reapplied, so they keep what draw set. Any exception, including a wrong _data
        /// type, is logged and the remaining properties are skipped.
        /// </summary>
        public override void update(Canvas _canvas, CDeviceItem _deviceItem, object _data)
        {

            CIconVector icon = null;
            try
            {
                icon = ((CIconVector)_data);
                if (this.myContentSlot != null)
                {
                    icon._icon = this.calcIconName(_deviceItem.getSlotValue(this.myContentSlot));
                }
                if (this.myLeftSlot != null)
                {
                    icon._left = this.myLeft + this.myLeftSlot.doCalc(_deviceItem);
                }
                if (this.myTopSlot != null)
                {
                    icon._top = this.myTop + this.myTopSlot.doCalc(_deviceItem);
                }
                if (this.myWidthSlot != null)
                {
                    icon._width = this.myWidthSlot.doCalc(_deviceItem);
                }
                if (this.myHeightSlot != null)
                {
                    icon._height = this.myHeightSlot.doCalc(_deviceItem);
                }


                if (this.myClipLeftSlot != null)
                {
                    icon._clipLeft = this.myClipLeftSlot.doCalc(_deviceItem);
                }
                if (this.myClipRightSlot != null)
                {
                    icon._clipRight = this.myClipRightSlot.doCalc(_deviceItem);
                }
                if (this.myClipTopSlot != null)
                {
                    icon._clipTop = this.myClipTopSlot.doCalc(_deviceItem);
                }
                if (this.myClipBottomSlot != null)
                {
                    icon._clipBottom = this.myClipBottomSlot.doCalc(_deviceItem);
                }
                      
            }
            catch (Exception se)
            {
                CLog.logError(se.ToString());
            }
        }



        /// <summary>
        /// Clears the icon that draw produced; null is ignored.
        /// </summary>
        public override void clear(object _data)
        {
            try
            {
                if (_data != null)
                {
                    CIconVector icon = (CIconVector)_data;
                    icon.clear();
                }
            }
            catch (Exception se)
            {
                CLog.logError(se.ToString());
            }
        }




        /// <summary>
        /// Works out the icon, position and size before constructing the icon because CIconVector
        /// takes them in its constructor; the clip edges are set afterwards on the instance.
        /// </summary>
        public override object draw(Canvas _canvas, CDeviceItem _deviceItem)
        {

            CIconVector icon = null;

            string iconName = myIconName;
            try
            {
                if (this.myContentSlot != null)
                {
                    iconName = this.calcIconName(_deviceItem.getSlotValue(this.myContentSlot));
                }

                int left = myLeft;
                if (this.myLeftSlot != null)
                {
                    left = this.myLeft + this.myLeftSlot.doCalc(_deviceItem);
                }
                int top = myTop;
                if (this.myTopSlot != null)
                {
                    top = this.myTop + this.myTopSlot.doCalc(_deviceItem);
                }
                int width = myWidth;
                if (this.myWidthSlot != null)
                {
                    width = this.myWidthSlot.doCalc(_deviceItem);
                }
                int height = myHeight;
                if (this.myHeightSlot != null)
                {
                    height = this.myHeightSlot.doCalc(_deviceItem);
                }

                icon = new CIconVector(iconName, left, top, width, height);

                if (this.myClipLeftSlot != null)
                {
                    icon._clipLeft = this.myClipLeftSlot.doCalc(_deviceItem);
                }
                if (this.myClipRightSlot != null)
                {
                    icon._clipRight = this.myClipRightSlot.doCalc(_deviceItem);
                }
                if (this.myClipTopSlot != null)
                {
                    icon._clipTop = this.myClipTopSlot.doCalc(_deviceItem);
                }
                if (this.myClipBottomSlot != null)
                {
                    icon._clipBottom = this.myClipBottomSlot.doCalc(_deviceItem);
                }


                // The icon is placed on the canvas first and hidden afterwards when myState is
                // above zero, so pressed-only icons start hidden. An exception before construction
                // makes the method return null; an exception after it returns the partly set-up
                // icon.
                icon.run(_canvas);
                if (this.myState > 0)
                {
                    icon.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception se)
            {
                CLog.logError(se.ToString());
            }
            return icon;
        }
    }
}
