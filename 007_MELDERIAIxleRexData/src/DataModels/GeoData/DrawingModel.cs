/*
 * Holds drawable entities grouped by a string key, together with a per-group count that is stored
 * as given.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class DrawingModel : IDrawingModel
    {
        public DrawingModel(Dictionary<string, IEnumerable<DrawableEntity>> drawingItemsPerGroup, Dictionary<string, int> numberOfDrawingItemsPerGroup)
        {
            // Builds a new dictionary whose values are the same sequences cast to IDrawableEntity;
            // Cast is lazy, so each value still reads from the original sequence.
            DrawingItemsPerGroup = drawingItemsPerGroup.ToDictionary(x => x.Key, x => x.Value.Cast<IDrawableEntity>());
            NumberOfDrawingItemsPerGroup = numberOfDrawingItemsPerGroup;
        }

        public Dictionary<string, IEnumerable<IDrawableEntity>> DrawingItemsPerGroup { get; set; }

        public Dictionary<string, int> NumberOfDrawingItemsPerGroup { get; set; }
    }
}
