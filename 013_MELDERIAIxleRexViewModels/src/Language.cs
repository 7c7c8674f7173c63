namespace MELDERIA.IxleRex.ViewModels;

/// <summary>
/// Resource keys that the view models name through nameof.
/// </summary>
public static class Language
{
    public enum LanguageEnums
    {
        Settings_Nlcs_Text,
        Settings_Nlcs_Dimension,
        Settings_Nlcs_Multileader,
        Settings_SaveFailed,
    }
}
