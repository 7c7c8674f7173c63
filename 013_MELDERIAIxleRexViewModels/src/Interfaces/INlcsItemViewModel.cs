/*
 * Contract for one NLCS browser entry. It carries identity (Id, main group, optional ParentId),
 * its record Type, and folder state through IsClosedFolder and IsOpenFolder. It also has symbol
 * and hatching info and read-only permission flags for adding, duplicating and removing.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INlcsItemViewModel
  {
    string MainGroupKey { get; }
    int Id { get; }
    string DisplayName { get; }
    bool HasChildren { get; set; }
    NlcsRecordType Type { get; }
    bool IsClosedFolder { get; set; }
    bool IsOpenFolder { get; set; }
    string SymbolInfo { get; }
    string HatchingInfo { get; }
    /// <summary>
    /// Nullable, as an entry may have no parent id.
    /// </summary>
    int? ParentId { get; set; }
    string ParentMainGroup { get; set; }
    bool IsCustom { get; }
    bool CanBeRemoved { get; }

    bool CanAddLayer { get; }
    bool CanAddSymbol { get; }
    bool CanAddHatching { get; }
    bool CanDuplicate { get; }
    bool ShowSeparator { get; }

    /// <summary>
    /// Sets whether the folder is open; the folder flags hold the resulting state.
    /// </summary>
    void ToggleOpen(bool isOpen);
  }
}
