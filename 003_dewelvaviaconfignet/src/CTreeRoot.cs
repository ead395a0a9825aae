namespace de.welvavia.config_net
{
    /// <summary>
    /// Tag of the root node of an object tree: the structure of the kind of objects it holds.
    /// </summary>
    public class CTreeRoot
    {
        private CStructureItem _Structure = null;

        public CTreeRoot(CStructureItem _struc)
        {
            _Structure = _struc;
        }

        /// <summary>
        /// True when objects of the given type may be dropped or pasted on the root
        /// (AllowDragDropOnRoot of the structure).
        /// </summary>
        public bool CanDrop(int _itemType)
        {
            if ((_Structure == null) || (_Structure.AllowDragDropOnRoot == null))
            {
                return false;
            }
            for (int i = 0; i < _Structure.AllowDragDropOnRoot.Length; i++)
            {
                if (_Structure.AllowDragDropOnRoot[i] == _itemType)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
