/*
 * Style operations that ExcelStylesheet implements: GetCreateCellFormat returns a cell-format
 * index and creates font, fill and format entries as needed, while fonts and solid fills can also
 * be added directly.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace MELDERIA.Desktop.Common.Interfaces;

public interface IExcelStylesheet
{
    uint GetCreateCellFormat(string fontName, double fontSize, bool bold, string fillName, string borderStyle,
        bool numeric);

    void AddFont(double fontSize, [NotNull] string fontName, uint colorTheme, int fontFamily, bool bold);
    void AddSolidFill(Color color, [NotNull] string colorName);
}
