/*
 * Shows a text line fed by one tag and a button that toggles that tag, plus six extra buttons, on
 * a canvas supplied by the host. Design data XML supplies the layout data for each control, and
 * project data XML supplies the tag id. run stores the canvas and registers onTagChanged for the
 * tag; show then builds the controls on that canvas, and clear removes them. Tag updates record
 * the numeric value, which onCmdClick inverts when writing it back, and refresh the text. So both
 * data handlers should run before run, and run before show.
 */
using System;
using System.Windows.Controls;
using System.Xml;
using hs_client_framework;

namespace hs_client_quad_service
{
    public class CQuadService : IQuadContent
    {
        private int myId;
        private string myTitel = "";

        /// <summary>
        /// Tag id from the id attribute of the project data "myko" element; 0 (the default, or a
        /// failed parse) means run registers no tag.
        /// </summary>
        private int myKOid;
        /// <summary>
        /// Last tag value truncated to int, e.g. 1.7 becomes 1; onCmdClick writes 1 when this is 0
        /// and 0 for any other value, so 2 also yields 0.
        /// </summary>
        private int myKOValue;
        private CText myValue;
        private CTextData myValueData;

        private CButton myBtn;
        private CButtonData myBtnData;

        /// <summary>
        /// Set by run and read by show, which passes it to every create call.
        /// </summary>
        private Canvas myDisplay;

        private CButtonData myX1KeyData;
        private CButtonData myX2KeyData;
        private CButtonData myX3KeyData;
        private CButtonData myX4KeyData;
        private CButtonData myX5KeyData;
        private CButtonData myX6KeyData;
        private CButton myX1Key;
        private CButton myX2Key;
        private CButton myX3Key;
        private CButton myX4Key;
        private CButton myX5Key;
        private CButton myX6Key;

        public CQuadService()
        {
        }

        public int _id
        {
            get { return myId; }
            set { myId = value; }
        }

        public string _title
        {
            get { return myTitel; }
            set { myTitel = value; }
        }

        /// <summary>
        /// Only the message "1-100" is handled; its value replaces the whole text without the
        /// "EIS14: " prefix, and is dropped while the text control does not exist.
        /// </summary>
        public void onBroadcast(string _msg, string _value)
        {
            if (_msg == "1-100" && myValue != null)
            {
                myValue._text = _value;
            }
        }

        public void onAbortAction()
        {
        }

        public void onHaltPlugin()
        {
        }

        public void onSetConfigState(bool _state)
        { }

        public void onDesignData(byte[] _data)
        {
            // An empty root element leaves every layout data field as it was.
            XmlReader lXmlReader = XmlReader.Create(new System.IO.MemoryStream(_data));
            lXmlReader.MoveToContent();
            if (lXmlReader.IsEmptyElement)
                return;

            String lParent = lXmlReader.Name;

            // Reads forward until the end tag named like the root; each known element name builds
            // its data object from the reader at that element, a repeated name overwrites the
            // earlier one and unknown names are skipped.
            while (lXmlReader.Read())
            {
                if (lXmlReader.NodeType == XmlNodeType.EndElement
                && lXmlReader.Name == lParent)
                    break;

                if (lXmlReader.NodeType != XmlNodeType.Element)
                    continue;

                switch (lXmlReader.Name)
                {
                    case "btn":
                        myBtnData = new CButtonData(lXmlReader);
                        break;
                    case "value":
                        myValueData = new CTextData(lXmlReader);
                        break;
                    case "btn_x1":
                        myX1KeyData = new CButtonData(lXmlReader);
                        break;
                    case "btn_x2":
                        myX2KeyData = new CButtonData(lXmlReader);
                        break;
                    case "btn_x3":
                        myX3KeyData = new CButtonData(lXmlReader);
                        break;
                    case "btn_x4":
                        myX4KeyData = new CButtonData(lXmlReader);
                        break;
                    case "btn_x5":
                        myX5KeyData = new CButtonData(lXmlReader);
                        break;
                    case "btn_x6":
                        myX6KeyData = new CButtonData(lXmlReader);
                        break;
                }
            }
        }

        public void onProjectData(byte[] _data)
        {
            XmlReader lXmlReader = XmlReader.Create(new System.IO.MemoryStream(_data));
            lXmlReader.MoveToContent();
            if (lXmlReader.IsEmptyElement)
                return;

            String lParent = lXmlReader.Name;

            while (lXmlReader.Read())
            {
                if (lXmlReader.NodeType == XmlNodeType.EndElement
                && lXmlReader.Name == lParent)
                    break;

                if (lXmlReader.NodeType != XmlNodeType.Element)
                    continue;

                switch (lXmlReader.Name)
                {
                    case "myko":
                        // TryParse sets myKOid to 0 when the attribute is missing or not an
                        // integer, e.g. id="abc", so run then skips registration.
                        int.TryParse(lXmlReader.GetAttribute("id"), out myKOid);
                        break;
                }
            }
        }

        public void onUserDefData(byte[] _data)
        {
        }

        /// <summary>
        /// Sets the same fields as the _id and _title properties.
        /// </summary>
        public void init(int _id, string _titel)
        {
            myId = _id;
            myTitel = _titel;
        }

        public void run(Canvas _display)
        {
            try
            {
                myDisplay = _display;

                // Registration happens only for positive ids, so negative ids are ignored too.
                if (myKOid > 0)
                {
                    // own tag on station
                    CQuadEnvironment._item.registerTag(myKOid, onTagChanged);
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        public void show(int _pos)
        {
            try
            {
                // text control
                myValue = CText.create(myValueData, myDisplay);
                myBtn = CButton.create(myBtnData, myDisplay, onCmdClick);
                // Prefix shown until the first tag update replaces it with prefix plus tag text.
                myValue._text = "EIS14: ";
                // The six extra keys are created only if not already present, so a repeated show
                // keeps the existing ones.
                if (myX1Key == null) myX1Key = CButton.create(myX1KeyData, myDisplay, onX1KeyClick);
                if (myX2Key == null) myX2Key = CButton.create(myX2KeyData, myDisplay, onX2KeyClick);
                if (myX3Key == null) myX3Key = CButton.create(myX3KeyData, myDisplay, onX3KeyClick);
                if (myX4Key == null) myX4Key = CButton.create(myX4KeyData, myDisplay, onX4KeyClick);
                if (myX5Key == null) myX5Key = CButton.create(myX5KeyData, myDisplay, onX5KeyClick);
                if (myX6Key == null) myX6Key = CButton.create(myX6KeyData, myDisplay, onX6KeyClick);
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
                // Removes any controls created before the failure.
                clear();
            }
        }

        private void onCmdClick()
        {
            try
            {
                // Writes the inverse of the last received value; the new value comes back through
                // onTagChanged, which updates myKOValue.
                CQuadEnvironment._item.writeTagNum(myKOid, myKOValue == 0 ? 1 : 0);
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }


        /// <summary>
        /// Each control is cleared and its field nulled, so show can recreate it and onTagChanged
        /// and onBroadcast skip text updates until then.
        /// </summary>
        public void clear()
        {
            try
            {
                if (myBtn != null)
                {
                    myBtn.clear();
                    myBtn = null;
                }

                if (myValue != null)
                {
                    myValue.clear();
                    myValue = null;
                }

                if (myX1Key != null)
                {
                    myX1Key.clear();
                    myX1Key = null;
                }
                if (myX2Key != null)
                {
                    myX2Key.clear();
                    myX2Key = null;
                }
                if (myX3Key != null)
                {
                    myX3Key.clear();
                    myX3Key = null;
                }
                if (myX4Key != null)
                {
                    myX4Key.clear();
                    myX4Key = null;
                }
                if (myX5Key != null)
                {
                    myX5Key.clear();
                    myX5Key = null;
                }
                if (myX6Key != null)
                {
                    myX6Key.clear();
                    myX6Key = null;
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// Called by the environment for the tag registered in run; updates for any other id are
        /// ignored.
        /// </summary>
        public void onTagChanged(int _tagId, double _numValue, string _textValue)
        {            
            if (_tagId == myKOid)
            {
                try
                {
                    myKOValue = (int)_numValue;
                    // myValue is null before show and after clear, so text changes in that time
                    // are not shown.
                    if (myValue != null) myValue._text = "EIS14: " + _textValue;
                }
                catch
                {
                    myValue._text = "exception on onTagChanged";
                }
            }
        }

        public void onX1KeyClick()
        {
            // The only extra key with an action: it broadcasts "RECONNECT" under message "0-9";
            // the other five handlers are empty.
            CQuadEnvironment._item.sendBroadcast("0-9", "RECONNECT");
        }

        public void onX2KeyClick()
        {
        }
        public void onX3KeyClick()
        {
        }
        public void onX4KeyClick()
        {
        }
        public void onX5KeyClick()
        {
        }
        public void onX6KeyClick()
        {
        }
    }
}
