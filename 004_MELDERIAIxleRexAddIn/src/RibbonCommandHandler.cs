/*
 * Holds actions shared by the ribbon, the commands and the panel's info button. Settings and info
 * build their view models asynchronously before opening dialogs, while help and feedback open web
 * addresses from Links.
 */
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using MELDERIA.IxleRex.Data.Constants;
using MELDERIA.IxleRex.Data.Enumerations;
using MELDERIA.IxleRex.ViewModels;

namespace MELDERIA.IxleRex.AddIn
{
    public static class RibbonCommandHandler
    {
        public static async Task OpenSettings()
        {
            AppManager.DialogManager.OpenDialog_Settings(await AppManager.ViewModelFactory.CreateSettingsViewModel());
        }

        public static async Task OpenInfo()
        {
            var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            var version = (int)IxleRexApplication.AutoCADVersion;
            var vm = await AppManager.ViewModelFactory.CreateInfoViewModel(AppManager.UpdateSoftwareHelper, string.Format(AppManager.LanguageResourceManager.GetTranslatedTextValue("Info", "AppName"), version), versionInfo.LegalCopyright, versionInfo.CompanyName) as InfoViewModel;

            AppManager.DialogManager.OpenDialog_InfoWindow(vm);

        }

        public static void OpenHelp()
        {
            // Links may have been replaced at startup by LoadWebsiteUrls.
            Desktop.Common.Utils.ProcessHandler.StartFromUri(Links.WebsiteInstructionVideos);
        }

        public static void OpenFeedback()
        {
            Desktop.Common.Utils.ProcessHandler.StartFromUri(Links.WebsiteSendFeedback);
        }

    }
}
