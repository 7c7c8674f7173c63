/*
 * Names AutoCAD releases by year; each member's value is its year, and Unknown is zero.
 */
namespace MELDERIA.IxleRex.AddIn.Enumerations
{
    public enum AutoCADVersion
    {
        Unknown = 0,
        ACAD2019 = 2019,
        ACAD2020 = 2020,
        ACAD2021 = 2021,
        ACAD2022 = 2022,
        ACAD2023 = 2023,
        ACAD2024 = 2024,
        ACAD2025 = 2025,
        ACAD2026 = 2026
    }
}
