/*
 * Describes one drawing entity for a tooltip: its colour, handle and type, plus metadata split
 * into header and detail rows by each entry's UseAsHeader flag. Height is not computed on
 * construction; it stays 0 until UpdateHeight is called, and its change notification lets a
 * containing card resize.
 */
using System.Collections.Generic;
using System.Linq;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Tooltips
{
    public class EntityTooltip : ViewModelBase, IEntityTooltip
    {
        public EntityTooltip(IEntityColor entityColor, string entityHandle, string entityType, IEnumerable<IElementMetaDataEntry> metaData)
        {
            EntityColor = entityColor;
            EntityHandle = entityHandle;
            EntityType = entityType;

            // These Where filters are deferred, so Headers and Details run over metaData again
            // each time they are enumerated.
            Headers = metaData.Where(x => x.UseAsHeader);
            Details = metaData.Where(x => !x.UseAsHeader);
            HasHeaders = Headers.Any();
        }

        public IEntityColor EntityColor { get; }
        public string EntityHandle { get; }
        public string EntityType { get; }
        public string Title => $"Handle: {EntityHandle}";
        public IEnumerable<IElementMetaDataEntry> Headers { get; }
        public IEnumerable<IElementMetaDataEntry> Details { get; }
        public string Footer => $"Type: {EntityType}";

        private int _height;
        public int Height
        {
            get => _height;
            private set
            {
                _height = value;
                NotifyPropertiesChanged(nameof(Height));
            }
        }

        public bool HasHeaders { get; }

        public void UpdateHeight(int heightPerRow, int baseHeight)
        {
            // One row per header and per detail plus a fixed base; for example 2 headers, 3
            // details, 20 per row and base 40 give 40 + 60 + 40 = 140.
            var height = Headers.Count() * heightPerRow +
                         heightPerRow * Details.Count() +
                         baseHeight;

            Height = height;
        }
    }
}
