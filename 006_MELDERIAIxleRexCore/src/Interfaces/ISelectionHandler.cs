/*
 * Selection calls cover a single point, a typed entity with prompt and invalid-pick messages
 * opened for read by default, a free selection, and all polylines matched by XData for a
 * registered app name within a transaction.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using MELDERIA.IxleRex.AutoCADInterface.Entities;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface ISelectionHandler
    {
        ICoordinate SelectPoint();

        T SelectEntity<T>(string promptMessage, string promptMessageInvalid, DBObjectOpenMode objectOpenMode = DBObjectOpenMode.ForRead) where T : IEntity;

        IEnumerable<IEntity> MakeSelection(string promptMessage);

        IEnumerable<IPolyline> SelectAllPolylinesByXData(ITransaction transaction, string regAppName);
    }
}
