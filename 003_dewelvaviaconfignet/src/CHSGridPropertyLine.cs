namespace de.welvavia.config_net
{
    /// <summary>
    /// Row ids of the plain grids: the main category, an editable text and a read-only text.
    /// </summary>
    public static class CHSGridPropertyLine
    {
        public enum HalGridItemTypes : int
        {
            TYPE_GENERIC_SECTION = 1,
            TYPE_GENERIC_STRING = 10,
            TYPE_GENERIC_READONLY_STRING = 11
        }
    }
}
