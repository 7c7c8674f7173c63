/*
 * Holds a list of selectable PDOK themes with a select-all toggle that pushes its state onto every
 * item through SelectableItem.SelectAll.
 */
using System.Collections.Generic;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Common;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public class PdokThemesViewModel : ViewModelBase, IPdokThemesViewModel
    {
        #region Fields

        private List<SelectableItem<IPdokTheme>> _themes;
        private bool? _selectAll;

        #endregion

        #region Constructors

        public PdokThemesViewModel(List<SelectableItem<IPdokTheme>> themes)
        {
            Themes = themes;
        }

        #endregion

        #region Properties

        public bool SelectAll
        {
            // The getter reports true until the toggle is first set, because the backing field
            // starts null.
            get => _selectAll.GetValueOrDefault(true);
            set
            {
                var before = _selectAll;
                _selectAll = value;

                // The first assignment of false is stored without touching the items; after that,
                // every assignment is applied. Example: new → set false → items unchanged, getter
                // false; then set true → all items selected.
                if (before != null || value)
                {
                    SelectableItem<IPdokTheme>.SelectAll(Themes, (bool) _selectAll);
                }
            } 
        }

        public List<SelectableItem<IPdokTheme>> Themes
        {
            get => _themes;
            set { _themes = value; NotifyPropertyChanged(nameof(Themes)); }
        }

        #endregion
    }
}
