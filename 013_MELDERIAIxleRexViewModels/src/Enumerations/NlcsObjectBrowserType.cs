namespace MELDERIA.IxleRex.ViewModels.Enumerations
{
    /// <summary>
    /// The type of objects shown in the nlcs browser.
    /// </summary>
    public enum NlcsObjectBrowserType
    {
        /// <summary>
        /// Object category that the NLCS browser lists.
        /// </summary>
        Layer,
        Symbol,
        Hatching,
        Text,
        Dimension,
        Multileader,
    }
}
