/*
 * Binds the text-style font and italic choices to the last-selected text fields of NlcsSettings.
 * It shows the font options alone and hides every dimension, leader, decimal and multileader arrow
 * group. A missing stored font is set in the constructor to the first of FontNames; First throws
 * if that list is empty.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Settings.Nlcs;

public class NlcsTextSettingsViewModel : StyleSettingsViewModel
{
	private readonly NlcsSettings _nlcsSettings;
	private readonly ILanguageResourceManager _languageResourceManager;

	public NlcsTextSettingsViewModel(NlcsSettings nlcsSettings, ILanguageResourceManager languageResourceManager)
		: base(nlcsSettings)
	{
		_nlcsSettings = nlcsSettings;
		_languageResourceManager = languageResourceManager;

		if (string.IsNullOrEmpty(_nlcsSettings.LastSelected_TextOptions_Font))
		{
			FontName = FontNames.First();
		}
	}

	/// <summary>
	/// Resolved by key through the language resource manager each time it is read.
	/// </summary>
	public override string Title => _languageResourceManager.GetTranslatedValueByKey(nameof(Language.LanguageEnums.Settings_Nlcs_Text));
    public override bool ItalicOption { get => _nlcsSettings.LastSelected_TextOptions_Italic; set => _nlcsSettings.LastSelected_TextOptions_Italic = value; }
    public override string FontName { get => _nlcsSettings.LastSelected_TextOptions_Font; set => _nlcsSettings.LastSelected_TextOptions_Font = value; }
    public override bool IncludeFontOptions => true;
	public override bool IncludeDimensionArrowOptions => false;
	public override bool IncludeLeaderLineOption => false;
	public override bool IncludeDecimalOptions => false;
	public override bool IncludeMultileaderArrowOptions => false;
}
