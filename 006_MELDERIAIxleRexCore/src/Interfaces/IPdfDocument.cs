/*
 * Wraps a PDF built with PdfSharp XFont fonts, one font per role: body, header, subheader and
 * table header. Content members add titles, text, lines, images and generic tables, next to
 * NewLine and NewPage. IsNewPage and UseLandScapePages hold settable page state, and the save
 * members write to the document's own name or to another file.
 */
using PdfSharp.Drawing;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IPdfDocument
    {
        XFont Font { get; set; }

        XFont FontHeader { get; set; }

        XFont FontSubHeader { get; set; }

        XFont FontTableHeader { get; set; }

        bool IsNewPage { get; set; }

        bool UseLandScapePages { get; set; }

        void AddImage(string filePath, double maxHeight);

        void AddLine(string text, int offsetHorizontal = 0);

        void AddSubTitle(string title);

        /// <summary>
        /// Each column definition reads its cell from an item of type T, and columnMargins has no
        /// default.
        /// </summary>
        void AddTable<T>(IEnumerable<IPdfTableColumnDefinition<T>> columnDefinitions, IEnumerable<T> items, int columnMargins);

        /// <summary>
        /// A maxWidth of 0 means the text is not wrapped to a width. Bold draws it in the bold face of Font.
        /// </summary>
        void AddText(string text, int offsetHorizontal = 0, bool newLine = false, int maxWidth = 0, bool bold = false);

        /// <summary>
        /// This overload and the next replace the bold flag with an explicit XFont or an
        /// XSolidBrush colour, keeping the same defaults for offset, newLine and maxWidth.
        /// </summary>
        void AddText(string text, XFont font, int offsetHorizontal = 0, bool newLine = false, int maxWidth = 0);

        void AddText(string text, XSolidBrush color, int offsetHorizontal = 0, bool newLine = false, int maxWidth = 0);

        void AddTitle(string title);

        void NewLine();

        void NewPage(bool isFirstPage = false);

        void Open();

        void SaveAndOpenDocument();

        void SaveDocument();

        void SaveDocumentAs(string fileName);
    }
}
