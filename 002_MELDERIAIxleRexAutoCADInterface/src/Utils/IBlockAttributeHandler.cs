/*
 * Receives a block's attributes to update; IDocument.InsertSymbol takes one of these as a
 * parameter.
 */
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.AutoCADInterface.Utils
{
    public interface IBlockAttributeHandler
    {
        void UpdateAttributes(IEnumerable<IBlockAttribute> attributes);
    }
}
