/*
 * Checks strings against fixed patterns for phone numbers, e-mail addresses and URLs; each method
 * returns whether the whole input matches.
 */
using System.Text.RegularExpressions;

namespace MELDERIA.Desktop.Common.Utils
{
	public static class RegexHelper
	{
		public static bool IsPhoneNumber(string input)
		{
			string numberRegex = @"^[0-9]{10}$";
			string dashNumberRegex = @"^06-[0-9]{8}$";
			string countryNumberRegex = @"^\+[0-9]{11,12}$";
			string doubleZeroCountryNumberRegex = @"^00[0-9]{11,12}$";
			string newDashNumberRegex = @"^[0-9]{3}-[0-9]{7}$";
			string spaceTripleNumberRegex = @"^[0-9]{3}\s[0-9]{3}\s[0-9]{2}\s[0-9]{2}$";
			string spaceMobileNumberRegex = @"^06\s[0-9]{3}\s[0-9]{2}\s[0-9]{3}$";

			// Each alternative carries its own anchors, so one of them must match the entire
			// input: 10 digits, 06- plus 8 digits, + or 00 followed by 11 or 12 digits, or one of
			// the dashed or spaced groupings.
			return Regex.IsMatch(input, $"{dashNumberRegex}|{numberRegex}|{countryNumberRegex}|{newDashNumberRegex}|{spaceTripleNumberRegex}|{spaceMobileNumberRegex}|{doubleZeroCountryNumberRegex}");
		}

		public static bool IsEmailAddress(string input)
		{
			string emailRegex = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$";

			return Regex.IsMatch(input, emailRegex);
		}

		public static bool IsUrl(string input)
		{
			string fullUrlRegex = @"^(http(s)?://)?([\w-]+.)[a-zA-Z0-9][a-zA-Z0-9-]+[a-zA-Z0-9]\.[^\s]{2,}(/[\w- ./?%&=])?$";

			return Regex.IsMatch(input, fullUrlRegex);
		}
	}
}
