/*
 * Contract for the software update window. It shows download state flags, download and install
 * commands, a notification opt-out and a what's-new URL.
 */
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface ISoftwareUpdatesViewModel : IViewModelBase
  {
    bool IsWindowClosed { get; set; }
    ICommand CommandDownload { get; }
    ICommand CommandInstall { get; }
    bool DownloadHasFailed { get; }
    bool DownloadHasFinished { get; }
    bool IsDownloading { get; }
    bool IsOnStartScreen { get; }
    bool SuppressUpdateNotifications { get; set; }
    string WhatsNewURL { get; }
    /// <summary>
    /// Settable flag the update flow can use to say the application is closing.
    /// </summary>
    bool IsClosingApplication { get; set; }
  }
}
