/*
 * Declares an empty tree view handler class for plugin entries.
 */
namespace de.welvavia.config_net.data
{
    using System.Windows.Forms;
    using de.welvavia.config_framework;
    using de.welvavia.config_lib;
    using System.Drawing.Imaging;

    public class CQuadPluginTreeViewHandler
    {
    }
}
