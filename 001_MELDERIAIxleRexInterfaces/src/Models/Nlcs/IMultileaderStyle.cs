/*
 * Read-only settings for an NLCS multileader style, matching a dimension style minus its decimal
 * and extension-line settings.
 */
namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    public interface IMultileaderStyle
    {
        string StyleName { get; }

        string ArrowName { get; }
        
        double ArrowSize { get; }
        
        int Scale { get; }
        
        string TextHeight { get; }
        
        bool Italic { get; }
        
        string Units { get; }
        
        bool Annotative { get; }
        
        double ScaledTextSize { get; }
        
        string FontName { get; }
    }
}
