using System.Collections.Generic;
using System.Windows.Media;

namespace Build.Common
{
    /// <summary>
    /// The colours of the overlaid plots: one for each concentration, starting again after the
    /// last.
    /// </summary>
    public static class ColorsPaletteForOverlay
    {
        private static readonly List<Color> Palette = new List<Color>
        {
            Color.FromRgb(0, 114, 189),
            Color.FromRgb(217, 83, 25),
            Color.FromRgb(237, 177, 32),
            Color.FromRgb(126, 47, 142),
            Color.FromRgb(119, 172, 48),
            Color.FromRgb(77, 190, 238),
            Color.FromRgb(162, 20, 47),
            Color.FromRgb(96, 169, 23)
        };

        public static Color GetColor(int index)
        {
            return Palette[index % Palette.Count];
        }
    }
}
