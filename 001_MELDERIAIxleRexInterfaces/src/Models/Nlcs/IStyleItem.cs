/*
 * A text, dimension or multileader style, with its name and font.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;

namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    public interface IStyleItem
    {
        string FontName { get; }

        string Name { get; }

        NlcsStyleType Type { get; }
    }
}
