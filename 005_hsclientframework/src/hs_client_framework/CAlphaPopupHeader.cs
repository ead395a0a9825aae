/*
 * Parses and displays a popup header made of a title text and a hint text. CAlphaPopupHeaderData
 * reads the title and hint child elements of the current XML element. CAlphaPopupHeader keeps that
 * data, creates both texts on a parent canvas in run, lets callers change their strings, and
 * removes them in clear.
 */
using System.Windows;
using System.Windows.Controls;

using System.Xml;

namespace hs_client_framework
{
    public class CAlphaPopupHeaderData
    {
        internal CTextData myTitleData;
        internal CTextData myHintData;

        public CAlphaPopupHeaderData(XmlReader _xml)
        {
            loadXmlData(_xml);
        }

        private void loadXmlData(XmlReader _xml)
        {
            // A self-closing element leaves both text data fields null.
            if (!_xml.IsEmptyElement)
            {
                // Reads until the end tag matching the start element's name; a repeated title or
                // hint replaces the earlier one.
                string endTag = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == endTag)
                        break;

                    if (_xml.NodeType == XmlNodeType.Element)
                        switch (_xml.Name)
                        {
                            case "title":
                                myTitleData = new CTextData(_xml);
                                break;
                            case "hint":
                                myHintData = new CTextData(_xml);
                                break;
                        }
                }
            }
        }
    }

    public class CAlphaPopupHeader
    {
        private CAlphaPopupHeaderData headerData;
        private CText myTitle;
        private CText myHint;
        private Canvas parentCanvas;

        public CAlphaPopupHeader(CAlphaPopupHeaderData _data)
        {
            headerData = _data;
        }

        /// <summary>
        /// Setting text before run or after clear is ignored, because the text objects do not exist
        /// then.
        /// </summary>
        public string _title
        {
            set
            {
                if (myTitle != null)
                    myTitle._text = value;
            }
        }

        public string _hint
        {
            set
            {
                if (myHint != null)
                    myHint._text = value;
            }
        }

        public void run(Canvas _parent)
        {
            parentCanvas = _parent;
            myTitle = CText.create(headerData.myTitleData, parentCanvas);
            myHint = CText.create(headerData.myHintData, parentCanvas);
        }

        /// <summary>
        /// Does nothing unless run has set the parent canvas. Each text is released once and then
        /// nulled, so repeated calls do nothing more.
        /// </summary>
        public void clear()
        {
            if (parentCanvas != null)
            {
                if (myTitle != null)
                {
                    myTitle.clear();
                    myTitle = null;
                }

                if (myHint != null)
                {
                    myHint.clear();
                    myHint = null;
                }
            }
        }
    }
}
