/*
 * Creates the docked AutoCAD palette that hosts the WPF panel through a WinForms ElementHost, and
 * shows or hides it on command. Initialize must run after AppManager.Initialize and after
 * IxleRexApplication has set AddInSourceFolder, because it loads the icon from that folder and
 * asks the ViewModelFactory for the panel's view model. The license is rechecked whenever the
 * palette is made visible by Toggle or its tab is activated.
 */
using Autodesk.AutoCAD.Windows;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.ViewModels;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

namespace MELDERIA.IxleRex.AddIn.Components
{
    /// <summary>
    /// Docked palette hosting the WPF panel; one instance is created at startup and kept in
    /// IxleRexApplication.Panel.
    /// </summary>
    public class IxleRexPanel
    {
        private const string _panelName = "IXLEREX";
        /// <summary>
        /// Static, so it is shared by every instance and replaced by each Initialize call; the
        /// activation handler and Toggle both read it.
        /// </summary>
        private static IIxleRexViewModel _viewModel;
        private PaletteSet _paletteSet;
        public Icon IxleRexIcon { get; private set; }

        /// <summary>
        /// Private constructor: instances come only from Initialize, which also builds the palette
        /// set.
        /// </summary>
        private IxleRexPanel() { }

        public static async Task<IxleRexPanel> Initialize()
        {
            var panel = new IxleRexPanel 
            { 
                IxleRexIcon = new Icon(Path.Combine(IxleRexApplication.AddInSourceFolder, "IXLEREXLogo_Transparent.ico")),
            };

            // The fixed GUID identifies this palette set to AutoCAD across sessions; it starts
            // hidden, so nothing shows until Toggle.
            var paletteSet = new PaletteSet(_panelName, new Guid("{35348830-5C6E-4443-9DBC-5086DFFE6709}"))
            {
                DockEnabled = DockSides.Left | DockSides.Right,
                Style = PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowAutoHideButton |
                         PaletteSetStyles.ShowCloseButton | PaletteSetStyles.Snappable | PaletteSetStyles.NoTitleBar,
                Size = new Size(500, 600),
                MinimumSize = new Size(500, 600),
                KeepFocus = false,
                Visible = false,
                LargeDarkThemedIcon = panel.IxleRexIcon,
                LargeLightThemedIcon = panel.IxleRexIcon,
                LightThemedIcon = panel.IxleRexIcon,
                DarkThemedIcon = panel.IxleRexIcon,
                Icon = panel.IxleRexIcon
            };

            panel._paletteSet = paletteSet;

            // Setup the live View model for the panel and the window to show the view model.
            _viewModel = await AppManager.ViewModelFactory.CreateIxleRexViewModel(AppManager.SelectionHandler, new RelayCommand(async (_) => await RibbonCommandHandler.OpenInfo(), null, "Ribbon - Meer info"));
            var ixleRexPanelControl = new MELDERIA.IxleRex.UI.IxleRexPanel() { DataContext = _viewModel };

            panel._paletteSet.Add(_panelName, new ElementHost()
            {
                AutoSize = true,
                Dock = DockStyle.Fill,
                Child = ixleRexPanelControl
            });

            panel._paletteSet.PaletteActivated += (s, e) =>
           {
               // Matching on the name limits the license check to activation of this panel's own
               // tab.
               if (e.Activated.Name == IxleRexPanel._panelName)
               {
                   _viewModel.CheckLicense();
               }
           };

            return panel;
        }

        public void Toggle()
        {
            // Only the change to visible triggers a license check; hiding does not.
            _paletteSet.Visible = !_paletteSet.Visible;
            if (_paletteSet.Visible == true)
                _viewModel.CheckLicense();
        }
    }
}
