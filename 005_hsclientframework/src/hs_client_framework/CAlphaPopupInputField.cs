/*
 * Implements the text input fields of an alpha popup and the list that moves keyboard focus
 * between them. CAlphaPopupFieldData holds the parsed label, field area and password flag.
 * CAlphaPopupField renders its value into a click area, masking it for passwords and appending an
 * underscore as a cursor while focused, and edits that value from keyboard characters and
 * commands. Commands a field does not handle go to its IAlphaFieldContainer with the field's
 * index. CAlphaInputList maps up, down and enter to a focus change through CTastatur._item._focus,
 * wrapping at both ends. Every redisplay also calls the container's change callback.
 */
using System.Collections.Generic;

using System.Xml;
using System.Windows;
using System.Windows.Controls;


namespace hs_client_framework
{
        public class CAlphaPopupFieldData
        {
            internal CTextData myTextData;
            internal CPopupClickAreaData myFieldData;
            /// <summary>
            /// Raw attribute text; the field treats only the exact string "1" as a password flag.
            /// </summary>
            internal string isPassword;

            public CAlphaPopupFieldData(XmlReader _xml)
            {
                loadXmlData(_xml);
            }

            private void loadXmlData(XmlReader _xml)
            {
                isPassword = _xml.GetAttribute("is_password");

                if (!_xml.IsEmptyElement)
                {
                    string endTag = _xml.Name;
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == endTag)
                            break;

                        if (_xml.NodeType == XmlNodeType.Element)
                            switch (_xml.Name)
                            {
                                case "text":
                                    myTextData = new CTextData(_xml);
                                    break;
                                case "field":
                                    myFieldData = new CPopupClickAreaData(_xml);
                                    break;
                            }
                    }
                }
            }
        }


        public class CAlphaPopupField : IPopupBase ,IAlphaField
        {
            private const int CMD_BACKSPACE = 907;
            private const int CMD_DEL = 908;

            private string myValue = "";
            private Canvas parentCanvas;
            private CAlphaPopupFieldData fieldData;
            private CText myTitle;
            private CPopupClickArea myField;
            /// <summary>
            /// Index of this field in its CAlphaInputList, passed back with forwarded commands for
            /// focus navigation.
            /// </summary>
            private int myKey;
            private bool hasFocus;
            private IAlphaFieldContainer myContainer;
            private bool isDisabled;
            private bool isPassword;

            public CAlphaPopupField(CAlphaPopupFieldData _data, IAlphaFieldContainer _container, int _key)
            {
                fieldData = _data;
                myContainer = _container;
                myKey = _key;
            }

            /// <summary>
            /// Setting the value redraws the field, so run must already have created the click
            /// area.
            /// </summary>
            public string _value
            {
                get
                {
                    return myValue;
                }
                set
                {
                    myValue = value;
                    displayText();
                }
            }

            public string _caption
            {
                get {
                    if (myTitle != null)
                        return myTitle._text;
                    else
                        return null;
                }
                set
                {
                    if (myTitle != null)
                        myTitle._text = value as string;
                }
            }

            public bool _isPassword
            {
                get
                {
                    return isPassword;
                }
                set
                {
                    isPassword = value;
                    displayText();
                }
            }
            /// <summary>
            /// Builds the shown text from the value. A focused field shows an underscore cursor,
            /// and a password field shows one asterisk per character. For example, value "abc" as a
            /// focused password gives "***_", and unfocused gives "***". It also notifies the
            /// container, so the change callback fires on focus changes and password toggles as
            /// well as on edits.
            /// </summary>
            private void displayText()
            {
                if (hasFocus)
                {
                    if (isPassword && myValue.Length > 0)
                        myField._text = "".PadRight(myValue.Length, '*') + "_";
                    else
                        myField._text = myValue + "_";
                    

                    myField._isInputText = true;
                }
                else
                {
                    if (isPassword && myValue.Length > 0)
                        myField._text = "".PadRight(myValue.Length, '*');
                    else
                        myField._text = myValue;

                    myField._isInputText = false;
                }

                if (myContainer != null)
                    myContainer.onValueChanged();
            }

            public void run(Canvas _parent)
            {
                parentCanvas = _parent;
                myTitle = CText.create(fieldData.myTextData, parentCanvas);
                myField = new CPopupClickArea(this, fieldData.myFieldData);
                myField.run(parentCanvas);

                // Set on the field directly rather than through _isPassword, so run causes no
                // redisplay or change notification.
                if (fieldData.isPassword != null && fieldData.isPassword == "1")
                    isPassword = true;
                else
                    isPassword = false;
            }

            public void clear()
            {
                // Only a field that has run has parts to release; nulling them makes a second
                // clear do nothing.
                if (parentCanvas != null)
                {
                    if (myTitle != null)
                    {
                        myTitle.clear();
                        myTitle = null;
                    }

                    if (myField != null)
                    {
                        myField.clear();
                        myField = null;
                    }
                }
            }

            public bool _focus
            {
                get
                {
                    return hasFocus;
                }
                set
                {
                    hasFocus = value;
                    // Mirrors focus onto the click area's _secState before redrawing with or
                    // without the cursor.
                    myField._secState = hasFocus;
                    displayText();
                }
            }

            public bool _isDisabled
            {
                get { return isDisabled; }
                set { isDisabled = value; }
            }

            public void onKeyboardCmd(int _cmd)
            {
                // A disabled field ignores every command, including the navigation ones that would
                // otherwise reach the container.
                if (!isDisabled)
                {
                    switch (_cmd)
                    {
                        case CMD_BACKSPACE:
                            // Removes the last character, so "abc" becomes "ab". On an empty value
                            // nothing changes and no redraw happens.
                            if (myValue != null && myValue.Length > 0)
                            {
                                myValue = myValue.Substring(0, myValue.Length - 1);
                                displayText();
                            }
                            break;
                        case CMD_DEL:
                            myValue = "";
                            displayText();
                            break;
                        // Any other command, such as up, down or enter, is passed to the container
                        // with this field's index.
                        default:
                            myContainer.onKeyboardCmd(_cmd, myKey);
                            break;
                    }
                }
            }

            public void onKeyboardChar(string _char)
            {
                if (!isDisabled)
                {
                    // The string is appended as given, so one call may add several characters, and
                    // there is no length limit here.
                    myValue += _char;
                    displayText();
                }
            }

            public void onKeyDown(int _key, bool _isPrimary)
            {
                if (!isDisabled)
                {
                    // A key press on the field makes it the keyboard target.
                    CTastatur._item._focus = this;
                }
            }

            public void onKeyUp(int _key, bool _isPrimary)
            {

            }
        }


        /// <summary>
        /// Keeps fields in creation order, so each field's key equals its list index; the
        /// navigation methods rely on this.
        /// </summary>
        public class CAlphaInputList : IAlphaFieldContainer
        {
            private const int CMD_UP = 905;
            private const int CMD_DOWN = 906;
            private const int CMD_ENTER = 909;

            /// <summary>
            /// Change callback type. Only one handler is held, and setting _onChange replaces it.
            /// </summary>
            public delegate void dlgOnChange();

            private List<CAlphaPopupField> fieldList;
            private Canvas myParent;
            private dlgOnChange myOnChange;

            public CAlphaInputList(Canvas _parent)
            {
                myParent = _parent;
                fieldList = new List<CAlphaPopupField>();
            }

            public dlgOnChange _onChange
            {
                set
                {
                    myOnChange = value;
                }
            }


            /// <summary>
            /// Clears each field, then drops the list itself, so setFocus, createInputField and
            /// navigation cannot be used on this instance afterwards.
            /// </summary>
            public void clear()
            {
                foreach (CAlphaPopupField field in fieldList)
                    field.clear();
                fieldList.Clear();
                fieldList = null;
                myOnChange = null;
            }

            public void setFocus()
            {
                // With no fields, focus is left unchanged.
                if (fieldList.Count > 0)
                    CTastatur._item._focus = fieldList[0];
            }

            public CAlphaPopupField createInputField(CAlphaPopupFieldData _data)
            {
                try
                {
                    // The id is taken before the field runs, and the field is only added if run
                    // succeeds. A failed creation therefore returns null, and the next field
                    // reuses the same id, which keeps ids equal to indices.
                    int id = fieldList.Count;

                    CAlphaPopupField newField = new CAlphaPopupField(_data, this, id);
                    newField.run(myParent);
                    fieldList.Add(newField);
                    return newField;
                }
                catch (System.Exception e)
                {
                    CLog.logError(e.ToString());
                }

                return null;
            }

            public void onValueChanged()
            {
                if (myOnChange != null)
                    myOnChange();
            }

            public void onKeyboardCmd(int _cmd, int _key)
            {
                // Enter moves on like down; other commands are ignored.
                switch (_cmd)
                {
                    case CMD_UP:
                        onPrevField(_key);
                        break;
                    case CMD_DOWN:
                        onNextField(_key);
                        break;
                    case CMD_ENTER:
                        onNextField(_key);
                        break;
                }
            }

            private void onNextField(int _key)
            {
                // Wraps around: with three fields, key 2 moves to field 0 and key 0 moves to field
                // 1.
                if (_key < fieldList.Count -1)
                {
                    CTastatur._item._focus = fieldList[_key + 1];
                }
                else
                {
                    CTastatur._item._focus = fieldList[0];
                }
            }

            private void onPrevField(int _key)
            {
                // With three fields, key 0 wraps to field 2.
                if (_key > 0)
                {
                    CTastatur._item._focus = fieldList[_key - 1];
                }
                else
                {
                    CTastatur._item._focus = fieldList[fieldList.Count - 1];
                }
            }
        }
}
