/*
 * Holds one KLIC layer mapping for the settings screen (description, code, colour, line weight and
 * line type) and turns it back into a KlicLayerMapping for storage. Changing Color or LineWeight
 * marks the mapping as modified. The constructor assigns IsModified last, so the flag passed in
 * replaces the one those setters just forced to true. EditColor fetches a colour from the document
 * manager's colour dialog. ConvertToMapping turns the enum-coded line weight back into a real
 * number.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Klic
{
    public class KlicMappingViewModel : ViewModelBase, IKlicMappingViewModel
    {
        #region Properties
        
        private readonly IDocumentManager _documentManager;

        public ICommand CommandEditColor { get; set; }
        public string Description { get; }
        public string Code { get; }

        private bool _isModified;
        /// <summary>
        /// Raises a change notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set
            {
                _isModified = value; 
                NotifyPropertiesChanged(nameof(IsModified));
            }
        }

        private IEntityColor _color;
        public IEntityColor Color
        {
            get => _color;
            set
            {
                _color = value;
                // Every assignment counts as an edit, including the constructor's and a reset's,
                // so code that restores defaults must clear IsModified after setting the colour.
                IsModified = true;
                NotifyPropertiesChanged(nameof(Color));
            }
        }

        private LineWeight _lineWeight;
        public LineWeight LineWeight
        {
            get => _lineWeight;
            set
            {
                _lineWeight = value;
                IsModified = true;
                NotifyPropertiesChanged(nameof(LineWeight));
            }
        }
        public string LineType { get; }
        public IEnumerable<LineWeight> LineWeightOptions { get; set; }

        #endregion Properties
        
        #region Constructors

        public KlicMappingViewModel(IDocumentManager documentManager, string description, string code, IEntityColor color, LineWeight lineWeight, string lineType, bool isModified)
        {
            _documentManager = documentManager;
            Description = description;
            Code = code;
            Color = color;
            LineWeight = lineWeight;
            LineType = lineType;
            // Must come after Color and LineWeight: their setters have just set IsModified to
            // true, and this restores the caller's flag.
            IsModified = isModified;

            // Lists every LineWeight value, sorted by its numeric value rather than its
            // declaration order.
            LineWeightOptions = System.Enum.GetValues(typeof(LineWeight)).Cast<LineWeight>().OrderBy(x => (int)x);
            CommandEditColor = new RelayCommand(_ => EditColor(), actionName: "Settings - KLIC - Bewerk kleur (mapping)");
        }

        #endregion Constructors

        #region Public methods

        public IKlicLayerMapping ConvertToMapping()
        {
            // lineWeight is coded in de lineWeight Enum, but has a value equal to the real lineweight * 100... 
            var lw = (int)LineWeight / (double)100;
            // Because of the "as" cast, a colour that is not the concrete EntityColor type reaches
            // the mapping as null.
            return new IxleRex.Data.DataModels.Klic.KlicLayerMapping(Code, Color as IxleRex.Data.DataModels.GeoData.EntityColor, Description, LineType, lw);
        }

        #endregion public methods

        #region private methods

        private void EditColor()
        {
            var color = _documentManager.ShowColorDialog(Color);
            // A null result from the dialog keeps the current colour.
            Color = color ?? Color;
        }

        #endregion private methods
    }
}
