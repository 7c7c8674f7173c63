using Autodesk.AutoCAD.DatabaseServices;
using AutoCADDatabase = Autodesk.AutoCAD.DatabaseServices.Database;
using MELDERIA.IxleRex.AutoCADInterface.Documents;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents;

/// <summary>
///     Represents a <see cref="ILayerTableRecord" /> in the drawing database. <see cref="ILayerTable" />s are tables in the
///     <see cref="IDatabase" /> that contain records for layers.
/// </summary>
public class LayerTableRecordWrapper(LayerTableRecord layerTableRecord, IDatabase database)
    : DBObjectWrapper(layerTableRecord), ILayerTableRecord
{
    /// <summary>
    ///     Gets or sets the linetype.
    /// </summary>
    public long LinetypeHandle
    {
        get => layerTableRecord.LinetypeObjectId.Handle.Value;
        // The new handle has to belong to this database, because it is resolved to an object id
        // there.
        set => layerTableRecord.LinetypeObjectId = (ObjectId)database.ConvertToObjectId(value);
    }
}
