/*
 * Contract for the cloud job notification list, with download, cancel and remove commands.
 */
using MELDERIA.Desktop.Common.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INotificationViewModel
  {
    /// <summary>
    /// Thread-aware collection, so jobs can be added or changed from several threads.
    /// </summary>
    MultiThreadObservableCollection<ICloudJob> CloudJobs { get; set; }
    System.Windows.Input.ICommand CommandDownload { get; }
    System.Windows.Input.ICommand CommandCancel { get; }
    System.Windows.Input.ICommand CommandRemove { get; }
  }
}
