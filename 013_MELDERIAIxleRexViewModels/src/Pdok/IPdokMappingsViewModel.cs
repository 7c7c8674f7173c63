/*
 * Exposes state for editing BGT and BRK mappings: which set is selected, the mappings of each,
 * themes, column visibility by string key, and commands for resetting or removing overrides, with
 * SaveOverrides as a separate explicit step.
 */
using System.Collections.Generic;
using System.Windows.Input;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public interface IPdokMappingsViewModel
    {
        bool IsBgtSelected { get; set; }
        bool IsBrkSelected { get; set; }

        IEnumerable<IEditBgtMappingViewModel> BgtMappings { get; set; }
        /// <summary>
        /// Get-only, unlike BgtMappings, so callers cannot replace this collection through the
        /// interface.
        /// </summary>
        IEnumerable<IEditBrkMappingViewModel> BrkMappings { get; }
        IPdokTheme SelectedTheme { get; set; }
        IEnumerable<IPdokTheme> BgtThemes { get; set; }
        IDictionary<string, bool> ShowColumns { get; set; }
        ICommand CommandResetOverrides { get; set; }
        ICommand CommandRemoveOverride { get; set; }

        bool EnableResetAllBgt { get; }

        void SaveOverrides();
    }
}
