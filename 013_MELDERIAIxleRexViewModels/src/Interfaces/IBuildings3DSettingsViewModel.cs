/*
 * Exposes the 3D building settings along with editable roof and wall colours, plus one command to
 * edit each colour.
 */
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    public interface IBuildings3DSettingsViewModel
    {
        Buildings3DSettings Buildings3DSettings { get; }

        IEntityColor RoofColor { get; set; }

        IEntityColor WallColor { get; set; }

        System.Windows.Input.ICommand CommandEditRoofColor { get; }

        System.Windows.Input.ICommand CommandEditWallColor { get; }
    }
}
