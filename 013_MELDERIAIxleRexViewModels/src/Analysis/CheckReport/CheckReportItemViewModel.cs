/*
 * Copies the check result of one checked drawing item into read-only properties for the check
 * report. Each property is assigned once in the constructor, and only Source can still be changed,
 * by derived classes.
 */
namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport
{
    using System.Collections.Generic;
    using MELDERIA.IxleRex.Interfaces.Models;
    using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
    using MELDERIA.IxleRex.ViewModels.Interfaces;

    /// <summary>
    /// Base class for any Check-Report Item View Model.
    /// </summary>
    public abstract class CheckReportItemViewModel : ViewModelBase, ICheckReportItemViewModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="checkedItem">Checked item.</param>
        public CheckReportItemViewModel(ICheckedItem checkedItem)
        {
            // A null checkedItem throws a NullReferenceException here, before any property is set.
            DisplayName = checkedItem.DisplayName;
            LayerName = checkedItem.LayerName;
            Color = checkedItem.Color;
            LineWeight = checkedItem.LineWeight;
            LineType = checkedItem.LineType;
            IsNlcsStandard = checkedItem.IsNlcsStandard;
            IsValid = checkedItem.IsValid;
            IsValidColor = checkedItem.IsValidColor;
            IsValidLineType = checkedItem.IsValidLineType;
            IsValidLineWeight = checkedItem.IsValidLineWeight;
            // The sequence reference is stored as given; the messages are not enumerated here.
            ErrorMessages = checkedItem.ErrorMessages;
            // Source has the only setter, and it is protected so derived classes can replace the
            // value after this constructor runs.
            Source = checkedItem.Source;
        }

        /// <inheritdoc/>
        public string DisplayName { get; }

        /// <inheritdoc/>
        public string LayerName { get; }

        /// <inheritdoc/>
        public IEntityColor Color { get; }

        /// <inheritdoc/>
        public double LineWeight { get; }

        /// <inheritdoc/>
        public string LineType { get; }

        /// <inheritdoc/>
        public bool IsNlcsStandard { get; }

        /// <inheritdoc/>
        public bool IsValid { get; }

        /// <inheritdoc/>
        public bool IsValidColor { get; }

        /// <inheritdoc/>
        public bool IsValidLineType { get; }

        /// <inheritdoc/>
        public bool IsValidLineWeight { get; }

        /// <inheritdoc/>
        public IEnumerable<string> ErrorMessages { get; }

        /// <inheritdoc/>
        public string Source { get; protected set; }
    }
}
