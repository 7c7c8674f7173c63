/*
 * Bundles the checked layer, object and style results with two version strings into one
 * ICheckReport. The constructor takes sequences of the concrete checked item types and stores
 * them, without copying, as interface-typed sequences through covariance. Only IxleRexVersion can
 * be changed afterwards.
 */
using System.Collections.Generic;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Data.Utils;

namespace MELDERIA.IxleRex.Data.DataModels.Checker
{
    public class CheckerReport : ICheckReport
    {
        public CheckerReport(string ixleRexVersion,
                             IEnumerable<CheckedLayerItem> layerItems,
                             string nlcsVersion,
                             IEnumerable<CheckedObjectItem> objectItems,
                             IEnumerable<CheckedStyleItem> styleItems)
        {
            IxleRexVersion = ixleRexVersion;
            LayerItems = layerItems;
            NlcsVersion = nlcsVersion;
            ObjectItems = objectItems;
            StyleItems = styleItems;
        }
        public string IxleRexVersion { get; set; }
        public IEnumerable<ICheckedLayerItem> LayerItems { get; }

        public string NlcsVersion { get; }

        public IEnumerable<ICheckedObjectItem> ObjectItems { get; }

        public IEnumerable<ICheckedStyleItem> StyleItems { get; }
    }
}
