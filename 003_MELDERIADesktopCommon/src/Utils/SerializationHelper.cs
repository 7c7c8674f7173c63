/*
 * Reads and writes objects as XML with XmlSerializer. Writing goes through SerializeToXmlString,
 * which produces indented UTF-8 text without a byte-order mark, and File.WriteAllText then stores
 * it; failures there are logged and rethrown.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace MELDERIA.Desktop.Common.Utils
{
	public static class SerializationHelper
	{
		#region  "METHODS"

		public static T LoadFromFile<T>(string filename)
		{
			T result;
			// FileShare.None locks the file against other readers and writers while it is
			// deserialized; a missing file throws.
			using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				var serializer = new XmlSerializer(typeof(T));
				result = (T)serializer.Deserialize(fileStream);
			}
			return result;
		}

		public static void SerializeToXmlFile<T>(T xmlObject, string filename, bool useNamespaces = true)
		{
			try
			{
				File.WriteAllText(filename, SerializeToXmlString(xmlObject, useNamespaces));
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, $"An exception occurred while serializing object of type {xmlObject.GetType()}: {{0}}");
				throw;
			}
		}

		public static string SerializeToXmlString<T>(T xmlObject, bool useNamespaces = true)
		{
			// Serialize
			var xs = new XmlSerializer(typeof(T));
			var stream = new MemoryStream();
			var xw = new XmlTextWriter(stream, Encoding.UTF8)
			{
				Formatting = Formatting.Indented
			};

			if (useNamespaces)
			{
				var ns = new XmlSerializerNamespaces();
				// The empty prefix and namespace pair stops the serializer from adding its default
				// xsi and xsd declarations, so true gives a bare root element.
				ns.Add("", "");
				xs.Serialize(xw, xmlObject, ns);
			}
			else
			{
				xs.Serialize(xw, xmlObject);
			}

			string xmlString = Encoding.UTF8.GetString(stream.ToArray());

			// Remove byte-order mark ""
			var preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
			// The UTF-8 writer puts a byte-order mark in the stream, and it decodes to one leading
			// character; cutting it makes the text begin with the XML declaration.
			if (xmlString.StartsWith(preamble))
			{
				xmlString = xmlString.Remove(0, preamble.Length);
			}

			return xmlString;
		}
		#endregion
	}
}
