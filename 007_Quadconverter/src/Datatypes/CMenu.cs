/*
 * Data holder for one menu entry: texts and image, a group mask, the ids of the room, the function
 * and up to three plugins with their positions, and URL settings. The room and function object
 * fields sit beside roomID and functionID. ToString shows the entry as "caption [id]".
 */
using System;

namespace Quadconverter.Datatypes
{
    public class CMenu
    {
        public String id = "";
        public String caption = "";
        public String line1 = "";
        public String line2 = "";
        public String img = "";
        public UInt64 usergrps = 0;

        public long roomID = 0;
        public long functionID = 0;
        public long plugin1ID = 0;
        public long plugin1Pos = 0;
        public long plugin2ID = 0;
        public long plugin2Pos = 0;
        public long plugin3ID = 0;
        public long plugin3Pos = 0;
        public long op = 0;
        public long ko = 0;
        public String val = "";
        public int list = 0;
        public int urlmode = 0;
        public String url0 = "";
        public String url1 = "";
        public String url2 = "";
        public String url3 = "";
        public String url4 = "";
        public String url5 = "";
        public bool sb = false;
        public bool visibleInIPhone = false;
        
        public CRoom room = null;
        public CFunction function = null;
        
        public CMenu()
        {
        }

        public override string ToString()
        {
            return caption + " [" + id + "]";
        }
    }
}
