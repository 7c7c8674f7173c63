/*
 * Wraps an AutoCAD multileader and resolves its style name both at construction and when a checker
 * item is built. UpdateStyle looks up the new style by name in the database's multileader style
 * dictionary and sets it, with the annotative state, on the entity reopened through the
 * transaction.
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

public class MLeaderWrapper : EntityWrapper, IMultileader
{
    private readonly MLeader _mLeader;

    /// <summary>
    /// Build a multi leader
    /// </summary>
    /// <param name="mLeader">The AutoCAD multileader.</param>
    public MLeaderWrapper(MLeader mLeader) : base(mLeader)
    {
        // ObjectId.GetObject relies on an active top transaction, so the wrapper must be created
        // inside one; only the style's name is kept.
        var style = mLeader.MLeaderStyle.GetObject(OpenMode.ForRead) as MLeaderStyle;
        MultileaderStyle = style.Name;
        _mLeader = mLeader;
    }

    /// <inheritdoc />
    public string MultileaderStyle { get; }

    /// <inheritdoc />
    public override IObjectItem CreateObjectItem(string source, bool isExternal)
    {
        // The style is read again here instead of reusing MultileaderStyle, so the item shows the
        // style the entity has at call time.
        var mLeaderStyle = _mLeader.MLeaderStyle.GetObject(OpenMode.ForRead) as MLeaderStyle;
        // A multileader without MText yields empty brackets, such as 'MULTILEADER []'.
        return new ObjectItem(NLCSEntityType.Dimension,
                              Handle,
                              EntityColor.ByIndex((short)_mLeader.ColorIndex),
                              $"{_mLeader.ObjectId.ObjectClass.DxfName} [{_mLeader.MText?.Text}]",
                              _mLeader.Layer,
                              _mLeader.Linetype,
                              (int)_mLeader.LineWeight / 100d,
                              source,
                              isExternal,
                              mLeaderStyle.Name);
    }

    /// <inheritdoc />
    public void UpdateStyle(ITransaction transaction, string multileaderStyle, bool annotative)
    {
        using var nativeMLeader = this.Unwrap<MLeader>(transaction);
        // The style's ObjectId is found by name in the multileader style dictionary, so the name
        // must already exist there.
        var styleId = transaction.GetNativeObjectByHandle<DBDictionary>(_mLeader.Database.MLeaderStyleDictionaryId.Handle.Value).GetAt(multileaderStyle);
        nativeMLeader.MLeaderStyle = styleId;
        nativeMLeader.Annotative = annotative ? AnnotativeStates.True : AnnotativeStates.False;
    }
}
