/*
 * Read-only summary of one group: item count, description, image block handle, and area and length
 * totals as strings.
 */
namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface ITableModelItemGroup
    {
        int Count { get; }

        string Description { get; }

        long ImageBlockHandle { get; }

        string TotalArea { get; }

        string TotalLength { get; }
    }
}
