/*
 * Holds the layout for a block of list rows, read from one design XML element: position, size,
 * offset and count as integers, an icon name for the down state, and the text settings and colors
 * of an optional txt child. onDesignData fills the public fields in place; it must be called with
 * the reader on that element, and it reads on to the element's end tag.
 */
using System;
using System.Xml;
using System.Windows.Media;
using hs_client_framework;

namespace valbefen
{
    public class CListRowData
    {
        #region Xml Vars

        public int myLeft;
        public int myTop;
        public int myWidth;
        public int myHeight;
        public int myOffset;
        public int myCount;

        public String myIconDownName = "";

        public CTextData txtData;

        public Color txtColorActive = Color.FromRgb(255, 255, 255);
        public Color txtColorInactive = Color.FromRgb(255, 255, 255);
        #endregion

        /// <summary>
        /// Each of the six numeric attributes must be present and a valid integer, or int.Parse
        /// throws; nothing in this method catches it, and the fields set before the failure keep
        /// their new values.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            myTop = int.Parse(_xml.GetAttribute("top"));
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myOffset = int.Parse(_xml.GetAttribute("offset"));
            myCount = int.Parse(_xml.GetAttribute("count"));

            // A missing ico_down attribute replaces the empty default with null.
            myIconDownName = _xml.GetAttribute("ico_down");

            if (!_xml.IsEmptyElement)
            {
                String nodeName = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == nodeName)
                    {
                        break;
                    }
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            // Both colors start white and change only when their attribute is
                            // present; a second txt element overwrites what the first one set.
                            case "txt":
                                String scolor = _xml.GetAttribute("color");
                                if (scolor != null)
                                {
                                    txtColorActive = CTools.String2Color(scolor);
                                }
                                scolor = _xml.GetAttribute("color_inactive");
                                if (scolor != null)
                                {
                                    txtColorInactive = CTools.String2Color(scolor);
                                }
                                txtData = new CTextData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }
}
