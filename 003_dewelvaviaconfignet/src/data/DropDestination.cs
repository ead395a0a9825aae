/*
 * Three drop targets numbered 1 to 3; none has the default value 0.
 */
using System.Windows.Forms;

namespace de.welvavia.config_net.data
{
    public enum DropDestination : int
    {
        Grid = 1,
        SubElements = 2,
        Tree = 3
    }
}
