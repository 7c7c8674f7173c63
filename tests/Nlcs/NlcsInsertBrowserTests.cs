/*
 * Drives the NLCS symbol browser view model. First, a custom symbol is created from standard
 * object 42 of main group TE and saved with a symbol drawing. The browser is then navigated to
 * show standard children next to the custom one, searched, and used to cut the custom symbol,
 * paste it under item 61 of main group RI and remove it. The library file on disk is read back
 * after the paste and after the removal. Commands run through UiThread.Run, and items are found by
 * polling.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Nlcs;

// The insert browser loads here, but the item it selects (SelectableNlcsItem) and the insert editor hold WPF types:
// picking a symbol and "create new" can't run under Mono, so the test browses, searches, moves and removes.
[Collection("IXLEREX_SERVER")]
public class NlcsInsertBrowserTests
{
    private readonly LocalServer _server;

    public NlcsInsertBrowserTests(LocalServer server) => _server = server;

    /// <summary>
    /// Polls through NlcsJobTests.WaitFor until an item with this id and custom flag appears in any
    /// group. Both collections are copied with ToList first, so a group being filled meanwhile
    /// isn't enumerated while it changes.
    /// </summary>
    private static INlcsItemViewModel Item(INlcsBrowserViewModel browser, int id, bool isCustom = false)
    {
        INlcsItemViewModel found = null;
        NlcsJobTests.WaitFor(() => (found = browser.ItemGroups.ToList().SelectMany(g => g.Items.ToList())
            .FirstOrDefault(i => i.Id == id && i.IsCustom == isCustom)) != null);
        return found;
    }

    [Fact]
    public void SymbolBrowser_ListsStandardAndCustomSymbolsUnderTheirObject_SearchesThem_AndMovesAndRemovesACustomOne()
    {
        using var program = new TestProgram(_server);
        var service = NlcsJobTests.Service(program);
        var library = NlcsJobTests.Library(program);
        var bank = library.CreateSymbol(service.GetObjectById("TE", 42).GetAwaiter().GetResult());
        bank.UpdateName("STE-BANK");
        library.SaveSymbol(bank, NlcsJobTests.SymbolFile(program.Folder, "bank"));

        var browser = program.ViewModelFactory.GetCreateNlcsBrowserViewModel(NlcsObjectBrowserType.Symbol).GetAwaiter().GetResult();
        browser.SelectedMainGroup = browser.SelectableMainGroups.Single(g => g.MainGroupKey == "TE");
        // Selecting 41 and then 42 leaves 42's children listed, including 102, 103 and the custom
        // symbol saved under 42.
        browser.SelectedListItem = Item(browser, 41);
        browser.SelectedListItem = Item(browser, 42);
        var loof = Item(browser, 102);
        // Snapshots the ids under parent 42, to compare with the ids under 61 after the move.
        var underBoom = browser.ItemGroups.Single(g => g.Parent.Id == 42).Items.Select(i => i.Id).ToList();
        var custom = Item(browser, bank.Id, true);
        browser.SearchMainGroup = browser.SelectedMainGroup;
        browser.SearchTerm = "naald";
        UiThread.Run(() => browser.CommandSearch.Execute(null));
        var naald = Assert.Single(browser.SearchResults);

        // After the cut, pasting onto item 61 makes 61 the symbol's parent, which the ParentId in
        // the library file confirms.
        UiThread.Run(() => browser.CommandCut.Execute(custom));
        browser.SelectedMainGroup = browser.SelectableMainGroups.Single(g => g.MainGroupKey == "RI");
        browser.SelectedListItem = Item(browser, 60);
        UiThread.Run(() => browser.CommandPaste.Execute(Item(browser, 61)));
        var moved = (int)Assert.Single(NlcsJobTests.LibraryFile(program, "Symbols"))["ParentId"];
        var underPut = browser.ItemGroups.Single(g => g.Parent.Id == 61).Items.Select(i => i.Id).ToList();
        UiThread.Run(() => browser.CommandRemove.Execute(Item(browser, bank.Id, true)));

        Assert.Equal((NlcsRecordType.Symbol, 42), (loof.Type, loof.ParentId.Value));
        Assert.Equal(new[] { 102, 103, bank.Id }, underBoom);
        Assert.Equal("STE-BANK", custom.DisplayName);
        Assert.Equal((103, NlcsRecordType.Symbol), (naald.Id, naald.Type));
        Assert.Equal(61, moved);
        Assert.Equal(new[] { 104, 105, bank.Id }, underPut);
        // After removal, the library file's Symbols list is empty.
        Assert.Empty(NlcsJobTests.LibraryFile(program, "Symbols"));
    }
}
