/*
 * Binds the multileader font and italic choices to the last-selected multileader fields of
 * NlcsSettings. Of the option groups, it shows only the font and multileader arrow options. A null
 * or empty stored font is replaced in the constructor by the first of FontNames, which must hold
 * at least one entry, since First throws otherwise.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Settings.Nlcs;

public class NlcsMultileaderSettingsViewModel : StyleSettingsViewModel
{
	private readonly NlcsSettings _nlcsSettings;
	private readonly ILanguageResourceManager _languageResourceManager;

	public NlcsMultileaderSettingsViewModel(NlcsSettings nlcsSettings, ILanguageResourceManager languageResourceManager)
		: base(nlcsSettings)
	{
		_nlcsSettings = nlcsSettings;
		_languageResourceManager = languageResourceManager;

		if (string.IsNullOrEmpty(_nlcsSettings.LastSelected_MultileaderOptions_Font))
		{
			FontName = FontNames.First();
		}
	}

	public override string Title => _languageResourceManager.GetTranslatedValueByKey(nameof(Language.LanguageEnums.Settings_Nlcs_Multileader));
    public override bool ItalicOption { get => _nlcsSettings.LastSelected_MultileaderOptions_Italic; set => _nlcsSettings.LastSelected_MultileaderOptions_Italic = value; }
    /// <summary>
    /// Reads and writes the stored multileader font directly, so the default set in the constructor
    /// is kept in NlcsSettings.
    /// </summary>
    public override string FontName { get => _nlcsSettings.LastSelected_MultileaderOptions_Font; set => _nlcsSettings.LastSelected_MultileaderOptions_Font = value; }
	public override bool IncludeFontOptions => true;
	public override bool IncludeDimensionArrowOptions => false;
	public override bool IncludeLeaderLineOption => false;
	public override bool IncludeDecimalOptions => false;
	public override bool IncludeMultileaderArrowOptions  => true;
}
