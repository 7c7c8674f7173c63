// Stand-in for the maker's back end: the JSON shapes that the add-in's clients send and read.
using System.Globalization;
using System.Text.Json;

namespace GeoDataServer;

public record C(double X, double Y, double Z = 0);

public record EC(short IndexAci, int R = 0, int G = 0, int B = 0, bool IsRGB = false)
{
    public static EC Aci(int index) => new((short)index);
    public static readonly EC ByLayer = new(256);
    public bool Same(EC o) => IsRGB || o.IsRGB ? IsRGB == o.IsRGB && R == o.R && G == o.G && B == o.B : IndexAci == o.IndexAci;
    public override string ToString() => IsRGB ? $"{R},{G},{B}" : IndexAci.ToString(CultureInfo.InvariantCulture);
}

public record LP(int NlcsId, string MainGroup, string LayerName, EC Color, string LineType, double LineWeight);

public record MetaEntry(string Name, string Value, bool UseAsHeader);

public record Meta(List<MetaEntry> Data);

// DrawableEntityTypes on the wire: Polyline 0, Arc 1, Hatch 2, Label 3, Symbol 4, Aggregate 5, LineString 7, Point 8.
public class DE
{
    public List<C> Coordinates { get; set; } = new();
    public int EntityType { get; set; }
    public LP? LayerProperties { get; set; }
    public EC? OverrideColor { get; set; }
    public double? OverrideLineWeight { get; set; }
    public string? OverrideLineType { get; set; }
    public Meta? MetaData { get; set; }
    public string? SymbolName { get; set; }
    public string? TextCode { get; set; }
    public EC? FillColor { get; set; }
    public bool FillPattern { get; set; }
    public string? LabelText { get; set; }
    public string? AggregateName { get; set; }
    public List<DE> Elements { get; set; } = new();
    public List<DE>? OuterProfile { get; set; }
    public List<DE>? InnerProfile { get; set; }
}

public record DrawingModel(Dictionary<string, List<DE>> DrawingItemsPerGroup, Dictionary<string, int> NumberOfDrawingItemsPerGroup);

public record Ovr(int Id, EC? FillColor, EC? LineColor, string? LineType, double LineWeight, string? Theme);

public record Tile(int Column, int Row, double BottomLeftX, double BottomLeftY, double TopRightX, double TopRightY, string? FilePath = null);

// One body type for every PDOK job and the tile request; each job reads the members its request has.
public record PdokReq(List<C>? BoundaryPoints, List<C>? BoundaryCoordinates, List<string>? BgtThemes, List<string>? BrkThemes, List<string>? GwswThemes,
    bool FillPattern, List<Ovr>? Overrides, string? TextHeightBuildingNumber, string? TextHeightStreetnames, string? TextHeightAnnotations,
    bool AddNumbersToParcels, bool AddTownshipToParcels, bool AddAreaToParcels, uint DeltaX, uint DeltaY, string? TextCode, bool UseGroundLevel,
    List<Tile>? Tiles, int TileMatrixValue, int Year);

public record KlicMap(string? Code, EC? Color, string? Key, string? LineType, double LineWeight, string? AdministratorName);

public record KlicReq(List<KlicMap>? Mappings, bool IncludeGeometry, bool IncludeDimensions, bool IncludeAnnotations, bool IncludeAdministratorInLayerName,
    bool IncludeNumberInLayerName, EC? AnnotationColor, double? AnnotationLineWeight, EC? DimensionColor, double? DimensionLineWeight,
    EC? EVZoneColor, double? EVZoneLineWeight, string? FilePath);

// The custom-library object the NLCS calls post (only the members the answers use).
public record CustomObj(string? MainGroup, string? ObjectName, string? SubObject01, string? SubObject02, string? SubObject03, Attr? Attributes_New, int Id = 0);

public record Attr(EC? Color, string? LineType, double LineWeight);

public record LayerIn(string? Name, EC? Color, string? LineType, double LineWeight, string? Source);

public record ObjectIn(EC? Color, string? DisplayName, long EntityHandle, int EntityType, string? HatchPattern,
    string? Layer, string? LineType, double LineWeight, string? Source, double TextHeight, string? TextStyleName, bool IsExternalObject);

public record StyleIn(string? FontName, string? Name, int Type);

public record CheckerReq(List<LayerIn>? LayerItems, List<ObjectIn>? ObjectItems, List<StyleIn>? StyleItems);

public class JobRejected(string message) : Exception(message);

public static class Json
{
    public static void Configure(JsonSerializerOptions o)
    {
        o.PropertyNamingPolicy = null;
        o.DictionaryKeyPolicy = null;
        o.PropertyNameCaseInsensitive = true;
        o.ReadCommentHandling = JsonCommentHandling.Skip;
        o.NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString;
    }

    public static readonly JsonSerializerOptions Options = new();

    static Json() => Configure(Options);
}
