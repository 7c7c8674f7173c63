/*
 * Drives the slope-hatching tool panel: option properties read and write the shared TaludSettings
 * and supply defaults where a setting is unset, and the insert command hands the work to the talud
 * service. While an insert runs, the can-execute flag is false, so a second insert cannot start
 * until the first has finished.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.UI.ViewModels;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Tools
{
    public class ToolsViewModel : ViewModelBase, IToolsViewModel
    {
        private readonly ITaludService _taludService;
        private readonly TaludSettings _taludSettings;
        private bool _canRunInsertCommand = true;

        public ToolsViewModel(ITaludService taludService, INlcsSettingsViewModel nlcsSettingsViewModel, TaludSettings taludSettings)
        {
            _taludService = taludService;
            NlcsSettingsViewModel = nlcsSettingsViewModel;
            _taludSettings = taludSettings;
            // Can-execute reads CanRunInsertCommand, which Insert switches off and back on around
            // the service call.
            CommandInsert = new RelayCommand(async _ => await Insert(), _ => CanRunInsertCommand, "Tools - Invoegen taludarceringen");

            // The text box starts from the current DrawDistance and does not go below 1.0.
            DrawDistanceViewModel = new DecimalTextBoxViewModel(1.0, DrawDistance)
            {
                MinValue = 1.0
            };
        }

        public ICommand CommandInsert { get; set; }
        public NumericTextBoxViewModel<double> DrawDistanceViewModel { get; }

        public double DrawDistance
        {
            // Unset settings fall back here: distance 2, perpendicular and divided both true. The
            // setters write into the settings, so a fallback is stored only once a value is
            // assigned.
            get => _taludSettings.DrawDistance ?? 2;
            set => _taludSettings.DrawDistance = value;
        }

        public bool DrawPerpendicular
        {
            get => _taludSettings.DrawPerpendicular ?? true;
            set => _taludSettings.DrawPerpendicular = value;
        }

        public bool DrawDivided
        {
            get => _taludSettings.DrawDivided ?? true;
            set => _taludSettings.DrawDivided = value;
        }

        public bool CanRunInsertCommand
        {
            get => _canRunInsertCommand;
            set
            {
                _canRunInsertCommand = value;
                NotifyPropertiesChanged(nameof(CanRunInsertCommand));
            }
        }

        public INlcsSettingsViewModel NlcsSettingsViewModel { get; }

        public async Task Insert()
        {
            CanRunInsertCommand = false;
            await _taludService.Insert();
            CanRunInsertCommand = true;
        }
    }
}
