namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// Maps one parcel feature to a layer-standard layer and object.
    /// </summary>
    public interface IBrkMapping
    {
        /// <summary>
        /// ID in the database.
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Layer, as used in NLCS.
        /// </summary>
        string Layer { get; set; }

        /// <summary>
        /// Id in NLCS database of the object.
        /// </summary>
        int NlcsObjectId { get; set; }

        /// <summary>
        /// Object name as used in NLCS.
        /// </summary>
        string Object { get; set; }
    }
}
