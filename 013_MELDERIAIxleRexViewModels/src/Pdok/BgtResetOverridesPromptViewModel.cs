/*
 * Asks the user whether to reset the BGT overrides for the current theme only or for all themes.
 * Each command records the choice in ResetAll and ResetCurrent, setting exactly one of them to
 * true, and then closes the prompt. The caller reads these flags after the prompt closes; both
 * stay false if it closes another way. The two display texts are translated resources, formatted
 * with the theme as the argument.
 */
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public class BgtResetOverridesPromptViewModel : ViewModelBase, IBgtResetOverridesPromptViewModel
    {
        private readonly ILanguageResourceManager _languageResourceManager;
        private readonly string _theme;

        public BgtResetOverridesPromptViewModel(ILanguageResourceManager languageResourceManager, string theme)
        {
            _languageResourceManager = languageResourceManager;
            _theme = theme;

            CommandResetAll = new RelayCommand(_ => Reset(true));
            CommandResetCurrent = new RelayCommand(_ => Reset(false));
        }

        public ICommand CommandResetCurrent { get; }
        public ICommand CommandResetAll { get; }
        public bool ResetCurrent { get; private set; }
        public bool ResetAll { get; private set; }
        public string ResetCurrentDisplay => string.Format(_languageResourceManager.GetTranslatedTextValue("Settings", "Pdok", "Bgt", "ResetPrompt", "Selected"), _theme);
        public string DetailText => string.Format(_languageResourceManager.GetTranslatedTextValue("Settings", "Pdok", "Bgt", "ResetPrompt", "Detail"), _theme);

        private void Reset(bool all)
        {
            // ResetCurrent is always the opposite of ResetAll here, so one of the two commands
            // yields exactly one true flag.
            ResetAll = all;
            ResetCurrent = !all;
            Close();
        }
    }
}
