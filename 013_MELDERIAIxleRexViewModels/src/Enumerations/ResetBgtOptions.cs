namespace MELDERIA.IxleRex.ViewModels.Enumerations
{
    /// <summary>
    /// The options to reset BGT overrides.
    /// </summary>
    public enum ResetBgtOptions
    {
        /// <summary>
        /// None keeps the overrides, Category resets one category, All resets every override.
        /// </summary>
        None,
        Category,
        All,
    }
}
