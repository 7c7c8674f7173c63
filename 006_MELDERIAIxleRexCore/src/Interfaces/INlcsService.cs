/*
 * Declares asynchronous NLCS library queries. These cover browsing main groups, objects and
 * children, and finding or searching layers, symbols and hatchings by name, term or id. They also
 * build text, dimension and multileader styles from units, scale and text height. Custom entries
 * enter through ICustomLibraryObject overloads that create layers, check whether a sublayer may be
 * added and change layer settings. Every member returns a Task, and many are scoped by a main
 * group string with int record ids.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface INlcsService
    {
        Task<IEnumerable<INlcsRecord>> GetChildren(string mainGroup, int parentId, bool searchSymbols, bool searchHatchings);

        /// <summary>
        /// Text height arrives as a string, here and in the other style builders, and the italic
        /// and annotative flags are passed per call.
        /// </summary>
        Task<ITextStyle> GetTextStyle(Units units, int scale, string textHeightString, bool italic, string fontName, bool annotative);

        /// <summary>
        /// Adds an arrow name, a leader-line flag and separate linear and angular decimal counts to
        /// the text-style inputs.
        /// </summary>
        Task<IDimensionStyle> GetDimensionStyle(Units units, int scale, string textHeightString, bool italic, string arrowName, bool useLeaderLines, int decimalsLinear, int decimalsAngle, bool annotative, string fontName);

        Task<IMultileaderStyle> GetMultileaderStyle(Units units, int scale, string textHeightString, bool italic, string arrowName, bool annotative, string fontName);

        Task<INlcsInsert> GetHatching(string mainGroup, int id);

        Task<IEnumerable<INlcsRecord>> GetHatchings(string hatchingInfo);

        /// <summary>
        /// A layer lookup needs the id plus status, discipline and element strings.
        /// </summary>
        Task<ILayerProperties> GetLayer(string mainGroup, int id, string status, string discipline, string element);

        /// <summary>
        /// Takes three search flags and returns a string-to-string dictionary.
        /// </summary>
        Task<IDictionary<string, string>> GetMainGroups(bool searchObjects, bool searchSymbols, bool searchHatchings);

        Task<IEnumerable<INlcsRecord>> GetObjects(string mainGroup, bool searchSymbols, bool searchHatchings);

        Task<INlcsInsert> GetSymbol(string mainGroup, int id);

        Task<IEnumerable<INlcsRecord>> GetSymbols(string symbolInfo);

        Task<bool> HasChildren(string mainGroup, int parentId, bool includeSymbols, bool includeHatchings);

        Task<ISearchResult> FindHatchByName(string name);

        Task<ISearchResult> FindLayer(string mainGroup, string status, string discipline, string element);

        Task<ISearchResult> FindLayerByName(string name);

        Task<ISearchResult> FindSymbolByName(string name);

        Task<IEnumerable<INlcsRecord>> SearchLayers(string mainGroup, string searchTerm);

        Task<IEnumerable<INlcsRecord>> SearchSymbols(string mainGroup, string searchTerm);

        Task<IEnumerable<INlcsRecord>> SearchHatchings(string mainGroup, string searchTerm);

        Task<ITextStyle> FindTextStyleByName(string name);

        Task<IDimensionStyle> FindDimensionStyleByName(string name);

        Task<IMultileaderStyle> FindMultileaderStyleByName(string name);

        Task<INlcsObject> GetObjectById(string mainGroup, int id);

        Task<ILayerProperties> CreateCustomLayer(ICustomLibraryObject customLibraryObject, string mainGroup, string status, string discipline, string element);

        Task<string> GetCustomLayerName(string mainGroup, string nameRoot, string customName, string edit, string element);

        /// <summary>
        /// Custom symbol and hatching names take the same inputs: status, main group, name, six
        /// sub-object strings and three flags.
        /// </summary>
        Task<string> GetCustomSymbolName(string status, string mainGroup, string name, string subObject01, string subObject02, string subObject03, string subObject04, string subObject05, string subObject06, bool isScalable, bool isIntersection, bool isMillimeterTemplate);

        Task<string> GetCustomHatchingName(string status, string mainGroup, string name, string subObject01, string subObject02, string subObject03, string subObject04, string subObject05, string subObject06, bool isScalable, bool isIntersection, bool isMillimeterTemplate);

        Task<bool> CanAddSublayer(string mainGroup, int id);

        /// <summary>
        /// This overload takes a custom object instead of a main group and id.
        /// </summary>
        Task<bool> CanAddSublayer(ICustomLibraryObject customObject);

        Task<bool> CanAddSymbol(string mainGroup, int id);

        Task<bool> CanAddHatching(string mainGroup, int id);

        Task<ILayerProperties> ChangeLayerSettings(string layerName, string status, string discipline, string element);

        /// <summary>
        /// This overload differs from the one above only by a leading ICustomLibraryObject.
        /// </summary>
        Task<ILayerProperties> ChangeLayerSettings(ICustomLibraryObject customLibraryObject, string layerName, string status, string discipline, string element);

        /// <summary>
        /// Scale is nullable here, unlike the int scale the Get style builders require.
        /// </summary>
        Task<IDimensionStyle> ChangeDimensionStyleSettings(string styleName, string textHeight, int? scale);

        Task<IMultileaderStyle> ChangeMultileaderStyleSettings(string styleName, string textHeight, int? scale);

        Task<ITextStyle> ChangeTextStyleSettings(string styleName, string textHeight, int? scale);

        /// <summary>
        /// The dimension layer lookup takes no element, unlike the multileader and text layer
        /// lookups.
        /// </summary>
        Task<ISearchResult> FindDimensionLayer(string mainGroup, string status, string discipline);

        Task<ISearchResult> FindMultileaderLayer(string mainGroup, string status, string discipline, string element);

        Task<ISearchResult> FindTextLayer(string mainGroup, string status, string discipline, string element);
    }
}
