/*
 * Plain data holder for one entry: an id, a caption, a url mode with six url slots, a usergroup
 * value and a flag.
 */
namespace Quadconverter.Datatypes
{
    public class CBrowser
    {
        public long id = 0;
        public string caption = "";
        public int urlmode = 1;
        public string url0 = "";
        public string url1 = "";
        public string url2 = "";
        public string url3 = "";
        public string url4 = "";
        public string url5 = "";
        public ulong usergrps = 0;
        public bool sb = false;
    }
}
