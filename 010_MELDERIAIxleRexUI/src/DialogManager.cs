/*
 * Creates WPF windows around view models and shows them, either on the calling thread or on new
 * STA threads that each run their own dispatcher loop. The dialog methods hand their window and
 * view model to OpenDialog or OpenModal, which link the view model's RequestCloseWindow to closing
 * the window, call BeforeClose while it closes, and remove that handler once it has closed.
 * Message, progress and update windows each get a background STA thread, and the caller blocks on
 * an AutoResetEvent until that thread signals. Close requests for those windows go through
 * CloseWindow_ThreadSafe, which runs the close on the window's own dispatcher.
 */
#region Using Directives
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Microsoft.Win32;

using MELDERIA.IxleRex.ViewModels;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Utils;
using MELDERIA.IxleRex.UI.Analysis.CheckReport;
using MELDERIA.IxleRex.UI.Nlcs;
using MELDERIA.IxleRex.UI.Pdok;
using MELDERIA.IxleRex.UI.Settings;
using MELDERIA.IxleRex.UI.Updates;
#endregion

namespace MELDERIA.IxleRex.UI;

public class DialogManager : IDialogManager
{
    #region Constructors

    public DialogManager()
    {
    }

    #endregion

    #region File Browser

    /// <summary>
    /// Returns null when the dialog is cancelled, so callers must check for null before using the
    /// path.
    /// </summary>
    public string? OpenFileBrowser(string title, string initialDirectory, string filter)
    {
        var dialog = new OpenFileDialog
        {
            Title = title,
            Filter = filter,
            InitialDirectory = initialDirectory
        };

        var result = dialog.ShowDialog();

        return result == true ? dialog.FileName : null;
    }

    /// <summary>
    /// Unlike OpenFileBrowser, a cancelled dialog gives an empty string here, not null.
    /// </summary>
    public string OpenSaveFileDialog(string title, string initialDirectory, string filter, string defaultFileName)
    {
        var dialog = new SaveFileDialog
        {
            Title = title,
            Filter = filter,
            InitialDirectory = initialDirectory,
            FileName = defaultFileName
        };

        var result = dialog.ShowDialog();

        return result == true ? dialog.FileName : string.Empty;
    }

    #endregion

    #region Dialogs

    /// <summary>
    /// Each OpenDialog_ method below blocks until its window closes and returns ShowDialog's
    /// result, which is the dialogResult the view model passed with RequestCloseWindow when it
    /// closed the window.
    /// </summary>
    public bool? OpenDialog_Settings(ISettingsViewModel viewModel)
    {
        var window = new SettingsWindow(viewModel);

        return OpenDialog(window, viewModel as ViewModelBase);
    }

    public bool? OpenDialog_ChoosePdokThemes(IPdokThemesViewModel viewModel)
    {
        var window = new ThemesWindow(viewModel);

        return OpenDialog(window, viewModel as ViewModelBase);
    }

    public bool? OpenDialog_NlcsBrowser(INlcsBrowserViewModel viewModel)
    {
        var window = new NlcsObjectBrowser(viewModel);

        // Clear the DataContext of the window when the window is closed.
        window.Closed += (_, _) =>
        {
            // Dropping the DataContext detaches the window's bindings from the view model once the
            // window is gone.
            window.DataContext = null;
        };

        return OpenDialog(window, viewModel as ViewModelBase);
    }

    public bool? OpenDialog_EditCustomLibraryObject(ICustomLayerViewModel viewModel)
    {
        var window = new CustomLibraryObjectEditor(viewModel);

        return OpenDialog(window, viewModel as ViewModelBase);
    }

    public bool? OpenDialog_EditCustomInsert(ICustomInsertViewModel viewModel)
    {
        var window = new CustomInsertEditor(viewModel);

        return OpenDialog(window, viewModel as ViewModelBase);
    }

    public bool? OpenDialog_NlcsStyleSettings(IStyleSettingsViewModel viewModel)
    {
        var window = new NlcsStyleSettingsWindow(viewModel);

        return OpenDialog(window, viewModel as ViewModelBase);
    }

    public bool? OpenDialog_AttributesEditor(IBlockAttributesViewModel viewModel)
    {
        var window = new BlockAttributesEditor(viewModel);

        return OpenDialog(window, viewModel as ViewModelBase);
    }

    /// <summary>
    /// Same as the other dialogs, but the dialog result is discarded.
    /// </summary>
    public void OpenDialog_BgtResetPrompt(IBgtResetOverridesPromptViewModel viewModel)
    {
        var window = new BgtResetOverridesPrompt(viewModel);

        OpenDialog(window, viewModel as ViewModelBase);
    }

    #endregion
    #region Modals

    /// <summary>
    /// Despite the name, OpenModal shows the window with Show, so this returns at once without
    /// waiting for the window to close.
    /// </summary>
    public void OpenModal_NlcsReportDetails(ICheckReportDetailsViewModel viewModel)
    {
        var window = new CheckReportDetailWindow(viewModel);

        OpenModal(window, viewModel as ViewModelBase);
    }

    #endregion

    #region Message

    public void ShowMessageWindow(IMessageHandlerViewModel viewModel)
    {
        // The call only returns after the message window has been closed, because the worker
        // thread signals only after ShowDialog returns.
        ShowMessageWindow_ThreadSafe(viewModel);
    }

    #endregion
    #region Progress

    /// <summary>
    /// The action runs synchronously on the caller's thread, and no window exists until the helper
    /// raises ProgressStarted. Every ProgressStarted opens a new progress window on its own thread,
    /// all sharing one view model.
    /// </summary>
    public void ShowProgress(Action<IProgressHelper> action)
    {
        // Initialize the necessary objects.
        var progressHelper = new ProgressHelper(MessageHandler.Instance);
        var progressViewModel = new ProgressViewModel(progressHelper, "");

        // Subscribe to the necessary events.
        progressHelper.ProgressStarted += (isIndeterminate, description) =>
        {
            InitializeProgress(progressViewModel, progressHelper, isIndeterminate, description);
        };

        // Invoke the action that is handed over, which uses the given IProgressHelper.
        action.Invoke(progressHelper);
    }

    /// <summary>
    /// The returned Task is not awaited, so this method returns as soon as the function first
    /// yields, and the rest of its work and any progress windows follow later.
    /// </summary>
    public void ShowProgressAsync(Func<IProgressHelper, Task> func)
    {
        // Initialize the necessary objects.
        var progressHelper = new ProgressHelper(MessageHandler.Instance);
        var progressViewModel = new ProgressViewModel(progressHelper, "");

        // Subscribe to the necessary events.
        progressHelper.ProgressStarted += (isIndeterminate, description) =>
        {
            InitializeProgress(progressViewModel, progressHelper, isIndeterminate, description);
        };

        // Invoke the action that is handed over, which uses the given IProgressHelper.
        func.Invoke(progressHelper);
    }

    #endregion
    #region SoftwareUpdates

    public void OpenDialog_SoftwareUpdates(ISoftwareUpdatesViewModel viewModel, bool isResourceUpdate)
    {
        // Runs on the worker thread, so the window and its dispatcher belong to that thread and
        // not to the caller's.
        void ShowUpdates()
        {
            Window window;

            // Create a new window based on the type of update.
            if (isResourceUpdate)
            {
                window = new ResourceUpdateWindow(viewModel);
            }
            else
            {
                window = new SoftwareUpdateWindow(viewModel);
            }

            // Subscribe to the necessary events.
            viewModel.RequestCloseWindow += _ => CloseWindow_ThreadSafe(window);

            window.Closed += (_, _) => viewModel.IsWindowClosed = true;

            // ShowDialog blocks the worker thread until the window closes, so the caller stays
            // blocked on the wait handle for the whole time the window is open.
            window.ShowDialog();
        }

        // Show the window in a separate thread.
        using var waitHandle = new AutoResetEvent(false);

        var thread = new Thread(() =>
        {
            ShowUpdates();

            waitHandle.Set();

            // Keeps the worker thread's dispatcher processing after the window has closed, and the
            // thread never leaves this loop.
            Dispatcher.Run();
        })
        {
            // The new thread gets a UI culture built from the caller's CurrentCulture name, so the
            // window uses the same language as the rest of the application.
            CurrentUICulture = new CultureInfo(CultureInfo.CurrentCulture.Name),
            IsBackground = true
        };

        // WPF windows can only be created on a single-threaded apartment thread, so this must be
        // set before Start.
        thread.SetApartmentState(ApartmentState.STA);

        thread.Start();

        waitHandle.WaitOne();
    }

    #endregion

    #region InfoWindow

    /// <summary>
    /// Runs on the caller's thread and blocks until the window closes. The close handler is removed
    /// once the window has closed, so a later request from the same view model cannot reach this
    /// window.
    /// </summary>
    public bool? OpenDialog_InfoWindow(IInfoViewModel infoViewModel)
    {
        var window = new InfoWindow(infoViewModel);

        void OnRequestCloseWindow(bool? dialogResult)
        {
            CloseWindow_ThreadSafe(window);
        }

        // Subscribe to the necessary events.
        window.Closed += (_, _) =>
        {
            infoViewModel.IsWindowClosed = true;
        };

        infoViewModel.RequestCloseWindow += OnRequestCloseWindow;

        window.Closed += (_, _) => infoViewModel.RequestCloseWindow -= OnRequestCloseWindow;

        window.Closed += (_, _) =>
        {
            infoViewModel.IsWindowClosed = true;
        };

        return window.ShowDialog();
    }
    
    #endregion

    #region Private Methods

    /// <summary>
    /// Blocks the caller until the message window has been closed, since ShowDialog only returns on
    /// close and the event is set after it.
    /// </summary>
    private void ShowMessageWindow_ThreadSafe(IMessageHandlerViewModel viewModel)
    {
        using var waitHandle = new AutoResetEvent(false);

        var thread = new Thread(() =>
        {
            var window = new MessageWindow(viewModel);

            viewModel.RequestCloseWindow += _ => CloseWindow_ThreadSafe(window);

            window.ShowDialog();

            waitHandle.Set();

            Dispatcher.Run();
        })
        {
            CurrentUICulture = new CultureInfo(CultureInfo.CurrentCulture.Name),
            IsBackground = true
        };

        thread.SetApartmentState(ApartmentState.STA);

        thread.Start();

        waitHandle.WaitOne();
    }

    /// <summary>
    /// Unlike the message window, the progress window is opened with Show, so the caller is
    /// released as soon as it appears. The window closes on its own thread when the helper raises
    /// ProgressFinished.
    /// </summary>
    private void InitializeProgress(ProgressViewModel viewModel, ProgressHelper progressHelper, bool isIndeterminate, string actionDescription)
    {
        using var progressWindowWaitHandle = new AutoResetEvent(false);

        var thread = new Thread(() =>
        {
            // Set the right description and type of progress bar.
            viewModel.IsIndeterminate = isIndeterminate;
            viewModel.UpdateDisplayText(actionDescription);

            // Create the window.
            var window = new ProgressWindow(viewModel);

            // Subscribe to the necessary events.
            progressHelper.ProgressFinished += () => CloseWindow_ThreadSafe(window);

            // Open the window.
            window.Show();

            progressWindowWaitHandle.Set();

            Dispatcher.Run();
        })
        {
            CurrentUICulture = new CultureInfo(CultureInfo.CurrentCulture.Name),
            IsBackground = true
        };

        thread.SetApartmentState(ApartmentState.STA);

        thread.Start();

        progressWindowWaitHandle.WaitOne();
    }

    /// <summary>
    /// A close request first sets DialogResult and then closes, so Closing can pass that result to
    /// BeforeClose, and ShowDialog returns the same value.
    /// </summary>
    private bool? OpenDialog(Window window, ViewModelBase? viewModel)
    {
        void OnRequestCloseWindow(bool? dialogResult)
        {
            CloseWindow(window, dialogResult);
        }

        // Subscribe to the necessary events.
        viewModel.RequestCloseWindow += OnRequestCloseWindow;

        window.Closing += (s, e) =>
        {
            viewModel.BeforeClose((s as Window).DialogResult);
        };

        window.Closed += (_, _) =>
        {
            viewModel.RequestCloseWindow -= OnRequestCloseWindow;
        };

        return window.ShowDialog();
    }

    /// <summary>
    /// BeforeClose always gets null here, since a window opened with Show has no dialog result.
    /// </summary>
    private void OpenModal(Window window, ViewModelBase? viewModel)
    {
        void OnRequestCloseWindow(bool? dialogResult)
        {
            CloseModal(window);
        }

        // Subscribe to the necessary events.
        viewModel.RequestCloseWindow += OnRequestCloseWindow;

        window.Closing += (s, e) =>
        {
            viewModel.BeforeClose(null);
        };

        window.Closed += (_, _) =>
        {
            viewModel.RequestCloseWindow -= OnRequestCloseWindow;
        };
        
        // Open in a non-modal way.
        window.Show();
    }

    private void CloseWindow(Window window, bool? dialogResult)
    {
        // Setting DialogResult is only allowed on a window opened with ShowDialog, which is why
        // OpenModal's windows use CloseModal instead.
        window.DialogResult = dialogResult;

        window.Close();
    }

    private void CloseModal(Window window)
    {
        window.Close();
    }

    /// <summary>
    /// Any exception thrown by the dispatcher call or by Close is caught and ignored, so a close
    /// request never throws back into the code that raised the event.
    /// </summary>
    private void CloseWindow_ThreadSafe(Window window)
    {
        try
        {
            // Ensure the window is closed in the thread it was created in.
            window.Dispatcher.Invoke(() =>
            {
                window.Close();
            });
        }
        catch (Exception)
        {
        }
    }

    #endregion
}
