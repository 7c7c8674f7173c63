using System.IO;
using MELDERIA.IxleRex.Core.Interfaces;

namespace MELDERIA.IxleRex.Core.Utils.PdfUtils
{
	/// <summary>
	/// Implements <see cref="IPdfImage"/> for adding images to PDF documents.
	/// This class is used by PDF creation utilities to represent images with their properties.
	/// </summary>
	public class PdfImage : IPdfImage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfImage"/> class.
		/// </summary>
		/// <param name="filePath">The full file path to the image.</param>
		/// <param name="width">The width of the image in the PDF, in points.</param>
		/// <param name="height">The height of the image in the PDF, in points.</param>
		public PdfImage(string filePath, double width, double height)
		{
			FilePath = filePath;
			Width = width;
			Height = height;

			// Whether the file exists is checked once, at construction time. If the file is
			// deleted later, FileNotFound still reports false.
			if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath))
			{
				FileNotFound = true;
			}
		}

		/// <summary>
		/// Gets the full file path to the image that should be included in the PDF.
		/// </summary>
		public string FilePath { get; }

		/// <summary>
		/// Gets the width of the image in the PDF, in points.
		/// </summary>
		public double Width { get; }

		/// <summary>
		/// Gets the height of the image in the PDF, in points.
		/// </summary>
		public double Height { get; }

		/// <summary>
		/// Gets a value indicating whether the specified image file could not be found.
		/// </summary>
		public bool FileNotFound { get; }
	}
}
