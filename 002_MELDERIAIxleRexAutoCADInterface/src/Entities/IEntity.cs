/*
 * Base contract for drawing entities: the layer and a display handle, erasing and relayering,
 * conversion into model and object items, and reading or writing custom extended data keyed by a
 * registered application name.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    /// <summary>
    /// Represents a common base class for graphical entities that are in the database
    /// </summary>
    public interface IEntity : IDBObject
    {
        string HandleDisplay { get; }
        string Layer { get; }

        IModelItem CreateModelItem(ITransaction transaction);

        void Erase(ITransaction transaction);

        IObjectItem CreateObjectItem(string source, bool isExternal);

        IDictionary<string, string> GetCustomXData(ITransaction transaction, string regAppName);

        /// <summary>
        /// Takes the database as well as the transaction, unlike GetCustomXData. data is a params
        /// array, so pairs can be passed one by one.
        /// </summary>
        void SetCustomXData(ITransaction transaction, IDatabase database, string regAppName, params KeyValuePair<string, string>[] data);

        void UpdateLayer(ITransaction transaction, string layerName);
    }
}
