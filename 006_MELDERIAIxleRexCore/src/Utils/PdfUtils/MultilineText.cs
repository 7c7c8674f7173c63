using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.Core.Utils.PdfUtils
{
	/// <summary>
	/// Set of text lines used for spliting single line text into multiple lines when it's wider than provided max width.
	/// </summary>
	public class MultilineText
	{
		private readonly List<string> _textLines;
		private readonly double _textHeightBase;

		/// <summary>
		/// Constructor of the class.
		/// </summary>
		/// <param name="textHeightBase">Height of the single line used for layouting of multi lines.</param>
		public MultilineText(double textHeightBase)
		{
			_textLines = new List<string>();
			_textHeightBase = textHeightBase;
		}

		/// <summary>
		/// Text lines which combine overall multiline text with <see cref="ToString"/>.
		/// </summary>
		public IEnumerable<string> TextLines => _textLines;

		/// <summary>
		/// Height of multiline text.
		/// </summary>
		public double Height => _textHeightBase * _textLines.Count;

		/// <summary>
		/// Line currently being added and/or layouted by <see cref="PdfDocumentWrapper"/>.
		/// </summary>
		public string CurrentLine
		{
			get
			{
				// Reading CurrentLine on an empty set adds an empty line first, so the getter can
				// change Count and with it Height.
				if (!TextLines.Any())
				{
					_textLines.Add(string.Empty);
				}

				return TextLines.Last();
			}
		}

		/// <summary>
		/// Append text to last line.
		/// </summary>
		/// <param name="text">Text to be appended.</param>
		public void AppendCurrentLine(string text)
		{
			if (!TextLines.Any())
			{
				_textLines.Add(string.Empty);
			}

			// Index ^1 is the last line. The check above guarantees that one exists.
			_textLines[^1] += text;
		}

		/// <summary>
		/// Add new line to text beeing processed.
		/// </summary>
		/// <param name="text">Text to be added in new line.</param>
		public void AddLine(string text = "")
		{
			_textLines.Add(text);
		}

		/// <summary>
		/// Used for multiple lines of word processed.
		/// Appends last line until line separator is encountered and then adds next lines with text
		/// after line separator.
		/// </summary>
		public void WriteMultipleLines(string text)
		{
			// The first piece continues the current line. For example, "ab\ncd" appends "ab" and
			// then starts a new line "cd".
			var lines = text.Split('\n');
			AppendCurrentLine(lines[0]);
			for (int i = 1; i < lines.Length; i++)
			{
				AddLine(lines[i]);
			}
		}

		public override string ToString()
		{
			return string.Join("\n", _textLines);
		}
	}
}
