/*
 * Pairs a text message with an arbitrary tag object, both set at construction.
 */
namespace de.welvavia.config_net
{
    class CacheMsgItem
    {
        public string Text = "";
        public object Tag = null;

        public CacheMsgItem(string _text, object _tag)
        {
            Text = _text;
            Tag = _tag;
        }
    }
}
