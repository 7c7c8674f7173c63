/*
 * Converts lengths between eight units by multiplying the value with a factor picked in two switch
 * steps, first on the source unit and then on the target unit. Each source unit has its own table
 * of factors, so any pair takes one lookup. A unit missing from either switch yields factor 1,
 * which leaves the value unchanged.
 */
using MELDERIA.Desktop.Common.Enumerations;

namespace MELDERIA.Desktop.Common.Utils
{
	public class UnitHelper
	{
		/// <summary>
		/// Converts the input value to the requested unit
		/// </summary>
		/// <param name="fromUnit">The unit to convert from</param>
		/// <param name="toUnit">The unit to convert to</param>
		/// <param name="value">The input value</param>
		/// <returns>Value converted to toUnit</returns>
		public static double ConvertUnits(Units fromUnit, Units toUnit, double value)
		{
			// Factor times value; for example, 2 Feet to Inches gives 12.0 * 2 = 24.
			return GetConversionFactor(fromUnit, toUnit) * value;
		}

		/// <summary>
		/// Gets the conversion factor to convert fromUnit to toUnit
		/// </summary>
		/// <param name="fromUnit">The unit to convert from</param>
		/// <param name="toUnit">The unit to convert to</param>
		/// <returns>Conversion multiplicator converted to toUnit</returns>
		public static double GetConversionFactor(Units fromUnit, Units toUnit)
		{
			switch (fromUnit)
			{
				case Units.Meters:
					return GetConversionFactorFromMeters(toUnit);
				case Units.Centimeters:
					return GetConversionFactorFromCentimeters(toUnit);
				case Units.Millimeters:
					return GetConversionFactorFromMillimeters(toUnit);
				case Units.Feet:
					return GetConversionFactorFromFeet(toUnit);
				case Units.Inches:
					return GetConversionFactorFromInches(toUnit);
				case Units.Yards:
					return GetConversionFactorFromYards(toUnit);
				case Units.Kilometers:
					return GetConversionFactorFromKilometers(toUnit);
				case Units.Miles:
					return GetConversionFactorFromMiles(toUnit);
			}

			// A source unit outside the eight cases falls through to 1, so the value is returned
			// as given.
			return 1;
		}

		/// <summary>
		/// Each factor is the reciprocal of the target unit's length in metres; Feet is 1 / 0.3048,
		/// so 1 m gives about 3.2808 ft.
		/// </summary>
		private static double GetConversionFactorFromMeters(Units toUnit)
		{
			switch (toUnit)
			{
				case Units.Meters:
					return 1;
				case Units.Centimeters:	
					return 100;
				case Units.Millimeters:
					return 1000;
				case Units.Feet:
					return 1 / 0.3048;
				case Units.Inches:
					return 1 / 0.0254;
				case Units.Yards:
					return 1 / 0.9144;
				case Units.Kilometers:
					return 1 / 1000.0;
				case Units.Miles:
					return 1 / 1609.344; //https://en.wikipedia.org/wiki/Statute_mile
			}

			return 1;
		}

		private static double GetConversionFactorFromCentimeters(Units toUnit)
		{
			switch (toUnit)
			{
				case Units.Meters:
					return 1.0 / 100;
				case Units.Centimeters:
					return 1;
				case Units.Millimeters:
					return 10;
				case Units.Feet:
					return 1 / 30.48;
				case Units.Inches:
					// This is 1 / 2.54 rounded, so 10 cm gives about 3.937 in.
					return 0.393700787;
				case Units.Yards:
					return 1 / 91.44;
				case Units.Kilometers:
					return 1 / 100000.0;
				case Units.Miles:
					return 1 / 160934.4;
			}

			return 1;
		}

		private static double GetConversionFactorFromMillimeters(Units toUnit)
		{
			switch (toUnit)
			{
				case Units.Meters:
					return 1.0 / 1000;
				case Units.Centimeters:
					return 1.0 / 10;
				case Units.Millimeters:
					return 1;
				case Units.Feet:
					return 1 / 304.8;
				case Units.Inches:
					// This is 1 / 25.4 rounded, so 100 mm gives about 3.937 in.
					return 0.0393700787;
				case Units.Yards:
					return 1 / 914.4;
				case Units.Kilometers:
					return 1 / 1e6;
				case Units.Miles:
					return 1 / 1609344.0;
			}

			return 1;
		}

		private static double GetConversionFactorFromFeet(Units toUnit)
		{
			switch (toUnit)
			{
				case Units.Meters:
					return 0.3048;
				case Units.Centimeters:
					return 30.48;
				case Units.Millimeters:
					return 304.8;
				case Units.Feet:
					return 1;
				case Units.Inches:
					return 12.0;
				case Units.Yards:
					return 1.0 / 3.0;
				case Units.Kilometers:
					return 0.0003048;
				case Units.Miles:
					// This is 1 / 5280 rounded, so 5280 ft gives a value very close to 1 mile.
					return 0.000189393939;
			}

			return 1;
		}

		private static double GetConversionFactorFromInches(Units toUnit)
		{
			switch (toUnit)
			{
				case Units.Meters:
					return 0.0254;
				case Units.Centimeters:
					return 2.54;
				case Units.Millimeters:
					return 25.4;
				case Units.Feet:
					return 1.0 / 12.0;
				case Units.Inches:
					return 1;
				case Units.Yards:
					return 1.0 / 36.0;
				case Units.Kilometers:
					return 0.0000254;
				case Units.Miles:
					// This is 1 / 63360 rounded, the number of inches in a mile.
					return 1.57828283e-05;
			}

			return 1;
		}

		private static double GetConversionFactorFromYards(Units toUnit)
		{
			switch (toUnit)
			{
				case Units.Meters:
					return 0.9144;
				case Units.Centimeters:
					return 91.44;
				case Units.Millimeters:
					return 914.4;
				case Units.Feet:
					return 3;
				case Units.Inches:
					return 36;
				case Units.Yards:
					return 1;
				case Units.Kilometers:
					return 0.0009144;
				case Units.Miles:
					return 1.0 / 1760.0;
			}

			return 1;
		}

		/// <summary>
		/// Each factor is the reciprocal of the target unit's length in kilometres; for Feet, 1 /
		/// 0.0003048 gives about 3280.84 ft per km.
		/// </summary>
		private static double GetConversionFactorFromKilometers(Units toUnit)
		{
			switch (toUnit)
			{
				case Units.Meters:
					return 1000;
				case Units.Centimeters:
					return 100000;
				case Units.Millimeters:
					return 1000000;
				case Units.Feet:
					return 1 / 0.0003048;
				case Units.Inches:
					return 1 / 0.0000254;
				case Units.Yards:
					return 1 / 0.0009144;
				case Units.Kilometers:
					return 1;
				case Units.Miles:
					return 1.0 / 1.609344; //https://en.wikipedia.org/wiki/Statute_mile
			}

			return 1;
		}

		private static double GetConversionFactorFromMiles(Units toUnit)
		{
			switch (toUnit)
			{
				case Units.Meters:
					return 1609.344; //https://en.wikipedia.org/wiki/Statute_mile
				case Units.Centimeters:
					return 160934.4;
				case Units.Millimeters:
					// 160934.4 * 10 = 1609344 mm per mile.
					return 160934.4 * 10;
				case Units.Feet:
					return 5280;
				case Units.Inches:
					return 5280 * 12;
				case Units.Yards:
					// 5280 / 3 is integer division, but it divides exactly: 1760 yards per mile,
					// widened to double on return.
					return 5280 / 3;
				case Units.Kilometers:
					return 1.609344;
				case Units.Miles:
					return 1;
			}

			return 1;
		}
	}
}
