/*
 * Lets the user drag a block reference to an insertion point. Run builds the jig and hands it to
 * the editor's Drag. On each cursor move the editor calls Sampler, which stores the picked point
 * in user coordinates, and then Update, which converts that point back, moves the block and
 * rebuilds its attributes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using System;
using System.Collections.Generic;
using AutoCADPoint = Autodesk.AutoCAD.Geometry.Point3d;

namespace MELDERIA.IxleRex.AutoCADWrappers.Jigs
{
    public class InsertBlockJig : BlockJigBase
    {
        private readonly IEditor _editor;
        private AutoCADPoint _position;
        private double _rotation;

        private InsertBlockJig(ITransaction transaction, IEditor editor, BlockReference blockReference, IDictionary<long, long> attributeDictionary) : base(blockReference, transaction, attributeDictionary)
        {
            _editor = editor;
            _position = blockReference.Position;
            _rotation = blockReference.Rotation;
            // The rotation is cleared and then re-applied as a transform about the insertion
            // point, around the block's Z axis, so the block ends at the same angle it started
            // with.
            _blockReference.Rotation = 0.0;
            var vector = _blockReference.BlockTransform.CoordinateSystem3d.Zaxis.TransformBy(_blockReference.BlockTransform);
            _blockReference.TransformBy(Matrix3d.Rotation(_rotation, vector, _blockReference.Position));
        }

        /// <summary>
        /// Returns false without dragging when the editor or the block is null, and otherwise
        /// returns whatever Drag reports.
        /// </summary>
        public static bool Run(ITransaction transaction, IEditor editor, BlockReference blockReference, IDictionary<long, long> attributeDictionary = null)
        {
            if (editor == null || blockReference == null)
                return false;

            var jig = new InsertBlockJig(transaction, editor, blockReference, attributeDictionary);
            return editor.Drag(jig);
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            try
            {
                var options = new JigPromptPointOptions("\nEnter insert point:")
                {
                    BasePoint = AutoCADPoint.Origin,
                    UserInputControls = UserInputControls.NoZeroResponseAccepted
                };

                var userPoint = prompts.AcquirePoint(options).Value;
                var point = userPoint.TransformBy(_editor.UserCoordinateSystem.ConvertToMatrix3d().Inverse());
                // Returning NoChange for an unchanged point lets the editor skip Update and the
                // redraw.
                if (point == _position)
                    return SamplerStatus.NoChange;

                _position = point;
                return SamplerStatus.OK;
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"An unexpected exception occurred while placing block: {e}.");
                return SamplerStatus.Cancel;
            }
        }

        protected override bool Update()
        {
            // Applying the UCS matrix undoes the inverse matrix used in Sampler, which gives back
            // the point the user picked.
            _blockReference.Position = _position.TransformBy(_editor.UserCoordinateSystem.ConvertToMatrix3d());
            UpdateBlockAttributes();
            return true;
        }
    }
}
