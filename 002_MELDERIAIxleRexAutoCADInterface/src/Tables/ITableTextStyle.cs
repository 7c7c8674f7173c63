/*
 * Per-row text settings of a table style: colour, text style handle and height.
 */
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.AutoCADInterface.Tables
{
    public interface ITableTextStyle
    {
        IEntityColor Color { get; set; }
        long TextStyleHandle { get; set; }
        double Height { get; set; }
    }
}
