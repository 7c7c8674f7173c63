/*
 * Presents the last selected NLCS status, discipline and aspect from NlcsSettings, each with the
 * full list of its enum values to pick from. The setters write through and notify. When
 * GeneralSettings raises LanguageChanged, the three lists are announced again so that bound
 * controls read them afresh.
 */
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Settings.Nlcs;

public class NlcsSettingsViewModel : ViewModelBase, INlcsSettingsViewModel
{
	private readonly GeneralSettings _generalSettings;
	private readonly NlcsSettings _nlcsSettings;

    public NlcsSettingsViewModel(GeneralSettings generalSettings, NlcsSettings nlcsSettings)
    {
		_generalSettings = generalSettings;
		_nlcsSettings = nlcsSettings;
        _generalSettings.LanguageChanged += OnLanguageChanged;
    }

    public NlcsStatus StatusLastSelected
    {
        get => _nlcsSettings.StatusLastSelected;
        set { _nlcsSettings.StatusLastSelected = value; NotifyPropertyChanged(); }
    }
    public NlcsDiscipline DisciplineLastSelected
    {
        get => _nlcsSettings.DisciplineLastSelected;
        set { _nlcsSettings.DisciplineLastSelected = value; NotifyPropertyChanged(); }
    }
    public NlcsAspect AspectLastSelected
    {
        get => _nlcsSettings.AspectLastSelected;
        set { _nlcsSettings.AspectLastSelected = value; NotifyPropertyChanged(); }
    }
    /// <summary>
    /// Each read builds a fresh sequence of every NlcsStatus value, in the ascending value order
    /// that Enum.GetValues returns; the array cast and the Cast call leave the values unchanged.
    /// </summary>
    public IEnumerable<NlcsStatus> NlcsStatuses => ((NlcsStatus[])Enum.GetValues(typeof(NlcsStatus))).Cast<NlcsStatus>();
    public IEnumerable<NlcsDiscipline> NlcsDisciplines => ((NlcsDiscipline[])Enum.GetValues(typeof(NlcsDiscipline))).Cast<NlcsDiscipline>();
    public IEnumerable<NlcsAspect> NlcsAspects => ((NlcsAspect[])Enum.GetValues(typeof(NlcsAspect))).Cast<NlcsAspect>();

    /// <summary>
    /// Only the three option lists are notified; the three selected values are not announced again.
    /// </summary>
    private void OnLanguageChanged()
    {
        NotifyPropertiesChanged(nameof(NlcsStatuses), nameof(NlcsDisciplines), nameof(NlcsAspects));
    }
}
