/*
 * Contract for a progress display: settable Current and Total, a read-only Display text, an
 * indeterminate flag and a cancel command.
 */
namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IProgressViewModel
  {
    int Current { get; set; }
    int Total { get; set; }
    string Display { get; }
    bool IsIndeterminate { get; }
    System.Windows.Input.ICommand CommandCancel { get; }
  }
}
