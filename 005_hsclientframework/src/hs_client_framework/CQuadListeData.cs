/*
 * Parses the design XML for a list view into plain data objects. CQuadListeData walks its element,
 * handing each header element to a CQuadListeHeader and each button element to CButtonData. A
 * header in turn passes on its row, scroll and horizontal line elements, and a row parses its two
 * text columns and its status icon. All parsers read from the same XmlReader, and those with
 * children advance it to their own end tag, so the calling loop continues after the consumed
 * subtree. Elements that are absent leave their fields null.
 */
using System;
using System.Windows.Media;
using System.Xml;
namespace hs_client_framework
{
    /// <summary>
    /// Geometry of the horizontal separator lines, read from attributes only; the reader is not
    /// advanced.
    /// </summary>
    class CListeLineData
    {
        internal int myLeft;
        internal int myTop;
        internal int myWidth;
        internal int myHeight;
        internal int myOffset;
        internal int myCount;
        internal string myIcoBgName = "";
        /// <summary>
        /// Each numeric attribute is required: a missing one gives null, and int.Parse throws on
        /// null just as it does on non-integer text. If ico_bg is missing it becomes null,
        /// replacing the empty default.
        /// </summary>
        internal void onDesignData(XmlReader _xml)
        {
            myTop = int.Parse(_xml.GetAttribute("top"));
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myOffset = int.Parse(_xml.GetAttribute("offset"));
            myCount = int.Parse(_xml.GetAttribute("count"));
            myIcoBgName = _xml.GetAttribute("ico_bg");
        }
    }
    public class CListeDataItem
    {
        public string myText1;
        public string myText2;
        public string myIcon;
    }
    /// <summary>
    /// Style of one text column in a list row: colours for the active and inactive states, a short
    /// width and a normal width, and text data built from the same element.
    /// </summary>
    class CListeRowDataText
    {
        internal CTextData txtData;
        internal int txtWidthShort;
        internal int txtWidthLong;
        /// <summary>
        /// Both colours default to white when the element omits them.
        /// </summary>
        internal Color txtColorActive = Color.FromRgb(255, 255, 255);
        internal Color txtColorInactive = Color.FromRgb(255, 255, 255);
        /// <summary>
        /// These attributes are optional, and absent widths stay 0. Convert.ToInt32 still throws on
        /// text that is not an integer.
        /// </summary>
        internal void onDesignData(XmlReader _xml)
        {
            string value = _xml.GetAttribute("color");
            if (value != null)
            {
                txtColorActive = CTools.String2Color(value);
            }

            value = _xml.GetAttribute("color_inactive");
            if (value != null)
            {
                txtColorInactive = CTools.String2Color(value);
            }

            value = _xml.GetAttribute("width_short");
            if (value != null)
            {
                txtWidthShort = Convert.ToInt32(value);
            }

            value = _xml.GetAttribute("width");
            if (value != null)
            {
                txtWidthLong = Convert.ToInt32(value);
            }

            // Built last, after the attributes, from the reader while it is still positioned on
            // the same element.
            txtData = new CTextData(_xml);
        }
        /// <summary>
        /// Each call builds a new CText from the shared txtData. With _short true, its width is
        /// replaced by width_short, which is 0 if that attribute was absent; otherwise the width is
        /// left as the new CText set it.
        /// </summary>
        internal CText createText(bool _short)
        {
            CText txt = new CText(txtData);
            if (_short)
            {
                txt._width = txtWidthShort;
            }
            return txt;
        }
    }
    /// <summary>
    /// Layout of the repeated list rows, plus the styles for their text columns and status icon.
    /// </summary>
    class CListeRowData
    {
        internal int myLeft;
        internal int myTop;
        internal int myWidth;
        internal int myHeight;
        internal int myOffset;
        internal int myCount;
        internal string myIconDownName = "";
        internal CListeRowDataText myText1Data;
        internal CListeRowDataText myText2Data;
        internal CIconVectorData myIconStatusData;
        /// <summary>
        /// Position, size, offset and count are required, as in CListeLineData. Child parsing stops
        /// at an end tag named row, so this must be called on a row element. An empty row element
        /// returns with the text and icon data left null.
        /// </summary>
        internal void onDesignData(XmlReader _xml)
        {
            myTop = int.Parse(_xml.GetAttribute("top"));
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myOffset = int.Parse(_xml.GetAttribute("offset"));
            myCount = int.Parse(_xml.GetAttribute("count"));
            myIconDownName = _xml.GetAttribute("ico_down");

            if (_xml.IsEmptyElement == false)
            {
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == "row")
                    {
                        return;
                    }
                    else if (_xml.NodeType == XmlNodeType.Element)
                    {
                        // Elements with other names are skipped, and the loop still walks into
                        // their content.
                        switch (_xml.Name)
                        {
                            case "txt_1":
                                myText1Data = new CListeRowDataText();
                                myText1Data.onDesignData(_xml);
                                break;
                            case "txt_2":
                                myText2Data = new CListeRowDataText();
                                myText2Data.onDesignData(_xml);
                                break;
                            case "ico_status":
                                myIconStatusData = new CIconVectorData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// One list header variant: its row layout, scroll bar and separator line.
    /// </summary>
    class CQuadListeHeader
    {
        internal CListeRowData rowData;
        internal CListeLineData lineData;
        internal CPanelScrollData dataScrollBar;
        internal void onDesignData(XmlReader _xml)
        {
            // The element's own name is remembered so the same parser can end on any of the four
            // header tags. The nested row parser consumes input through its own end tag, so this
            // loop resumes after it.
            string thisXml = _xml.Name;
            if (_xml.IsEmptyElement == false)
            {
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == thisXml)
                    {
                        return;
                    }
                    else if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "row":
                                rowData = new CListeRowData();
                                rowData.onDesignData(_xml);
                                break;
                            case "scroll":
                                dataScrollBar = new CPanelScrollData(_xml);
                                break;
                            case "line_hor":
                                lineData = new CListeLineData();
                                lineData.onDesignData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Complete list design: four header variants and the navigation buttons. If an element is
    /// repeated, the later one replaces the earlier.
    /// </summary>
    class CQuadListeData
    {
        internal CQuadListeHeader dataHeaderFullSingle;
        internal CQuadListeHeader dataHeaderFullDouble;
        internal CQuadListeHeader dataHeaderSubSingle;
        internal CQuadListeHeader dataHeaderSubDouble;

        internal CButtonData dataBtnBack;
        internal CButtonData dataBtnPrevPage;
        internal CButtonData dataBtnNextPage;
        internal CButtonData dataBtnPrevLine;
        internal CButtonData dataBtnNextLine;
        internal CButtonData dataBtnTreeTop;
        internal CButtonData dataBtnTreeBack;
        internal void onDesignData(XmlReader _xml)
        {
            // An empty element leaves every field null; otherwise children are read until this
            // element's end tag.
            if (_xml.IsEmptyElement == false)
            {
                string thisXml = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == thisXml)
                    {
                        return;
                    }
                    else if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "header_full_single":
                                dataHeaderFullSingle = new CQuadListeHeader();
                                dataHeaderFullSingle.onDesignData(_xml);
                                break;
                            case "header_full_double":
                                dataHeaderFullDouble = new CQuadListeHeader();
                                dataHeaderFullDouble.onDesignData(_xml);
                                break;
                            case "header_sub_single":
                                dataHeaderSubSingle = new CQuadListeHeader();
                                dataHeaderSubSingle.onDesignData(_xml);
                                break;
                            case "header_sub_double":
                                dataHeaderSubDouble = new CQuadListeHeader();
                                dataHeaderSubDouble.onDesignData(_xml);
                                break;
                            case "btn_back":
                                dataBtnBack = new CButtonData(_xml);
                                break;
                            case "btn_prev_page":
                                dataBtnPrevPage = new CButtonData(_xml);
                                break;
                            case "btn_next_page":
                                dataBtnNextPage = new CButtonData(_xml);
                                break;
                            case "btn_prev_line":
                                dataBtnPrevLine = new CButtonData(_xml);
                                break;
                            case "btn_next_line":
                                dataBtnNextLine = new CButtonData(_xml);
                                break;
                            case "btn_tree_top":
                                dataBtnTreeTop = new CButtonData(_xml);
                                break;
                            case "btn_tree_back":
                                dataBtnTreeBack = new CButtonData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }
}
