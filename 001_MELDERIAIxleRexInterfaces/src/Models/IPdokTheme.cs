namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// Theme name as the service knows it, with a separate display name.
    /// </summary>
    public interface IPdokTheme
    {
        /// <summary>
        /// Key as the PDOK service needs it.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Name as displayed for the user.
        /// </summary>
        string DisplayName { get; set; }
    }
}
