/*
 * Codes for copy, cut, duplicate and drag-drop actions, plus a parameterless change callback.
 */
using System.Windows.Forms;

namespace de.welvavia.config_net
{
    public enum CopyMode : int
    {
        None = 0,
        Copy = 1,
        Cut = 2,
        Duplicate = 3,
        DragDrop = 4
    }

    public delegate void dOnDataChanged();
}
