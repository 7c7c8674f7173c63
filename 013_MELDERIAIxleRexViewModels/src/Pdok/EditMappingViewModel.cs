/*
 * Holds the editable style overrides for one mapping: fill color, line color, line type and line
 * weight. They are loaded from an existing IPdokOverride or set to ByLayer defaults, and
 * ConvertToDataModel turns them back into a PdokOverride. Each override setter raises a change
 * notification, but sets IsModified only when it replaces a value that was already assigned, so
 * first assignments do not count as edits. The two color commands open the document manager's
 * color dialog and tag their telemetry with the concrete subclass. Subclasses supply MappingId and
 * Theme, which ConvertToDataModel copies into the data model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public abstract class EditMappingViewModel : ViewModelBase, IEditMappingViewModel
    {
        private readonly IDocumentManager _documentManager;
        private bool _isLineTypeValid;
        private IEntityColor _fillColorOverride;
        private IEntityColor _lineColorOverride;
        private string _lineTypeOverride;
        private LineWeight? _lineWeightOverride;
        private bool _isModified;

        /// <summary>
        /// An existing override marks the view model as modified up front, because its values land
        /// in null fields and the setters would not flag them. Its line weight is a fraction scaled
        /// by 100 into the enum: 0.35 becomes Math.Round(35.0) = 35, which ConvertToDataModel
        /// divides back to 0.35.
        /// </summary>
        public EditMappingViewModel(IDocumentManager documentManager, IPdokOverride pdokOverride)
        {
            _documentManager = documentManager;
            if (pdokOverride != null)
            {
                IsModified = true;

                FillColorOverride = pdokOverride.FillColor;
                LineColorOverride = pdokOverride.LineColor;
                LineTypeOverride = pdokOverride.LineType;
                LineWeightOverride = (LineWeight)Math.Round(100 * pdokOverride.LineWeight);
            }
            else
            {
                SetDefaultValues();
            }

            // Nothing in this class sets the flag to false, so IsValid starts and stays true here.
            IsLineTypeValid = true;

            CommandEditFillColor = new RelayCommand(_ =>
                {
                    // The dialog result replaces the current color only when it is non-null; a
                    // null result leaves the color as it was.
                    FillColorOverride = SelectColor(FillColorOverride) ?? FillColorOverride;
                },
                null,
                "Settings - PDOK - Bewerk vulkleur",
                CreateTelemetryDefinitions()
                );


            CommandEditLineColor = new RelayCommand(_ =>
                {
                    LineColorOverride = SelectColor(LineColorOverride) ?? LineColorOverride;
                },
                null,
                "Settings - PDOK - Bewerk lijnkleur",
                CreateTelemetryDefinitions()
            );

            // Lists every LineWeight value, ordered by its integer value.
            LineWeightOptions = Enum.GetValues(typeof(LineWeight)).Cast<LineWeight>().OrderBy(x => (int)x);
        }

        public abstract int MappingId { get; }
        public abstract string Theme { get; }

        public ICommand CommandEditFillColor { get; set; }
        public ICommand CommandEditLineColor { get; set; }

        public bool IsModified
        {
            get => _isModified;
            set
            {
                _isModified = value;
                NotifyPropertiesChanged(nameof(IsModified));
            }
        }

        public IEnumerable<LineWeight> LineWeightOptions { get; set; }

        public IEntityColor FillColorOverride
        {
            get => _fillColorOverride;
            set
            {
                // The first assignment from null is not treated as an edit; replacing a non-null
                // color is.
                if (_fillColorOverride != value)
                {
                    if (_fillColorOverride != null)
                    {
                        IsModified = true;
                    }

                    _fillColorOverride = value;
                    NotifyPropertiesChanged(nameof(FillColorOverride));
                }
            }
        }

        public IEntityColor LineColorOverride
        {
            get => _lineColorOverride;
            set
            {
                if (_lineColorOverride != value)
                {
                    if (_lineColorOverride != null)
                    {
                        IsModified = true;
                    }

                    _lineColorOverride = value;
                    NotifyPropertiesChanged(nameof(LineColorOverride));
                }
            }
        }

        public string LineTypeOverride
        {
            get => _lineTypeOverride;
            set
            {
                if (_lineTypeOverride != value)
                {
                    // An empty previous line type counts as unset, like null, so replacing it does
                    // not mark the mapping as modified.
                    if (!string.IsNullOrEmpty(_lineTypeOverride))
                    {
                        IsModified = true;
                    }

                    _lineTypeOverride = value;
                    NotifyPropertiesChanged(nameof(LineTypeOverride));
                }
            }
        }

        public LineWeight LineWeightOverride
        {
            // Null is only possible before the first assignment; callers then see ByLayer.
            get => _lineWeightOverride ?? LineWeight.ByLayer;
            set
            {
                if (_lineWeightOverride != value)
                {
                    // The nullable backing field is what tells a first assignment apart from an
                    // edit; the getter cannot, because it maps null to ByLayer.
                    if (_lineWeightOverride != null)
                    {
                        IsModified = true;
                    }

                    _lineWeightOverride = value;
                    NotifyPropertiesChanged(nameof(LineWeightOverride));
                }
            }
        }

        /// <summary>
        /// Validity rests on the line type flag alone.
        /// </summary>
        public bool IsValid => IsLineTypeValid;
        public bool IsLineTypeValid
        {
            get => _isLineTypeValid;
            set
            {
                _isLineTypeValid = value;
                NotifyPropertiesChanged(nameof(IsLineTypeValid));
            }
        }

        public PdokOverride ConvertToDataModel()
        {
            // Colors that are not EntityColor instances become null through the as casts. The line
            // weight is divided by 100.0, so LineWeight value 35 is stored as 0.35.
            return new PdokOverride(MappingId, FillColorOverride as EntityColor, LineColorOverride as EntityColor, LineTypeOverride, (int)LineWeightOverride / 100.0, Theme);
        }

        /// <summary>
        /// The defaults go through the setters, which flag IsModified because the fields already
        /// hold values. Clearing the flag afterwards is what leaves a reset mapping unmodified.
        /// </summary>
        public void Reset()
        {
            SetDefaultValues();
            IsModified = false;
        }

        private IEntityColor SelectColor(IEntityColor startColor)
        {
            return _documentManager.ShowColorDialog(startColor);
        }

        private void SetDefaultValues()
        {
            FillColorOverride = EntityColor.ByLayer();
            LineColorOverride = EntityColor.ByLayer();
            LineTypeOverride = "ByLayer";
            LineWeightOverride = LineWeight.ByLayer;
        }

        /// <summary>
        /// Each command gets its own dictionary. The Type entry reports BGT or BRK from the runtime
        /// subclass, and Unknown for any other subclass.
        /// </summary>
        private IDictionary<string, Func<object, object>> CreateTelemetryDefinitions()
        {
            return new Dictionary<string, Func<object, object>>
            {
                { "Type", x => this is EditBgtMappingViewModel ? "BGT" : (this is EditBrkMappingViewModel? "BRK" : "Unknown")}
            };
        }
    }
}
