using System;
using System.Collections.Generic;

namespace de.welvavia.config_net
{
    /// <summary>
    /// Orders image previews by their shown name, ignoring case; equal names by their xaml file.
    /// </summary>
    public class ImageListSorter : IComparer<CImagePreviewItem>
    {
        public int Compare(CImagePreviewItem x, CImagePreviewItem y)
        {
            int res = String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
            if (res == 0)
            {
                res = String.Compare(x.Xaml, y.Xaml, StringComparison.OrdinalIgnoreCase);
            }
            return res;
        }
    }
}
