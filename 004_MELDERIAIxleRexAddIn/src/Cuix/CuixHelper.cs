using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Core.Models;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace MELDERIA.IxleRex.AddIn.Cuix
{
    /// <summary>
    /// Loads the IXLEREX partial menu (cuix) from the add-in folder when it is not already present.
    /// </summary>
    public static class CuixHelper
    {
        static string _menuGroupName = "IXLEREX";
        static readonly EventHandler _loadCuiHandler = new EventHandler((s, e) => LoadCuiFile());

        public static void AddCuixFile()
        {
            if (!HasMenuGroup(_menuGroupName))
            {
                // Menus cannot be loaded from a command context, so loading is deferred to the
                // Idle event, which fires until it succeeds.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += _loadCuiHandler;
            }
            Refresh();
        }

        static void LoadCuiFile()
        {
            // Waits until startup finished and AutoCAD is in application context; otherwise the
            // handler stays attached and retries on the next idle.
            if (IxleRexApplication.IsInitialized && Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.IsApplicationContext)
            {
                string cuixFile = System.IO.Path.Combine(ApplicationFolders.AssemblyFolder, "IxleRex.cuix");

                if (!HasMenuGroup(_menuGroupName) && System.IO.File.Exists(cuixFile))
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(cuixFile);
                    Refresh();
                }
                // Detached after one attempt in application context even when the cuix file is
                // missing, so a missing file is not retried.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= _loadCuiHandler;
            }
        }

        private static void Refresh()
        {
            IDocument doc = AppManager.DocumentManager.ActiveDocument;
            if (doc != null)
            {
                // Avoids the "Command <UNKNOWN> unknown not found" error when loaded from (command prompt) directly.
                string msRefreshCommand = "(command \"_WSCURRENT\" \"\")";
                // Refresh the ribbon when switching the current workspace.
                // This is basically what the AutoCAD app does when you change the workspace.
                doc.SendCommand(msRefreshCommand, false);

                // Close the Activity Insights when running the load ixlerex cui, otherwise it will be stuck on.
                string closeAI = "(command \"_ACTIVITYINSIGHTSCLOSE\")";
                doc.SendCommand(closeAI, false);
            }
        }

        static bool HasMenuGroup(string groupName)
        {
            if (GetCustomizationGroupByName(Application.AcadApplication as AcadApplication, groupName) != null)
                return true;
            return false;
        }

        static AcadMenuGroup GetCustomizationGroupByName(AcadApplication app, string groupName)
        {
            if (IsMenuAvailable(app))
            {
                foreach (AcadMenuGroup c in app.MenuGroups)
                {
                    if (c.Name.Equals(groupName, StringComparison.OrdinalIgnoreCase))
                        return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Reading MenuGroups can throw through COM when menus are not accessible; that case is
        /// treated as no group present.
        /// </summary>
        static bool IsMenuAvailable(AcadApplication app)
        {
            try
            {
                var availableMenus = app.MenuGroups;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
