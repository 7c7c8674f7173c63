/*
 * Base for AutoCAD jigs that move a block reference while the user drags it. After a subclass
 * changes the reference, it calls UpdateBlockAttributes, which rebuilds each attribute reference
 * from its definition under the block's current transform. The transaction opens objects by
 * handle, and the dictionary links each attribute reference to the definition it came from.
 */
using ATTDefinition = Autodesk.AutoCAD.DatabaseServices.AttributeDefinition;
using ATTReference = Autodesk.AutoCAD.DatabaseServices.AttributeReference;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using System;
using System.Collections.Generic;
using AutoCADPoint = Autodesk.AutoCAD.Geometry.Point3d;

namespace MELDERIA.IxleRex.AutoCADWrappers.Jigs
{
    public abstract class BlockJigBase : EntityJig
    {
        protected readonly BlockReference _blockReference;
        protected readonly ITransaction _transaction;
        /// <summary>
        /// Maps an attribute reference's handle to the handle of its attribute definition, and
        /// UpdateBlockAttributes needs an entry for each attribute in the block's collection.
        /// </summary>
        protected readonly IDictionary<long, long> _attributeDictionary;

        protected internal BlockJigBase(BlockReference blockReference, ITransaction transaction, IDictionary<long, long> attributeDictionary) : base(blockReference)
        {
            _blockReference = blockReference;
            _transaction = transaction;
            _attributeDictionary = attributeDictionary;
        }

        protected void UpdateBlockAttributes()
        {
            foreach (ObjectId id in _blockReference.AttributeCollection)
            {
                try
                {
                    var attribute = _transaction.GetNativeObjectByHandle<ATTReference>(id.Handle.Value);

                    if (attribute != null)
                    {
                        attribute.UpgradeOpen();

                        //Get the attribute definition through the handle stored in the dictionary
                        var idDef = _transaction.GetNativeObjectByHandle<ATTDefinition>(_attributeDictionary[attribute.Handle.Value]);
                        // Re-applying the definition through BlockTransform makes the attribute
                        // follow the block's new position and rotation, and AdjustAlignment then
                        // recalculates its alignment point against the block's database.
                        attribute.SetAttributeFromBlock(idDef, _blockReference.BlockTransform);
                        attribute.AdjustAlignment(_blockReference.Database);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
