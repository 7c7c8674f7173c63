/*
 * Keeps the list of name and value entries that describe one element.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class ElementMetaData : IElementMetaData
    {
        private List<IElementMetaDataEntry> _data;

        public ElementMetaData(IEnumerable<ElementMetaDataEntry> data)
        {
            // ToList copies the entries, so later changes to the source sequence do not reach this
            // object; a null argument throws.
            _data = data.ToList<IElementMetaDataEntry>();
        }

        public IEnumerable<IElementMetaDataEntry> Data
        {
            get { return _data; }
            // The setter copies into a new list as well.
            set { _data = value.ToList(); }
        }
    }
}
