/*
 * Exposes the 3D building roof and wall colours for binding, reading and writing them straight
 * through to the shared Buildings3DSettings object. Each edit command opens the document manager's
 * colour dialog, seeded with the current colour, and stores the result through the property
 * setter, which also raises change notification.
 */
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Settings
{
    public class Buildings3DSettingsViewModel : ViewModelBase, IBuildings3DSettingsViewModel
    {
        private readonly IDocumentManager _documentManager;

        public Buildings3DSettingsViewModel(IDocumentManager documentManager, Buildings3DSettings buildings3DSettings)
        {
            _documentManager = documentManager;
            Buildings3DSettings = buildings3DSettings;
            
            // When the dialog returns null the current colour is assigned back, so this command
            // never stores null; the null second argument leaves the command without a can-execute
            // check.
            CommandEditRoofColor = new RelayCommand(_ => RoofColor = SelectColor(RoofColor) ?? RoofColor, null, "Settings - 3D BAG - Bewerk dakkleur");
            CommandEditWallColor = new RelayCommand(_ => WallColor = SelectColor(WallColor) ?? WallColor, null, "Settings - PDOK - Bewerk muurkleur");
        }
        
        public Buildings3DSettings Buildings3DSettings { get; }

        public ICommand CommandEditRoofColor { get; set; }
        public ICommand CommandEditWallColor { get; set; }

        /// <summary>
        /// There is no own backing field: the value lives in Buildings3DSettings, so a change made
        /// here is a change to that settings object.
        /// </summary>
        public IEntityColor RoofColor
        {
            get => Buildings3DSettings.RoofColor;
            set
            {
                Buildings3DSettings.RoofColor = value;
                NotifyPropertiesChanged(nameof(RoofColor));
            }
        }
        
        public IEntityColor WallColor
        {
            get => Buildings3DSettings.WallColor;
            set
            {
                Buildings3DSettings.WallColor = value;
                NotifyPropertiesChanged(nameof(WallColor));
            }
        }

        private IEntityColor SelectColor(IEntityColor startColor)
        {
            return _documentManager.ShowColorDialog(startColor);
        }
    }
}
