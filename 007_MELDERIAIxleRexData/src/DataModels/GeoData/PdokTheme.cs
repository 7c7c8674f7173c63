using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    /// <summary>
    /// Object representing the keys and display names of the various PDOK service response types
    /// </summary>
    public class PdokTheme : IPdokTheme
    {
        public PdokTheme()
        {
        }

        /// <summary>
        /// The key is what identifies the theme; the display name is only for showing to the user.
        /// </summary>
        public string Key { get; set; }

        public string DisplayName { get; set; }
    }
}
