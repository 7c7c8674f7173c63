/*
 * Holds a link's name and URL, both settable, plus a read-only description.
 */
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class DrawableHyperLink : IHyperLink
    {
        public string Name { get; set; }

        public string Url { get; set; }

        public string Description { get; }
    }
}
