/*
 * Read-only settings of a text style: scale, text height, italics, units, annotative flag, oblique
 * angle, scaled text size and font, all taken from the constructor.
 */
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Data.DataModels.Nlcs
{
    public class TextStyle : ITextStyle
    {
        public TextStyle(string styleName, int scale, string textHeight, bool italic, string units, bool annotative, double obliqueAngle, double scaledTextSize, string fontName)
        {
            StyleName = styleName;
            Scale = scale;
            TextHeight = textHeight;
            Italic = italic;
            Units = units;
            Annotative = annotative;
            Annotative = annotative;
            ObliqueAngle = obliqueAngle;
            ScaledTextSize = scaledTextSize;
            FontName = fontName;
        }

        public string StyleName { get; }

        public int Scale { get; }

        /// <summary>
        /// TextHeight is a string while ObliqueAngle and ScaledTextSize are doubles, so a reader
        /// needing the height as a number must parse it.
        /// </summary>
        public string TextHeight { get; }

        public bool Italic { get; }

        public string Units { get; }

        public bool Annotative { get; }

        public double ObliqueAngle { get; }

        public double ScaledTextSize { get; }

        public string FontName { get; }
    }
}
