/*
 * Wraps an AutoCAD block table record. Its name and layout and anonymous flags are copied once at
 * construction, while the draw order table handle is read live on each access. Entities can be
 * appended only when they are AutoCAD entities, and the new entity's handle is returned as a
 * number.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    public class BlockTableRecordWrapper : DBObjectWrapper, IBlockTableRecord
    {
        private readonly BlockTableRecord _blockTableRecord;

        public BlockTableRecordWrapper(BlockTableRecord blockTableRecord) : base(blockTableRecord)
        {
            _blockTableRecord = blockTableRecord;
            Name = _blockTableRecord.Name;
            IsLayout = _blockTableRecord.IsLayout;
            IsAnonymous = _blockTableRecord.IsAnonymous;
        }

        public long DrawOrderTableHandle => _blockTableRecord.DrawOrderTableId.Handle.Value;
        public string Name { get; }
        public bool IsLayout { get; }
        public bool IsAnonymous { get; }

        public long AppendEntity<T>(T newObject)
        {
            // Any other type is rejected with an ArgumentException rather than being ignored.
            if (newObject is Entity entity)
            {
                return _blockTableRecord.AppendEntity(entity).Handle.Value;
            }
            throw new ArgumentException($"Object of type {typeof(T)} is not supported by AutoCAD.");
        }
    }
}
