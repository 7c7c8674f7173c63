/*
 * Fixed names shared by the wrappers: the standard style name, the system layers, and the tags
 * under which element metadata is stored.
 */
namespace MELDERIA.IxleRex.AutoCADWrappers.Constants
{
    public static class SystemItems
    {
        public const string StandardStyle = "Standard";

        /// <summary>
        /// Each read builds a new array, so a caller that edits it affects no other caller.
        /// </summary>
        public static string[] SystemLayers { get => new string[] { "0", "DEFPOINTS" }; }
    }

    public static class MetaDataTags
    {
        public const string MetaDataAppName = "IXLEREX Element data";
        public const string MetaDataHeaderTag = "IXLEREX-meta-header";
        public const string MetaDataValueTag = "IXLEREX-meta-data";
        public const string MetaDataSeparator = "::";
        public const string MetaDataColor = "IXLEREX-meta-data-color";
    }
}
