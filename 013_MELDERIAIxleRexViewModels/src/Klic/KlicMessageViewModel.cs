/*
 * Wraps one KLIC message that is already loaded in the drawing, for display in a list. Its border,
 * name, type and number are read straight from the wrapped KlicMessage. The only state of its own
 * is IsSelected, which the zoom command sets to highlight the current message.
 */
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Klic
{
    public class KlicMessageViewModel : ViewModelBase, IKlicMessageViewModel
    {
        #region Properties
        
        private readonly KlicMessage _klicMessage;

        /// <summary>
        /// Exposes the wrapped message so a removal can hand it back to the KLIC service.
        /// </summary>
        public KlicMessage Message => _klicMessage;
        public IPolyline Border => _klicMessage.Border;
        public string Name => _klicMessage.Name;
        public KlicMessageType Type => _klicMessage.Type;
        public string KlicNumber => _klicMessage.KlicNumber;

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertiesChanged(nameof(IsSelected));
            }
        }

        #endregion Properties
        
        #region Constructors

        public KlicMessageViewModel(KlicMessage klicMessage)
        {
            _klicMessage = klicMessage;
            IsSelected = false;
        }

        #endregion Constructors
    }
}
