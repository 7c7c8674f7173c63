/*
 * Works out folder paths at run time from the location of the executing assembly. AssemblyFolder
 * is the base. LicenseFolder and SupportFolder_Legacy are relative to it. NlcsSymbolsFolder and
 * SupportFolder are subfolders of ResourceFolder, which chooses between a fixed machine-wide data
 * folder and a folder beside the build output.
 */
using System.IO;
using System.Reflection;

namespace MELDERIA.IxleRex.Core.Constants
{
    public static class ApplicationFolders
    {
        public static string AssemblyFolder
        {
            get
            {
                // CodeBase is a file URI, so its path is unescaped before the directory is taken;
                // encoded characters such as %20 become real spaces.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        public static string LicenseFolder
        {
            get
            {
                // Returns the unnormalized "AssemblyFolder\.." form rather than a resolved parent
                // path.
                return Path.Combine(AssemblyFolder, "..");
            }
        }

        public static string ResourceFolder
        {
            get
            {
                var appDataResourceFolder = @"C:\ProgramData\Autodesk\ApplicationPlugins\Resources for IXLEREX\NLCS 5.0";
                var debugResourceFolder = Path.GetFullPath(Path.Combine(AssemblyFolder, @"..\..\Ampersand.IxleRex.Resources\NLCS 5.0"));

                if (Directory.Exists(debugResourceFolder) && !Directory.Exists(appDataResourceFolder)) // If debug and data not exists, return debugFolder
                    return debugResourceFolder;
                else
                    return appDataResourceFolder;
            }
        }

        public static string NlcsSymbolsFolder
        {
            get
            {
                return Path.Combine(ResourceFolder, "Symbols");
            }
        }

        public static string SupportFolder
        {
            get
            {
                return Path.Combine(ResourceFolder, "Support files");
            }
        }

        public static string SupportFolder_Legacy
        {
            get
            {
                return Path.GetFullPath(Path.Combine(AssemblyFolder, @"..\Resources\NLCS_50\AutoCAD"));
            }
        }
    }
}
