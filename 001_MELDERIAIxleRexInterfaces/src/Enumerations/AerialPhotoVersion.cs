/*
 * Picks an aerial photo year; Current is -1, every other value equals its year.
 */
namespace MELDERIA.IxleRex.Interfaces.Enumerations
{
    public enum AerialPhotoVersion
    {
        Current = -1,
        Ortho2021 = 2021,
        Ortho2022 = 2022,
        Ortho2023 = 2023,
        Ortho2024 = 2024
    }
}
