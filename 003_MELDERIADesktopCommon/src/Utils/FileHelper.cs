using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace MELDERIA.Desktop.Common.Utils
{
	public static class FileHelper
	{
		/// <summary>
		/// Appends the text of the source file to the target file.
		/// </summary>
		public static void AppendTextFile(string targetFilePath, string sourceFilePath)
		{
			File.AppendAllText(targetFilePath, File.ReadAllText(sourceFilePath));
		}

		/// <summary>
		/// Writes the object as indented JSON; returns false and logs when the file cannot be written.
		/// </summary>
		public static bool WriteObjectToJsonFile(object value, string filePath)
		{
			try
			{
				File.WriteAllText(filePath, JsonConvert.SerializeObject(value, Formatting.Indented));
				return true;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, $"Could not write {filePath}: {{0}}");
				return false;
			}
		}

		public static ByteArrayContent CreateBytesContentFromFile(string filePath)
		{
			return new ByteArrayContent(File.ReadAllBytes(filePath));
		}

		/// <summary>
		/// Replaces every character that is not allowed in a file name or path with an underscore.
		/// </summary>
		public static string ReplaceInvalidFilePathChars(string value)
		{
			var invalidChars = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray();
			return new string(value.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());
		}
	}
}
