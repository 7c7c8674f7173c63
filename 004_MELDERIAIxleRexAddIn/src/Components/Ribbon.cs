/*
 * Builds an IXLEREX tab in the AutoCAD ribbon with one panel and five large buttons, and keeps the
 * buttons in a static dictionary keyed by their ribbon IDs. Create or Initialize finds or creates
 * the tab, then the panel, then each button, so running them again reuses items already on the
 * ribbon instead of adding copies. UpdateLanguages and UpdateColorTheme walk that dictionary to
 * refresh button text, tooltips and icons, so they depend on Initialize having filled it. Icons
 * are loaded from the add-in assembly's Images folder.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace MELDERIA.IxleRex.AddIn.Components
{
    public class Ribbon
    {
        #region CONSTANTS

        /// <summary>
        /// Each ID is both the key in the button dictionary and the Id given to the ribbon item,
        /// which lets FindTab, FindPanel and FindItem find items added by an earlier run.
        /// </summary>
        private const string _buttonStartId = "Ampersand_IxleRex_20_ButtonStartID";
        private const string _buttonSettingsId = "Ampersand_IxleRex_20_ButtonSettingsID";
        private const string _buttonInfoId = "Ampersand_IxleRex_20_ButtonInfoID";
        private const string _buttonFeedbackId = "Ampersand_IxleRex_20_ButtonFeedbackID";
        private const string _buttonHelpId = "Ampersand_IxleRex_20_ButtonHelpID";
        private const string _panelId = "Ampersand_IxleRex_20_PanelID";
        private const string _tabId = "Ampersand_IxleRex_20_TabID";

        /// <summary>
        /// Dark and light icon file names for each themed button; the Start button uses one logo
        /// with no theme variant.
        /// </summary>
        private const string _imageInfoDark = @"Info_Dark.png";
        private const string _imageInfoLight = @"Info_Light.png";
        private const string _imageFeedbackDark = @"Mail_Dark.png";
        private const string _imageFeedbackLight = @"Mail_Light.png";
        private const string _imageSettingsDark = @"Settings_Dark.png";
        private const string _imageSettingsLight = @"Settings_Light.png";
        private const string _imageHelpDark = @"QuestionMark_Dark.png";
        private const string _imageHelpLight = @"QuestionMark_Light.png";

        #endregion CONSTANTS

        #region FIELDS

        /// <summary>
        /// Null until Initialize runs while a ribbon exists; Create uses the null check to decide
        /// whether to build.
        /// </summary>
        private static Dictionary<string, Autodesk.Windows.RibbonItem> _ribbonButtons = null;
        /// <summary>
        /// Set while Initialize builds, so a nested call made during building skips the work.
        /// </summary>
        private static bool _locked = false;

        #endregion FIELDS

        #region METHODS

        /// <summary>
        /// Builds only while the dictionary is still null; if the ribbon was not available on the
        /// first call, the dictionary stays null and a later call tries again.
        /// </summary>
        public static void Create()
        {
            if (_ribbonButtons == null)
                Initialize();
        }

        /// <summary>
        /// Unlike Create, runs even after a build; it replaces the dictionary, but the
        /// get-or-create helpers return existing items found by ID, so the ribbon itself gains no
        /// duplicates.
        /// </summary>
        public static void Initialize()
        {
            // ComponentManager.Ribbon is null while AutoCAD's ribbon is not yet available; then
            // nothing is built.
            if (Autodesk.Windows.ComponentManager.Ribbon != null && !_locked)
            {
                _locked = true;

                // A new dictionary each run, because Add would throw on keys left from an earlier
                // run.
                _ribbonButtons = new Dictionary<string, Autodesk.Windows.RibbonItem>();

                var ribbonControl = Autodesk.Windows.ComponentManager.Ribbon;

                // The order matters: the panel is added to the tab and the buttons to the panel.
                var ribbonTab = GetCreateRibbonTab(ribbonControl);
                var ribbonPanel = GetCreateRibbonPanel(ribbonControl, ribbonTab);

                _ribbonButtons.Add(_buttonStartId, GetCreateButtonStart(ribbonPanel));
                _ribbonButtons.Add(_buttonSettingsId, GetCreateButtonSettings(ribbonPanel));
                _ribbonButtons.Add(_buttonInfoId, GetCreateButtonInfo(ribbonPanel));
                _ribbonButtons.Add(_buttonFeedbackId, GetCreateButtonFeedback(ribbonPanel));
                _ribbonButtons.Add(_buttonHelpId, GetCreateButtonHelp(ribbonPanel));
            }
            _locked = false;
        }

        /// <summary>
        /// Uses the same resource keys as creation, so each stored button's text and tooltip follow
        /// the current language.
        /// </summary>
        public static void UpdateLanguages()
        {
            // Declared outside the loop; each of the five stored IDs matches a case, so every
            // button gets its own keys.
            var ribbonActionTitle = "";
            var ribbonTooltipTitle = "";

            foreach (var ribbonButton in _ribbonButtons)
            {
                switch (ribbonButton.Key)
                {
                    case _buttonStartId:
                        ribbonActionTitle = "Ribbon_Start";
                        ribbonTooltipTitle = "Ribbon_Start_Tooltip";
                        break;

                    case _buttonFeedbackId:
                        ribbonActionTitle = "Ribbon_Feedback";
                        ribbonTooltipTitle = "Ribbon_Feedback_Tooltip";
                        break;

                    case _buttonHelpId:
                        ribbonActionTitle = "Ribbon_Help";
                        ribbonTooltipTitle = "Ribbon_Help_Tooltip";
                        break;

                    case _buttonInfoId:
                        ribbonActionTitle = "Ribbon_Info";
                        ribbonTooltipTitle = "Ribbon_Info_Tooltip";
                        break;

                    case _buttonSettingsId:
                        ribbonActionTitle = "Ribbon_Settings";
                        ribbonTooltipTitle = "Ribbon_Settings_Tooltip";
                        break;
                }
                // Text and ToolTip are replaced on the existing ribbon item rather than by
                // recreating it.
                ribbonButton.Value.Text = Resource.GetTranslatedValueByKey(ribbonActionTitle);
                ribbonButton.Value.ToolTip = Resource.GetTranslatedValueByKey(ribbonTooltipTitle);
            }
        }

        /// <summary>
        /// Reads IsDarkMode once, then swaps the large image of each themed button to the matching
        /// file.
        /// </summary>
        public static void UpdateColorTheme()
        {
            var isDarkMode = IxleRexApplication.IsDarkMode;
            var imageSource = string.Empty;

            foreach (var ribbonButton in _ribbonButtons)
            {
                switch (ribbonButton.Key)
                {
                    case _buttonFeedbackId:
                        imageSource = isDarkMode ? _imageFeedbackDark : _imageFeedbackLight;
                        break;

                    case _buttonHelpId:
                        imageSource = isDarkMode ? _imageHelpDark : _imageHelpLight;
                        break;

                    case _buttonInfoId:
                        imageSource = isDarkMode ? _imageInfoDark : _imageInfoLight;
                        break;

                    case _buttonSettingsId:
                        imageSource = isDarkMode ? _imageSettingsDark : _imageSettingsLight;
                        break;

                    // The Start button keeps its logo; continue moves to the next entry without
                    // touching its image.
                    default:
                        continue;
                }
                ribbonButton.Value.LargeImage = GetBitmap(imageSource);
            }
        }

        /// <summary>
        /// Looks the tab up by ID and creates and appends it only when it is missing.
        /// </summary>
        private static Autodesk.Windows.RibbonTab GetCreateRibbonTab(Autodesk.Windows.RibbonControl ribbonControl)
        {
            var ribbonTab = ribbonControl.FindTab(_tabId);
            if (ribbonTab == null)
            {
                ribbonTab = new Autodesk.Windows.RibbonTab()
                {
                    Title = "IXLEREX",
                    Id = _tabId
                };
                ribbonControl.Tabs.Add(ribbonTab);
            }
            return ribbonTab;
        }

        private static Autodesk.Windows.RibbonPanel GetCreateRibbonPanel(Autodesk.Windows.RibbonControl ribbonControl, Autodesk.Windows.RibbonTab tab)
        {
            var ribbonPanel = ribbonControl.FindPanel(_panelId, false);
            if (ribbonPanel == null)
            {
                // The panel's content lives in its RibbonPanelSource; GetCreateButton adds buttons
                // to Source.Items.
                var ribbonPanelSource = new Autodesk.Windows.RibbonPanelSource()
                {
                    Title = "IXLEREX",
                    Id = _panelId
                };

                ribbonPanel = new Autodesk.Windows.RibbonPanel()
                {
                    Source = ribbonPanelSource
                };
                tab.Panels.Add(ribbonPanel);
            }
            return ribbonPanel;
        }

        /// <summary>
        /// Besides the toggle action, the command gets a name, labelled lambdas returning the
        /// AutoCAD version and installed IXLEREX version, and a final true where the other buttons
        /// pass false.
        /// </summary>
        private static Autodesk.Windows.RibbonItem GetCreateButtonStart(Autodesk.Windows.RibbonPanel panel)
        {
            return GetCreateButton(
                panel,
                _buttonStartId,
                "Ribbon_Start",
                "Ribbon_Start_Tooltip",
                "IXLEREXLogo_Transparent.png",
                new RelayCommand(
                    _ =>
                    {
                        // If the panel does not exist yet, a handler on Initialized toggles it
                        // once the application raises that event.
                        if (IxleRexApplication.Panel != null)
                        {
                            IxleRexApplication.Panel.Toggle();
                        }
                        else
                        {
                            IxleRexApplication.Initialized += () =>
                            {
                                IxleRexApplication.Panel.Toggle();
                            };
                        }
                    },
                    null,
                    "IXLEREX - Start",
                    new Dictionary<string, Func<object, object>>()
                    {
                        { "AutoCAD versie", x => IxleRexApplication.AutoCADVersion },
                        { "IXLEREX versie", x => AppManager.UpdateSoftwareHelper.CurrentInstalledVersion }
                    },
                    null,
                    true
                    )
             );
        }

        /// <summary>
        /// Picks the icon for the current theme at creation; UpdateColorTheme changes it later.
        /// </summary>
        private static Autodesk.Windows.RibbonItem GetCreateButtonSettings(Autodesk.Windows.RibbonPanel panel)
        {
            var imageSource = IxleRexApplication.IsDarkMode ? _imageSettingsDark : _imageSettingsLight;

            return GetCreateButton(
                panel,
                _buttonSettingsId,
                "Ribbon_Settings",
                "Ribbon_Settings_Tooltip",
                imageSource,
                new RelayCommand(async _ => await RibbonCommandHandler.OpenSettings(), null, "Ribbon - Settings", null, null, false)
             );
        }

        /// <summary>
        /// Like Settings, the Info command awaits its handler inside an async lambda.
        /// </summary>
        private static Autodesk.Windows.RibbonItem GetCreateButtonInfo(Autodesk.Windows.RibbonPanel panel)
        {
            var imageSource = IxleRexApplication.IsDarkMode ? _imageInfoDark : _imageInfoLight;

            return GetCreateButton(
                panel,
                _buttonInfoId,
                "Ribbon_Info",
                "Ribbon_Info_Tooltip",
                imageSource,
                new RelayCommand(async _ => await RibbonCommandHandler.OpenInfo(), null, "Ribbon - Meer info", null, null, false)
             );
        }

        /// <summary>
        /// Feedback and Help call their handlers directly, without awaiting.
        /// </summary>
        private static Autodesk.Windows.RibbonItem GetCreateButtonFeedback(Autodesk.Windows.RibbonPanel panel)
        {
            var imageSource = IxleRexApplication.IsDarkMode ? _imageFeedbackDark : _imageFeedbackLight;

            return GetCreateButton(
                panel,
                _buttonFeedbackId,
                "Ribbon_Feedback",
                "Ribbon_Feedback_Tooltip",
                imageSource,
                new RelayCommand(_ => RibbonCommandHandler.OpenFeedback(), null, "Ribbon - Feedback", null, null, false)
             );
        }

        private static Autodesk.Windows.RibbonItem GetCreateButtonHelp(Autodesk.Windows.RibbonPanel panel)
        {
            var imageSource = IxleRexApplication.IsDarkMode ? _imageHelpDark : _imageHelpLight;

            return GetCreateButton(
                panel,
                _buttonHelpId,
                "Ribbon_Help",
                "Ribbon_Help_Tooltip",
                imageSource,
                new RelayCommand(_ => RibbonCommandHandler.OpenHelp(), null, "Ribbon - Help", null, null, false)
             );
        }

        /// <summary>
        /// An existing item with the same ID is returned unchanged, so the text, image and command
        /// passed in apply only to a newly created button.
        /// </summary>
        private static Autodesk.Windows.RibbonItem GetCreateButton(Autodesk.Windows.RibbonPanel panel, string buttonId, string textKey, string tooltipKey, string imageLarge, ICommand command)
        {
            var item = panel.FindItem(buttonId, true);

            if (item == null)
            {
                // New buttons are large and vertical, at least 85 wide, and show both text and
                // image.
                var ribbonButton = new Autodesk.Windows.RibbonButton()
                {
                    Id = buttonId,
                    MinWidth = 85,
                    Text = Resource.GetTranslatedValueByKey(textKey),
                    ToolTip = Resource.GetTranslatedValueByKey(tooltipKey),
                    ShowText = true,
                    ShowImage = true,
                    LargeImage = GetBitmap(imageLarge),
                    Orientation = Orientation.Vertical,
                    Size = Autodesk.Windows.RibbonItemSize.Large,
                    CommandHandler = command
                };
                item = ribbonButton;

                // Adding to the panel source is what makes the new button appear on the ribbon.
                panel.Source.Items.Add(item);
            }
            return item;
        }

        /// <summary>
        /// Keeps only the file name and builds a pack URI into the add-in assembly; for example
        /// "Mail_Dark.png" resolves to component/Images/Mail_Dark.png in MELDERIA.IxleRex.AddIn.
        /// </summary>
        private static BitmapImage GetBitmap(string fileName)
        {
            // Get name only
            var imageName = Path.GetFileName(fileName);
            return new BitmapImage(new Uri(string.Format(@"pack://application:,,,/MELDERIA.IxleRex.AddIn;component/Images/{0}", imageName)));
        }

        #endregion METHODS
    }
}
