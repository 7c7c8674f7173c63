/*
 * Names the three roles a table cell can style: title, header, data.
 */
namespace MELDERIA.IxleRex.AutoCADWrappers.Enumerations
{
    public enum TableCellStyle
    {
        Title,
        Header,
        Data
    }
}
