/*
 * Five zoom levels valued 12 to 16; no member has the value 0.
 */
namespace MELDERIA.IxleRex.Core.Enumerations;
public enum ZoomFactor
{
    Coarse = 12,
    Low = 13,
    Standard = 14,
    High = 15,
    Ultra = 16
}
