/*
 * Generic contract for a list shown through a moving window.
 */
using System.Collections.ObjectModel;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IScrollableList<T>
  {
    /// <summary>
    /// Name spelled VisibileList; callers must use it as written.
    /// </summary>
    ObservableCollection<T> VisibileList { get; }

    void ScrollDown();

    void ScrollUp();
  }
}
