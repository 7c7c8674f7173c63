/*
 * Checks UnitHelper.ConvertUnits against known conversions, and that a LocalUnits source or an
 * Undefined target returns the value unchanged.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Common;

public class UnitHelperTests
{
    [Theory]
    [InlineData(Units.Meters, Units.Millimeters, 1.5, 1500)]
    [InlineData(Units.Millimeters, Units.Meters, 2500, 2.5)]
    [InlineData(Units.Feet, Units.Meters, 2, 0.6096)]
    [InlineData(Units.Miles, Units.Yards, 1, 1760)]
    [InlineData(Units.Kilometers, Units.Feet, 1, 3280.8399)]
    public void ConvertUnits_ConvertsBetweenUnits(Units from, Units to, double value, double expected)
    {
        // Precision 4 rounds both sides to four decimals, so 1 km = 3280.839895 ft passes as
        // 3280.8399.
        Assert.Equal(expected, UnitHelper.ConvertUnits(from, to, value), 4);
    }

    [Theory]
    [InlineData(Units.LocalUnits, Units.Meters)]
    [InlineData(Units.Meters, Units.Undefined)]
    public void ConvertUnits_LeavesValuesInLocalOrUndefinedUnitsUnchanged(Units from, Units to)
    {
        Assert.Equal(12.5, UnitHelper.ConvertUnits(from, to, 12.5));
    }
}
