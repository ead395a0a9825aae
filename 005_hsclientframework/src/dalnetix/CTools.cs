/*
 * Reads a hex colour from the right, two digits at a time: blue, green, red, then alpha.
 * "80FF0000" gives alpha 128 and red 255, and "#FF0000" works because alpha needs eight
 * characters. A shorter string leaves the missing channels at zero and alpha at 255. Null gives
 * opaque red.
 */
using System.Globalization;
using System.Windows.Interop;
using System.Windows.Media;

namespace hs_client_framework
{
	public class CTools
	{
		public static Color String2Color (string _data)
		{
			if (_data != null) {
				int len = _data.Length;
				byte alpha = 255;
				byte r = 0;
				byte g = 0;
				byte b = 0;
				if( len >= 2 ){
					b = byte.Parse (_data.Substring (len - 2, 2), NumberStyles.HexNumber);
				}
				if( len >= 4 ){
					g = byte.Parse (_data.Substring (len - 4, 2), NumberStyles.HexNumber);
				}
				if (len >= 6) {
					r = byte.Parse (_data.Substring (len - 6, 2), NumberStyles.HexNumber);
				}
				if (len >= 8) {
					alpha = byte.Parse (_data.Substring (len - 8, 2), NumberStyles.HexNumber);
				}
				return Color.FromArgb (alpha, r, g, b);
			} else {
				return Color.FromRgb (255, 0, 0);
			}
		}
	}
}
