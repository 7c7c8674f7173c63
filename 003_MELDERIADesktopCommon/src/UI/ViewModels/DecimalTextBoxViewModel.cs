/*
 * Double-valued numeric text box model: the value lives as invariant-culture text in RawValue, the
 * commands add or subtract StepSize, optional MinValue and MaxValue gate stepping, and typed input
 * is filtered per chunk.
 */
using MELDERIA.Desktop.Common.Models;
using System.Globalization;
using System.Windows.Input;

namespace MELDERIA.Desktop.Common.UI.ViewModels;

public class DecimalTextBoxViewModel : NumericTextBoxViewModel<double>
{
    private readonly double _initialValue;

    public DecimalTextBoxViewModel(double stepSize)
    {
        StepSize = stepSize;
        CommandDecreaseValue = new RelayCommand(_ => Value -= StepSize);
        CommandIncreaseValue = new RelayCommand(_ => Value += StepSize);
    }

    public DecimalTextBoxViewModel(double stepSize, double initialValue) : this(stepSize)
    {
        _initialValue = initialValue;
    }

    public override double Value
    {
        // Text that does not parse reads as MinValue, or as 0 when no minimum is set.
        get => double.TryParse(RawValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var value)
            ? value
            : ((double?)MinValue).GetValueOrDefault();
        set => RawValue = value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Checks the value one step ahead: with step 0.5, value 1.0 and minimum 0.5, 0.5 &gt;= 0.5
    /// holds, so decreasing stays allowed.
    /// </summary>
    public override bool CanDecreaseValue => !MinValue.HasValue || Value - StepSize >= MinValue.Value;

    public override bool CanIncreaseValue => !MaxValue.HasValue || Value + StepSize <= MaxValue.Value;

    protected override void HandleTextInput(TextCompositionEventArgs e)
    {
        // Each typed chunk must parse alone or be a decimal point or minus sign; anything else is
        // swallowed by marking the event handled.
        if (e.Text is "." or "-" || double.TryParse(e.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out _)) return;
        e.Handled = true;
    }

    /// <summary>
    /// The initial value, which is 0 with the one-argument constructor, is raised to MinValue if it
    /// is below it.
    /// </summary>
    protected override void SetDefaultValue() =>
        Value = MinValue == null ? _initialValue : Math.Max(_initialValue, (double)MinValue);
}
