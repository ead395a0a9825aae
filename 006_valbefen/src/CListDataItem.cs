/*
 * Holds one list entry: a fixed id, an editable text and an active flag that starts true.
 * displayItem passes the flag, the text and a caller-chosen icon name to a CPanelListLine, so the
 * same item can be drawn into any line.
 */
using System;

namespace valbefen
{
    public class CListDataItem
    {
        private String myText;
        private int myId;
        private Boolean myActive = true;

        public CListDataItem(int _id, String _text)
        {
            myId = _id;
            myText = _text;
        }

        internal int _id
        {
            get
            {
                return myId;
            }
        }

        internal String _text
        {
            get
            {
                return myText;
            }
            set
            {
                myText = value;
            }
        }

        internal Boolean _active
        {
            get
            {
                return myActive;
            }
            set
            {
                myActive = value;
            }
        }

        public void displayItem(CPanelListLine _listLine, String _skinIcon)
        {
            _listLine.setData(myActive, myText, _skinIcon);
        }
    }
}
