using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Utils;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Utils;

namespace MELDERIA.IxleRex.Tests.Support;

/// <summary>
/// Takes the place of the WPF DialogManager (010), which can't load under Mono: it records every dialog and message,
/// answers the file dialogs and the dialogs' OK/Cancel from queues that the test fills, and runs the progress actions
/// through the program's own ProgressHelper, as DialogManager does.
/// </summary>
public sealed class TestDialogs : IDialogManager
{
    /// <summary>One instance for the test run: MessageHandler keeps the first dialog manager it is given.</summary>
    public static TestDialogs Shared { get; } = new();

    public List<object> Opened { get; } = new();
    public List<IMessageHandlerViewModel> Messages { get; } = new();
    public Queue<string> Files { get; } = new();
    public Queue<bool?> Results { get; } = new();
    /// <summary>Runs on each dialog's view model before it "closes", as a user working in it would.</summary>
    public Action<object> OnOpen { get; set; }
    /// <summary>Picks the option of a message; by default none is chosen, as when its window is closed.</summary>
    public Func<IMessageHandlerViewModel, IMessageOption> Choose { get; set; }

    public void Reset()
    {
        Opened.Clear();
        Messages.Clear();
        Files.Clear();
        Results.Clear();
        OnOpen = null;
        Choose = null;
    }

    private bool? Open(object viewModel)
    {
        Opened.Add(viewModel);
        OnOpen?.Invoke(viewModel);
        return Results.Count > 0 ? Results.Dequeue() : true;
    }

    public bool? OpenDialog_ChoosePdokThemes(IPdokThemesViewModel viewModel) => Open(viewModel);
    public bool? OpenDialog_NlcsBrowser(INlcsBrowserViewModel viewModel) => Open(viewModel);
    public bool? OpenDialog_NlcsStyleSettings(IStyleSettingsViewModel viewModel) => Open(viewModel);
    public void OpenModal_NlcsReportDetails(ICheckReportDetailsViewModel viewModel) => Open(viewModel);
    public bool? OpenDialog_Settings(ISettingsViewModel viewModel) => Open(viewModel);
    public bool? OpenDialog_EditCustomLibraryObject(ICustomLayerViewModel viewModel) => Open(viewModel);
    public bool? OpenDialog_EditCustomInsert(ICustomInsertViewModel viewModel) => Open(viewModel);
    public bool? OpenDialog_AttributesEditor(IBlockAttributesViewModel viewModel) => Open(viewModel);
    public void OpenDialog_SoftwareUpdates(ISoftwareUpdatesViewModel viewModel, bool isResourceUpdate) => Open(viewModel);
    public bool? OpenDialog_InfoWindow(IInfoViewModel infoViewModel) => Open(infoViewModel);
    public void OpenDialog_BgtResetPrompt(IBgtResetOverridesPromptViewModel viewModel) => Open(viewModel);

    public string OpenFileBrowser(string title, string initialDirectory, string filter) => Files.Count > 0 ? Files.Dequeue() : null;

    public string OpenSaveFileDialog(string title, string initialDirectory, string filter, string defaultFileName) =>
        Files.Count > 0 ? Files.Dequeue() : null;

    public void ShowMessageWindow(IMessageHandlerViewModel viewModel)
    {
        Messages.Add(viewModel);
        var option = Choose?.Invoke(viewModel);
        if (option != null)
        {
            viewModel.CommandSubmit.Execute(option);
        }
    }

    public void ShowProgress(Action<IProgressHelper> action) => action(new ProgressHelper(MessageHandler.Instance));

    public void ShowProgressAsync(Func<IProgressHelper, Task> func) => func(new ProgressHelper(MessageHandler.Instance)).GetAwaiter().GetResult();
}
