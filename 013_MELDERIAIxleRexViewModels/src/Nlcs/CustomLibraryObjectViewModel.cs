/*
 * Serves as the base for the custom library object editors. It holds the services that subclasses
 * share and builds a translated title from the record type and the mode. Its ValidateInput both
 * returns a verdict and leaves a translated reason in InvalidName_ReasonPhrase for the view.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Text.RegularExpressions;

namespace MELDERIA.IxleRex.ViewModels.Nlcs;

public class CustomLibraryObjectViewModel : ViewModelBase
{
    protected readonly INlcsService _nlcsService;
    protected readonly ILanguageResourceManager _languageResourceManager;
    protected readonly IViewModelFactory _viewModelFactory;

    private string _invalidName_ReasonPhrase;

    /// <summary>
    /// Read-only takes priority over isNew, so a new read-only object gets "View"; otherwise the
    /// mode is "Create" or "Edit". The title key is Nlcs/CustomObject/Title/&lt;type
    /// name&gt;/&lt;mode&gt;.
    /// </summary>
    public CustomLibraryObjectViewModel(INlcsService nlcsService, ILanguageResourceManager languageResourceManager,
        IViewModelFactory viewModelFactory, NlcsRecordType type, bool isNew, bool isReadOnly)
    {
        _nlcsService = nlcsService;
        _languageResourceManager = languageResourceManager;
        _viewModelFactory = viewModelFactory;

        // Mode
        string mode = isReadOnly ? "View" : isNew ? "Create" : "Edit";

        // Special
        EnableEditing = !isReadOnly;

        // Title
        Title = _languageResourceManager.GetTranslatedTextValue("Nlcs", "CustomObject", "Title", type.ToString(), mode);
    }

    public string Title { get; }
    public bool EnableEditing { get; }

    #region Addittional Information For User

    /// <summary>
    /// Set only when ValidateInput rejects input and never cleared on success, so it keeps the last
    /// failure reason.
    /// </summary>
    public string InvalidName_ReasonPhrase
    {
        get { return _invalidName_ReasonPhrase; }
        protected set
        {
            _invalidName_ReasonPhrase = value;
            NotifyPropertiesChanged(nameof(InvalidName_ReasonPhrase));
        }
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Non-empty input must consist entirely of ASCII letters, digits and whitespace: "Road 2"
    /// passes, while "Road-2" fails with reason InvalidCharacters, and "   " passes. Null or empty
    /// input returns allowEmpty, and the reason Empty is recorded only when allowEmpty is false.
    /// </summary>
    protected bool ValidateInput(string input, bool allowEmpty)
    {
        if (!string.IsNullOrEmpty(input))
        {
            bool isValid = Regex.IsMatch(input, @"^[a-zA-Z0-9\s]+$");

            if (!isValid)
            {
                InvalidName_ReasonPhrase = _languageResourceManager.GetTranslatedTextValue("Nlcs", "CustomObject", "InvalidName", "InvalidCharacters");
            }

            return isValid;
        }
        else if (!allowEmpty)
        {
            InvalidName_ReasonPhrase = _languageResourceManager.GetTranslatedTextValue("Nlcs", "CustomObject", "InvalidName", "Empty");
        }

        return allowEmpty;
    }

    #endregion
}
