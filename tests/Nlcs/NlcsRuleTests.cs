/*
 * Each test builds a fresh TestProgram against the shared local server and checks that a library
 * or symbol operation refuses bad input. A paste with nothing cut or copied must show a message
 * and write no library objects. A second hatching saved under a taken name must keep the first
 * pattern file. A symbol absent from the library or its drawing must not be inserted.
 */
using Autodesk.AutoCAD.Geometry;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Nlcs;
using Xunit;
using static MELDERIA.IxleRex.Tests.Nlcs.NlcsJobTests;

namespace MELDERIA.IxleRex.Tests.Nlcs;

/// <summary>
/// Tests in the same xunit collection share the LocalServer fixture and do not run in parallel with
/// each other.
/// </summary>
[Collection("IXLEREX_SERVER")]
public class NlcsRuleTests
{
    private readonly LocalServer _server;

    public NlcsRuleTests(LocalServer server) => _server = server;

    /// <summary>
    /// The title and message are joined before the search, so a key found in either one counts as
    /// shown.
    /// </summary>
    private static bool Shown(TestProgram p, string key) => p.Dialogs.Messages.Any(m => (m.Title + m.Message).Contains(key));

    [Fact]
    public void Paste_WithNothingCutOrCopied_IsRefusedWithAMessage_AndLeavesTheLibraryAlone()
    {
        using var program = new TestProgram(_server);
        var browser = (NlcsObjectBrowserViewModel)program.ViewModelFactory.GetCreateNlcsBrowserViewModel(NlcsObjectBrowserType.Layer).GetAwaiter().GetResult();
        browser.SelectedMainGroup = browser.SelectableMainGroups.Single(g => g.MainGroupKey == "WE");

        // Running under UiThread makes Run wait until the async paste command's continuations
        // finish, so the assertions see its final outcome.
        UiThread.Run(() => browser.CommandPaste.Execute(Child(browser, 21)));

        Assert.True(Shown(program, "Nlcs_Paste_NoItem"));
        Assert.Empty(LibraryFile(program, "LibraryObjects"));
    }

    [Fact]
    public void Hatching_UnderANameAlreadyTaken_KeepsThePatternFileSavedFirst()
    {
        using var program = new TestProgram(_server);
        var library = Library(program);
        var talud = Service(program).GetObjectById("GW", 10).GetAwaiter().GetResult();
        string Save(string pattern)
        {
            var hatching = library.CreateHatching(talud);
            hatching.UpdateName("AGW-STORT");
            var pat = Path.Combine(program.Folder, pattern + ".pat");
            // The dash length written is the pattern's name length: "grof" gives 4 and
            // "fijnkorrelig" gives 12, so the saved file shows which save won.
            File.WriteAllText(pat, $"*{pattern}\n0, 0,0, 0,{pattern.Length}\n");
            File.WriteAllBytes(Path.Combine(library.LibraryFolder, "Images", "AGW-STORT.png"), new byte[0]);
            library.SaveHatching(hatching, pat);
            return File.ReadAllText(Path.Combine(library.LibraryFolder, "Hatchings", "AGW-STORT.pat"));
        }

        var first = Save("grof");
        var second = Save("fijnkorrelig");

        // The saved header carries the hatching name rather than "grof", while its 4 still comes
        // from the first pattern.
        Assert.StartsWith("*AGW-STORT\n0, 0,0, 0,4", first);
        // The second save, with 12, leaves the text unchanged.
        Assert.Equal(first, second);
        Assert.Equal(2, LibraryFile(program, "Hatchings").Count);
    }

    [Fact]
    public void Symbol_NotInTheLibraryOrWithoutItsDrawing_IsNotInserted()
    {
        using var program = new TestProgram(_server);
        var unknown = Service(program).FindSymbolByName("TE-ONBEKEND").GetAwaiter().GetResult();
        program.Answer(new Point3d(1, 1, 0), 0.0);

        var inserted = program.Document.InsertSymbol(program.ViewModelFactory.CreateBlockAttributeHandler(program.Document),
            program.Folder, "TE-BOOM_LOOF", 1);

        // The unknown name is not found, and the insert returns false with a file-not-found
        // message and no blocks added.
        Assert.False(unknown.HasBeenFound);
        Assert.False(inserted);
        Assert.True(Shown(program, "BlockHandler_FileNotFound"));
        Assert.Empty(Blocks(program));
    }
}
