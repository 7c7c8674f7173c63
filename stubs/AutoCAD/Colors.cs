// Stand-in for AutoCAD (Autodesk.AutoCAD.Colors): ACI and true colours.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195
    }

    public sealed class Color : Runtime.RXObject
    {
        private Color(ColorMethod method, short index, byte r, byte g, byte b)
        {
            ColorMethod = method; ColorIndex = index; Red = r; Green = g; Blue = b;
        }

        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public System.Drawing.Color ColorValue => System.Drawing.Color.FromArgb(Red, Green, Blue);

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            switch (colorMethod)
            {
                case ColorMethod.ByLayer: return new Color(colorMethod, 256, 255, 255, 255);
                case ColorMethod.ByBlock: return new Color(colorMethod, 0, 0, 0, 0);
                case ColorMethod.ByAci:
                    if (colorIndex == 256) return FromColorIndex(ColorMethod.ByLayer, 256);
                    if (colorIndex == 0) return FromColorIndex(ColorMethod.ByBlock, 0);
                    if (colorIndex < 1 || colorIndex > 255) throw new Runtime.Exception("eInvalidInput");
                    var (r, g, b) = AciToRgb(colorIndex);
                    return new Color(colorMethod, colorIndex, r, g, b);
                default:
                    throw new Runtime.Exception("eInvalidInput");
            }
        }

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            // The nearest ACI index is kept too, as AutoCAD does for true colours.
            short best = 7; var bestDistance = int.MaxValue;
            for (short i = 1; i < 256; i++)
            {
                var (r, g, b) = AciToRgb(i);
                var d = (r - red) * (r - red) + (g - green) * (g - green) + (b - blue) * (b - blue);
                if (d < bestDistance) { bestDistance = d; best = i; }
            }
            return new Color(ColorMethod.ByColor, best, red, green, blue);
        }

        public override string ToString() => ColorMethod switch
        {
            ColorMethod.ByLayer => "BYLAYER",
            ColorMethod.ByBlock => "BYBLOCK",
            ColorMethod.ByAci => ColorIndex.ToString(),
            _ => $"{Red},{Green},{Blue}"
        };

        // The AutoCAD Color Index palette: 1-9 fixed, 10-249 hue/shade rings, 250-255 greys.
        internal static (byte, byte, byte) AciToRgb(short index)
        {
            switch (index)
            {
                case 1: return (255, 0, 0);
                case 2: return (255, 255, 0);
                case 3: return (0, 255, 0);
                case 4: return (0, 255, 255);
                case 5: return (0, 0, 255);
                case 6: return (255, 0, 255);
                case 7: return (255, 255, 255);
                case 8: return (128, 128, 128);
                case 9: return (192, 192, 192);
            }
            if (index >= 250)
            {
                var grey = (byte)(51 + (index - 250) * 204 / 5);
                return (grey, grey, grey);
            }
            double hue = (index / 10 - 1) * 15.0;
            int shade = index % 10;
            double value = new[] { 1.0, 1.0, 0.8, 0.8, 0.6, 0.6, 0.5, 0.5, 0.3, 0.3 }[shade];
            double saturation = shade % 2 == 0 ? 1.0 : 0.5;
            double c = value * saturation, x = c * (1 - Math.Abs(hue / 60 % 2 - 1)), m = value - c;
            double r = 0, g = 0, b = 0;
            if (hue < 60) { r = c; g = x; } else if (hue < 120) { r = x; g = c; } else if (hue < 180) { g = c; b = x; }
            else if (hue < 240) { g = x; b = c; } else if (hue < 300) { r = x; b = c; } else { r = c; b = x; }
            return ((byte)Math.Round((r + m) * 255), (byte)Math.Round((g + m) * 255), (byte)Math.Round((b + m) * 255));
        }
    }

    public struct EntityColor
    {
        internal EntityColor(short colorIndex) { ColorIndex = colorIndex; }
        public short ColorIndex { get; }
    }
}
