/*
 * Bundles the layer, object and style items that are to be checked together as one request.
 */
using System.Collections.Generic;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface ICheckerRequest
    {
        IEnumerable<ILayerItem> LayerItems { get; }

        IEnumerable<IObjectItem> ObjectItems { get; }

        IEnumerable<IStyleItem> StyleItems { get; }
    }
}
