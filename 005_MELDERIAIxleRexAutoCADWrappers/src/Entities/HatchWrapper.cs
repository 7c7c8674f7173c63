/*
 * Wraps an AutoCAD hatch and records its pattern name as Name. CreateModelItem reopens the hatch
 * through the transaction, tries to read its area, and packs the pattern details and the color
 * resolved from the layer into a Hatching model item. CreateObjectItem uses the hatch captured at
 * construction and separates solid fills from patterned ones.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data.DataModels.Checker;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System;

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities;

public class HatchWrapper : EntityWrapper, IHatch
{
    private readonly Hatch _hatch;

    /// <summary>
    /// Build a hatch
    /// </summary>
    /// <param name="hatch">The AutoCAD hatch.</param>
    public HatchWrapper(Hatch hatch) : base(hatch)
    {
        _hatch = hatch;
        Name = hatch.PatternName;
    }

    /// <summary>
    /// Build a hatch
    /// </summary>
    /// <param name="hatch">The AutoCAD hatch.</param>
    /// <param name="editor">The editor.</param>
    public HatchWrapper(Hatch hatch, IEditor editor) : base(hatch, editor)
    {
        _hatch = hatch;
        Name = hatch.PatternName;
    }

    public string Name { get; }

    /// <inheritdoc />
    public override IModelItem CreateModelItem(ITransaction transaction)
    {
        using var nativeHatch = this.Unwrap<Hatch>(transaction);
        double? hatchArea = null;
        try
        {
            // A non-associative hatch is made associative before its Area is read, but only when
            // it is open for write; a read-only hatch is left as it is.
            if (!nativeHatch.Associative && nativeHatch.IsWriteEnabled)
            {
                nativeHatch.Associative = true;
            }

            // If reading Area throws, the error is logged and the item is still built with a null
            // area.
            hatchArea = nativeHatch.Area;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, $"Area for hatch with handle {nativeHatch.Handle} could not be resolved.");
        }
        // Hatches always get type value 2, whereas for curves the value depends on whether an area
        // exists.
        return new ModelItem(ModelItemType.Hatching,
                             Layer,
                             2,
                             Name,
                             area: hatchArea)
        {
            HatchPattern = new HatchPattern(nativeHatch.PatternName, nativeHatch.PatternType.ToString(), nativeHatch.PatternAngle, nativeHatch.PatternScale, nativeHatch.PatternSpace),
            ColorIndex = GetEntityColorIndex(transaction),
        };
    }

    /// <inheritdoc />
    public override IObjectItem CreateObjectItem(string source, bool isExternal)
    {
        var nlcsEntityType = Interfaces.Enumerations.NLCSEntityType.Hatching;
        // This is an exact, case-sensitive match: only the SOLID pattern is reported as
        // Tesselation, and every other pattern as Hatching.
        if (_hatch.PatternName == "SOLID")
        {
            nlcsEntityType = Interfaces.Enumerations.NLCSEntityType.Tesselation;
        }
        return new ObjectItem(nlcsEntityType,
                              Handle,
                              EntityColor.ByIndex((short)_hatch.ColorIndex),
                              $"{_hatch.ObjectId.ObjectClass.DxfName} [{_hatch.PatternName}]",
                              _hatch.Layer,
                              _hatch.Linetype,
                              (int)_hatch.LineWeight / 100d,
                              source,
                              isExternal) { HatchPattern = _hatch.PatternName };
    }
}
