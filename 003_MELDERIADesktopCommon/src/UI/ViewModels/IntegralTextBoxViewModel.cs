/*
 * Integer counterpart with StepSize fixed at 1; RawValue is parsed with the current culture, and
 * unparseable text reads as 0 regardless of MinValue.
 */
using MELDERIA.Desktop.Common.Models;
using System.Windows.Input;

namespace MELDERIA.Desktop.Common.UI.ViewModels;

public class IntegralTextBoxViewModel : NumericTextBoxViewModel<int>
{
    public IntegralTextBoxViewModel()
    {
        StepSize = 1;
        CommandDecreaseValue = new RelayCommand(_ => Value -= StepSize);
        CommandIncreaseValue = new RelayCommand(_ => Value += StepSize);
    }

    public override int Value
    {
        get => int.TryParse(RawValue, out var value) ? value : 0;
        set => RawValue = value.ToString();
    }

    public override bool CanDecreaseValue => !MinValue.HasValue || Value - StepSize >= MinValue.Value;

    public override bool CanIncreaseValue => !MaxValue.HasValue || Value + StepSize <= MaxValue.Value;

    protected override void HandleTextInput(TextCompositionEventArgs e)
    {
        // Only chunks that parse as an integer pass, so a lone minus sign is blocked.
        if (int.TryParse(e.Text, out _)) return;
        e.Handled = true;
    }

    /// <summary>
    /// A minimum of 5 gives 5, and a minimum of -3 gives 0.
    /// </summary>
    protected override void SetDefaultValue() => Value = MinValue == null ? 0 : Math.Max(0, MinValue.Value);
}
