using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    /// <summary>
    /// Representation of the payload getting send to the cloud for this type of request
    /// </summary>
    public class NapRequest : INapRequest
    {
        /// <summary>
        /// The boundary sequence is stored as given; whether it must be closed or ordered is left
        /// to the caller.
        /// </summary>
        public IEnumerable<ICoordinate> BoundaryPoints { get; set; }

        /// <summary>
        /// Unsigned, so a negative spacing cannot be assigned; zero is still accepted.
        /// </summary>
        public uint DeltaX { get; set; }
        public uint DeltaY { get; set; }
        public string TextCode { get; set; }
        public bool UseGroundLevel { get; set; }
    }
}
