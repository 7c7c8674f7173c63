using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    /// <summary>
    /// Result of a standard check with checked layers, objects and styles.
    /// </summary>
    public interface ICheckReport
    {
        /// <summary>
        /// Version of IxleRex 
        /// </summary>
        string IxleRexVersion { get; set; }

        /// <summary>
        /// Layer, object and style results each come in their own list.
        /// </summary>
        IEnumerable<ICheckedLayerItem> LayerItems { get; }

        /// <summary>
        /// NLCS versie including numbers
        /// </summary>
        string NlcsVersion { get; }

        IEnumerable<ICheckedObjectItem> ObjectItems { get; }

        IEnumerable<ICheckedStyleItem> StyleItems { get; }
    }
}
