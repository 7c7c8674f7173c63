/*
 * Builds the title, text and option list for a message dialog and records which option the user
 * picks.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels;

public class MessageHandlerViewModel : ViewModelBase, IMessageHandlerViewModel
{
    private readonly ILanguageResourceManager _languageResourceManager;

    public ICommand CommandSubmit { get; set; }
    public string Title { get; }
    public string Message { get; }
    public IEnumerable<IMessageOption> Options { get; }
    public IMessageOption ChosenOption { get; private set; }

    public MessageHandlerViewModel(ILanguageResourceManager languageResourceManager,
        IEnumerable<IMessageOption> options,
        string messageKey,
        params string[] parameters)
    {
        _languageResourceManager = languageResourceManager;

        Options = options;
        // Title and description come from the Error section under the given message key;
        // parameters, when present, fill the description's format placeholders in order.
        Title = _languageResourceManager.GetTranslatedTextValue("Error", "Title", messageKey);
        Message = _languageResourceManager.GetTranslatedTextValue("Error", "Description", messageKey);
        if (parameters != null && parameters.Length > 0)
            Message = string.Format(Message, parameters);

        CommandSubmit = new RelayCommand(x => Submit((IMessageOption)x));
        // Starts as the first option marked default, or null if none is, so closing without
        // choosing leaves that value.
        ChosenOption = Options.FirstOrDefault(x => x.IsDefault);
    }

    private void Submit(IMessageOption option)
    {
        // The command parameter must be an IMessageOption; the choice is stored before the window
        // is asked to close.
        ChosenOption = option;
        Close();
    }
}
