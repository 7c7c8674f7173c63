/*
 * Holds the current UI language and the locations of the string resources, and loads WPF resource
 * dictionaries from them to look up translated text. The URI and file-name properties must be set
 * by the host before lookups, and GetTranslatedValueByKey reloads the dictionary for the current
 * language on every call.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using MELDERIA.Desktop.Common.Models;

namespace MELDERIA.Desktop.Common.Utils
{
	public static class Resource
	{
		public static Language CurrentLanguage { get; set; } = Language.EnglishUS();

		public static string ThirdPartyFileName { get; set; }
		public static Uri UriStringResourcesEnUS { get; set; }
		public static Uri UriStringResourcesNlNL { get; set; }

		public static ResourceDictionary GetLanguageResource()
		{
			return GetLanguageResource(CurrentLanguage.CultureInfoName);
		}

		public static ResourceDictionary GetLanguageResource(string language)
		{
			try
			{
				ResourceDictionary resourceDictionary = new ResourceDictionary();

				// Only en-US and nl-NL are told apart; any other culture name, including null,
				// gets the English resources.
				switch (language)
				{
					case "en-US":
						resourceDictionary.Source = Resource.UriStringResourcesEnUS;
						break;

					case "nl-NL":
						resourceDictionary.Source = Resource.UriStringResourcesNlNL;
						break;

					default:
						resourceDictionary.Source = Resource.UriStringResourcesEnUS;
						break;
				}

				return resourceDictionary;
			}
			catch (Exception ex)
			{
				// Setting Source is what loads the dictionary, so a bad or missing resource fails
				// inside the try, and the caller gets null.
				Logger.LogException(ex, "Resource dictionary could not be loaded: {0}");
				return null;
			}
		}

		public static string GetThirdPartyLicensesText()
		{
			string pathToFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				Resource.ThirdPartyFileName);

			// The file is looked up next to the executing assembly; a missing file yields an empty
			// string.
			if(File.Exists(pathToFile))
				return File.ReadAllText(pathToFile);

			return string.Empty;
		}

		public static string GetTranslatedValueByKey(string key)
		{
			ResourceDictionary resourceDictionary = Resource.GetLanguageResource();

			// A null key or a failed load gives an empty string; a key that is absent from the
			// dictionary gives null, and a value that is not a string makes the cast throw.
			return resourceDictionary == null
				? string.Empty
				: (string) (key == null ? string.Empty : resourceDictionary[key]);

		}
	}
}
