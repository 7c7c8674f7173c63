/*
 * Read-only settings of a multileader style: arrow name and size, scale, text height, italics,
 * units, scaled text size, annotative flag and font, all fixed in the constructor.
 */
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Data.DataModels.Nlcs
{
    public class MultileaderStyle : IMultileaderStyle
    {

        /// <summary>
        /// Here scaledTextSize comes before annotative, the reverse of DimensionStyle, so
        /// positional arguments must follow this order.
        /// </summary>
        public MultileaderStyle(string styleName, string arrowName, double arrowSize, int scale, string textHeight, bool italic, string units, double scaledTextSize, bool annotative, string fontName)
        {
            StyleName = styleName;
            ArrowName = arrowName;
            ArrowSize = arrowSize;
            Scale = scale;
            TextHeight = textHeight;
            Italic = italic;
            Units = units;
            ScaledTextSize = scaledTextSize;
            Annotative = annotative;
            FontName = fontName;
        }

        public string StyleName { get; }

        public string ArrowName { get; }

        public double ArrowSize { get; }

        public bool Italic { get; }

        public int Scale { get; }

        /// <summary>
        /// TextHeight is kept as a string, ScaledTextSize as a double.
        /// </summary>
        public string TextHeight { get; }

        public string Units { get; }

        public double ScaledTextSize { get; }

        public bool Annotative { get; }

        public string FontName { get; }
    }
}
