/*
 * Declares a user-editable library of objects, symbols and hatchings addressed by integer id. Each
 * kind has its own create, get, save, edit, load and remove members, and there are separate
 * duplicate and paste members. Objects sit under an INlcsObject parent and a NlcsRecordType.
 * Symbols and hatchings are ICustomInsert values whose save and edit calls also take a file path:
 * a .dwg path for symbols and a .pat path for hatchings.
 */
using MELDERIA.IxleRex.Interfaces;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface ICustomLibraryService
    {
        string LibraryFolder { get; }

        ICustomLibraryObject CreateChildObject(INlcsObject parent, NlcsRecordType type);

        ICustomLibraryObject Duplicate(INlcsObject original, NlcsRecordType type);

        ICustomLibraryObject GetById(int id);

        /// <summary>
        /// Returns the children of one parent id within a main group, with the symbol and hatching
        /// flags given per call.
        /// </summary>
        IEnumerable<ICustomLibraryObject> LoadChildren(string mainGroup, int parentId, bool searchSymbols, bool searchHatchings);

        void SaveLibraryObject(ICustomLibraryObject nlcsObject);

        void Edit(ICustomLibraryObject customLibraryObject);

        void Remove(int id);

        /// <summary>
        /// The name argument is optional and takes its default when omitted; EditSymbol has the
        /// same optional argument.
        /// </summary>
        void SaveSymbol(ICustomInsert symbol, string dwgFilePath, string symbolOriginalName = "");

        ICustomInsert CreateSymbol(INlcsObject parent);

        ICustomInsert GetSymbolById(int id);

        ICustomInsert Duplicate(ICustomInsert original);

        /// <summary>
        /// This second insert overload starts from an INlcsInsert and also needs the target parent
        /// id and record type.
        /// </summary>
        ICustomInsert Duplicate(INlcsInsert original, int parentId, NlcsRecordType type);

        void EditSymbol(ICustomInsert customSymbol, string dwgFilePath, string symbolOriginalName = "");

        IEnumerable<ICustomInsert> LoadSymbols(int parentId);

        void RemoveSymbol(int id);

        ICustomInsert CreateHatching(INlcsObject parent);

        void SaveHatching(ICustomInsert hatching, string patFilePath);

        void EditHatching(ICustomInsert customHatching, string patFilePath);

        ICustomInsert GetHatchingById(int id);

        void RemoveHatching(int id);

        IEnumerable<ICustomInsert> LoadHatchings(int parentId);

        /// <summary>
        /// Unlike SaveHatching, this returns a string and takes an isTemporary flag.
        /// </summary>
        string SaveHatchingFile(ICustomInsert hatching, string patFilePath, bool isTemporary);

        /// <summary>
        /// All three paste members share the removeOriginal flag, but only the object variant needs
        /// a record type and main group.
        /// </summary>
        void Paste(INlcsObject original, INlcsObject newParent, NlcsRecordType type, string mainGroup, bool removeOriginal);

        void PasteSymbol(INlcsInsert original, INlcsObject newParent, bool removeOriginal);

        void PasteHatching(INlcsInsert original, INlcsObject newParent, bool removeOriginal);

        ICustomLibraryObject CreateObject(string mainGroup);

        ICustomLibraryObject FindByName(string layerName);
    }
}
