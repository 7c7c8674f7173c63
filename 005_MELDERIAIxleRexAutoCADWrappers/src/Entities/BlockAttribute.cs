/*
 * Holds one block attribute's name, definition handle, reference handle and current value, and
 * writes that value back to the drawing on request. UpdateReference opens the attribute reference
 * by its handle for write inside the caller's transaction. If the lookup returns null, nothing is
 * written.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities;

public class BlockAttribute : IBlockAttribute
{
    public BlockAttribute(string name, long definitionHandle, long referenceHandle, string defaultValue)
    {
        Name = name;
        DefinitionHandle = definitionHandle;
        ReferenceHandle = referenceHandle;
        Value = defaultValue;
    }

    public string Name { get; }
    public long DefinitionHandle { get; }
    /// <summary>
    /// Settable so the wrapper can be pointed at a different attribute reference than the one it
    /// was built with.
    /// </summary>
    public long ReferenceHandle { get; set; }
    public string Value { get; set; }

    public void UpdateReference(ITransaction transaction)
    {
        using var attributeReference = transaction.GetNativeObjectByHandle<AttributeReference>(ReferenceHandle, DBObjectOpenMode.ForWrite);
        if (attributeReference != null)
        {
            attributeReference.TextString = Value;
        }
    }
}
