/*
 * Plain data for one MyTouch button: the room and function it links to, its user groups, its
 * symbol and its browser URLs.
 */
using System;

namespace Quadconverter.Datatypes
{
    public class CMyTouchButton
    {
        public CRoom            room;
        public CFunction        function;

        public String           id = "";

        public String           caption = "";
        /// <summary>
        /// CValidator rejects a null or empty img.
        /// </summary>
        public String           img = "";

        public UInt64           usergrps = 0;

        public Int64            roomID = 0;
        public Int64            functionID = 0;

        public Int64            op = 0;
        public Int64            ko = 0;
        public String           val = "";
        public Int32            list = 0;
        public bool             close = false;

        public Int32            urlmode = 0;
        public String           url0 = "";
        public String           url1 = "";
        public String           url2 = "";
        public String           url3 = "";
        public String           url4 = "";
        public String           url5 = "";

        public bool           sb=false;
        public Int64          plugin1ID=0;
        public Int64          plugin2ID=0;
        public Int64          plugin3ID=0;
        public Int64          plugin1Pos=0;
        public Int64          plugin2Pos=0;
        public Int64          plugin3Pos=0;
    }
}
