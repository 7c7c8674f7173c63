using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    /// <summary>
    /// A wrapper class for a dictionary with key-value access to database objects.
    /// </summary>
    public class DBDictionaryWrapper : DBObjectWrapper, IDBDictionary
    {
        /// <summary>
        /// The wrapped object.
        /// </summary>
        private readonly DBDictionary _dbDictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="DBDictionaryWrapper"/> class.
        /// </summary>
        /// <param name="dbDictionary">The underlying database dictionary.</param>
        public DBDictionaryWrapper(DBDictionary dbDictionary)
            : base(dbDictionary)
        {
            _dbDictionary = dbDictionary;
        }

        /// <summary>
        /// Checks whether a specified entry is present in the dictionary or not.
        /// </summary>
        /// <param name="entryName">The name of the entry to check for.</param>
        /// <returns>True if an entry with the specified name exists, otherwise false.</returns>
        public bool ContainsEntry(string entryName)
        {
            return _dbDictionary.Contains(entryName);
        }

        /// <summary>
        /// Gets the handle of the specified entry if it exists.
        /// </summary>
        /// <param name="entryName">The name of the entry to get the handle of.</param>
        /// <returns>The entry handle if it exists, otherwise null.</returns>
        public long? GetEntryHandle(string entryName)
        {
            // Contains is checked first so that a missing name yields null instead of the
            // exception GetAt would throw.
            return _dbDictionary.Contains(entryName) ? _dbDictionary.GetAt(entryName).Handle.Value : null;
        }

        /// <summary>
        /// Adds a new or updates an existing entry in the dictionary with the specified entry.
        /// </summary>
        /// <param name="entryName">The name of the entry to add or update.</param>
        /// <param name="entry">The object to assign to the entry.</param>
        /// <returns>The handle of the updated entry.</returns>
        public long UpdateEntry(string entryName, object entry)
        {
            if (entry is DBObject dbObject)
            {
                // The dictionary may have been opened for read; SetAt needs write access, so it is
                // upgraded before the change.
                _dbDictionary.UpgradeOpen();
                // SetAt replaces any object already stored under the same name, which makes this
                // both an add and an update.
                return _dbDictionary.SetAt(entryName, dbObject).Handle.Value;
            }

            // Only database objects can be stored; any other type is rejected here, and a null
            // entry fails on GetType instead.
            throw new ArgumentException($"An object of type {entry.GetType()} can not be added to AutoCAD dictionary");
        }
    }
}
