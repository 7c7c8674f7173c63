/*
 * Lists length units with explicit values 0 to 8, and Undefined as -1.
 */
namespace MELDERIA.Desktop.Common.Enumerations;

public enum Units
{
    Undefined = -1,
    Meters = 0,
    Centimeters = 1,
    Millimeters = 2,
    Feet = 3,
    Inches = 4,
    Yards = 5,
    Kilometers = 6,
    Miles = 7,
    LocalUnits = 8
}
