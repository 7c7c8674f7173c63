/*
 * Keeps a user-defined library of objects, symbols and hatchings in three in-memory lists. The
 * lists are loaded from a JSON file whose path comes from the library settings, and written back
 * to it. The constructor loads the file and subscribes to the settings' validation request, so a
 * new location is loaded before the settings accept it. The Add, Edit and Remove variants change
 * one list and then rewrite the whole file. Copy and Move build entries through the model types'
 * Paste methods, and Move adds the new entry before removing the old one. New ids come from one
 * shared counter that starts at 100000 and skips any id already used in any of the three lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Extensions;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Core.Models.CustomLibrary
{
    public class CustomLibrary : ICustomLibrary
    {
        /// <summary>
        /// Lower bound for generated ids. A loaded NextId below this value is recomputed, and
        /// GetLargestUsedId never returns less than it.
        /// </summary>
        public const int CustomLibraryStartId = 100000;
        public static string ImagesSubFolder = "Images";
        public static string SymbolsSubFolder = "Symbols";
        public static string HatchingsSubFolder = "Hatchings";
        public static string TempSubFolder = "Temp";

        private readonly IMessageHandler _errorHandler;
        private readonly ISupportFolderHelper _supportFolderHelper;
        private readonly LibrarySettings _librarySettings;
        /// <summary>
        /// Each load replaces these three lists. The public IEnumerable properties return the lists
        /// themselves, so callers holding them see later additions and removals.
        /// </summary>
        private List<ICustomLibraryObject> _libraryObjects;
        private List<ICustomInsert> _symbols;
        private List<ICustomInsert> _hatchings;

        /// <summary>
        /// Used by JSON deserialization in LoadFromFile. That instance only carries the lists and
        /// NextId, because its handler, helper and settings stay null.
        /// </summary>
        [JsonConstructor]
        private CustomLibrary()
        {
        }

        public CustomLibrary(IMessageHandler errorHandler, ISupportFolderHelper supportFolderHelper, LibrarySettings librarySettings)
        {
            _errorHandler = errorHandler;
            _supportFolderHelper = supportFolderHelper;
            _librarySettings = librarySettings;
            // Subscribing before the first load means every later location change is validated by
            // loading the new file here.
            _librarySettings.RequestValidation += OnLibraryLocationChanged;

            Initialize();
        }

        [JsonProperty("LibraryObjects")]
        public CustomLibraryObject[] LibraryObjects_Proxy
        {
            // Only concrete CustomLibraryObject items are serialized, so entries of any other
            // ICustomLibraryObject type are left out of the file. A null list is written as an
            // empty array.
            get => LibraryObjects != null ? LibraryObjects.Where(x => x is CustomLibraryObject).Cast<CustomLibraryObject>().ToArray() : new CustomLibraryObject[0];
            // Goes through the private setter, which copies the array into a new list and turns
            // null into an empty list.
            set => LibraryObjects = value;
        }

        [JsonIgnore]
        public IEnumerable<ICustomLibraryObject> LibraryObjects
        {
            get => _libraryObjects;
            private set => _libraryObjects = value?.ToList() ?? new List<ICustomLibraryObject>();
        }

        [JsonProperty("Symbols")]
        public CustomInsert[] Symbols_Proxy
        {
            get => Symbols != null ? Symbols.Where(x => x is CustomInsert).Cast<CustomInsert>().ToArray() : new CustomInsert[0];
            set => Symbols = value;
        }

        [JsonIgnore]
        public IEnumerable<ICustomInsert> Symbols
        {
            get => _symbols;
            private set => _symbols = value?.ToList() ?? new List<ICustomInsert>();
        }

        [JsonProperty("Hatchings")]
        public CustomInsert[] Hatchings_Proxy
        {
            get => Hatchings != null ? Hatchings.Where(x => x is CustomInsert).Cast<CustomInsert>().ToArray() : new CustomInsert[0];
            set => Hatchings = value;
        }

        [JsonIgnore]
        public IEnumerable<ICustomInsert> Hatchings
        {
            get => _hatchings;
            private set => _hatchings = value?.ToList() ?? new List<ICustomInsert>();
        }

        public int NextId { get; set; }

        public void Add(ICustomLibraryObject item)
        {
            // The parent is looked up only among library objects. If no object matches ParentId,
            // the item is still added, just without flagging a parent.
            var parent = _libraryObjects.FirstOrDefault(x => x.Id == item.ParentId);
            if (parent != null)
            {
                parent.HasChildren = true;
            }

            _libraryObjects.Add(item);
            Save();
        }

        /// <summary>
        /// A copy under a new parent or to the main group gets a fresh id. Copying onto the current
        /// parent, or copying a root item to the root, does nothing.
        /// </summary>
        public void Copy(INlcsObject original, INlcsObject newParent, NlcsRecordType type, string mainGroup)
        {
            ICustomLibraryObject copy = null;

            if (newParent != null)
            {
                if (newParent.Id != original.ParentId)
                {
                    // Copying into a different parent gets a fresh id and keeps the caller's type.
                    // When newParent is the item's current parent, copy stays null and nothing is
                    // stored.
                    copy = CustomLibraryObject.Paste(original, newParent, GenerateId(), type);
                }
            }
            else if (original.ParentId != 0)
            {
                // A null newParent means the main group. A child item (ParentId not 0) is copied
                // to the root under mainGroup.
                copy = CustomLibraryObject.Paste(original, mainGroup, GenerateId(), type);
            }

            if (copy != null)
            {
                Add(copy);
            }
        }

        public void Move(ICustomLibraryObject original, INlcsObject newParent, string mainGroup)
        {
            ICustomLibraryObject copy = null;

            if (newParent != null)
            {
                if (newParent.Id != original.ParentId)
                {
                    // The moved entry reuses the original's id and type, so only its placement
                    // differs.
                    copy = CustomLibraryObject.Paste(original, newParent, original.Id, original.Type);
                }
            }
            else if (original.ParentId != 0)
            {
                copy = CustomLibraryObject.Paste(original, mainGroup, original.Id, original.Type);
            }

            if (copy != null)
            {
                Add(copy);
                // Add appends the copy at the end. While the original is still listed ahead of it,
                // FindIndex in Remove reaches the original first and the copy remains. This pair
                // writes the file twice.
                Remove(original.Id);
            }
        }

        public void AddSymbol(ICustomInsert symbol)
        {
            var parent = _libraryObjects.FirstOrDefault(x => x.Id == symbol.ParentId);
            if (parent != null)
            {
                parent.HasChildren = true;
            }

            _symbols.Add(symbol);
            Save();
        }

        public void CopySymbol(INlcsInsert original, INlcsObject newParent)
        {
            ICustomInsert copy = null;

            if (newParent != null)
            {
                // Unlike Copy, there is no same-parent check: copying into the current parent
                // yields a second symbol with a new id. A null newParent copies nothing.
                copy = CustomInsert.Paste(GenerateId(), original, newParent, NlcsRecordType.Symbol);
            }

            if (copy != null)
            {
                AddSymbol(copy);
            }
        }

        public void MoveSymbol(ICustomInsert original, INlcsObject newParent)
        {
            ICustomInsert copy = null;

            // Symbols cannot be moved to the root, because a null parent or an unchanged parent
            // leaves copy null.
            if (newParent != null && newParent.Id != original.ParentId)
            {
                copy = CustomInsert.Paste(original.Id, original, newParent, NlcsRecordType.Symbol);
            }

            if (copy != null)
            {
                AddSymbol(copy);
                RemoveSymbol(original.Id);
            }
        }

        public void AddHatching(ICustomInsert hatching)
        {
            var parent = _libraryObjects.FirstOrDefault(x => x.Id == hatching.ParentId);
            if (parent != null)
            {
                parent.HasChildren = true;
            }

            _hatchings.Add(hatching);
            Save();
        }

        public void CopyHatching(INlcsInsert original, INlcsObject newParent)
        {
            ICustomInsert copy = null;

            if (newParent != null)
            {
                // Same rules as CopySymbol: any non-null parent, including the current one, gets a
                // copy with a fresh id.
                copy = CustomInsert.Paste(GenerateId(), original, newParent, NlcsRecordType.Hatching);
            }

            if (copy != null)
            {
                AddHatching(copy);
            }
        }

        public void MoveHatching(ICustomInsert original, INlcsObject newParent)
        {
            ICustomInsert copy = null;

            if (newParent != null && newParent.Id != original.ParentId)
            {
                // Keeps the hatching's id. Like MoveSymbol, it needs a non-null parent that
                // differs from the current one.
                copy = CustomInsert.Paste(original.Id, original, newParent, NlcsRecordType.Hatching);
            }

            if (copy != null)
            {
                AddHatching(copy);
                RemoveHatching(original.Id);
            }
        }
        
        public ICustomLibraryObject CreateChildObject(INlcsObject parent, NlcsRecordType type)
        {
            // The Create and Duplicate methods only build objects with a new id. Nothing is added
            // or saved, but NextId has already advanced in memory.
            return CustomLibraryObject.CreateNewChildObject(GenerateId(), parent, type);
        }

        public ICustomLibraryObject CreateObject(string mainGroup, NlcsRecordType type)
        {
            return CustomLibraryObject.CreateNewChildObject(GenerateId(), mainGroup, type);
        }
        
        public ICustomInsert CreateSymbol(INlcsObject parent)
        {
            return CustomInsert.CreateChild(GenerateId(), parent, NlcsRecordType.Symbol);
        }

        public ICustomInsert CreateHatching(INlcsObject parent)
        {
            return CustomInsert.CreateChild(GenerateId(), parent, NlcsRecordType.Hatching);
        }

        public ICustomLibraryObject Duplicate(INlcsObject original, NlcsRecordType type)
        {
            return CustomLibraryObject.Duplicate(original, GenerateId(), type);
        }

        public ICustomInsert Duplicate(ICustomInsert original)
        {
            return CustomInsert.Duplicate(GenerateId(), original);
        }

        public ICustomInsert Duplicate(INlcsInsert original, int parentId, NlcsRecordType type)
        {
            return CustomInsert.Duplicate(GenerateId(), original, parentId, type);
        }

        public ICustomLibraryObject Get(int id)
        {
            if (!(LibraryObjects.FirstOrDefault(x => x.Id == id) is CustomLibraryObject libraryObject))
            {
                Logger.LogAction(LogLevel.LogWarning, $"Custom layer with id {id} was not found in the custom library.");
                return null;
            }

            // Returns a clone, so changes made by the caller reach the library only through Edit.
            // An entry of a type other than CustomLibraryObject is reported as not found.
            return libraryObject.Clone();
        }

        public ICustomInsert GetSymbol(int id)
        {
            if (!(Symbols.FirstOrDefault(x => x.Id == id) is CustomInsert symbol))
            {
                Logger.LogAction(LogLevel.LogWarning, $"Custom symbol with id {id} was not found in the custom library.");
                return null;
            }

            return symbol.Clone();
        }

        public ICustomInsert GetHatching(int id)
        {
            if (!(Hatchings.FirstOrDefault(x => x.Id == id) is CustomInsert hatching))
            {
                Logger.LogAction(LogLevel.LogWarning, $"Custom hatching with id {id} was not found in the custom library.");
                return null;
            }

            return hatching.Clone();
        }

        public void Edit(ICustomLibraryObject item)
        {
            var index = _libraryObjects.FindIndex(x => x.Id == item.Id);
            if (index != -1)
            {
                // Replaces the stored entry by matching id. An id that is not in the list is
                // ignored silently and no save happens.
                _libraryObjects[index] = item;
                Save();
            }
        }

        public void EditSymbol(ICustomInsert symbol)
        {
            var index = _symbols.FindIndex(x => x.Id == symbol.Id);
            if (index != -1)
            {
                _symbols[index] = symbol;
                Save();
            }
        }

        public void EditHatching(ICustomInsert hatching)
        {
            var index = _hatchings.FindIndex(x => x.Id == hatching.Id);
            if (index != -1)
            {
                _hatchings[index] = hatching;
                Save();
            }
        }

        public void Remove(int id)
        {
            var index = _libraryObjects.FindIndex(x => x.Id == id);
            if (index != -1)
            {
                _libraryObjects.RemoveAt(index);
                Save();
            }
        }

        public void RemoveSymbol(int id)
        {
            var index = _symbols.FindIndex(x => x.Id == id);
            if (index != -1)
            {
                _symbols.RemoveAt(index);
                Save();
            }
        }

        public void RemoveHatching(int id)
        {
            var index = _hatchings.FindIndex(x => x.Id == id);
            if (index != -1)
            {
                _hatchings.RemoveAt(index);
                Save();
            }
        }

        public bool LoadFromFile(string filePath)
        {
            // Rewrites one fixed text segment of the path before any check. The rewritten path is
            // also the one used for the sub-folders.
            filePath = filePath.Replace("Fabrikam Studio", "Northwind Drafting Group");
            if (File.Exists(filePath))
            {
                try
                {
                    var library = JsonConvert.DeserializeObject<CustomLibrary>(File.ReadAllText(filePath));
                    if (library != null)
                    {
                        LibraryObjects = library.LibraryObjects;
                        Symbols = library.Symbols;
                        Hatchings = library.Hatchings;

                        // Example: a file with NextId 0 and ids 100003 and 100010 gives NextId
                        // 100011. An empty file with NextId 0 gives 100001.
                        if (library.NextId >= CustomLibraryStartId)
                        {
                            NextId = library.NextId;
                        }
                        else
                        {
                            NextId = GetLargestUsedId(LibraryObjects, Symbols, Hatchings) + 1;
                        }

                        // HasChildren is cleared only when no library object, symbol or hatching
                        // names this one as parent.
                        foreach (var libraryObject in LibraryObjects.Where(x => x.HasChildren))
                        {
                            // Children can be library objects, symbols or hatchings, so a stale
                            // HasChildren flag is cleared only if none of the three lists points
                            // to this object.
                            if (!LibraryObjects.Any(x => x.ParentId == libraryObject.Id)
                                && !Symbols.Any(x => x.ParentId == libraryObject.Id)
                                && !Hatchings.Any(x => x.ParentId == libraryObject.Id))
                            {
                                libraryObject.HasChildren = false;
                            }
                        }
                    }
                    else
                    {
                        // When the content deserializes to null, the library starts empty with ids
                        // counting from 100000.
                        LibraryObjects = new List<ICustomLibraryObject>();
                        Symbols = new List<ICustomInsert>();
                        Hatchings = new List<ICustomInsert>();
                        NextId = CustomLibraryStartId;
                    }

                    CreateSubFolders(filePath);
                    return true;
                }
                catch (Exception ex)
                {
                    // After a parse failure, execution falls through to the code below. The
                    // collections already held are kept, only null ones become empty, and false is
                    // returned.
                    Logger.LogException(ex, "Custom library file could not be parsed: {0}.");
                    _errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "Settings_Library_LoadFromFile_Error");
                }
            }
            else
            {
                _errorHandler.ShowMessage(MessageOption.GenerateOkOption(), "Settings_Library_LoadFromFile_FileNotFound");
            }

            // Default initialization if no library file has been loaded.
            LibraryObjects = LibraryObjects ?? new List<CustomLibraryObject>();
            Symbols = Symbols ?? new List<ICustomInsert>();
            Hatchings = Hatchings ?? new List<ICustomInsert>();
            // Keeps a valid counter from an earlier load. Otherwise the counter starts at 100000.
            NextId = NextId >= CustomLibraryStartId ? NextId : CustomLibraryStartId;
            CreateSubFolders(filePath);
            return false;
        }

        private int GenerateId()
        {
            // Example: with NextId 100005 and 100005 already used, the recursion returns 100006 if
            // that id is free, leaving NextId at 100007.
            var id = NextId;
            NextId++;

            if (!HasId(id))
            {
                return id;
            }

            return GenerateId();
        }

        private bool HasId(int id)
        {
            return LibraryObjects.Any(x => x.Id == id) || Symbols.Any(x => x.Id == id) || Hatchings.Any(x => x.Id == id);
        }

        private int GetLargestUsedId(IEnumerable<ICustomLibraryObject> libraryObjects, IEnumerable<ICustomInsert> symbols, IEnumerable<ICustomInsert> hatchings)
        {
            // An empty list counts as 100000, so the result is 100000 when all three are empty.
            var largestLibraryObjectId = libraryObjects.Any() ? libraryObjects.Max(x => x.Id) : CustomLibraryStartId;
            var largestSymbolId = symbols.Any() ? symbols.Max(x => x.Id) : CustomLibraryStartId;
            var largestHatchingsId = hatchings.Any() ? hatchings.Max(x => x.Id) : CustomLibraryStartId;

            return MathHelper.Max(CustomLibraryStartId, largestLibraryObjectId, largestSymbolId, largestHatchingsId);
        }
        
        private void Initialize()
        {
            // The constructor's first load. A missing or unreadable file still leaves empty lists
            // and a counter of at least 100000.
            LoadFromFile(_librarySettings.LibrarySaveLocation);
        }

        private bool Save()
        {
            // Always writes to the location currently held by the settings, not to the path that
            // was last loaded.
            var filePath = _librarySettings.LibrarySaveLocation;

            if (!string.IsNullOrEmpty(filePath))
            {
                // Serializes the whole instance: the three proxy arrays and NextId.
                if (FileHelper.WriteObjectToJsonFile(this, filePath))
                {
                    return true;
                }

                _errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "Settings_Library_SaveToFile_Error");
            }
            else
            {
                Logger.LogAction(LogLevel.LogError, "Save action could not be completed because there is no specified save location.");
                _errorHandler.ShowMessage(MessageOption.GenerateOkOption(), "Settings_Library_SaveToFile_FileNotSpecified");
            }

            return false;
        }

        private void OnLibraryLocationChanged(string filePath, Action<bool> callback)
        {
            // Loading the candidate path first replaces the in-memory library. On failure, the
            // callback gets false, but collections read before the failure stay in place.
            if (LoadFromFile(filePath))
            {
                // At this point LibrarySaveLocation still holds the previous path, which is why
                // the old folder paths are built from it.
                if (filePath != _librarySettings.LibrarySaveLocation)
                {
                    // Only the two hatching folders are registered with the support folder helper,
                    // so they are the only ones unregistered.
                    var previousHatchingFolderPath = Path.Combine(Path.GetDirectoryName(_librarySettings.LibrarySaveLocation), HatchingsSubFolder);
                    var previousHatchingTempFolderPath = Path.Combine(previousHatchingFolderPath, TempSubFolder);
                    CreateSubFolders(filePath);
                    _supportFolderHelper.RemoveFolder(previousHatchingFolderPath);
                    _supportFolderHelper.RemoveFolder(previousHatchingTempFolderPath);
                }

                callback(true);
            }
            else
            {
                callback(false);
            }
        }

        private void CreateSubFolders(string libraryFilePath)
        {
            if (string.IsNullOrEmpty(libraryFilePath))
            {
                return;
            }

            // Five folders are ensured next to the library file: Images, Images/Temp, Symbols,
            // Hatchings and Hatchings/Temp. CreateDirectory also creates any missing parent
            // directories.
            var imagesFolderPath = Path.Combine(Path.GetDirectoryName(libraryFilePath), ImagesSubFolder);
            
            if (!Directory.Exists(imagesFolderPath))
            {
                Directory.CreateDirectory(imagesFolderPath);
            }

            var symbolsFolderPath = Path.Combine(Path.GetDirectoryName(libraryFilePath), SymbolsSubFolder);

            if (!Directory.Exists(symbolsFolderPath))
            {
                Directory.CreateDirectory(symbolsFolderPath);
            }

            var hatchingsFolderPath = Path.Combine(Path.GetDirectoryName(libraryFilePath), HatchingsSubFolder);

            if (!Directory.Exists(hatchingsFolderPath))
            {
                Directory.CreateDirectory(hatchingsFolderPath);
            }

            var hatchingsTempFolderPath = Path.Combine(Path.GetDirectoryName(libraryFilePath), HatchingsSubFolder, TempSubFolder);

            if (!Directory.Exists(hatchingsTempFolderPath))
            {
                Directory.CreateDirectory(hatchingsTempFolderPath);
            }

            // Registers the hatching folders on every call, including loads that fail, as long as
            // the path is not empty.
            _supportFolderHelper.AddFolder(hatchingsTempFolderPath);
            _supportFolderHelper.AddFolder(hatchingsFolderPath);

            var imagesTempFolderPath = Path.Combine(Path.GetDirectoryName(libraryFilePath), ImagesSubFolder, TempSubFolder);

            if (!Directory.Exists(imagesTempFolderPath))
            {
                Directory.CreateDirectory(imagesTempFolderPath);
            }
        }
    }
}
