/*
 * Read-only set of dimension style settings: arrow name and size, decimal places for angles and
 * lengths, extension line values, scale, text height, italics, units, annotative flag, scaled text
 * size and font. Every value comes through the constructor and none can change afterwards.
 */
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Data.DataModels.Nlcs
{
    public class DimensionStyle : IDimensionStyle
    {
        /// <summary>
        /// Argument order differs from property order: scale and textHeight come before italic, and
        /// the fixed-length switch follows the fixed length value, so positional calls must follow
        /// this list.
        /// </summary>
        public DimensionStyle(string styleName, string arrowName, double arrowSize, int decimalsAngle, int decimalsLinear, double dimLineExtension, double fixedLenghtExtensionLines, bool useFixedLengthExtensionLines, int scale, string textHeight, bool italic, string units, bool annotative, double scaledTextSize, string fontName)
        {
            StyleName = styleName;
            ArrowName = arrowName;
            ArrowSize = arrowSize;
            DecimalsAngle = decimalsAngle;
            DecimalsLinear = decimalsLinear;
            DimLineExtension = dimLineExtension;
            FixedLenghtExtensionLines = fixedLenghtExtensionLines;
            UseFixedLengthExtensionLines = useFixedLengthExtensionLines;
            Scale = scale;
            TextHeight = textHeight;
            Italic = italic;
            Units = units;
            Annotative = annotative;
            ScaledTextSize = scaledTextSize;
            FontName = fontName;
        }

        public string StyleName { get; }

        public string ArrowName { get; }

        public double ArrowSize { get; }

        public int DecimalsAngle { get; }

        public int DecimalsLinear { get; }

        public double DimLineExtension { get; }

        public double FixedLenghtExtensionLines { get; }

        public bool UseFixedLengthExtensionLines { get; }

        public bool Italic { get; }

        public int Scale { get; }

        /// <summary>
        /// TextHeight is kept as a string, while ScaledTextSize is a double.
        /// </summary>
        public string TextHeight { get; }

        public string Units { get; }

        public bool Annotative { get; }

        public double ScaledTextSize { get; }

        public string FontName { get; }
    }
}
