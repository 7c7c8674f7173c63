/*
 * Wraps a remote API reached through INlcsClient. Each public method formats its arguments into a
 * relative path with a query string and passes it to the client's Get method. PostAsJson is used
 * instead, with a custom library object as the body, for layer creation, for one overload each of
 * the layer-settings change and the sublayer check. Replies are deserialized into concrete models
 * such as NlcsRecord, LayerProperties or SearchResult and returned through their interfaces.
 * Values are interpolated as given: strings go in unchanged, bools become "True" or "False", and
 * enums become their member names.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Data.DataModels.Nlcs;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Services
{
    /// <inheritdoc cref="INlcsService" />
    public class NlcsService : INlcsService
    {
        /// <summary>
        /// Injected client that performs every request; the strings handed to it are paths with
        /// query strings, not full URLs.
        /// </summary>
        private readonly INlcsClient _nlcsClient;
        /// <summary>
        /// Public static array with the single entry "5.0".
        /// </summary>
        public static readonly string[] SupportedVersions = { "5.0" };

        public NlcsService(INlcsClient nlcsClient)
        {
            _nlcsClient = nlcsClient;
        }

        /// <summary>
        /// The three flags are sent as query values. With searchObjects true and the others false,
        /// the query reads searchObjects=True&amp;searchSymbols=False&amp;searchHatchings=False,
        /// because interpolating a bool yields its capitalized ToString form.
        /// </summary>
        public async Task<IDictionary<string, string>> GetMainGroups(bool searchObjects, bool searchSymbols, bool searchHatchings)
        {
            return await _nlcsClient.Get<IDictionary<string, string>>($"Objects/mainGroups?searchObjects={searchObjects}&searchSymbols={searchSymbols}&searchHatchings={searchHatchings}");
        }

        public async Task<IEnumerable<INlcsRecord>> GetObjects(string mainGroup, bool searchSymbols, bool searchHatchings)
        {
            // mainGroup becomes a path segment here, not a query value; the NlcsRecord sequence is
            // returned as IEnumerable<INlcsRecord> through interface covariance.
            return await _nlcsClient.Get<IEnumerable<NlcsRecord>>($"Objects/{mainGroup}?searchSymbols={searchSymbols}&searchHatchings={searchHatchings}");
        }

        public async Task<IEnumerable<INlcsRecord>> GetChildren(string mainGroup, int parentId, bool searchSymbols, bool searchHatchings)
        {
            // Both mainGroup and parentId go into the path, so parentId 12 in group "A" requests
            // Objects/children/A/12.
            return await _nlcsClient.Get<IEnumerable<NlcsRecord>>($"Objects/children/{mainGroup}/{parentId}?searchSymbols={searchSymbols}&searchHatchings={searchHatchings}");
        }

        public async Task<IEnumerable<INlcsRecord>> GetSymbols(string symbolInfo)
        {
            // symbolInfo must be non-null because Split is called on it directly. It is expected
            // as group and term joined by a colon: "A:pipe" splits into ["A", "pipe"] and requests
            // mainGroup=A&searchTerm=pipe. Extra parts are dropped, so "A:pipe:x" searches only
            // "pipe".
            var symbolInfoSplit = symbolInfo.Split(':');
            if (symbolInfoSplit.Length >= 2)
            {
                return await _nlcsClient.Get<IEnumerable<NlcsRecord>>($"symbols/filter?mainGroup={symbolInfoSplit[0]}&searchTerm={symbolInfoSplit[1]}");
            }

            // Without a colon the split has one part, so nothing is requested; the method logs at
            // information level and returns null rather than an empty sequence, which callers have
            // to check.
            Logger.LogAction(LogLevel.LogInformation, $"Search term {symbolInfo} cannot be used to load symbols.");
            return null;
        }

        public async Task<IEnumerable<INlcsRecord>> GetHatchings(string hatchingInfo)
        {
            // Same group:term parsing and null result as GetSymbols, sent to the hatchings filter
            // route instead.
            var hatchingInfoSplit = hatchingInfo.Split(':');
            if (hatchingInfoSplit.Length >= 2)
            {
                return await _nlcsClient.Get<IEnumerable<NlcsRecord>>($"hatchings/filter?mainGroup={hatchingInfoSplit[0]}&searchTerm={hatchingInfoSplit[1]}");
            }

            Logger.LogAction(LogLevel.LogInformation, $"Search term {hatchingInfo} cannot be used to load hatchings.");
            return null;
        }

        public async Task<bool> HasChildren(string mainGroup, int parentId, bool includeSymbols, bool includeHatchings)
        {
            // The server's boolean is returned directly; this route names its flags includeSymbols
            // and includeHatchings, unlike the search flags of the listing calls.
            return await _nlcsClient.Get<bool>($"Objects/haschildren/{mainGroup}/{parentId}?includeSymbols={includeSymbols}&includeHatchings={includeHatchings}");
        }

        public async Task<INlcsObject> GetObjectById(string mainGroup, int id)
        {
            // Unlike the listing calls, mainGroup and id travel as query values here, and a single
            // NlcsObject is read back.
            return await _nlcsClient.Get<NlcsObject>($"Objects?mainGroup={mainGroup}&id={id}");
        }

        public async Task<ILayerProperties> CreateCustomLayer(ICustomLibraryObject customLibraryObject, string mainGroup, string status, string discipline, string element)
        {
            // Ensure that the settings passed on as parameters are overriden because the custom object may have several layers, we need to process the mainGroup, status, discipline and element for the request sent to the TheLibrary
            customLibraryObject.MainGroup = mainGroup;
            customLibraryObject.Status = status;
            customLibraryObject.Discipline = discipline;
            customLibraryObject.Element = element;
            // The caller's object is changed in place before posting, so after this call it
            // carries these four values; the same values also appear in the query string. The body
            // is serialized as INlcsObject and the reply read as LayerProperties.
            return await _nlcsClient.PostAsJson<INlcsObject, LayerProperties>(
                $"layer/create?mainGroup={mainGroup}&status={status}&discipline={discipline}&element={element}",
                customLibraryObject);
        }

        public async Task<ILayerProperties> GetLayer(string mainGroup, int id, string status, string discipline, string element)
        {
            return await _nlcsClient.Get<LayerProperties>($"layer?mainGroup={mainGroup}&id={id}&status={status}&discipline={discipline}&element={element}");
        }

        public async Task<ISearchResult> FindLayerByName(string name)
        {
            // The name forms the last path segment rather than a query value; the symbol and
            // hatching lookups by name follow the same form.
            return await _nlcsClient.Get<SearchResult>($"layer/find/{name}");
        }

        public async Task<ISearchResult> FindLayer(string mainGroup, string status, string discipline, string element)
        {
            return await _nlcsClient.Get<SearchResult>($"layer/find?mainGroup={mainGroup}&status={status}&discipline={discipline}&element={element}");
        }

        public async Task<ISearchResult> FindTextLayer(string mainGroup, string status, string discipline, string element)
        {
            return await _nlcsClient.Get<SearchResult>($"layer/find-text-layer?mainGroup={mainGroup}&status={status}&discipline={discipline}&element={element}");
        }

        /// <summary>
        /// The find-layer lookups differ only in route; this dimension variant takes no element and
        /// sends only group, status and discipline.
        /// </summary>
        public async Task<ISearchResult> FindDimensionLayer(string mainGroup, string status, string discipline)
        {
            return await _nlcsClient.Get<SearchResult>($"layer/find-dimension-layer?mainGroup={mainGroup}&status={status}&discipline={discipline}");
        }

        public async Task<ISearchResult> FindMultileaderLayer(string mainGroup, string status, string discipline, string element)
        {
            return await _nlcsClient.Get<SearchResult>($"layer/find-multileader-layer?mainGroup={mainGroup}&status={status}&discipline={discipline}&element={element}");
        }

        public async Task<IEnumerable<INlcsRecord>> SearchLayers(string mainGroup, string searchTerm)
        {
            // Free-text search within one main group; SearchSymbols and SearchHatchings below use
            // the same two query values on their own routes.
            return await _nlcsClient.Get<IEnumerable<NlcsRecord>>($"layer/search?mainGroup={mainGroup}&searchTerm={searchTerm}");
        }

        public async Task<IEnumerable<INlcsRecord>> SearchSymbols(string mainGroup, string searchTerm)
        {
            return await _nlcsClient.Get<IEnumerable<NlcsRecord>>($"symbols/search?mainGroup={mainGroup}&searchTerm={searchTerm}");
        }

        public async Task<IEnumerable<INlcsRecord>> SearchHatchings(string mainGroup, string searchTerm)
        {
            return await _nlcsClient.Get<IEnumerable<NlcsRecord>>($"hatchings/search?mainGroup={mainGroup}&searchTerm={searchTerm}");
        }

        public async Task<INlcsInsert> GetSymbol(string mainGroup, int id)
        {
            return await _nlcsClient.Get<NlcsInsert>($"symbols?mainGroup={mainGroup}&id={id}");
        }

        public async Task<ISearchResult> FindSymbolByName(string name)
        {
            return await _nlcsClient.Get<SearchResult>($"symbols/find/{name}");
        }

        public async Task<INlcsInsert> GetHatching(string mainGroup, int id)
        {
            // Symbols and hatchings are both read as NlcsInsert, fetched by group and id.
            return await _nlcsClient.Get<NlcsInsert>($"hatchings?mainGroup={mainGroup}&id={id}");
        }

        public async Task<ISearchResult> FindHatchByName(string name)
        {
            return await _nlcsClient.Get<SearchResult>($"hatchings/find/{name}");
        }

        public async Task<ITextStyle> GetTextStyle(Units units, int scale, string textHeightString, bool italic, string fontName, bool annotative)
        {
            // Units is sent as its enum member name, scale as an integer, and textHeightString
            // exactly as the caller formatted it.
            return await _nlcsClient.Get<TextStyle>($"style/text?units={units}&scale={scale}&textHeight={textHeightString}&italic={italic}&fontName={fontName}&annotative={annotative}");
        }

        public async Task<IDimensionStyle> GetDimensionStyle(Units units, int scale, string textHeightString, bool italic, string arrowName, bool useLeaderLines, int decimalsLinear, int decimalsAngle, bool annotative, string fontName)
        {
            // Same pattern as GetTextStyle, with ten query values in a fixed order and fontName
            // last.
            return await _nlcsClient.Get<DimensionStyle>($"style/dimension?units={units}&scale={scale}&textHeight={textHeightString}&italic={italic}&arrowName={arrowName}&useLeaderLines={useLeaderLines}&decimalsLinear={decimalsLinear}&decimalsAngle={decimalsAngle}&annotative={annotative}&fontName={fontName}");
        }

        public async Task<IMultileaderStyle> GetMultileaderStyle(Units units, int scale, string textHeightString, bool italic, string arrowName, bool annotative, string fontName)
        {
            return await _nlcsClient.Get<MultileaderStyle>($"style/multileader?units={units}&scale={scale}&textHeight={textHeightString}&italic={italic}&arrowName={arrowName}&annotative={annotative}&fontName={fontName}");
        }

        public async Task<ITextStyle> FindTextStyleByName(string name)
        {
            // Looks up an existing style through the styleName query value; the dimension and
            // multileader lookups below use the same form.
            return await _nlcsClient.Get<TextStyle>($"style/find/text?styleName={name}");
        }

        public async Task<IDimensionStyle> FindDimensionStyleByName(string name)
        {
            return await _nlcsClient.Get<DimensionStyle>($"style/find/dimension?styleName={name}");
        }

        public async Task<IMultileaderStyle> FindMultileaderStyleByName(string name)
        {
            return await _nlcsClient.Get<MultileaderStyle>($"style/find/multileader?styleName={name}");
        }

        public async Task<string> GetCustomLayerName(string mainGroup, string nameRoot, string customName, string edit, string element)
        {
            // The server composes the layer name from these parts; its string reply is returned
            // unchanged.
            return await _nlcsClient.Get<string>($"Layer/customlayername?mainGroup={mainGroup}&nameRoot={nameRoot}&customName={customName}&edit={edit}&element={element}");
        }

        public async Task<string> GetCustomSymbolName(string status, string mainGroup, string name, string subObject01, string subObject02, string subObject03, string subObject04, string subObject05, string subObject06, bool isScalable, bool isIntersection, bool isMillimeterTemplate)
        {
            // Shares GetCustomInsertName with GetCustomHatchingName; only the route differs, so
            // both send identical query values.
            return await GetCustomInsertName(
                "Symbols/customsymbolname",
                status,
                mainGroup,
                name,
                subObject01,
                subObject02,
                subObject03,
                subObject04,
                subObject05,
                subObject06,
                isScalable,
                isIntersection,
                isMillimeterTemplate);
        }

        public async Task<bool> CanAddSublayer(string mainGroup, int id)
        {
            // This overload asks by group and id in the query; the overload below asks the same
            // route by posting a whole custom object as the body.
            return await _nlcsClient.Get<bool>($"Objects/canaddlayer?mainGroup={mainGroup}&id={id}");
        }

        public async Task<bool> CanAddSublayer(ICustomLibraryObject customObject)
        {
            return await _nlcsClient.PostAsJson<INlcsObject, bool>("Objects/canaddlayer", customObject);
        }

        public async Task<bool> CanAddSymbol(string mainGroup, int id)
        {
            return await _nlcsClient.Get<bool>($"Objects/canaddsymbol?mainGroup={mainGroup}&id={id}");
        }

        public async Task<bool> CanAddHatching(string mainGroup, int id)
        {
            return await _nlcsClient.Get<bool>($"Objects/canaddhatching?mainGroup={mainGroup}&id={id}");
        }

        public async Task<string> GetCustomHatchingName(string status, string mainGroup, string name, string subObject01, string subObject02, string subObject03, string subObject04, string subObject05, string subObject06, bool isScalable, bool isIntersection, bool isMillimeterTemplate)
        {
            return await GetCustomInsertName(
                "Hatchings/customhatchingname",
                status,
                mainGroup,
                name,
                subObject01,
                subObject02,
                subObject03,
                subObject04,
                subObject05,
                subObject06,
                isScalable,
                isIntersection,
                isMillimeterTemplate);
        }

        public async Task<ILayerProperties> ChangeLayerSettings(string layerName, string status, string discipline, string element)
        {
            // The overload below sends the same query values but also posts a custom library
            // object; unlike CreateCustomLayer, it does not copy the settings into that object.
            return await _nlcsClient.Get<LayerProperties>($"Layer/change-settings?layerName={layerName}&status={status}&discipline={discipline}&element={element}");
        }

        public async Task<ILayerProperties> ChangeLayerSettings(ICustomLibraryObject customLibraryObject, string layerName, string status, string discipline, string element)
        {
            return await _nlcsClient.PostAsJson<INlcsObject, LayerProperties>(
                $"Layer/change-settings?layerName={layerName}&status={status}&discipline={discipline}&element={element}",
                customLibraryObject);
        }

        public async Task<ITextStyle> ChangeTextStyleSettings(string styleName, string textHeight, int? scale)
        {
            // scale is nullable: when it is null, interpolation yields an empty string, so the
            // query ends in scale= with no value. The same holds for the dimension and multileader
            // updates below.
            return await _nlcsClient.Get<TextStyle>($"Style/text/update?styleName={styleName}&textHeight={textHeight}&scale={scale}");
        }

        public async Task<IDimensionStyle> ChangeDimensionStyleSettings(string styleName, string textHeight, int? scale)
        {
            return await _nlcsClient.Get<DimensionStyle>($"Style/dimension/update?styleName={styleName}&textHeight={textHeight}&scale={scale}");
        }

        public async Task<IMultileaderStyle> ChangeMultileaderStyleSettings(string styleName, string textHeight, int? scale)
        {
            return await _nlcsClient.Get<MultileaderStyle>($"Style/multileader/update?styleName={styleName}&textHeight={textHeight}&scale={scale}");
        }

        private async Task<string> GetCustomInsertName(
            string endpoint,
            string status,
            string mainGroup,
            string name,
            string subObject01,
            string subObject02,
            string subObject03,
            string subObject04,
            string subObject05,
            string subObject06,
            bool isScalable,
            bool isIntersection,
            bool isMillimeterTemplate)
        {
            // Joins the route, a question mark and twelve query values in a fixed order. Null
            // strings interpolate as empty, so an unused sub-object slot is sent as, for example,
            // subObject04= with nothing after it.
            return await _nlcsClient.Get<string>(endpoint + "?" +
                $"status={status}&mainGroup={mainGroup}&name={name}&subObject01={subObject01}&subObject02={subObject02}" +
                $"&subObject03={subObject03}&subObject04={subObject04}&subObject05={subObject05}&subObject06={subObject06}" +
                $"&isScalable={isScalable}&isIntersection={isIntersection}&isMillimeterTemplate={isMillimeterTemplate}");
        }
    }
}
