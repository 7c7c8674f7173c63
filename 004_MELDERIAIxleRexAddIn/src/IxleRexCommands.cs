/*
 * Defines the add-in's command-line commands, each forwarding to the palette, RibbonCommandHandler
 * or CuixHelper.
 */
using Autodesk.AutoCAD.Runtime;
using MELDERIA.IxleRex.AddIn.Cuix;

namespace MELDERIA.IxleRex.AddIn
{
    public class IxleRexCommands
    {
        [CommandMethod("GWWCADPANEL")]
        public static void IxleRexPanel()
        {
            // Panel stays null until startup has fully completed, so the command does nothing
            // before then or after a failed start.
            if (IxleRexApplication.Panel != null)
            {
                IxleRexApplication.Panel.Toggle();
            }
        }

        [CommandMethod("GWWCADSETTINGS")]
        public static void IxleRexSettings()
        {
            // DialogManager stays null until AppManager.Initialize runs; the Task that
            // OpenSettings returns is not awaited.
            if (AppManager.DialogManager != null)
            {
                RibbonCommandHandler.OpenSettings();
            }
        }

        [CommandMethod("GWWCADINFO")]
        public static void IxleRexInfo()
        {
            if (AppManager.DialogManager != null)
            {
                RibbonCommandHandler.OpenInfo();
            }
        }

        [CommandMethod("GWWCADFEEDBACK")]
        public static void IxleRexFeedback()
        {
            if (AppManager.DialogManager != null)
            {
                RibbonCommandHandler.OpenFeedback();
            }
        }

        [CommandMethod("GWWCADHELP")]
        public static void IxleRexHelp()
        {
            if (AppManager.DialogManager != null)
            {
                RibbonCommandHandler.OpenHelp();
            }
        }

        [CommandMethod("GWWCADCUI")]
        public static void IxleRexCui()
        {
            // No guard here, because CuixHelper defers the actual load to AutoCAD's Idle event
            // until IxleRexApplication.IsInitialized is true.
            CuixHelper.AddCuixFile();
        }
    }
}
