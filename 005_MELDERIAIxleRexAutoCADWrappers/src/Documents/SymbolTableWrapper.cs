using Autodesk.AutoCAD.DatabaseServices;
using AutoCADDatabase = Autodesk.AutoCAD.DatabaseServices.Database;
using MELDERIA.IxleRex.AutoCADInterface.Documents;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents;

/// <summary>
///     Represents a <see cref="ISymbolTable" /> in the drawing database. A <see cref="ISymbolTable" /> maps
///     <see cref="string" /> keys onto symbol table id values that are
///     of type long.
/// </summary>
public class SymbolTableWrapper(SymbolTable symbolTable) : DBObjectWrapper(symbolTable), ISymbolTable
{
    private readonly SymbolTable _symbolTable = symbolTable;

    /// <summary>
    ///     Gets the handle value that corresponds with the symbol name.
    /// </summary>
    /// <param name="symbolName">The symbol name.</param>
    /// <returns>The handle value.</returns>
    public long GetHandle(string symbolName)
    {
        // The indexer is used without checking for the name, so call Has first when the name may
        // be absent.
        return _symbolTable[symbolName].Handle.Value;
    }

    /// <summary>
    ///     Returns a value that indicates whether the <see cref="ISymbolTable" /> contains the specified object.
    /// </summary>
    /// <param name="symbolName">The symbol name.</param>
    /// <returns>True if the object exists; otherwise false.</returns>
    public bool Has(string symbolName)
    {
        return _symbolTable.Has(symbolName);
    }
}
