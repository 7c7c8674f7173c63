/*
 * Names eleven standard user folders, such as Desktop, Documents and Downloads.
 */
namespace MELDERIA.Desktop.Common.Enumerations;

public enum KnownFolder
{
    Contacts,
    Desktop,
    Documents,
    Downloads,
    Favorites,
    Links,
    Music,
    Pictures,
    SavedGames,
    SavedSearches,
    Videos,
}
