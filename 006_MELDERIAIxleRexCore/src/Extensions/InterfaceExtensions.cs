/*
 * Extension helpers for NLCS inserts, BGT mappings and coordinates. Scale handling chains two
 * calls: GetScaleFactor asks IsScalableObject whether the insert's Option marks it as scalable.
 * Only then does it multiply the plot scale by the centimeter-to-document-unit factor from
 * UnitHelper. GetIdentifyingFieldNames reduces a set of mappings to one flag per identifying
 * field. ConvertToMeters returns a rescaled copy of a coordinate.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Core.Extensions
{
    public static class InterfaceExtensions
    {
        public static bool IsScalableObject(this INlcsInsert nlcsInsert)
        {
            // Contains is an ordinal, case-sensitive substring test, so any Option that contains
            // "SO" counts, such as "XSO". A null or empty Option gives false.
            return !string.IsNullOrEmpty(nlcsInsert.Option) && nlcsInsert.Option.Contains("SO");
        }

        public static double GetScaleFactor(this INlcsInsert nlcsInsert, PlotScale plotScale, Units documentUnits)
        {
            // Non-scalable inserts keep a factor of 1.0 whatever the plot scale or units.
            var scaleFactor = 1.0;

            if (nlcsInsert.IsScalableObject())
            {
                // For example, S100 with a centimeter-to-document factor of 10 gives 100 × 10 =
                // 1000.
                var unitConverson = UnitHelper.GetConversionFactor(Units.Centimeters, documentUnits);
                scaleFactor = (int)plotScale * unitConverson;
            }

            return scaleFactor;
        }

        public static IDictionary<string, bool> GetIdentifyingFieldNames(this IEnumerable<IBgtMapping> mappings)
        {
            // The keys are fixed field names, not taken from the mappings. Every key starts false
            // and all twelve are always returned, so callers can index any of them. An empty
            // mappings sequence yields all false.
            var identifyingFieldNames = new Dictionary<string, bool>()
            {
                {"BgtType", false },
                {"Function", false },
                {"Class", false },
                {"PlusType", false },
                {"PlusFunction_RoadPart", false },
                {"PlusFunction_Railway", false },
                {"SurfaceMaterial", false },
                {"BgtPhysicalAppearance", false },
                {"PlusType_BuildingInstallation", false },
                {"PlusPhysicalAppearance", false },
                {"PlusPhysicalAppearance_RoadPart", false },
                {"PlusPhysicalAppearance_SupportingRoadPart", false }
            };

            // A flag turns true once any mapping has a non-empty value for that field, and it
            // never turns back.
            foreach (var mapping in mappings)
            {
                if (!string.IsNullOrEmpty(mapping.BgtType))
                {
                    identifyingFieldNames["BgtType"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.Function))
                {
                    identifyingFieldNames["Function"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.Class))
                {
                    identifyingFieldNames["Class"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.PlusType))
                {
                    identifyingFieldNames["PlusType"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.PlusFunction_RoadPart))
                {
                    identifyingFieldNames["PlusFunction_RoadPart"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.PlusFunction_Railway))
                {
                    identifyingFieldNames["PlusFunction_Railway"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.SurfaceMaterial))
                {
                    identifyingFieldNames["SurfaceMaterial"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.BgtPhysicalAppearance))
                {
                    identifyingFieldNames["BgtPhysicalAppearance"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.PlusType_BuildingInstallation))
                {
                    identifyingFieldNames["PlusType_BuildingInstallation"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.PlusPhysicalAppearance))
                {
                    identifyingFieldNames["PlusPhysicalAppearance"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.PlusPhysicalAppearance_RoadPart))
                {
                    identifyingFieldNames["PlusPhysicalAppearance_RoadPart"] = true;
                }

                if (!string.IsNullOrEmpty(mapping.PlusPhysicalAppearance_SupportingRoadPart))
                {
                    identifyingFieldNames["PlusPhysicalAppearance_SupportingRoadPart"] = true;
                }
            }

            return identifyingFieldNames;
        }

        /// <summary>
        /// Builds a new Coordinate and leaves the input unchanged. X, Y and Z all use the same
        /// factor; for example, a factor of 0.001 turns 2500 into 2.5.
        /// </summary>
        public static ICoordinate ConvertToMeters(this ICoordinate coordinate, Units fromUnit)
        {
            var conversionFactor = UnitHelper.GetConversionFactor(fromUnit, Units.Meters);

            return new Coordinate(
                coordinate.X * conversionFactor,
                coordinate.Y * conversionFactor,
                coordinate.Z * conversionFactor);
        }
    }
}
