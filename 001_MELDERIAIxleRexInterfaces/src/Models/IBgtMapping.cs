namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// Maps one topography feature, described by its attribute values, to a layer-standard object
    /// and symbol.
    /// </summary>
    public interface IBgtMapping
    {
        /// <summary>
        /// object variable b_...()
        /// </summary>
        string BgtType { get; set; }

        /// <summary>
        /// object variable k_...
        /// </summary>
        string Class { get; set; }

        /// <summary>
        /// object variable b_... with namespace 'function'
        /// </summary>
        string Function { get; set; }

        /// <summary>
        /// Id of the mapping record.
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// layer variable e_...
        /// </summary>
        string LayerInfo { get; set; }

        /// <summary>
        /// NLCS id of the object.
        /// </summary>
        int NlcsObjectId { get; set; }

        /// <summary>
        /// NLCS id of the symbol.
        /// </summary>
        int NlcsSymbolId { get; set; }

        /// <summary>
        /// Name of the NLCS object.
        /// </summary>
        string ObjectName { get; set; }
        /// <summary>
        /// Plus attributes with a suffix apply only to the feature kind named after the underscore.
        /// </summary>
        string PlusFunction_Railway { get; set; }
        string PlusFunction_RoadPart { get; set; }

        /// <summary>
        /// object variable p_...
        /// </summary>
        string PlusPhysicalAppearance { get; set; }

        /// <summary>
        /// unique feature per BGT theme naming the plus values
        /// </summary>
        string PlusPhysicalAppearance_RoadPart { get; set; }
        /// <summary>
        /// Applies only to supporting road parts, kept apart from plain road parts.
        /// </summary>
        string PlusPhysicalAppearance_SupportingRoadPart { get; set; }

        /// <summary>
        /// object variable p_...
        /// </summary>
        string PlusType { get; set; }

        /// <summary>
        /// all object feature start with pb_...
        /// </summary>
        string PlusType_BuildingInstallation { get; set; }

        /// <summary>
        /// variable o_...
        /// </summary>
        string SurfaceMaterial { get; set; }

        /// <summary>
        /// variable s_...
        /// </summary>
        string SymbolInfo { get; set; }

        /// <summary>
        /// Layer variable pl_...
        /// </summary>
        string BgtPhysicalAppearance { get; set; }
    }
}
