using Autodesk.AutoCAD.DatabaseServices;
using AutoCADDatabase = Autodesk.AutoCAD.DatabaseServices.Database;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents;

/// <summary>
///     Represents a <see cref="LayerTable" /> in the drawing database.
/// </summary>
public class LayerTableWrapper : SymbolTableWrapper, ILayerTable
{
    private readonly LayerTable _layerTable;

    /// <summary>
    ///     Initializes a new instance of the <see cref="LayerTableWrapper" /> class.
    /// </summary>
    /// <param name="layerTable">The <see cref="LayerTable" />.</param>
    public LayerTableWrapper(LayerTable layerTable) : base(layerTable)
    {
        _layerTable = layerTable;
    }

    /// <summary>
    ///     Creates a new layer using the provided name.
    /// </summary>
    /// <param name="transaction">The <see cref="ITransaction" />.</param>
    /// <param name="database">The <see cref="IDatabase" />.</param>
    /// <param name="layerName">The name of the layer to create.</param>
    /// <param name="color">The layer color.</param>
    /// <param name="lineTypeHandle">The layer linetype.</param>
    /// <param name="lineWeight">The value for lineweight.</param>
    /// <returns>The newly created layer handle value.</returns>
    public long CreateLayer(ITransaction transaction, IDatabase database, string layerName, IEntityColor color, long? lineTypeHandle, int lineWeight)
    {
        using LayerTableRecord layerTableRecord = new();

        // configure the new layer table record
        layerTableRecord.Name = layerName;
        // Properties are set before the record is added, so it enters the table already fully
        // configured.
        layerTableRecord.Color = color.ConvertToAutoCADColor();
        // Without a linetype handle the record keeps the default linetype of a new record.
        if (lineTypeHandle.HasValue)
        {
            layerTableRecord.LinetypeObjectId = (ObjectId)database.ConvertToObjectId(lineTypeHandle.Value);
        }

        // The integer is cast straight to the lineweight enum with no range check.
        layerTableRecord.LineWeight = (LineWeight)lineWeight;

        // add the layer record to the table
        _layerTable.UpgradeOpen();
        var objectId = _layerTable.Add(layerTableRecord);
        // Registering the record with the transaction makes it commit or roll back together with
        // the table change.
        transaction.AddNewlyCreatedDBObject(layerTableRecord);
        return objectId.Handle.Value;
    }

    /// <summary>
    ///     Changes the color of the layer with the specified handle.
    /// </summary>
    /// <param name="transaction">The <see cref="ITransaction" />.</param>
    /// <param name="database">The <see cref="IDatabase" />.</param>
    /// <param name="layerHandle">The layer handle value.</param>
    /// <param name="color">The new color for the layer.</param>
    /// <param name="lineTypeHandle">The layer linetype.</param>
    /// <param name="lineWeight">The value for lineweight.</param>
    public void UpdateLayer(ITransaction transaction, IDatabase database, long layerHandle, IEntityColor color, long? lineTypeHandle, int lineWeight)
    {
        // Disposing the record here ends this wrapper's hold on it; the transaction that opened it
        // still commits the changes.
        using var layer = transaction.GetNativeObjectByHandle<LayerTableRecord>(layerHandle, DBObjectOpenMode.ForWrite, false);
        layer.Color = color.ConvertToAutoCADColor();
        // A null linetype handle leaves the layer's current linetype unchanged, while colour and
        // lineweight are always overwritten.
        if (lineTypeHandle.HasValue)
        {
            layer.LinetypeObjectId = (ObjectId)database.ConvertToObjectId(lineTypeHandle.Value);
        }

        layer.LineWeight = (LineWeight)lineWeight;
    }
}
