/*
 * Shows a text element whose wording, color and visibility follow a device's slot values.
 * onTemplateData reads a fixed text and color and the optional content, color and visible
 * sections. Each section holds value ranges built by three small classes with the same range test.
 * draw creates and shows a CText from the current slot values, update recomputes the same
 * properties on a CText made earlier, and clear removes it. Within each list the first range that
 * contains the value wins, and with no match the fixed text or color is kept.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using hs_client_framework;
using System.Text;
using System.Collections.Generic;

namespace valbefen
{
    /// <summary>
    /// One text case: the text to show when the slot value lies in the range from myFrom to myTo.
    /// </summary>
    class CTemplateTextContent
    {
        public string myValue;
        public double myFrom;
        public double myTo;
        public int myFromType; //0-na, 1-STRICT, 2-INCLUDE
        public int myToType; //0-na, 1-STRICT, 2-INCLUDE

        /// <summary>
        /// Both bounds must pass; a bound of type 0 always passes and any type other than 0, 1 or 2
        /// never does. For example from 10 strict and to 20 inclusive accept 10.5 and 20 but reject
        /// 10 and 20.1.
        /// </summary>
        public Boolean check(double _value)
        {
            Boolean myResult = false;
            if ((myFromType == 0) ||
                ((myFromType == 1) && (_value > myFrom)) ||
                ((myFromType == 2) && (_value >= myFrom)))
            {
                if ((myToType == 0) ||
                    ((myToType == 1) && (_value < myTo)) ||
                    ((myToType == 2) && (_value <= myTo)))
                {
                    myResult = true;
                }
            }
            return myResult;
        }

        public string getText()
        {
            return myValue;
        }

        /// <summary>
        /// A range bound is set only if its attribute is present; then its type is 1 unless a type
        /// attribute overrides it, and an absent bound keeps type 0, so it has no limit.
        /// </summary>
        public void onTemplateData(XmlReader _xml)
        {
            myValue = _xml.GetAttribute("value");

            string myTemp = _xml.GetAttribute("from");
            // Numbers are parsed with the number format of CMain._item.cultureInfoGerman, not the
            // current culture's.
            if (myTemp != null)
            {
                myFrom = double.Parse(myTemp, CMain._item.cultureInfoGerman.NumberFormat);
                myFromType = 1;

                myTemp = _xml.GetAttribute("from_type");
                if (myTemp != null)
                {
                    myFromType = int.Parse(myTemp);
                }
            }

            myTemp = _xml.GetAttribute("to");
            if (myTemp != null)
            {
                myTo = double.Parse(myTemp, CMain._item.cultureInfoGerman.NumberFormat);
                myToType = 1;

                myTemp = _xml.GetAttribute("to_type");
                if (myTemp != null)
                {
                    myToType = int.Parse(myTemp);
                }
            }
        }
    }

    /// <summary>
    /// One color case: the color to use when the slot value lies in the range, with the same bound
    /// rules as the text cases.
    /// </summary>
    class CTemplateTextColor
    {
        /// <summary>
        /// Black until onTemplateData reads the color attribute.
        /// </summary>
        public Color myColor = Color.FromRgb(0, 0, 0);
        public double myFrom;
        public double myTo;
        public int myFromType; //0-na, 1-STRICT, 2-INCLUDE
        public int myToType; //0-na, 1-STRICT, 2-INCLUDE

        public Boolean check(double _value)
        {
            Boolean myResult = false;
            if ((myFromType == 0) ||
                ((myFromType == 1) && (_value > myFrom)) ||
                ((myFromType == 2) && (_value >= myFrom)))
            {
                if ((myToType == 0) ||
                    ((myToType == 1) && (_value < myTo)) ||
                    ((myToType == 2) && (_value <= myTo)))
                {
                    myResult = true;
                }
            }
            return myResult;
        }

        public Color getColor()
        {
            return myColor;
        }

        public void onTemplateData(XmlReader _xml)
        {
            myColor = CMain.String2Color(_xml.GetAttribute("color"));

            string myTemp = _xml.GetAttribute("from");
            if (myTemp != null)
            {
                myFrom = double.Parse(myTemp, CMain._item.cultureInfoGerman.NumberFormat);
                myFromType = 1;

                myTemp = _xml.GetAttribute("from_type");
                if (myTemp != null)
                {
                    myFromType = int.Parse(myTemp);
                }
            }

            myTemp = _xml.GetAttribute("to");
            if (myTemp != null)
            {
                myTo = double.Parse(myTemp, CMain._item.cultureInfoGerman.NumberFormat);
                myToType = 1;

                myTemp = _xml.GetAttribute("to_type");
                if (myTemp != null)
                {
                    myToType = int.Parse(myTemp);
                }
            }
        }
    }

    /// <summary>
    /// A range with no payload, used only to decide whether the text is visible.
    /// </summary>
    class CTemplateTextState
    {
        public double myFrom;
        public double myTo;
        public int myFromType; //0-na, 1-STRICT, 2-INCLUDE
        public int myToType; //0-na, 1-STRICT, 2-INCLUDE

        public Boolean check(double _value)
        {
            Boolean myResult = false;
            if ((myFromType == 0) ||
                ((myFromType == 1) && (_value > myFrom)) ||
                ((myFromType == 2) && (_value >= myFrom)))
            {
                if ((myToType == 0) ||
                    ((myToType == 1) && (_value < myTo)) ||
                    ((myToType == 2) && (_value <= myTo)))
                {
                    myResult = true;
                }
            }
            return myResult;
        }

        /// <summary>
        /// Same bound rules as the text and color cases: a bound is set only if present, with type
        /// 1 unless overridden.
        /// </summary>
        public void onTemplateData(XmlReader _xml)
        {
            string myTemp;

            myTemp = _xml.GetAttribute("from");
            if (myTemp != null)
            {
                myFrom = double.Parse(myTemp, CMain._item.cultureInfoGerman.NumberFormat);
                myFromType = 1;

                myTemp = _xml.GetAttribute("from_type");
                if (myTemp != null)
                {
                    myFromType = int.Parse(myTemp);
                }
            }

            myTemp = _xml.GetAttribute("to");
            if (myTemp != null)
            {
                myTo = double.Parse(myTemp, CMain._item.cultureInfoGerman.NumberFormat);
                myToType = 1;

                myTemp = _xml.GetAttribute("to_type");
                if (myTemp != null)
                {
                    myToType = int.Parse(myTemp);
                }
            }
        }
    }

    /// <summary>
    /// Stack template for a dynamic text; template data is read once and then used for every device
    /// the template is drawn for.
    /// </summary>
    class CTemplateTextDyn : CTemplateStack
    {
        //template-data
        private string myValue;
        /// <summary>
        /// Layout for the CText that draw creates.
        /// </summary>
        private CTextData myTextData;

        /// <summary>
        /// Slot whose value selects a text case, and slot whose text or number gives the shown
        /// value; both are set only by onContentData.
        /// </summary>
        private string myContentSlot;
        private string myValueSlot;
        /// <summary>
        /// Created together with the slots above, so it exists whenever myContentSlot or
        /// myValueSlot is read from the XML.
        /// </summary>
        private List<CTemplateTextContent> myContentList;

        private string myColorSlot;
        private List<CTemplateTextColor> myColorList;
        /// <summary>
        /// Fallback color when no color case matches; white unless the template element has a color
        /// attribute.
        /// </summary>
        private Color myColor = Color.FromRgb(255, 255, 255);

        /// <summary>
        /// Set only by onVisibleData, which also creates the matching state.
        /// </summary>
        private string myVisibleSlot;
        private CTemplateTextState myVisibleState;

        /// <summary>
        /// Name of the encoding used to re-decode slot texts in calcTextValue; null skips the step.
        /// </summary>
        private string myEncoding;

        public CTemplateTextDyn(String _encoding)
        {
            myEncoding = _encoding;
        }

        /// <summary>
        /// Reads the content section: its slots and the text cases in document order. A second
        /// content section replaces the first one's list.
        /// </summary>
        public void onContentData(XmlReader _xml)
        {
            myContentList = new List<CTemplateTextContent>();
            myContentSlot = _xml.GetAttribute("case_slot");
            myValueSlot = _xml.GetAttribute("value_slot");

            if (_xml.IsEmptyElement == false)
            {
                String rootName = _xml.Name;

                while (_xml.Read())
                {
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == rootName))
                    {
                        break;
                    }

                    if (_xml.NodeType == XmlNodeType.Element)
                    { 
                        switch (_xml.Name)
                        {
                            case "case":
                                {
                                    CTemplateTextContent temp = new CTemplateTextContent();
                                    temp.onTemplateData(_xml);
                                    myContentList.Add(temp);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the color section: its slot and the color cases in document order, replacing any
        /// earlier list.
        /// </summary>
        public void onColorData(XmlReader _xml)
        {
            myColorList = new List<CTemplateTextColor>();
            myColorSlot = _xml.GetAttribute("case_slot");

            if (_xml.IsEmptyElement == false)
            {
                String rootName = _xml.Name;

                while (_xml.Read())
                {
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == rootName))
                    {
                        break;
                    }

                    if (_xml.NodeType == XmlNodeType.Element)
                    { 
                        switch (_xml.Name)
                        {
                            case "case":
                                {
                                    CTemplateTextColor temp = new CTemplateTextColor();
                                    temp.onTemplateData(_xml);
                                    myColorList.Add(temp);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the visibility slot and its range from the visible element's own attributes.
        /// </summary>
        public void onVisibleData(XmlReader _xml)
        {
            myVisibleSlot = _xml.GetAttribute("slot");
            myVisibleState = new CTemplateTextState();
            myVisibleState.onTemplateData(_xml);
        }

        /// <summary>
        /// Reads the fixed text, the text layout and the fallback color, then the content, color
        /// and visible child sections. Other child elements are skipped.
        /// </summary>
        public void onTemplateData(XmlReader _xml)
        {
            myValue = _xml.GetAttribute("value");
            myTextData = new CTextData(_xml);

            string myTemp = _xml.GetAttribute("color");
            if (myTemp != null)
            {
                myColor = CMain.String2Color(myTemp);
            }

            // Reading stops at the end tag with this element's name; an empty element has only the
            // fixed text and color.
            if (_xml.IsEmptyElement == false)
            {
                String rootName = _xml.Name;

                while (_xml.Read())
                {
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == rootName))
                    {
                        break;
                    }

                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch(_xml.Name)
                        { 
                            case "content":
                                onContentData(_xml);
                                break;

                            case "color":
                                onColorData(_xml);
                                break;

                            case "visible":
                                onVisibleData(_xml);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Presses and releases do nothing for this template.
        /// </summary>
        override public void onDown(
                    Object _data,
                    int _sector
                    )
        {
        }

        override public void onUp(
                    Object _data
                    )
        {
        }

        /// <summary>
        /// Works out the text to show. It starts from the fixed text, replaces it with the first
        /// text case whose range holds the content slot value, and then applies the value slot.
        /// Errors are logged and the text reached so far is returned.
        /// </summary>
        private string calcTextValue(
                        CDeviceItem _deviceItem,
                        string _contentSlot,
                        string _valueSlot
                        )
        {
            string myTextValue = myValue;

            try
            {
                if (_contentSlot != null)
                {
                    double myContentValue = _deviceItem.getSlotValue(_contentSlot);
                    // Cases are tested in document order, so with overlapping ranges the earlier
                    // one wins.
                    foreach (CTemplateTextContent myContent in myContentList)
                    {
                        if (myContent.check(myContentValue) == true)
                        {
                            myTextValue = myContent.getText();
                            break;
                        }
                    }
                }

                if (_valueSlot != null)
                {
                    string myTemp = _deviceItem.getSlotValueText(_valueSlot);

                    // Takes the bytes of the slot text as the server sent them, which CHomeServer
                    // read as windows-1252, and decodes them in the configured encoding. An unknown
                    // encoding name is logged and the text is used as it is.
                    if ((myEncoding != null) && (myTemp != null))
                    {
                        try
                        {
                            Encoding my850 = Encoding.GetEncoding(myEncoding);
                            Encoding my1252 = Encoding.GetEncoding("windows-1252");

                            byte[] my850Bytes = my1252.GetBytes(myTemp);
                            myTemp = my850.GetString(my850Bytes);
                        }
                        catch (Exception ex)
                        {
                            CLog.logError(ex.ToString());
                        }
                    }

                    // A slot that has text shows that text and drops any chosen case. Otherwise
                    // its number is formatted into the current text.
                    if (myTemp != null)
                    {
                        myTextValue = myTemp;
                    }
                    else
                    {
                        double myValueValue = _deviceItem.getSlotValue(_valueSlot);
                        // The current text acts as the format string; "Temp {0}" with 21.5 gives
                        // "Temp 21.5" in the current culture's number format.
                        myTextValue = string.Format(myTextValue, myValueValue);
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }

            return myTextValue;
        }

        /// <summary>
        /// Returns the color of the first color case whose range holds the value, or the fallback
        /// color.
        /// </summary>
        private Color calcTextColor(
                        double _value
                        )
        {
            // The fallback is read before the loop, because inside it the name myColor refers to
            // the loop variable.
            Color myResult = myColor;
            foreach (CTemplateTextColor myColor in myColorList)
            {
                if (myColor.check(_value) == true)
                {
                    myResult = myColor.getColor();
                    break;
                }
            }

            return myResult;
        }


        /// <summary>
        /// Recomputes text, color and visibility on a CText made by draw, passed in as _data.
        /// Without content or value slots the text is left as it is.
        /// </summary>
        override public void update(
                    Canvas _canvas,
                    CDeviceItem _deviceItem,
                    Object _data
                    )
        {
            CText myDataText = null;
            try
            {
                // A _data that is not a CText makes the cast fail, and the error is logged.
                myDataText = (CText)_data;

                if ((myContentSlot != null) || (myValueSlot != null))
                { 
                    myDataText._text = calcTextValue(_deviceItem, myContentSlot, myValueSlot);
                }

                if (myColorSlot != null)
                {
                    myDataText._fontColor = calcTextColor(_deviceItem.getSlotValue(myColorSlot));
                }

                if (myVisibleSlot != null)
                {
                    myDataText._visible = myVisibleState.check(_deviceItem.getSlotValue(myVisibleSlot));
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Clears the CText passed in as _data; null does nothing.
        /// </summary>
        override public void clear(
                    Object _data
                    )
        {
            try
            {
                if (_data != null)
                {
                    CText myDataText = (CText)_data;
                    myDataText.clear();
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Creates the CText for one device, sets its text, color and visibility from the slots,
        /// and shows it on the canvas.
        /// </summary>
        override public Object draw(
                    Canvas _canvas,
                    CDeviceItem _deviceItem
                    )
        {
            CText myDataText = null;
            try
            {
                myDataText = new CText(myTextData);

                // Without content or value slots the text is the fixed value.
                if ((myContentSlot != null) || (myValueSlot != null))
                { 
                    myDataText._text = calcTextValue(_deviceItem, myContentSlot, myValueSlot);
                }
                else
                {
                    myDataText._text = myValue;
                }

                if (myColorSlot != null)
                {
                    myDataText._fontColor = calcTextColor(_deviceItem.getSlotValue(myColorSlot));
                }

                if (myVisibleSlot != null)
                {
                    myDataText._visible = myVisibleState.check(_deviceItem.getSlotValue(myVisibleSlot));
                }

                // The text is shown only after all properties are set.
                myDataText.run(_canvas);
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
            // If an error happens after the CText is made, it is returned as far as it got; if the
            // constructor fails, null is returned.
            return myDataText;
        }


    }
}
