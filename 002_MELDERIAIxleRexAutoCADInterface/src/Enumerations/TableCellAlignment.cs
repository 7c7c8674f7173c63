/*
 * Nine cell alignments numbered row by row: value = (row − 1) × 3 + column, so MiddleCenter is 3 +
 * 2 = 5.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Enumerations
{
    public enum TableCellAlignment
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9
    }
}
