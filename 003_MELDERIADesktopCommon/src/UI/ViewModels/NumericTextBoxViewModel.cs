using MELDERIA.Desktop.Common.Models;
using System.Windows.Input;

namespace MELDERIA.Desktop.Common.UI.ViewModels;

/// <summary>
/// Holds a number as the text of a text box. The text takes its default value the first time it
/// is read, so limits set after construction are respected.
/// </summary>
public abstract class NumericTextBoxViewModel<T> : NotifyChangeBase where T : struct
{
    private string _rawValue;

    public T StepSize { get; set; }
    public T? MinValue { get; set; }
    public T? MaxValue { get; set; }
    public ICommand CommandDecreaseValue { get; set; }
    public ICommand CommandIncreaseValue { get; set; }

    public string RawValue
    {
        get
        {
            if (_rawValue == null) SetDefaultValue();
            return _rawValue;
        }
        set
        {
            _rawValue = value;
            NotifyPropertiesChanged(nameof(RawValue), nameof(Value), nameof(CanDecreaseValue), nameof(CanIncreaseValue));
        }
    }

    public abstract T Value { get; set; }
    public abstract bool CanDecreaseValue { get; }
    public abstract bool CanIncreaseValue { get; }

    protected abstract void HandleTextInput(TextCompositionEventArgs e);

    protected abstract void SetDefaultValue();
}
