/*
 * Builds a PDF with PDFsharp by drawing text, tables, images and headings down the page. A running
 * vertical offset (_offsetTop) and a row height (_lineHeight) are shared by every drawing method.
 * Each Add call measures and wraps its text, starts a new page if the text would cross the bottom
 * margin, and draws it. Only calls with newLine set move the offset down, by the tallest item
 * drawn since the last line break. NewPage resets the offset, draws the optional header image and
 * page number, and all later drawing goes to the new page's XGraphics.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Models;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace MELDERIA.IxleRex.Core.Utils.PdfUtils;

public class PdfDocumentWrapper : IPdfDocument
{
    /// <summary>
    /// Used as the bottom reserve when checking for a page break, and also as the left and right
    /// inset of the text area and color swatches.
    /// </summary>
    private const int MarginPageBottom = 25;
    /// <summary>
    /// Extra space taken off a column's width when deciding whether a single word must be broken
    /// character by character.
    /// </summary>
    private const int TableColumnMargin = 2;

    private readonly PdfDocument _doc;
    private readonly XSolidBrush _defaultColor = XBrushes.Black;
    private readonly XSolidBrush _warningColor = XBrushes.Red;
    private readonly IColorUtils _colorUtils;
    private readonly bool _addPageNumbers;
    private readonly IPdfImage _imageFrontPageHeader;
    private readonly IPdfImage _imagePageHeader;
    private PdfPage _currentPage;
    private XGraphics _xGraphics;
    private string _fileName;
    private double _offsetTop;
    /// <summary>
    /// Height of the tallest item drawn on the current row; it is added to _offsetTop and cleared
    /// when a line is finished.
    /// </summary>
    private double _lineHeight;
    private bool _grayLineBackground;
    /// <summary>
    /// Counts every page, including the first, so the number drawn on the second page is 2.
    /// </summary>
    private int _pageNumber = 1;

    [Obsolete]
	public PdfDocumentWrapper(IColorUtils colorUtils, string fileName, string title, bool useLandScapePages, bool addPageNumbers, IPdfImage imageFrontPageHeader = null, IPdfImage imagePageHeader = null)
	{
		_imageFrontPageHeader = imageFrontPageHeader;
		_imagePageHeader = imagePageHeader;
		_addPageNumbers = addPageNumbers;

		UseLandScapePages = useLandScapePages;

		_doc = new PdfDocument
		{
			Info = {Title = title}
		};

		// Makes the code-page encodings available to .NET.
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		// PDFsharp finds no fonts by itself; it is given the machine's TrueType fonts.
		GlobalFontSettings.FontResolver ??= new MachineFontResolver();

		// The fonts must be set before NewPage runs, because NewPage draws page numbers with Font.
		Font = new XFont("Arial", 7);
		FontTableHeader = new XFont("Arial", 7, XFontStyleEx.Bold);
		FontHeader = new XFont("Verdana", 12, XFontStyleEx.Bold);
		FontSubHeader = new XFont("Verdana", 10, XFontStyleEx.Bold);

		// The first page uses the front-page header image and gets no page number.
		NewPage(true);
			
		_colorUtils = colorUtils;
		_fileName = fileName;
	}

	public XFont Font { get; set; }

	public XFont FontHeader { get; set; }

	public XFont FontSubHeader { get; set; }

	public XFont FontTableHeader { get; set; }

	public bool IsNewPage { get; set; }

	public bool UseLandScapePages { get; set; }

    [Obsolete]
    public void AddText(string text, int offsetHorizontal = 0, bool newLine = false, int maxWidth = 0, bool bold = false)
    {
	    // Bold is made by building a new font with Font's family and size.
	    Add(text, bold ? new XFont(Font.FontFamily.Name, Font.Size, XFontStyleEx.Bold) : Font, newLine, offsetHorizontal, maxWidth);
    }

    [Obsolete]
    public void AddText(string text, XFont font, int offsetHorizontal = 0, bool newLine = false, int maxWidth = 0)
    {
	    Add(text, font, newLine, offsetHorizontal, maxWidth);
    }

    [Obsolete]
    public void AddText(string text, XSolidBrush color, int offsetHorizontal = 0, bool newLine = false, int maxWidth = 0)
    {
	    Add(text, Font, color, newLine, offsetHorizontal, maxWidth);
    }

    [Obsolete]
    public void AddLine(string text, int offsetHorizontal = 0)
    {
	    Add(text, Font, true, offsetHorizontal);
    }

    [Obsolete]
    public void AddTable<T>(IEnumerable<IPdfTableColumnDefinition<T>> columnDefinitions, IEnumerable<T> items, int columnMargins)
    {
	    // Each table starts with an unshaded first row.
	    _grayLineBackground = false;
	    AddTableHeaders(columnDefinitions, columnMargins);
	    AddTableContent(columnDefinitions, items, columnMargins);
    }

    [Obsolete]
    public void AddTitle(string title)
    {
	    Add(title, FontHeader, true);
	    // Registers the heading as a bookmark in the PDF outline that points to the current page.
	    _doc.Outlines.Add(title, _currentPage, true);
	    NewLine();
    }

    [Obsolete]
    public void AddSubTitle(string title)
    {
	    Add(title, FontSubHeader, true);
	    _doc.Outlines.Add(title, _currentPage, true);
	    NewLine();
    }

    [Obsolete]
    public void AddImage(string filePath, double maxHeight)
    {
        if (File.Exists(filePath))
        {
            try
            {
                var image = XImage.FromFile(filePath);
                // The image is only scaled down, never up. For example, maxHeight 100 with a
                // 400x600 pixel image gives height 100, scale 0.25 and width 150.
                var imageHeight = Math.Min(maxHeight, image.PixelHeight);
                var scale = imageHeight / image.PixelHeight;
                var imageWidth = image.PixelWidth * scale;

                var rect = new XRect(new XPoint(), new XSize(imageWidth, imageHeight));
                // The 30 points of space above the image count toward the page-break check, the
                // same as the bottom margin does.
                if (_offsetTop + 30 + imageHeight + MarginPageBottom > _xGraphics.PageSize.Height)
                {
                    NewPage();
                }
                // Centers the image horizontally on the page.
                rect.X = rect.X + (_currentPage.Width - imageWidth) / 2;
                // The image is drawn 30 below the current offset, and _offsetTop is moved past
                // the image before a NewLine. Any text that follows is placed below the image.
                rect.Y = rect.Y + _offsetTop + 30;
                _xGraphics.DrawImage(image, rect);
                _offsetTop += imageHeight + 30;
                NewLine();
            }
            catch (Exception e)
            {
                // A failure to load or draw the image is logged, and the document carries on
                // without it.
                Logger.LogException(e, "An error occurred while adding image to PDF. Possibly the image file type is not supported. Error: {0}");
            }
        }
        else
        {
            Logger.LogAction(LogLevel.LogDebug, $"Image file {filePath} could not be found.");
        }
    }

    [Obsolete]
    public void NewLine()
    {
	    // Drawing empty text with newLine set ends the current row, moving down by its tallest
	    // item, or by one empty line's measured height if nothing was drawn.
	    AddLine(String.Empty);
    }

    [Obsolete]
    public void NewPage(bool isFirstPage = false)
	{
		_currentPage = _doc.AddPage();
		// Orientation is read on every new page, so a change to UseLandScapePages affects only the
		// pages added after it.
		_currentPage.Orientation = UseLandScapePages ? PdfSharp.PageOrientation.Landscape : PdfSharp.PageOrientation.Portrait;
		_xGraphics = XGraphics.FromPdfPage(_currentPage);
		_offsetTop = 0;

		IPdfImage image = isFirstPage ? _imageFrontPageHeader : _imagePageHeader;

        if (image != null)
        {
	        if (!image.FileNotFound)
	        {
		        XImage xImage = XImage.FromFile(image.FilePath);
		        // The header image is drawn in the top-right corner, 5 points from the top and
		        // right edges, at the size given by IPdfImage.
		        _xGraphics.DrawImage(xImage, _currentPage.Width - image.Width - 5, 5, image.Width, image.Height);
	        }
	        else
	        {
		        Logger.LogAction(LogLevel.LogDebug, $"The image {image.FilePath} could not be found. Omitting image.");
	        }
        }

        if (!isFirstPage && _addPageNumbers)
        {
	        XRect rect = new XRect(new XPoint(), _xGraphics.PageSize);
	        // Insets the page by 25 horizontally and 10 vertically, so the number is anchored at
	        // the bottom-right corner of that inner rectangle.
	        rect.Inflate(-MarginPageBottom, -10);
	        _xGraphics.DrawString(_pageNumber.ToString(), Font, XBrushes.Black, rect.BottomRight);
        }
		_pageNumber++;

		IsNewPage = true;
	}

    public void SaveDocument()
    {
	    // Nothing is written when no file name was given; SaveDocumentAs can supply one later.
	    if(!String.IsNullOrEmpty(_fileName))
		    _doc.Save(_fileName);
    }

    public void SaveDocumentAs(string fileName)
    {
	    _fileName = fileName;
	    SaveDocument();
    }

    public void SaveAndOpenDocument()
    {
		SaveDocument();
	    // Opens the saved file through ProcessHandler, with the same file name whether or not a
	    // save happened.
	    ProcessHandler.StartFromUri(_fileName);
    }

    public void Open()
    {
	    ProcessHandler.StartFromUri(_fileName);
    }

    [Obsolete]
    private void Add(string text, XFont font, bool newLine, int offsetHorizontal = 0, int maxWidth = 0)
    {
	    Add(text, font, _defaultColor, newLine, offsetHorizontal, maxWidth);
    }

    [Obsolete]
    private void Add(string text, XFont font, XSolidBrush color, bool newLine, int offsetHorizontal = 0, int maxWidth = 0)
    {
	    Add(text, font, color, XStringFormats.TopLeft, maxWidth, offsetHorizontal, newLine);
    }

    [Obsolete]
    private void Add(string text, XFont font, XSolidBrush brush, XStringFormat stringFormat, int maxWidth, int offsetHorizontal, bool newLine)
    {
	    XSize sizeText = _xGraphics.MeasureString(text, font);
	    double realWidth = sizeText.Width;
	    double realHeight = sizeText.Height;

	    // Wrapping applies only when a positive maxWidth is given. Otherwise, explicit newline
	    // characters multiply the measured height by the number of lines.
	    if (maxWidth > 0 && realWidth > maxWidth)
	    {
		    MultilineText multilineText = SplitIntoMultipleLines(text, font, maxWidth, realHeight);
		    realHeight = multilineText.Height;
		    text = multilineText.ToString();
	    }
	    else if (text.Split('\n').Length > 1)
	    {
		    realHeight *= text.Split('\n').Length;
	    }

	    // The text block is moved whole to a new page, so a wrapped block is never split across
	    // pages.
	    if (_offsetTop + realHeight + MarginPageBottom > _xGraphics.PageSize.Height)
	    {
		    NewPage();
	    }

	    XRect rectText = new XRect(new XPoint(), _xGraphics.PageSize);
	    // The text area is inset by 25 horizontally and 10 vertically. offsetHorizontal is
	    // measured from that left inset and _offsetTop from that top inset.
	    rectText.Inflate(-MarginPageBottom, -10);
	    rectText.X += offsetHorizontal;
	    rectText.Y += _offsetTop;

	    // Items drawn on one row without newLine share a row height, which is the tallest of them,
	    // so the next row clears the tallest cell.
	    _lineHeight = Math.Max(_lineHeight, realHeight);

	    XTextFormatter xTextFormatter = new XTextFormatter(_xGraphics);
	    xTextFormatter.DrawString(text, font, brush, rectText, stringFormat);

	    if (newLine)
	    {
		    _offsetTop += _lineHeight;
		    _lineHeight = 0;
	    }

	    // Empty text, as written by NewLine, leaves IsNewPage set, so it only turns false once
	    // visible content is drawn.
	    if (!String.IsNullOrEmpty(text))
		    IsNewPage = false;
    }

    private void AddColorPreview(IEntityColor color, int horizontalOffset)
    {
	    XRect rectComboBox = new XRect(new XPoint(), new XSize(5, 5));
	    rectComboBox.X += horizontalOffset + MarginPageBottom;
	    // The 5x5 swatch sits 12 points below the row offset, which lines it up with the text
	    // placed 10 points down by the text area inset.
	    rectComboBox.Y += _offsetTop + 12;

	    var drawColor = ConvertToXColor(color);
	    XPen xPen = new XPen(XColors.Black, 0.1);
	    _xGraphics.DrawRectangle(xPen, new XSolidBrush(drawColor), rectComboBox);
    }

    private XColor ConvertToXColor(IEntityColor color)
    {
	    int red = color.R;
	    int green = color.G;
	    int blue = color.B;

	    // Non-RGB colors are color indexes, which _colorUtils turns into RGB components; RGB
	    // colors use R, G and B directly.
	    if (!color.IsRGB)
	    {
		    _colorUtils.ConvertIndexAci(color.IndexAci, out byte aci_r, out byte aci_g, out byte aci_b);
		    red = aci_r;
		    green = aci_g;
		    blue = aci_b;
	    }

	    // The color is always fully opaque.
	    return XColor.FromArgb(255, red, green, blue);
    }

    [Obsolete]
    private void AddTableContent<T>(IEnumerable<IPdfTableColumnDefinition<T>> columnDefinitions,
	    IEnumerable<T> items, int columnMargins)
    {
	    foreach (T item in items)
	    {
		    int numberOfLines = CalculateNumberOfLines(columnDefinitions, item);

		    // The row height is estimated as the number of lines times the font size plus 1. If
		    // the row would cross the bottom margin, the page breaks and the headers are drawn
		    // again with the shading reset.
		    if (_offsetTop + numberOfLines * Font.Size + 1 + MarginPageBottom > _xGraphics.PageSize.Height)
		    {
			    _grayLineBackground = false;
			    NewPage();
			    AddTableHeaders(columnDefinitions, columnMargins);
		    }

		    if (_grayLineBackground)
			    GrayBackground(numberOfLines);

		    int offsetHorizontal = 0;
		    foreach (var columnSetting in columnDefinitions)
		    {
			    var cellData = columnSetting.GetCellValue(item);
			    string cellValue = cellData.ToString();
			    int columnWidth = columnSetting.Width;

			    // A color cell gets a swatch, and its text is moved 5 points right with the column
			    // made 5 points narrower to make room.
			    if (cellData is IEntityColor entityColor)
			    {
				    AddColorPreview(entityColor, offsetHorizontal);
				    offsetHorizontal += 5;
				    columnWidth -= 5;
				    cellValue = entityColor.ToString();
			    }

			    int additionalOffsetHorizontal = 0;

			    if (columnSetting.AlignRight)
			    {
				    // For right alignment, the text is shifted by the free width left in the
				    // column after its measured width and the margin are taken off.
				    additionalOffsetHorizontal = (int) (columnWidth - _xGraphics.MeasureString(cellValue, Font).Width - columnMargins);
				    offsetHorizontal += additionalOffsetHorizontal;
			    }

			    // Cells that fail IsCellValid are drawn in red. Cells never end the line, so
			    // _lineHeight collects the tallest cell until the NewLine after the loop.
			    AddText(cellValue, columnSetting.IsCellValid(item) ? _defaultColor : _warningColor, offsetHorizontal, false, columnWidth - columnMargins);

			    // The alignment shift is removed again so the next column starts from the
			    // unshifted position.
			    offsetHorizontal -= additionalOffsetHorizontal;
			    offsetHorizontal += columnWidth + columnMargins;
		    }

		    // Rows alternate between shaded and unshaded.
		    _grayLineBackground = !_grayLineBackground;
		    NewLine();
	    }

	    NewLine();
    }

    private int CalculateNumberOfLines<T>(IEnumerable<IPdfTableColumnDefinition<T>> columnDefinitions, T item)
    {
	    int numberOfLines = 1;
	    foreach (IPdfTableColumnDefinition<T> columnSetting in columnDefinitions)
	    {
		    string cellValue = columnSetting.GetCellValue(item).ToString();
		    // A base height of 1 makes the MultilineText height equal its line count. For example,
		    // a cell that wraps into 3 lines gives 3.
		    double realHeight = 1;
		    var multilineText = SplitIntoMultipleLines(cellValue, Font, columnSetting.Width,
			    realHeight);
		    numberOfLines = Math.Max(numberOfLines, (int) multilineText.Height);
	    }

	    return numberOfLines;
    }

    [Obsolete]
    private void AddTableHeaders<T>(IEnumerable<IPdfTableColumnDefinition<T>> columnDefinitions, int columnMargins)
    {
	    int offsetHorizontal = 0;
	    foreach (var columnSetting in columnDefinitions)
	    {
		    // Headers wrap to the full column width, with no column margin taken off.
		    AddText(columnSetting.ColumnHeader, FontTableHeader, offsetHorizontal, false, columnSetting.Width);
		    offsetHorizontal += columnSetting.Width + columnMargins;
	    }
	    NewLine();
    }

    private MultilineText SplitIntoMultipleLines(string text, XFont font, int maxWidth, double textHeightBase)
    {
	    MultilineText result = new MultilineText(textHeightBase);
	    string[] lines = text.Split('\n');
	    foreach (string line in lines)
	    {
		    // Each newline-separated part starts a fresh output line, so existing line breaks are
		    // kept.
		    result.AddLine("");
		    string[] words = line.Split(' ');
		    foreach (string word in words)
		    {
			    string wordString = word;

			    // A word too wide for the column even on its own is broken into pieces, and the
			    // pieces are written as consecutive lines.
			    if (_xGraphics.MeasureString(word, font).Width > maxWidth - TableColumnMargin)
			    {
				    wordString = SplitWordIntoMultipleLines(word, font, maxWidth);
				    result.WriteMultipleLines(wordString + " ");
			    }
			    else
			    {
				    // The word moves to a new line when adding it to the current line would exceed
				    // maxWidth. Otherwise it is appended, followed by a space.
				    if (_xGraphics.MeasureString(result.CurrentLine + wordString, font).Width > maxWidth)
				    {
					    result.AddLine(wordString + " ");
				    }
				    else
				    {
					    result.AppendCurrentLine(wordString + " ");
				    }
			    }
		    }
	    }

	    return result;
    }

    private string SplitWordIntoMultipleLines(string word, XFont font, int maxWidth)
    {
	    string result = string.Empty;
	    string currentLine = string.Empty;
	    foreach (char c in word)
	    {
		    var lineSize = _xGraphics.MeasureString(currentLine + c, font);
		    // A new line starts at the first character that would push the piece past maxWidth
		    // minus the column margin, so each piece fits that width.
		    if(lineSize.Width > maxWidth - TableColumnMargin)
		    {
			    result += Environment.NewLine + c;
				currentLine = c.ToString();
		    }
		    else
		    {
			    result += c;
				currentLine += c;
		    }
	    }

	    return result;
    }

    private void GrayBackground(int numberOfLines = 1)
    {
	    // The shading is 8 points per line and spans the page width, inset one point less than the
	    // text area on each side.
	    int height = 8 * numberOfLines;
	    XSize size = new XSize(_xGraphics.PageSize.Width, height);
	    XRect rect = new XRect(new XPoint(), size);
	    rect.Inflate(-(MarginPageBottom - 1), 0);
	    rect.Y += _offsetTop + 10;
	    XPen xPen = XPens.Transparent;
	    // A transparent pen leaves the light gray fill without an outline.
	    _xGraphics.DrawRectangle(xPen, new XSolidBrush(XColor.FromArgb(255, 241, 241, 241)), rect);
    }
}
