/*
 * Wraps an AutoCAD dimension, keeping the native object for building checker items and recording
 * its style name at construction. CreateObjectItem reports it as a Dimension-type item described
 * by its DXF class name and dimension text. UpdateStyle rewrites the style and annotative state on
 * the native object reopened through a transaction.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Data.DataModels.Checker;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities;

public class DimensionWrapper : EntityWrapper, IDimension
{
    private readonly Dimension _dimension;

    /// <summary>
    /// Build a dimension
    /// </summary>
    /// <param name="dimension">The AutoCAD dimension.</param>
    public DimensionWrapper(Dimension dimension) : base(dimension)
    {
        // DimensionStyle is fixed here; UpdateStyle changes the drawing object but not this
        // property.
        DimensionStyle = dimension.DimensionStyleName;
        _dimension = dimension;
    }

    /// <inheritdoc />
    public string DimensionStyle { get; }

    /// <inheritdoc />
    public override IObjectItem CreateObjectItem(string source, bool isExternal)
    {
        // Line weight enum values are hundredths of a millimetre, so LineWeight030 becomes 0.3.
        return new ObjectItem(NLCSEntityType.Dimension,
                              Handle,
                              EntityColor.ByIndex((short)_dimension.ColorIndex),
                              $"{_dimension.ObjectId.ObjectClass.DxfName} [{_dimension.DimensionText}]",
                              _dimension.Layer,
                              _dimension.Linetype,
                              (int)_dimension.LineWeight / 100d,
                              source,
                              isExternal,
                              DimensionStyle);
    }

    /// <inheritdoc />
    public void UpdateStyle(ITransaction transaction, string dimensionStyle, bool annotative)
    {
        using var nativeDimension = this.Unwrap<Dimension>(transaction);
        nativeDimension.DimensionStyleName = dimensionStyle;
        // Annotative is set explicitly either way, so a false argument clears an existing
        // annotative state.
        nativeDimension.Annotative = annotative ? AnnotativeStates.True : AnnotativeStates.False;
    }
}
