/*
 * Mirrors progress events from an IProgressHelper into bindable Current and Total values, forwards
 * cancellation to the helper, and shows a translated action description.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Utils;
using System.Windows.Input;
using IProgressHelper = MELDERIA.IxleRex.Core.Interfaces.IProgressHelper;

namespace MELDERIA.IxleRex.ViewModels;

public class ProgressViewModel : ViewModelBase, Interfaces.IProgressViewModel
{
    private readonly IProgressHelper _progressHelper;
    private int _current;
    private int _total;

    public ICommand CommandCancel { get; set; }
    public bool IsIndeterminate { get; set; }
    public string Display { get; private set; }
    public int Current
    {
        get => _current;
        set
        {
            _current = value;
            NotifyPropertyChanged(nameof(Current));
        }
    }
    public int Total
    {
        get => _total;
        set
        {
            _total = value;
            NotifyPropertyChanged(nameof(Total));
        }
    }

    public ProgressViewModel(IProgressHelper progressHelper, string actionDescription = "")
    {
        _progressHelper = progressHelper;
        // The event passes the total first and the current count second; each assignment raises
        // its own change notification.
        _progressHelper.ProgressUpdated += (t, c) =>
        {
            Current = c;
            Total = t;
        };
        CommandCancel = new RelayCommand(_ => Cancel());
        UpdateDisplayText(actionDescription);
    }

    public void Cancel()
    {
        _progressHelper.Cancel();
    }

    public void UpdateDisplayText(string actionDescription)
    {
        // For "Download" the key looked up is "Progress_Download"; with no translation, the raw
        // text "Download" is shown.
        var key = $"Progress_{actionDescription}";
        var value = Resource.GetTranslatedValueByKey(key);
        if (string.IsNullOrEmpty(value))
            value = actionDescription;

        // Display raises no change notification, so a new text reaches the view only when the
        // property is read again.
        Display = value;
    }
}
