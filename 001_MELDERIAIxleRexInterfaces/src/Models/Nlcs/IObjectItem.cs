/*
 * An object as given to the checker: handle, entity type, layer, color, line style, text and
 * dimension style names, hatch pattern and an external flag.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;

namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    public interface IObjectItem
    {
        IEntityColor Color { get; }
        string DimensionStyleName { get; }

        string DisplayName { get; }
        /// <summary>
        /// Handle provided by Acad drawing document
        /// </summary>
        long EntityHandle { get; }

        NLCSEntityType EntityType { get; }

        string HatchPattern { get; }

        string Layer { get; }

        string LineType { get; }

        double LineWeight { get; }

        string Source { get; }

        /// <summary>
        /// TextHeight is a double here, unlike the string text heights in the style interfaces.
        /// </summary>
        double TextHeight { get; }

        string TextStyleName { get; }

        bool IsExternalObject { get; }
    }
}
