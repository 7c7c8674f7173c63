/*
 * Helpers over block table records. LoadAttributes creates one attribute reference on a block
 * reference for each non-constant attribute definition in its block. It returns wrappers that pair
 * the definition's prompt and default text with both handles. GetTotalCount counts a record's
 * entities, either all of them or only those in an optional id list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Entities;

namespace MELDERIA.IxleRex.AutoCADWrappers.Extensions;

public static class BlockExtensions
{
    public static IEnumerable<IBlockAttribute> LoadAttributes(this BlockReference blockReference, ITransaction transaction)
    {
        try
        {
            List<IBlockAttribute> attributes = [];
            using BlockTableRecord blockTableRecord = (BlockTableRecord)blockReference.BlockTableRecord.GetObject(OpenMode.ForRead);
            foreach (ObjectId objectId in blockTableRecord)
            {
                // Entities that are not attribute definitions are skipped, and so are constant
                // definitions, which get no per-reference attribute.
                if (transaction.GetNativeObjectByHandle<object>(objectId.Handle.Value, DBObjectOpenMode.ForRead) is not AttributeDefinition
                    attDef ||
                    attDef.Constant) continue;
                using AttributeReference attRef = new();
                // Places the new attribute by the block's transform and takes its starting text
                // from the definition.
                attRef.SetAttributeFromBlock(attDef, blockReference.BlockTransform);
                blockReference.AttributeCollection.AppendAttribute(attRef);
                transaction.AddNewlyCreatedDBObject(attRef, false);
                string attributeValue = attRef.TextString;
                // The wrapper's name is the definition's prompt, not its tag.
                attributes.Add(new BlockAttribute(attDef.Prompt, attDef.Handle.Value, attRef.Handle.Value, attributeValue));
            }

            return attributes;
        }
        catch (Exception)
        {
            // Any failure returns null, not an empty list, and attributes already appended before
            // the failure stay on the block reference.
            return null;
        }
    }

    public static int GetTotalCount(this BlockTableRecord blockTableRecord,
        IEnumerable<ObjectId> filterElementObjectIds = null)
    {
        BlockTableRecordEnumerator enumerator = blockTableRecord.GetEnumerator();
        int count = 0;
        while (enumerator.MoveNext())
        {
            // A null filter counts every entity. Otherwise each entity is searched for in the
            // filter, so 100 entities against a 10-id filter take up to 1000 comparisons.
            if (filterElementObjectIds == null || filterElementObjectIds.Any(e => e == enumerator.Current))
                count++;
        }
        return count;
    }
}
