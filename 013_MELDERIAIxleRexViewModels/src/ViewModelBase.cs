/*
 * Base for these view models: it wires close, save-and-close and hyperlink commands to overridable
 * methods and asks the view to close through the RequestCloseWindow event.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Navigation;

namespace MELDERIA.IxleRex.ViewModels;

public abstract class ViewModelBase : NotifyChangeBase, IViewModelBase
{
    public ICommand CommandClose { get; set; }
    public ICommand CommandSaveAndClose { get; set; }
    public ICommand CommandSaveAndCloseAsync { get; set; }
    public ICommand CommandOpenHyperlink { get; set; }

    public delegate void CloseWindow(bool? dialogResult);
    public event CloseWindow RequestCloseWindow;

    public ViewModelBase()
    {
        CommandClose = new RelayCommand(_ => Close());
        CommandSaveAndClose = new RelayCommand(_ => SaveAndClose());
        CommandSaveAndCloseAsync = new RelayCommand(async _ => await SaveAndCloseAsync());
        CommandOpenHyperlink = new RelayCommand(o => Hyperlink_RequestNavigate(o as RequestNavigateEventArgs));
    }

    public virtual void Close()
    {
        // Close passes null as the dialog result and SaveAndClose passes true; with no subscriber,
        // neither does anything.
        RequestCloseWindow?.Invoke(null);
    }

    public virtual void SaveAndClose()
    {
        RequestCloseWindow?.Invoke(true);
    }

    public virtual void BeforeClose(bool? dialogResult) { }

    protected virtual Task SaveAndCloseAsync()
    {
        SaveAndClose();
        // Defaults to the synchronous SaveAndClose and an already completed task; subclasses can
        // override it for asynchronous work.
        return Task.CompletedTask;
    }

    protected void GoToWebsite(string url)
    {
        try
        {
            ProcessHandler.StartFromUri(url);
        }
        catch (Win32Exception)
        {
            // If starting from the URI throws a Win32Exception, the URL is handed to Iexplore.exe
            // through the shell instead.
            var info = new ProcessStartInfo("Iexplore.exe", url) { UseShellExecute = true };
            Process.Start(info);
        }
    }

    private void Hyperlink_RequestNavigate(RequestNavigateEventArgs eventArgs)
    {
        // Expects the command parameter to be the hyperlink's RequestNavigateEventArgs and opens
        // its absolute URI.
        GoToWebsite(eventArgs.Uri.AbsoluteUri);
    }
}
