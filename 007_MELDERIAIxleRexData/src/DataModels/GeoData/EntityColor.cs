/*
 * Represents a color either as an index or as R, G and B components, chosen by IsRGB; the factory
 * methods build each form, and ToString and Equals follow the same split.
 */
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class EntityColor : IEntityColor
    {
        public EntityColor(short indexAci, int r, int g, int b, bool isRGB)
        {
            IndexAci = indexAci;
            R = r;
            G = g;
            B = b;
            IsRGB = isRGB;
        }

        public short IndexAci { get; }

        public int R { get; }

        public int G { get; }

        public int B { get; }

        public bool IsRGB { get; }

        public static EntityColor ByLayer()
        {
            // Index 256 is the value that ToString renders as By layer.
            return ByIndex(256);
        }

        public static EntityColor ByIndex(short indexAci)
        {
            return new EntityColor(indexAci, 0, 0, 0, false);
        }

        /// <summary>
        /// The index is left at 0 for RGB colors, just as ByIndex leaves R, G and B at 0.
        /// </summary>
        public static EntityColor FromRGB(byte r, byte g, byte b)
        {
            return new EntityColor(0, r, g, b, true);
        }

        public override string ToString()
        {
            if (IsRGB)
            {
                // For example, FromRGB(255, 0, 0) prints as 255,0,0.
                return $"{R},{G},{B}";
            }

            if (IndexAci == 256)
            {
                return "By layer";
            }

            return IndexAci.ToString();
        }

        public override bool Equals(object obj)
        {
            // Two RGB colors match on components alone and two index colors on index alone; a mix
            // of kinds, or an object that is not an IEntityColor, falls back to reference
            // equality.
            if (obj is IEntityColor otherColor)
            {
                if (IsRGB && otherColor.IsRGB)
                {
                    return R == otherColor.R && G == otherColor.G && B == otherColor.B;
                }
                else if (!IsRGB && !otherColor.IsRGB)
                {
                    return IndexAci == otherColor.IndexAci;
                }
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return unchecked((((17 * 23 + IndexAci.GetHashCode()) * 23 +
                R.GetHashCode()) * 23 + G.GetHashCode()) * 23 +
                B.GetHashCode()) * 23 + IsRGB.GetHashCode();
        }
    }
}
