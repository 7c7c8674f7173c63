namespace MELDERIA.IxleRex.Core.Constants
{
    public static class AutoCADInfo
    {
        // Version of the Application
        public static string Version { get; set; }
    }
}
