/*
 * Contract for one editable value row with validation state and a clear-row command.
 */
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface ISubObject
  {
    string InvalidReasonPhrase { get; set; }
    bool IsValid { get; set; }
    string Value { get; set; }
    ICommand ClearRow { get; set; }
    bool CanRemove { get; set; }

    /// <summary>
    /// Sets value, validity and reason together, so the three stay consistent.
    /// </summary>
    void Update(string newValue, bool newIsValid, string newInvalidReasonPhrase);

    void Validate();
  }
}
