/*
 * Dimension wrapper exposing its style name; UpdateStyle reassigns the style, optionally as
 * annotative, within a transaction.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;

namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    public interface IDimension : IEntity
    {
        string DimensionStyle { get; }

        void UpdateStyle(ITransaction transaction, string dimensionStyle, bool annotative);
    }
}
