/*
 * Wraps a native block reference so callers can read and set its position and rotation, clip it,
 * rescale it and turn it into model or checker items. The position setter converts from the input
 * units, metres by default, into the database's units, while the getter passes Undefined for both
 * units. Clip turns a polyline into clipping points in the block's space and stores a spatial
 * filter under the reference's extension dictionary, but only for resolved external-reference
 * blocks. Rescale acts only when the block name ends with one of the scalable suffixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Geometry;
using BlockReference = Autodesk.AutoCAD.DatabaseServices.BlockReference;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.Checker;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities;

public class BlockReferenceWrapper : EntityWrapper, IBlockReference
{
    private const string FilterDictionaryName = "ACAD_FILTER";
    private const string SpatialName = "SPATIAL";
    /// <summary>
    /// Passed as both the front and the back clip distance of the spatial filter.
    /// </summary>
    private const double ClippingDistance = 330;

    public BlockReferenceWrapper(BlockReference blockReference, IDatabase database, IEditor editor)
        : base(blockReference, editor)
    {
        _blockReference = blockReference;
        _database = database;
        BlockTableRecordHandle = blockReference.BlockTableRecord.Handle.Value;
        // If the native name can't be read, the exception is swallowed and Name stays null.
        try
        {
            Name = _blockReference.Name;
        }
        catch (Exception)
        {
        }
    }

    public BlockReferenceWrapper(BlockReference blockReference, IDatabase database) : this(blockReference, database,
        null)
    {
    }

    private readonly BlockReference _blockReference;
    private readonly IDatabase _database;

    /// <summary>
    /// Matched with EndsWith, so "VALVE-SOD" qualifies through "-SOD" and "VALVE-SODMM" through
    /// "-SODMM", but "VALVE-so" does not match.
    /// </summary>
    private readonly string[] _scalableIdentifiers = { "-SO", "-SOD", "-SOMM", "-SODMM" };
    /// <summary>
    /// Hides the base Name and is only set in the constructor, so later renames of the native block
    /// are not seen.
    /// </summary>
    public new string Name { get; }

    public new ICoordinate Position
    {
        get => _blockReference.Position.ConvertToICoordinate();
        set => _blockReference.Position = value.ConvertToLocalUnits3d(_database.Units);
    }

    public double Rotation
    {
        get => _blockReference.Rotation;
        set => _blockReference.Rotation = value;
    }

    public IEnumerable<IBlockReference> Children { get; set; }
    public long BlockTableRecordHandle { get; }

    public void Clip(ITransaction transaction, IPolyline clipBoundary)
    {
        // The boundary coordinates are taken as already being in document units, transformed by
        // the block's transform, flattened to 2D and closed if needed.
        var points = clipBoundary.ConvertToClippingPoints(_blockReference.BlockTransform, _database.Units);
        SpatialFilter filterDefinition = new()
        {
            Definition = new SpatialFilterDefinition(points, Vector3d.ZAxis, 0, ClippingDistance, ClippingDistance, true)
        };
        AddSpatialFilter(transaction, filterDefinition);
    }

    public void Rescale(ITransaction transaction, double scale)
    {
        // Blocks without a scalable suffix keep their scale and give no signal.
        if (IsScalable())
        {
            using var blockReference = Unwrap<BlockReference>(transaction);
            // Applies the same factor to X, Y and Z, so a scale of 2 gives factors (2, 2, 2).
            blockReference.ScaleFactors = new Scale3d(scale);
        }
    }

    public override IModelItem CreateModelItem(ITransaction transaction)
    {
        var blockReference = Unwrap<global::Autodesk.AutoCAD.DatabaseServices.BlockReference>(transaction);
        return new ModelItem(ModelItemType.Symbol, Layer, 0, blockReference.Name);
    }

    public override IObjectItem CreateObjectItem(string source, bool isExternal)
    {
        // The description reads like "INSERT [Pump]", built from the DXF class name and the block
        // name. The lineweight enum value is divided by 100, so LineWeight030 (30) becomes 0.3.
        return new ObjectItem(NLCSEntityType.Block, Handle, EntityColor.ByIndex((short)_blockReference.ColorIndex),
            $"{_blockReference.ObjectId.ObjectClass.DxfName} [{_blockReference.Name}]", _blockReference.Layer, _blockReference.Linetype,
            (int)_blockReference.LineWeight / 100.0, source, isExternal);
    }

    private bool IsScalable() => _scalableIdentifiers.Any(x => Name.EndsWith(x));

    private void AddSpatialFilter(ITransaction transaction, SpatialFilter spatialFilter)
    {
        var blockTableRecord = transaction.GetNativeObjectByHandle<BlockTableRecord>(_blockReference.BlockTableRecord.Handle.Value);

        // Any other block gets no filter and nothing is reported.
        if (blockTableRecord.IsFromExternalReference && blockTableRecord.IsResolved)
        {
            // The extension dictionary must exist before the ACAD_FILTER entry can be looked up or
            // added.
            if (_blockReference.ExtensionDictionary == ObjectId.Null)
            {
                _blockReference.CreateExtensionDictionary();
            }

            var xdict = transaction.GetNativeObjectByHandle<DBDictionary>(_blockReference.ExtensionDictionary.Handle.Value,
                DBObjectOpenMode.ForWrite);

            DBDictionary filterDict;
            if (xdict.Contains(FilterDictionaryName))
            {
                filterDict = transaction.GetNativeObjectByHandle<DBDictionary>(xdict.GetAt(FilterDictionaryName).Handle.Value,
                    DBObjectOpenMode.ForWrite);
                // An existing SPATIAL entry is removed first, so each clip replaces the previous
                // one instead of being added beside it.
                if (filterDict.Contains(SpatialName))
                {
                    filterDict.Remove(SpatialName);
                }
            }
            else
            {
                filterDict = new DBDictionary();
                xdict.SetAt(FilterDictionaryName, filterDict);
                // The new filter dictionary is registered with the transaction as soon as it is
                // attached to the extension dictionary.
                transaction.AddNewlyCreatedDBObject(filterDict, true);
            }

            filterDict.SetAt(SpatialName, spatialFilter);
            transaction.AddNewlyCreatedDBObject(spatialFilter, false);
        }
    }
}
