/*
 * Edits a custom layer record by writing the Name and Edit text straight through to the wrapped
 * ICustomLibraryObject and checking each new value with the base class's ValidateInput. After each
 * change it calls RefreshLayerName and blocks until it finishes; that method asks the NLCS service
 * for a layer name only while both fields are valid. The constructor builds one attributes view
 * model for each attribute set that is not null, before any layer name is computed. SaveAndClose
 * checks both fields again and passes control to the base only when both pass.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.ViewModels.Nlcs;

public class CustomLayerViewModel : CustomLibraryObjectViewModel, ICustomLayerViewModel
{
    private bool _isValid_Name;
    private bool _isValid_Edit;

    private string _selectedSymbolName;

    public CustomLayerViewModel(INlcsService nlcsService, ICustomLibraryObject nlcsObject, ILanguageResourceManager languageResourceManager,
        IViewModelFactory viewModelFactory, bool isNew, bool isReadOnly,
        bool canEnableForSymbols, bool canEnableForHatchings)
        : base(nlcsService, languageResourceManager, viewModelFactory, nlcsObject.Type, isNew, isReadOnly)
    {
        CustomLibraryObject = nlcsObject;
        CanEnableForSymbols = canEnableForSymbols;
        CanEnableForHatchings = canEnableForHatchings;

        LoadAttributeGroups();

        // The fields are set directly, bypassing the setters, so no change notifications fire
        // during construction. Both start true so that the read-only refresh below passes its
        // IsValid check.
        _isValid_Name = _isValid_Edit = true;

        // Only read-only mode computes the layer name during construction; in edit mode it is
        // computed when Name or Edit is set. Task.Run(...).GetAwaiter().GetResult() blocks the
        // calling thread until the service call returns.
        if (isReadOnly)
        {
            // Will need the layer name for reference
            Task.Run(RefreshLayerName).GetAwaiter().GetResult();
        }
    }

    public ICustomLibraryObject CustomLibraryObject { get; }

    // Name
    public string Name
    {
        get { return CustomLibraryObject.CustomName; }
        set
        {
            CustomLibraryObject.CustomName = value;

            // Name is required (allowEmpty is false). If it fails, IsValid_Name becomes false, the
            // refresh below skips the service call, and LayerName keeps its last value.
            IsValid_Name = ValidateInput(value, false);

            Task.Run(RefreshLayerName).GetAwaiter().GetResult();
        }
    }

    public string Edit
    {
        get { return CustomLibraryObject.Edit; }
        set
        {
            CustomLibraryObject.Edit = value;

            // Edit may be empty, so clearing it keeps IsValid_Edit true; only characters other
            // than letters, digits and whitespace make it fail.
            IsValid_Edit = ValidateInput(value, true);

            Task.Run(RefreshLayerName).GetAwaiter().GetResult();
        }
    }

    #region Validation

    /// <summary>
    /// Both flag setters raise a change for this combined value as well, so bindings to IsValid
    /// stay current.
    /// </summary>
    public bool IsValid => IsValid_Name && IsValid_Edit;

    public bool IsValid_Name
    {
        get { return _isValid_Name; }
        set
        {
            _isValid_Name = value;
            NotifyPropertiesChanged(nameof(IsValid_Name), nameof(IsValid));
        }
    }

    public bool IsValid_Edit
    {
        get { return _isValid_Edit; }
        set
        {
            _isValid_Edit = value;
            NotifyPropertiesChanged(nameof(IsValid_Edit), nameof(IsValid));
        }
    }

    #endregion

    public string LayerName
    {
        get { return CustomLibraryObject.LayerName; }
        set
        {
            CustomLibraryObject.LayerName = value;
            NotifyPropertiesChanged(nameof(LayerName));
        }
    }

    #region Edit Attributes

    public IDictionary<string, INlcsAttributesViewModel> AttributeGroups { get; private set; }

    #endregion

    public string SelectedSymbolName
    {
        get { return _selectedSymbolName; }
        set
        {
            _selectedSymbolName = value;
            NotifyPropertiesChanged(nameof(SelectedSymbolName));
        }
    }

    /// <summary>
    /// These two pass-throughs raise no change notification, unlike LayerName.
    /// </summary>
    public bool EnableForSymbols
    {
        get { return CustomLibraryObject.EnableForSymbols; }
        set { CustomLibraryObject.EnableForSymbols = value; }
    }

    public bool EnableForHatchings
    {
        get { return CustomLibraryObject.EnableForHatchings; }
        set { CustomLibraryObject.EnableForHatchings = value; }
    }

    /// <summary>
    /// Set only from the constructor arguments.
    /// </summary>
    public bool CanEnableForSymbols { get; }
    public bool CanEnableForHatchings { get; }

    /// <summary>
    /// Both fields are checked here, so a field the user never touched is still enforced; for
    /// example, a new object whose Name is null stops here. Edit is checked before Name, so if both
    /// fail, InvalidName_ReasonPhrase ends up holding Name's reason.
    /// </summary>
    public override void SaveAndClose()
    {
        // Validate
        IsValid_Edit = ValidateInput(Edit, true);
        IsValid_Name = ValidateInput(Name, false);

        // Don't save if invalid
        if (!IsValid) { return; }

        base.SaveAndClose();
    }

    /// <summary>
    /// Looks up Nlcs/CustomObject/Attributes/&lt;status&gt;; the translated text becomes both the
    /// group heading and its dictionary key.
    /// </summary>
    private string GetEditAttributesHeaderText(string status)
    {
        return _languageResourceManager.GetTranslatedTextValue("Nlcs", "CustomObject", "Attributes", status);
    }

    #region Layer Name

    /// <summary>
    /// Symbols map to element "S", hatchings to "A", and any other type to "G". The code is stored
    /// on the object before the service call, and the result is assigned through LayerName so the
    /// view is notified.
    /// </summary>
    private async Task RefreshLayerName()
    {
        // Only process if valid
        bool isValid = IsValid;
        if (isValid)
        {
            // Element
            string element = "G";
            if (CustomLibraryObject.Type == NlcsRecordType.Symbol) { element = "S"; }
            else if (CustomLibraryObject.Type == NlcsRecordType.Hatching) { element = "A"; }

            // Need to update Element value for layer naming
            CustomLibraryObject.Element = element;
            
            LayerName = await _nlcsService.GetCustomLayerName(CustomLibraryObject.MainGroup, CustomLibraryObject.RootName,
                Name, Edit, element);
        }
    }

    #endregion

    #region Attributes

    /// <summary>
    /// Each attribute set that is not null gets its own view model, keyed by translated header
    /// text. Dictionary.Add requires those four headers to be distinct.
    /// </summary>
    private void LoadAttributeGroups()
    {
        AttributeGroups = new Dictionary<string, INlcsAttributesViewModel>();

        // Existing
        if (CustomLibraryObject.Attributes_Existing is not null)
        {
            AttributeGroups.Add(GetEditAttributesHeaderText("Existing"), _viewModelFactory.CreateNlcsAttributesViewModel(
                CustomLibraryObject.Attributes_Existing));
        }

        // New
        if (CustomLibraryObject.Attributes_New is not null)
        {
            AttributeGroups.Add(GetEditAttributesHeaderText("New"), _viewModelFactory.CreateNlcsAttributesViewModel(
                CustomLibraryObject.Attributes_New));
        }

        // Temporary
        if (CustomLibraryObject.Attributes_Temporary is not null)
        {
            AttributeGroups.Add(GetEditAttributesHeaderText("Temporary"), _viewModelFactory.CreateNlcsAttributesViewModel(
                CustomLibraryObject.Attributes_Temporary));
        }

        // Removed
        if (CustomLibraryObject.Attributes_Removed is not null)
        {
            AttributeGroups.Add(GetEditAttributesHeaderText("Removed"), _viewModelFactory.CreateNlcsAttributesViewModel(
                CustomLibraryObject.Attributes_Removed));
        }
    }

    #endregion
}
