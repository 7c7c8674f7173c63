/*
 * Read-only capability flags for an NLCS item: add hatching, add layer, add symbol and duplicate.
 */
namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INlcsItemOptions
  {
    bool CanAddHatching { get; }
    bool CanAddLayer { get; }
    bool CanAddSymbol { get; }
    bool CanDuplicate { get; }
  }
}
