/*
 * Read-only settings for an NLCS text style: scale, text height as a string, italic, units,
 * annotative, oblique angle, scaled size and font.
 */
namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    public interface ITextStyle
    {
        string StyleName { get; }

        int Scale { get; }
        
        string TextHeight { get; }
        
        bool Italic { get; }
        
        string Units { get; }
        
        bool Annotative { get; }
        
        double ObliqueAngle { get; }
        
        double ScaledTextSize { get; }
        
        string FontName { get; }
    }
}
