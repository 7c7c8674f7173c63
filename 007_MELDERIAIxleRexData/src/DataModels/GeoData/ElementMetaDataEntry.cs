/*
 * One name and value pair of element metadata, with a flag for showing it as a header and an
 * optional display color.
 */
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class ElementMetaDataEntry : IElementMetaDataEntry
    {
        /// <summary>
        /// displayColor defaults to null, so DisplayColor stays null unless a color is passed or
        /// set later.
        /// </summary>
        public ElementMetaDataEntry(string name, string value, bool useAsHeader, EntityColor displayColor = null)
        {
            Name = name;
            Value = value;
            UseAsHeader = useAsHeader;
            DisplayColor = displayColor;
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public bool UseAsHeader { get; set; }

        public IEntityColor DisplayColor { get; set; }
    }
}
