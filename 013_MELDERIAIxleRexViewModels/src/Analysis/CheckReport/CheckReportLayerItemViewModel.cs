/*
 * Adds the layer-name check result to the shared item data and gives items without a source a
 * fallback Source.
 */
namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport
{
    using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
    using MELDERIA.IxleRex.ViewModels.Interfaces;

    /// <summary>
    /// Layer Item View Model for Check-Report.
    /// </summary>
    public class CheckReportLayerItemViewModel : CheckReportItemViewModel, ICheckReportLayerItemViewModel
    {
        public CheckReportLayerItemViewModel(ICheckedLayerItem checkedLayerItem) : base(checkedLayerItem)
        {
            IsValidLayerName = checkedLayerItem.IsLayerNameValid;

            // Runs after the base constructor has copied Source, so null or empty sources become
            // "Model space" and group together.
            if (string.IsNullOrEmpty(Source))
            {
                Source = "Model space";
            }
        }

        /// <inheritdoc/>
        public bool IsValidLayerName { get; }
    }
}
