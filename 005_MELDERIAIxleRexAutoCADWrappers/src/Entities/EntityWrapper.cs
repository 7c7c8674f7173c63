/*
 * A base wrapper for AutoCAD entities that caches the handle text and layer name and keeps the
 * native entity plus an optional editor. Most operations reopen the native entity from a
 * transaction through Unwrap and dispose it on exit. TransformByUCS and CreateObjectItem act
 * instead on the entity captured at construction. Subclasses override the item factories and use
 * the protected helpers, which resolve ByLayer color and linetype through the entity's layer
 * record. Custom XData is stored as key=value strings under an application name and read back into
 * a dictionary.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADWrappers.Documents;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System.Collections.Generic;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data.DataModels.Checker;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Enumerations;

// ReSharper disable UseNullPropagation

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities;

public class EntityWrapper : DBObjectWrapper, IEntity
{
    private readonly Entity _entity;
    /// <summary>
    /// The single-argument constructor leaves this null, which turns TransformByUCS into a no-op.
    /// </summary>
    private readonly IEditor _editor;

    /// <summary>
    /// Build new entity
    /// </summary>
    /// <param name="entity">The entity.</param>
    public EntityWrapper(Entity entity) : base(entity)
    {
        HandleDisplay = entity.Handle.ToString();
        Layer = entity.Layer;
        _entity = entity;
    }

    /// <summary>
    /// Build new entity
    /// </summary>
    /// <param name="entity">The entity.</param>
    /// <param name="editor">The editor.</param>
    public EntityWrapper(Entity entity, IEditor editor)
        : this(entity)
    {
        _editor = editor;
    }

    public string HandleDisplay { get; }

    /// <summary>
    /// Layer keeps the constructor's value until UpdateLayer changes both the drawing and this
    /// property.
    /// </summary>
    public string Layer { get; private set; }

    /// <inheritdoc />
    public void TransformByUCS()
    {
        if (_editor is not null)
        {
            // This changes the captured entity directly, outside any transaction.
            _entity.TransformBy(_editor.UserCoordinateSystem.ConvertToMatrix3d());
        }
    }

    /// <inheritdoc />
    public void Erase(ITransaction transaction)
    {
        using var nativeEntity = this.Unwrap<Entity>(transaction);
        // An entity that cannot be unwrapped is left alone without an error.
        if (nativeEntity is null) { return; }
        nativeEntity.Erase();
    }

    /// <inheritdoc />
    public virtual IModelItem CreateModelItem(ITransaction transaction)
    {
        // Base entities produce no model item; wrappers that support one override this.
        return null;
    }

    /// <inheritdoc />
    public virtual IObjectItem CreateObjectItem(string source, bool isExternal)
    {
        // The default item has Geometry type and uses the bare DXF class name as its description,
        // with line weight converted from hundredths of a millimetre, so LineWeight050 becomes
        // 0.5.
        return new ObjectItem(NLCSEntityType.Geometry,
                              Handle,
                              EntityColor.ByIndex((short)_entity.ColorIndex),
                              _entity.ObjectId.ObjectClass.DxfName,
                              _entity.Layer,
                              _entity.Linetype,
                              (int)_entity.LineWeight / 100d,
                              source,
                              isExternal);
    }

    /// <inheritdoc />
    public IDictionary<string, string> GetCustomXData(ITransaction transaction, string regAppName)
    {
        var result = new Dictionary<string, string>();
        using var nativeEntity = this.Unwrap<Entity>(transaction);
        using var resultBuffer = nativeEntity.GetXDataForApplication(regAppName);
        if (resultBuffer is not null)
        {
            var enumerator = resultBuffer.GetEnumerator();
            // Every value in the application's buffer is turned into a string, and only values
            // containing '=' become entries.
            while (enumerator.MoveNext())
            {
                var value = enumerator.Current.Value.ToString();
                if (value.Contains("="))
                {
                    var split = value.Split('=');
                    // Only the first two pieces are used, so 'a=b=c' yields key 'a' and value 'b';
                    // a key that appears twice in the buffer makes Dictionary.Add throw.
                    result.Add(split[0], split[1]);
                }
            }
        }
        return result;
    }

    /// <inheritdoc />
    public void SetCustomXData(ITransaction transaction, IDatabase database, string regAppName, params KeyValuePair<string, string>[] data)
    {
        // The application table for regAppName is prepared before any buffer that names the
        // application is assigned.
        database.LoadRegAppTable(transaction, regAppName);
        using var resultBuffer = new ResultBuffer();
        // The first entry names the application, and each pair follows as one ASCII string, so
        // ("Kind","Pipe") becomes "Kind=Pipe", the form GetCustomXData splits back.
        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, regAppName));
        foreach (var item in data)
        {
            resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, $"{item.Key}={item.Value}"));
        }
        using var nativeEntity = this.Unwrap<Entity>(transaction);
        nativeEntity.XData = resultBuffer;
    }

    /// <summary>
    /// Get entity color index
    /// </summary>
    /// <param name="transaction">The transaction.</param>
    protected int GetEntityColorIndex(ITransaction transaction)
    {
        using var nativeEntity = this.Unwrap<Entity>(transaction);
        var colorIndex = nativeEntity.ColorIndex;
        // 256 is AutoCAD's ByLayer index, so the layer's own color index is returned instead;
        // other values, including ByBlock, are returned as stored.
        if (colorIndex == 256)
        {
            var nativeEntityLayer = transaction.GetNativeObjectByHandle<LayerTableRecord>(nativeEntity.LayerId.Handle.Value);
            var nativeLayerColor = nativeEntityLayer.EntityColor;
            colorIndex = nativeLayerColor.ColorIndex;
        }
        return colorIndex;
    }

    /// <inheritdoc />
    public void UpdateLayer(ITransaction transaction, string layerName)
    {
        using var nativeEntity = this.Unwrap<Entity>(transaction);
        nativeEntity.Layer = layerName;
        Layer = layerName;
    }

    /// <summary>
    /// Get entity linetype
    /// </summary>
    /// <param name="transaction">The transaction.</param>
    protected string GetEntityLineTypeName(ITransaction transaction)
    {
        using var nativeEntity = this.Unwrap<Entity>(transaction);
        var lineTypeName = nativeEntity.Linetype;
        // Only ByLayer is resolved, case-insensitively, through the layer's linetype record; names
        // such as ByBlock pass through unchanged.
        if (lineTypeName.ToUpper() == "BYLAYER")
        {
            var nativeEntityLayer = transaction.GetNativeObjectByHandle<LayerTableRecord>(nativeEntity.LayerId.Handle.Value);
            var nativeLayerLineType = transaction.GetNativeObjectByHandle<LinetypeTableRecord>(nativeEntityLayer.LinetypeObjectId.Handle.Value);
            lineTypeName = nativeLayerLineType.Name;
        }
        return lineTypeName;
    }
}
