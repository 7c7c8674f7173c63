/*
 * Contract holding the last chosen NLCS status, discipline and aspect.
 */
using System.ComponentModel;
using MELDERIA.IxleRex.Core.Enumerations;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INlcsSettingsViewModel
  {
    NlcsStatus StatusLastSelected { get; set; }

    NlcsDiscipline DisciplineLastSelected { get; set; }

    NlcsAspect AspectLastSelected { get; set; }

		/// <summary>
		/// Declared here so callers can subscribe to changes through this interface alone.
		/// </summary>
		event PropertyChangedEventHandler PropertyChanged;
	}
}
