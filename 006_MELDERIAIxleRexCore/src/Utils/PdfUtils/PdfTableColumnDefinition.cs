using System;
using MELDERIA.IxleRex.Core.Interfaces;
using PdfSharp.Drawing;

namespace MELDERIA.IxleRex.Core.Utils.PdfUtils;
/// <summary>
/// Implementation of <see cref="IPdfTableColumnDefinition{T}"/> which is used as parameter to
/// <see cref="PdfDocumentWrapper.AddTable"/> for defining columns of the output table.
/// </summary>
/// <typeparam name="T">Types of columns used in output table.</typeparam>
public class PdfTableColumnDefinition<T> : IPdfTableColumnDefinition<T>
{
	/// <summary>
	/// Constructor of the column definitin.
	/// </summary>
	/// <param name="columnHeader">Column header - localized text as displayed in table.</param>
	/// <param name="width">Width of the column.</param>
	/// <param name="getCellValue">
	/// Function used to get text of column in &lt;T&gt;Object processed.
	/// This function is necessary to force <see cref="object.ToString"/> of needed element of current object.
	/// </param>
	/// <param name="alignRight">Align Right indicator (default is Align Left).</param>
	public PdfTableColumnDefinition(string columnHeader, int width, Func<T, object> getCellValue, bool alignRight = false)
	{
		ColumnHeader = columnHeader;
		Width = width;
		GetCellValue = getCellValue;
		// By default every cell counts as valid, so all cells render in the default colour unless
		// the other constructor supplies a check.
		IsCellValid = _ => true;
		AlignRight = alignRight;
	}

	public PdfTableColumnDefinition(string columnHeader, int width, Func<T, object> getCellValue, Func<T, bool> isCellValid, bool alignRight = false)
		: this(columnHeader, width, getCellValue, alignRight)
	{
		IsCellValid = isCellValid;
	}

	/// <summary>
	/// Column header - localized text as displayed in table.
	/// </summary>
	public string ColumnHeader { get; set; }

	/// <summary>
	/// Width of the column.
	/// </summary>
	public int Width { get; set; }

	/// <summary>
	/// Align Right indicator (default is Align Left).
	/// </summary>
	public bool AlignRight { get; set; }

	/// <summary>
	/// Function used to get text of column in &lt;T&gt;Object processed.
	/// This function is necessary to force <see cref="object.ToString"/> of needed element of current object.
	/// </summary>
	public Func<T, object> GetCellValue { get; set; }

	/// <summary>
	/// Function which return validity of object. If function is set it's used
	/// to determine color of text in results (red color for invalid, black for valid).
	/// </summary>
	public Func<T, bool> IsCellValid { get; set; }
}
