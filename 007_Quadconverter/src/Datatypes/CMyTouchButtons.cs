/*
 * Groups CMyTouchButton entries with an id, mode, background and group mask; buttons starts as an
 * empty list, not null.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    public class CMyTouchButtons
    {
        public long id = 0;
        public int mode = 0;
        public UInt64 usergrps = 0;
        public String bg = "";

        public List<CMyTouchButton> buttons = null;

        public CMyTouchButtons()
        {
            buttons = new List<CMyTouchButton>();
        }
    }
}
