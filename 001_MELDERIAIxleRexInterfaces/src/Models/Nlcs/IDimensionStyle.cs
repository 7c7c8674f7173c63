/*
 * Read-only settings for an NLCS dimension style: arrow, angle and linear decimals, extension
 * lines, scale, text height, italic, units, annotative flag and font.
 */
namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    public interface IDimensionStyle
    {
        string StyleName { get; }

        string ArrowName { get; }

        double ArrowSize { get; }

        int DecimalsAngle { get; }

        int DecimalsLinear { get; }

        double DimLineExtension { get; }

        double FixedLenghtExtensionLines { get; }

        bool UseFixedLengthExtensionLines { get; }

        int Scale { get; }

        /// <summary>
        /// TextHeight is a string while ScaledTextSize is a double.
        /// </summary>
        string TextHeight { get; }

        bool Italic { get; }

        string Units { get; }

        bool Annotative { get; }

        double ScaledTextSize { get; }

        string FontName { get; }
    }
}
