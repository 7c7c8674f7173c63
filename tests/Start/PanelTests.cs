using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Nlcs;
using MELDERIA.IxleRex.ViewModels.Nlcs.Selectors;
using MELDERIA.IxleRex.ViewModels.Settings.Nlcs;
using MELDERIA.IxleRex.ViewModels.Utils;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Start;

// The panel header's jobs. IxleRexViewModel can't be built under Mono (the licence chain and other tabs hold WPF
// types), so these start from the classes it passes the work to: NlcsViewModel and the editor wrapper.
[Collection("IXLEREX_SERVER")]
public class PanelTests
{
    private readonly LocalServer _server;

    public PanelTests(LocalServer server) => _server = server;

    // The panel header's settings, from NlcsViewModel, built as ViewModelFactory builds it: a new scale gives its text
    // style, a new text height its text layer, and annotative scaling an annotative style.
    [Fact]
    public async Task ScaleTextHeightAndAnnotativeSetting_UpdateTheTextLayerAndStyle()
    {
        using var program = new TestProgram(_server);
        var general = program.Settings.GeneralSettings;
        var nlcs = program.Settings.NlcsSettings;
        nlcs.TextMainGroupLastSelected = "GW";
        var settings = new NlcsSettingsViewModel(general, nlcs);
        var service = program.ServiceFactory.GetCreateNlcsService();
        var library = program.ServiceFactory.GetCreateCustomLibraryService(MessageHandler.Instance, null, program.Settings.LibrarySettings);
        var panel = await NlcsViewModel.Create(program.Dialogs, program.DocumentManager, program.ViewModelFactory, settings, service, library,
            program.SelectionHandler,
            new NlcsLayerSelector(program.DocumentManager, program.Dialogs, program.Texts, program.SelectionHandler, program.ViewModelFactory, service, library, settings, nlcs),
            new NlcsSymbolSelector(program.DocumentManager, program.Dialogs, program.Texts, program.SelectionHandler, program.ViewModelFactory, service, library, settings, general, nlcs),
            new NlcsHatchingSelector(program.DocumentManager, program.Dialogs, program.Texts, program.SelectionHandler, program.ViewModelFactory, service, library, settings, nlcs),
            general, nlcs);

        general.Scale = PlotScale.S500;
        await StartTests.Until(() => panel.SelectedTextStyle?.Scale == 500);
        general.TextHeight = TextHeight.T25;
        await StartTests.Until(() => panel.SelectedTextLayer?.LayerName == "N-BH-GW-TEKST-T25");
        general.UseAnnotativeScaling = true;
        await StartTests.Until(() => panel.SelectedTextStyle?.Annotative == true);
    }

    // Custom tooltips, from the editor wrapper that TooltipMode_Off/_Default/_Custom call: AutoCAD's rollover tips give
    // way to the custom tooltips and come back.
    [Fact]
    public void TooltipModes_SwitchAutoCADsRolloverTips()
    {
        using var program = new TestProgram(_server);

        var pointMonitor = typeof(Editor).GetField(nameof(Editor.PointMonitor), BindingFlags.NonPublic | BindingFlags.Instance);

        program.Document.Editor.ToggleTooltipMode(TooltipMode.Custom);
        Assert.Equal(0, Convert.ToInt32(Application.GetSystemVariable("ROLLOVERTIPS")));
        Assert.NotNull(pointMonitor.GetValue(program.Drawing.Editor));
        program.Document.Editor.ToggleTooltipMode(TooltipMode.Default);
        Assert.Equal(1, Convert.ToInt32(Application.GetSystemVariable("ROLLOVERTIPS")));
        Assert.Null(pointMonitor.GetValue(program.Drawing.Editor));
    }
}
