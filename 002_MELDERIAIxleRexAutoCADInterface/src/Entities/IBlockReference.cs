/*
 * Block reference wrapper that is both an entity and a database object. It carries a name,
 * position, rotation, nested child references and the handle of its block table record. Clip and
 * Rescale act on it within a caller's transaction.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    /// <summary>
    /// Represents a wrapper for native @BlockReference
    /// </summary>
    public interface IBlockReference : IEntity, IDBObject
    {
        string Name { get; }
        ICoordinate Position { get; set; }
        double Rotation { get; set; }
        IEnumerable<IBlockReference> Children { get; set; }
        long BlockTableRecordHandle { get; }

        void Clip(ITransaction transaction, IPolyline clipBoundary);
        void Rescale(ITransaction transaction, double scale);
    }
}
