/*
 * Converts WPF colors to #AARRGGBB hex strings, two uppercase digits per channel, and parses such
 * strings back via ColorConverter.
 */
using System.Windows.Media;

namespace XPromterLite.Tools
{
    public class ColorHelper
    {
        public static string ColorToHex(Color valColor)
        {
            return $"#{valColor.A:X2}{valColor.R:X2}{valColor.G:X2}{valColor.B:X2}";
        }

        public static Color HexToColor(string valHex)
        {
            return (Color)ColorConverter.ConvertFromString(valHex);
        }
    }
}
