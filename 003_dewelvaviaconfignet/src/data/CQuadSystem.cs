/*
 * Declares an object type that adds only a public, non-constant type code to what it inherits from
 * CMetaObject.
 */
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;

using de.welvavia.config_net.data;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_lib;
using ICSharpCode.SharpZipLib.Zip;

namespace de.welvavia.config_net.data
{
    public class CQuadSystem : CMetaObject
    {
        public static int DataType = 999015;

        public CQuadSystem()
            : base()
        {
        }

    }
}
