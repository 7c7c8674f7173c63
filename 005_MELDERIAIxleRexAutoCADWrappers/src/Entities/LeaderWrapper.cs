/*
 * Wraps an AutoCAD leader as a curve, so its length and points come from CurveWrapper's default
 * branch: length from the start and end parameters, a zero normal and a null Area. It overrides
 * only the checker item, reporting the leader as a Dimension-type entity that carries its
 * dimension style name.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Data.DataModels.Checker;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities;

public class LeaderWrapper : CurveWrapper
{
    private readonly Leader _leader;

    /// <summary>
    /// Build a leader
    /// </summary>
    /// <param name="leader">The AutoCAD leader.</param>
    public LeaderWrapper(Leader leader) : base(leader)
    {
        // The leader is kept for CreateObjectItem, which reads its display properties without a
        // transaction.
        _leader = leader;
    }

    /// <inheritdoc />
    public override IObjectItem CreateObjectItem(string source, bool isExternal)
    {
        // Unlike DimensionWrapper, the description is the bare DXF class name with no text in
        // brackets.
        return new ObjectItem(NLCSEntityType.Dimension,
                              Handle,
                              EntityColor.ByIndex((short)_leader.ColorIndex),
                              _leader.ObjectId.ObjectClass.DxfName,
                              _leader.Layer,
                              _leader.Linetype,
                              (int)_leader.LineWeight / 100d,
                              source,
                              isExternal,
                              _leader.DimensionStyleName);
    }
}
