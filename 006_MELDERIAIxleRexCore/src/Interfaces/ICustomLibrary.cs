/*
 * Contract for a user-defined library holding three collections: library objects, symbols and
 * hatchings. Each has matching create, copy, duplicate, move, edit, get and remove operations,
 * addressed by integer id.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Core.Interfaces;
public interface ICustomLibrary
{
    IEnumerable<ICustomLibraryObject> LibraryObjects { get; }
    IEnumerable<ICustomInsert> Symbols { get; }
    IEnumerable<ICustomInsert> Hatchings { get; }

    void Add(ICustomLibraryObject item);
    void AddHatching(ICustomInsert hatching);
    void AddSymbol(ICustomInsert symbol);
    /// <summary>
    /// Copy and Move take a target parent, and the object versions also take a main group;
    /// Duplicate takes neither.
    /// </summary>
    void Copy(INlcsObject original, INlcsObject newParent, NlcsRecordType type, string mainGroup);
    void CopyHatching(INlcsInsert original, INlcsObject newParent);
    void CopySymbol(INlcsInsert original, INlcsObject newParent);
    ICustomLibraryObject CreateChildObject(INlcsObject parent, NlcsRecordType type);
    ICustomInsert CreateHatching(INlcsObject parent);
    ICustomLibraryObject CreateObject(string mainGroup, NlcsRecordType type);
    ICustomInsert CreateSymbol(INlcsObject parent);
    ICustomLibraryObject Duplicate(INlcsObject original, NlcsRecordType type);
    /// <summary>
    /// The Duplicate overloads differ in their source: a library object with a record type, a
    /// custom insert, or a plain insert with a parent id and record type.
    /// </summary>
    ICustomInsert Duplicate(ICustomInsert original);
    ICustomInsert Duplicate(INlcsInsert original, int parentId, NlcsRecordType type);
    void Edit(ICustomLibraryObject item);
    void EditHatching(ICustomInsert hatching);
    void EditSymbol(ICustomInsert symbol);
    ICustomLibraryObject Get(int id);
    ICustomInsert GetHatching(int id);
    ICustomInsert GetSymbol(int id);
    /// <summary>
    /// Loading reports its outcome as a bool.
    /// </summary>
    bool LoadFromFile(string filePath);
    void Move(ICustomLibraryObject original, INlcsObject newParent, string mainGroup);
    void MoveHatching(ICustomInsert original, INlcsObject newParent);
    void MoveSymbol(ICustomInsert original, INlcsObject newParent);
    void Remove(int id);
    void RemoveHatching(int id);
    void RemoveSymbol(int id);
}
