/*
 * Binds the dimension-style font and italic choices to the last-selected dimension fields of
 * NlcsSettings. It turns on the font, dimension arrow, leader line and decimal options and hides
 * the multileader arrows. When no font is stored yet, the constructor picks the first entry of
 * FontNames, so FontNames must not be empty, since First throws on an empty sequence.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Settings.Nlcs;

public class NlcsDimensionSettingsViewModel : StyleSettingsViewModel
{
	private readonly NlcsSettings _nlcsSettings;
	private readonly ILanguageResourceManager _languageResourceManager;

	public NlcsDimensionSettingsViewModel(NlcsSettings nlcsSettings, ILanguageResourceManager languageResourceManager)
		: base(nlcsSettings)
	{
		_nlcsSettings = nlcsSettings;
		_languageResourceManager = languageResourceManager;

		if (string.IsNullOrEmpty(_nlcsSettings.LastSelected_DimensionOptions_Font))
		{
			FontName = FontNames.First();
		}
	}

	/// <summary>
	/// Resolved by key through the language resource manager on each read.
	/// </summary>
	public override string Title => _languageResourceManager.GetTranslatedValueByKey(nameof(Language.LanguageEnums.Settings_Nlcs_Dimension));
    public override bool ItalicOption { get => _nlcsSettings.LastSelected_DimensionOptions_Italic; set => _nlcsSettings.LastSelected_DimensionOptions_Italic = value; }
    public override string FontName { get => _nlcsSettings.LastSelected_DimensionOptions_Font; set => _nlcsSettings.LastSelected_DimensionOptions_Font = value; }
	public override bool IncludeFontOptions => true;
	public override bool IncludeDimensionArrowOptions => true;
	public override bool IncludeLeaderLineOption => true;
	public override bool IncludeDecimalOptions => true;
	public override bool IncludeMultileaderArrowOptions => false;
}
