/*
 * Maps a KLIC code and key to the layer styling used when drawing it: color, line type, line
 * weight and administrator name.
 */
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface IKlicLayerMapping
    {
        string Code { get; set; }

        IEntityColor Color { get; set; }

        string Key { get; set; }

        string LineType { get; set; }

        double LineWeight { get; set; }

        string AdministratorName { get; set; }
    }
}
