namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// Maps a sewer system type and type to a layer-standard layer and symbol.
    /// </summary>
    public interface IGwswMapping
    {
        /// <summary>
        /// Id of the mapping record.
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// NLCS layer info, e.g. GWS_Kunststof_XA01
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
        /// IxleRex specific naming, e.g. GWS_Kunststof_XA01
        /// </summary>
        string SymbolInfo { get; set; }

        /// <summary>
        /// NLCS spefic naming, e.g. gws_categorie_kunststof.w_2..
        /// </summary>
        string SystemType { get; set; }

        /// <summary>
        /// NLCS spefic naming, e.g. ..gwsb_kunststof_leiding_ongespecificeerd
        /// </summary>
        string Type { get; set; }
    }
}
