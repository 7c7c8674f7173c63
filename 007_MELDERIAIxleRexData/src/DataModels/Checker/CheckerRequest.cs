/*
 * Input for a check: the layer, object and style items to examine, held as get-only sequences set
 * once by the constructor. The sequences are stored by reference, so a lazily evaluated query runs
 * again for each consumer that enumerates it.
 */
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.Checker
{
    public class CheckerRequest : ICheckerRequest
    {
        public CheckerRequest(IEnumerable<ILayerItem> layerItems,
                              IEnumerable<IObjectItem> objectItems,
                              IEnumerable<IStyleItem> styleItems)
        {
            LayerItems = layerItems;
            ObjectItems = objectItems;
            StyleItems = styleItems;
        }

        public IEnumerable<ILayerItem> LayerItems { get; }

        public IEnumerable<IObjectItem> ObjectItems { get; }

        public IEnumerable<IStyleItem> StyleItems { get; }
    }
}
