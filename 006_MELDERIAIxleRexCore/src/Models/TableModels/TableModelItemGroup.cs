/*
 * An unchangeable row for a grouped item listing, with a drawing handle for its image block, a
 * description, a count, and length and area already formatted as text, all set once at
 * construction.
 */
using MELDERIA.IxleRex.Core.Interfaces;

namespace MELDERIA.IxleRex.Core.Models.TableModels
{
    public class TableModelItemGroup : ITableModelItemGroup
    {
        public TableModelItemGroup(long imageBlockHandle, string description, int count, string totalLength, string totalArea)
        {
            ImageBlockHandle = imageBlockHandle;
            Description = description;
            Count = count;
            TotalLength = totalLength;
            TotalArea = totalArea;
        }

        public long ImageBlockHandle { get; }

        public string Description { get; }

        public int Count { get; }

        public string TotalLength { get; }

        public string TotalArea { get; }
    }
}
