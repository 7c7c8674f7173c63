/*
 * Maps AutoCAD's runtime version (major.minor) to the release enum; any pair it does not recognise
 * gives Unknown.
 */
using System;
using MELDERIA.IxleRex.AddIn.Enumerations;

namespace MELDERIA.IxleRex.AddIn.Utils
{
    public static class AutoCADVersionHelper
    {
        public static AutoCADVersion ParseVersion(Version version)
        {
            // Example: 24.1 gives ACAD2022, and 25.0 gives ACAD2025.
            switch (version.Major)
            {
                case 23:
                    switch (version.Minor)
                    {
                        case 0:
                            return AutoCADVersion.ACAD2019;

                        case 1:
                            return AutoCADVersion.ACAD2020;
                    }
                    // A 23.x minor other than 0 or 1 breaks out here and reaches the final
                    // Unknown.
                    break;

                case 24:
                    switch (version.Minor)
                    {
                        case 0:
                            return AutoCADVersion.ACAD2021;

                        case 1:
                            return AutoCADVersion.ACAD2022;

                        case 2:
                            return AutoCADVersion.ACAD2023;

                        case 3:
                            return AutoCADVersion.ACAD2024;

                        default:
                            return AutoCADVersion.Unknown;
                    }

                case 25:
                    switch (version.Minor)
                    {
                        case 0:
                            return AutoCADVersion.ACAD2025;

                        case 1:
                            return AutoCADVersion.ACAD2026;

                        default:
                            return AutoCADVersion.Unknown;
                    }
            }

            // Reached for any major other than 23, 24 or 25, and for unmatched 23.x.
            return AutoCADVersion.Unknown;
        }
    }
}
