/*
 * Pairs a numeric Type with display Text for grid list rows and finds entries in an array by Type.
 */
using System;

namespace de.welvavia.config_net.ui.grid
{
    public class CGridComboBoxItem
    {    
        public int Type = 0;
        public string Text = "";

        /// <summary>
        /// Returns the entry of _src whose Type equals _selected's, so a copy points into the
        /// target list; null when _selected is null or no Type matches.
        /// </summary>
        public static CGridComboBoxItem MyClone(CGridComboBoxItem[] _src, CGridComboBoxItem _selected)
        {
            if (_selected != null)
            {
                for (int i = 0; i < _src.Length; i++)
                {
                    if (_selected.Type == _src[i].Type)
                    {
                        return _src[i];
                    }
                }
            }
            return null;
        }
        public CGridComboBoxItem(int _type, string _text)
        {
            this.Text = _text;
            this.Type = _type;
        }
        public override string ToString()
        {
            return Text;
        }
        /// <summary>
        /// Returns the first entry with a matching Type; otherwise _src[_altIdx] when _altIdx is 0
        /// or more, else null. Example: types {1,2}, id 5 and altIdx 0 give the type 1 entry.
        /// </summary>
        public static CGridComboBoxItem GetListType(CGridComboBoxItem[] _src, int _id, int _altIdx)
        {
            for (int i = 0; i < _src.Length; i++)
            {
                if (_src[i].Type == _id)
                {
                    return _src[i];
                }
            }
            if (_altIdx > -1)
            {
                return _src[_altIdx];
            }
            return null;
        }
    }
}
