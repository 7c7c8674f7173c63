using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.ViewModels.Delegates
{
    /// <summary>
    /// Delegates used by the analysis view models.
    /// </summary>
    public static class AnalysisDelegates
    {
        /// <summary>
        /// Notifies that the visible columns have changed.
        /// </summary>
        public delegate void NotifyFiltersChanged(bool showCount, bool showLength, bool showArea);

        /// <summary>
        /// Requests a repair of the given layers and objects.
        /// </summary>
        public delegate Task RequestRepair(IEnumerable<ICheckedLayerItem> layers, IEnumerable<ICheckedObjectItem> objectItems, bool fixColor, bool fixLineType, bool fixLineWeight);
    }
}
