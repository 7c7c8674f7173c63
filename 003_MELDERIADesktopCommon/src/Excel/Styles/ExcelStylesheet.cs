/*
 * Builds the SpreadsheetML styles part of a workbook and hands out cell-format indexes, creating
 * fonts, fills and formats on first use. The constructor adds a new styles part and seeds fill
 * None, fill Gray125 and border None. It then appends the stylesheet children in schema order,
 * registers the default font's format as index 0 and saves the stylesheet to the part.
 * GetCreateCellFormat builds a string key from font, fill, border and numeric flag. Dictionaries
 * map each key to its element's position, so the returned number is that format's position in
 * CellFormats.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MELDERIA.Desktop.Common.Interfaces;

namespace MELDERIA.Desktop.Common.Excel.Styles;

public class ExcelStylesheet : IExcelStylesheet
{
    /// <summary>
    /// Styles part created on the workbook; Save assigns _stylesheet to it.
    /// </summary>
    private readonly WorkbookStylesPart _workbookStylesPart;
    private readonly Stylesheet _stylesheet;
    private readonly Fonts _fonts;
    private readonly Fills _fills;
    private readonly Borders _borders;
    /// <summary>
    /// Keys built in GetCreateCellFormat, mapped to the position of the matching CellFormat element
    /// in _stylesheet.CellFormats.
    /// </summary>
    private readonly IDictionary<string, uint> _cellFormatsDictionary;
    /// <summary>
    /// Font keys from CreateFontKey, mapped to positions in _fonts.
    /// </summary>
    private readonly IDictionary<string, uint> _fontsDictionary;
    /// <summary>
    /// Fill names, such as None, Gray125 or a known color name, mapped to positions in _fills.
    /// </summary>
    private readonly IDictionary<string, uint> _fillsDictionary;
    /// <summary>
    /// Border names mapped to positions in _borders; AddDefaultBorder registers None as 0.
    /// </summary>
    private readonly IDictionary<string, uint> _bordersDictionary;

    public ExcelStylesheet(WorkbookPart workbookPart, [NotNull] string defaultFontName, double defaultFontSize)
    {
        _workbookStylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
        // x14ac is marked ignorable under the markup-compatibility namespace declared next, so
        // readers without that extension can skip it.
        _stylesheet = new Stylesheet { MCAttributes = new MarkupCompatibilityAttributes { Ignorable = "x14ac" } };
        _stylesheet.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
        _stylesheet.AddNamespaceDeclaration("x14ac", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac");
        _fonts = new Fonts { KnownFonts = true };
        _fills = new Fills();
        _borders = new Borders();
        _cellFormatsDictionary = new Dictionary<string, uint>();
        _fontsDictionary = new Dictionary<string, uint>();
        _fillsDictionary = new Dictionary<string, uint>();
        _bordersDictionary = new Dictionary<string, uint>();
        // Runs before any format is created, so None and Gray125 hold fill ids 0 and 1 and border
        // None holds 0; empty or unknown names fall back to these zeros.
        AddDefaultFills();
        AddDefaultBorder();
        // Children follow the SpreadsheetML sequence: fonts, fills, borders, cell formats, cell
        // styles, differential formats, table styles, then the extension list.
        _stylesheet.Append(new[] { _fonts });
        _stylesheet.Append(new[] { _fills });
        _stylesheet.Append(new[] { _borders });
        // Added empty first because GetCreateCellFormat appends to _stylesheet.CellFormats, which
        // would be null without this element.
        _stylesheet.Append(new[] { new CellFormats() });
        // The dictionary is still empty, so this format gets index 0, and its font becomes font 0
        // unless defaultFontName is empty; "Calibri" with 11 gives the key "Calibri11__".
        var defaultFormatId = GetCreateCellFormat(defaultFontName, defaultFontSize, false, string.Empty, string.Empty, false);
        var cellStyles = new CellStyles { Count = 1 };
        cellStyles.Append(new OpenXmlElement[]
        {
            new CellStyle
            {
                // The built-in Normal style points at the default format.
                Name = "Normal", FormatId = defaultFormatId, BuiltinId = 0
            }
        });
        _stylesheet.Append(new[] { cellStyles });
        _stylesheet.Append(new[]
        {
            new DifferentialFormats
            {
                Count = UInt32Value.FromUInt32(Convert.ToUInt32(0))
            }
        });
        _stylesheet.Append(new OpenXmlElement[]
        {
            new TableStyles
            {
                Count = UInt32Value.FromUInt32(Convert.ToUInt32(0)),
                DefaultTableStyle = "TableStyleMedium2",
                DefaultPivotStyle = "PivotStyleMedium9"
            }
        });
        // The extension list goes last and sets the default slicer style.
        var stylesheetExtensionList = new StylesheetExtensionList();
        var stylesheetExtension1 = new StylesheetExtension
        {
            Uri = "{EB79DEF2-80B8-43e5-95BD-54CBDDF9020C}"
        };
        stylesheetExtension1.AddNamespaceDeclaration("x14", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
        var slicerStyles1 = new DocumentFormat.OpenXml.Office2010.Excel.SlicerStyles { DefaultSlicerStyle = "SlicerStyleLight1" };
        stylesheetExtension1.Append(slicerStyles1);
        stylesheetExtensionList.Append(new OpenXmlElement[]
        {
            stylesheetExtension1
        });
        _stylesheet.Append(new OpenXmlElement[]
        {
            stylesheetExtensionList
        });
        // The only call to Save; later additions change the same _stylesheet object.
        Save();
    }

    /// <summary>
    /// Equal arguments build the same key, so they always return the same index; the font, fill and
    /// format are added only the first time a key is seen.
    /// </summary>
    public uint GetCreateCellFormat(string fontName, double fontSize, bool bold, string fillName, string borderStyle, bool numeric)
    {
        var fontKey = CreateFontKey(fontSize, fontName, bold);
        // Example: "Arial", 10, bold, "Yellow", "None" gives "Arial10-Bold_Yellow_None"; numeric
        // true adds "_True", while false adds nothing.
        var cellFormatKey = $"{fontKey}_{fillName}_{borderStyle}";

        if (numeric)
        {
            cellFormatKey += $"_{numeric}";
        }

        if (!_cellFormatsDictionary.ContainsKey(cellFormatKey))
        {
            var fontId = GetCreateFontId(fontName, fontSize, bold);
            var fillId = GetCreateFillId(fillName);
            // Only names in _bordersDictionary resolve; any other border style, including an empty
            // one, uses border 0.
            var borderId = (uint)(_bordersDictionary.ContainsKey(borderStyle) ? _bordersDictionary[borderStyle] : 0);
            var cellFormat = new CellFormat
            {
                FontId = fontId,
                FillId = fillId,
                BorderId = borderId,
                ApplyNumberFormat = numeric,
                ApplyFill = !string.IsNullOrEmpty(fillName)
            };
            // The count before adding equals the position the element takes in the append below,
            // keeping index and position equal.
            _cellFormatsDictionary.Add(cellFormatKey, (uint)_cellFormatsDictionary.Count);
            _stylesheet.CellFormats.Append(cellFormat);
            _stylesheet.CellFormats.Count = (uint)_cellFormatsDictionary.Count;
        }

        return _cellFormatsDictionary[cellFormatKey];
    }

    /// <summary>
    /// Appends the font element only for a new key, so element positions and key indexes stay
    /// equal.
    /// </summary>
    public void AddFont(double fontSize, [NotNull] string fontName, uint colorTheme, int fontFamily, bool bold)
    {
        var font = new Font();
        font.Append(new OpenXmlElement[]
        {
            new FontSize { Val = DoubleValue.FromDouble(fontSize) }
        });
        font.Append(new OpenXmlElement[]
        {
            new FontName
            {
                Val = StringValue.FromString(fontName)
            }
        });
        font.Append(new OpenXmlElement[]
        {
            new Color
            {
                Theme = colorTheme
            }
        });
        font.Append(new OpenXmlElement[]
        {
            new FontFamilyNumbering
            {
                Val = fontFamily
            }
        });
        font.Append(new OpenXmlElement[]
        {
            new FontScheme
            {
                Val = FontSchemeValues.Minor
            }
        });
        if (bold)
        {
            font.Append(new OpenXmlElement[]
            {
                new Bold()
            });
        }

        // The key ignores colorTheme and fontFamily, so a later call that differs only in those is
        // dropped and the first font stays.
        var fontKey = CreateFontKey(fontSize, fontName, bold);
        if (!_fontsDictionary.ContainsKey(fontKey))
        {
            _fontsDictionary.Add(fontKey, (uint)_fontsDictionary.Count);
            _fonts.Append(new[] { font });
        }
        _fonts.Count = (uint)_fontsDictionary.Count;
    }

    public void AddSolidFill(System.Drawing.Color color, [NotNull] string colorName)
    {
        // Alpha is dropped: Color.Red gives "FF0000".
        var rgbHex = $"{color.R:X2}{color.G:X2}{color.B:X2}";
        var foregroundColor = new ForegroundColor { Rgb = new HexBinaryValue { Value = rgbHex } };
        var backgroundColor = new BackgroundColor
        {
            Indexed = UInt32Value.FromUInt32(Convert.ToUInt32(64))
        };
        // Registered under colorName, which GetCreateFillId passes as the known color's name.
        AddFill(PatternValues.Solid, colorName, foregroundColor, backgroundColor);
    }

    private void Save()
    {
        _workbookStylesPart.Stylesheet = _stylesheet;
        _stylesheet.Save();
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    private void AddDefaultFills()
    {
        AddFill(PatternValues.None, "None");
        AddFill(PatternValues.Gray125, "Gray125");
    }

    private void AddFill(PatternValues patternType, [NotNull] string fillName, ForegroundColor? foregroundColor = null,
        BackgroundColor? backgroundColor = null)
    {
        var fill = new Fill();
        var patternFill = new PatternFill { PatternType = patternType };
        fill.Append(new OpenXmlElement[] { patternFill });
        if (foregroundColor != null)
        {
            patternFill.Append(new OpenXmlElement[] { foregroundColor });
        }
        if (backgroundColor != null)
        {
            patternFill.Append(new OpenXmlElement[] { backgroundColor });
        }

        // A new name's id is the current count, which is the position the fill takes when it is
        // appended below.
        if (!_fillsDictionary.ContainsKey(fillName))
        {
            _fillsDictionary.Add(fillName, (uint)_fillsDictionary.Count);
        }
        _fills.Append(new[] { fill });
        _fills.Count = (uint)_fillsDictionary.Count;
    }

    private void AddDefaultBorder()
    {
        // Border 0 has all five sides present but empty, and is registered as "None".
        var border = new Border();
        var leftBorder = new LeftBorder();
        var rightBorder = new RightBorder();
        var topBorder = new TopBorder();
        var bottomBorder = new BottomBorder();
        var diagonalBorder = new DiagonalBorder();
        border.Append(leftBorder);
        border.Append(rightBorder);
        border.Append(topBorder);
        border.Append(bottomBorder);
        border.Append(diagonalBorder);
        _borders.Append(border);
        _bordersDictionary.Add("None", 0);
        _borders.Count = (uint)_bordersDictionary.Count;
    }

    private string CreateFontKey(double fontSize, string fontName, bool bold)
    {
        // Name and size are joined with no separator, using the current culture's number format:
        // "Calibri", 11, bold gives "Calibri11-Bold".
        var fontKey = $"{fontName}{fontSize}";
        if (bold)
        {
            fontKey += "-Bold";
        }

        return fontKey;
    }

    private uint GetCreateFontId(string fontName, double fontSize, bool bold)
    {
        // Theme 1 and family numbering 2 are set on every font created here.
        const uint theme = 1;
        const int fontFamily2 = 2;
        // An empty name maps to font 0 without adding a font.
        if (string.IsNullOrEmpty(fontName))
        {
            return 0;
        }

        var fontKey = CreateFontKey(fontSize, fontName, bold);
        if (!_fontsDictionary.ContainsKey(fontKey))
        {
            AddFont(fontSize, fontName, theme, fontFamily2, bold);
        }
        return _fontsDictionary[fontKey];
    }

    private uint GetCreateFillId(string fillName)
    {
        // Empty means no fill: id 0, the None fill.
        if (string.IsNullOrEmpty(fillName))
        {
            return 0;
        }

        if (!_fillsDictionary.ContainsKey(fillName))
        {
            // Known color names are tried before pattern names, so "DarkGray" becomes a solid
            // color fill, not the dark gray pattern; parsing is case-sensitive, so "yellow"
            // matches neither.
            if (Enum.TryParse(fillName, out System.Drawing.KnownColor colorFromName))
            {
                var color = System.Drawing.Color.FromKnownColor(colorFromName);
                AddSolidFill(color, fillName);
            }
            else if (Enum.TryParse(fillName, out PatternValues patternType))
            {
                AddFill(patternType, fillName);
            }
            else
            {
                // Unrecognized names are never registered, so every call with one falls back to
                // the None fill.
                return 0;
            }
        }
        return _fillsDictionary[fillName];
    }
}
