/*
 * Rotates a block reference interactively around its insertion point. Run builds the jig and hands
 * it to the editor's drag loop. That loop calls Sampler to read an angle from the cursor and
 * Update to apply the angle to the block and refresh its attributes through the base class. Run
 * returns the result of the editor's Drag call.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;

namespace MELDERIA.IxleRex.AutoCADWrappers.Jigs;

public class RotateBlockJig : BlockJigBase
{
    /// <summary>
    /// Holds the last sampled angle, which lets Sampler detect an unchanged angle.
    /// </summary>
    private double _rotation;

    private RotateBlockJig(BlockReference blockReference, ITransaction transaction, IDictionary<long, long> attributeDictionary)
        : base(blockReference, transaction, attributeDictionary)
    {
    }

    public static bool Run(IEditor editor, BlockReference blockReference,
        ITransaction transaction, IDictionary<long, long> attributeDictionary)
    {
        RotateBlockJig jig = new(blockReference, transaction, attributeDictionary);
        return editor.Drag(jig);
    }

    protected override SamplerStatus Sampler(JigPrompts prompts)
    {
        var prAngleOpts = new JigPromptAngleOptions("\nSpecify rotation angle:")
        {
            BasePoint = _blockReference!.Position,
            UseBasePoint = true,
            DefaultValue = 0,
            UserInputControls = UserInputControls.NullResponseAccepted,
            Cursor = CursorType.RubberBand
        };
        var prAngleRes = prompts.AcquireAngle(prAngleOpts);
        switch (prAngleRes.Status)
        {
            case PromptStatus.Cancel:
                return SamplerStatus.Cancel;
            // Pressing Enter without an angle sets the rotation to 0 and applies it to the block
            // at once.
            case PromptStatus.None:
                _rotation = 0;
                _blockReference.Rotation = _rotation;
                return SamplerStatus.OK;
        }

        double currentRotation = prAngleRes.Value;
        // An angle exactly equal to the previous one returns NoChange, so the drag loop skips
        // Update for it.
        if (currentRotation == _rotation)
        {
            return SamplerStatus.NoChange;
        }

        _rotation = currentRotation;
        return SamplerStatus.OK;
    }

    protected override bool Update()
    {
        _blockReference!.Rotation = _rotation;
        // Runs after the rotation is set, so the attributes are placed using the new angle.
        UpdateBlockAttributes();
        return true;
    }
}
