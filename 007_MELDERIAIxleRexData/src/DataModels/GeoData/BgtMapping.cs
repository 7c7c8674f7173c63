/*
 * Settable record that ties BGT classification text (type, function, physical appearance, their
 * Plus variants, surface material) to an NLCS object id and symbol id, plus layer and symbol info.
 * It has no constructor or logic, so strings start as null and numbers as zero until a reader
 * fills them.
 */
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class BgtMapping : IBgtMapping
    {
        public string BgtPhysicalAppearance { get; set; }

        public string BgtType { get; set; }

        public string Class { get; set; }

        public string Function { get; set; }

        public int Id { get; set; }

        public string LayerInfo { get; set; }

        public int NlcsObjectId { get; set; }

        public int NlcsSymbolId { get; set; }

        public string ObjectName { get; set; }

        public string PlusFunction_Railway { get; set; }

        public string PlusFunction_RoadPart { get; set; }

        public string PlusPhysicalAppearance { get; set; }

        public string PlusPhysicalAppearance_RoadPart { get; set; }

        public string PlusPhysicalAppearance_SupportingRoadPart { get; set; }

        public string PlusType { get; set; }

        public string PlusType_BuildingInstallation { get; set; }

        public string SurfaceMaterial { get; set; }

        public string SymbolInfo { get; set; }
    }
}
