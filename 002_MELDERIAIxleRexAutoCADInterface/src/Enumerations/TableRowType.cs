/*
 * Table row kinds; DataRow, TitleRow and HeaderRow each occupy a distinct bit.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Enumerations
{
    public enum TableRowType
    {
        UnknownRow = 0,
        DataRow = 1,
        TitleRow = 2,
        HeaderRow = 4
    }
}
