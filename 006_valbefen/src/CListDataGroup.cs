/*
 * Keeps an ordered list of CListDataItem entries; addItem builds one from an id and a text,
 * appends it and returns it for the caller to adjust, with no check for duplicate ids.
 */
using System;
using System.Collections.Generic;

namespace valbefen
{
    public class CListDataGroup
    {
        private List<CListDataItem> myList;

        public CListDataGroup()
        {
            myList = new List<CListDataItem>();
        }

        internal List<CListDataItem> _list
        {
            get
            {
                return myList;
            }
        }

        public CListDataItem addItem(int _id, String _text)
        {
            CListDataItem myListItem = new CListDataItem(_id, _text);
            myList.Add(myListItem);
            return myListItem;
        }
    }
}
