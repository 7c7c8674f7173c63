/*
 * Contract for one level of items in the NLCS browser. It exposes the items, an optional parent,
 * and paste/new-item permissions with settable reason texts.
 */
using MELDERIA.Desktop.Common.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INlcsItemGroupViewModel
  {
    bool HasData { get; }

    IEnumerable<INlcsItemViewModel> Items { get; }

    INlcsItemViewModel? Parent { get; }

    bool CanAddNewItem { get; }

    bool CanPaste { get; }

    string? CannotPaste_ReasonPhrase { get; set; }

    string? CannotCreateNew_ReasonPhrase { get; set; }

    void CloseFolders();

    bool ContainsItem(INlcsItemViewModel item);

    /// <summary>
    /// Reloads the items asynchronously. A non-null openFolderId names a folder id to open
    /// afterwards; null skips that.
    /// </summary>
    Task Refresh(int? openFolderId = null);
  }
}
