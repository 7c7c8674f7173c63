// Stand-in for the maker's back end: the NLCS library (layers, symbols, hatchings, styles, checker) read from nlcs-data.json.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GeoDataServer;

public record NObj(int Id, string MainGroup, int ParentId, string Name, string Description, int Aci, string LineType, double LineWeight, string? Symbol, string? Hatching);
public record NInsert(int Id, string MainGroup, string Name, string Description, int ObjectId);
public record Theme(string Key, string DisplayName, int ObjectId, string Shape, string? Label, List<string> Classes);
public record KlicDef(string Key, string Code, int Aci, string LineType, double LineWeight);

public class NlcsData
{
    public string NlcsVersion { get; set; } = "";
    public Dictionary<string, string> Statuses { get; set; } = new();
    public Dictionary<string, string> Disciplines { get; set; } = new();
    public Dictionary<string, string> MainGroups { get; set; } = new();
    public List<NObj> Objects { get; set; } = new();
    public List<NInsert> Symbols { get; set; } = new();
    public List<NInsert> Hatchings { get; set; } = new();
    public Dictionary<string, List<Theme>> Themes { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    public List<KlicDef> Klic { get; set; } = new();
    public Dictionary<string, string> Links { get; set; } = new();
    public Dictionary<string, string> Releases { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, string> Datasets { get; set; } = new();
}

public record LayerName(string Status, string Discipline, string MainGroup, string Object, string Element)
{
    public override string ToString() => $"{Status}-{Discipline}-{MainGroup}-{Object}-{Element}";
}

public record StyleKey(int Type, string Font, string TextHeight, int Scale, bool Italic, bool Annotative, string Arrow = "PIJL", int DecLin = 2, int DecAng = 0, bool Leader = false);

public class Nlcs(NlcsData d)
{
    public NlcsData D { get; } = d;
    static readonly StringComparison IC = StringComparison.OrdinalIgnoreCase;
    static readonly Regex ElementRx = new("^(?:[GAS][DN]?|M|T(?:18|25|30|35|50|70))$", RegexOptions.IgnoreCase);
    public static readonly string[] Arrows = ["PIJL", "SCHRAP", "BOL", "OPENBOL"];

    public static Nlcs Load(string path)
    {
        var data = JsonSerializer.Deserialize<NlcsData>(File.ReadAllText(path), Json.Options)!;
        data.Themes = new(data.Themes, StringComparer.OrdinalIgnoreCase);
        data.Releases = new(data.Releases, StringComparer.OrdinalIgnoreCase);
        return new Nlcs(data);
    }

    public NObj? Obj(int id) => D.Objects.FirstOrDefault(o => o.Id == id);
    public NObj? Obj(string mainGroup, string name) =>
        D.Objects.FirstOrDefault(o => o.Name.Equals(name, IC) && (o.MainGroup.Equals(mainGroup, IC) || (o.MainGroup == "*" && D.MainGroups.ContainsKey(mainGroup.ToUpperInvariant()))));
    public IEnumerable<NObj> Library => D.Objects.Where(o => o.MainGroup != "*");
    public bool ValidElement(string e) => ElementRx.IsMatch(e);

    // Colour and line type follow the status: existing grey, removed red and dashed, the rest the object's own.
    public static EC ColorFor(NObj o, string status) => status.ToUpperInvariant() switch { "B" => EC.Aci(8), "V" => EC.Aci(1), _ => EC.Aci(o.Aci) };
    public static string LineTypeFor(NObj o, string status) => status.Equals("V", IC) ? "DASHED" : o.LineType;

    public LP Layer(NObj o, string status, string discipline, string element, string? mainGroup = null)
    {
        var mg = (o.MainGroup == "*" ? mainGroup ?? "AL" : o.MainGroup).ToUpperInvariant();
        var name = new LayerName(status.ToUpperInvariant(), discipline.ToUpperInvariant(), mg, o.Name, element.ToUpperInvariant());
        return new LP(o.Id, mg, name.ToString(), ColorFor(o, status), LineTypeFor(o, status), o.LineWeight);
    }

    public static LayerName? Parse(string? name)
    {
        var parts = (name ?? "").Split('-');
        return parts.Length == 5 && parts.All(p => p.Length > 0) ? new LayerName(parts[0], parts[1], parts[2], parts[3], parts[4]) : null;
    }

    // The naming faults of a layer name, as CheckerFeedback entries; none means the name follows NLCS.
    public List<string> NameFaults(LayerName? n)
    {
        if (n == null) return ["LayerName_InvalidStructure"];
        var faults = new List<string>();
        if (!D.Statuses.ContainsKey(n.Status.ToUpperInvariant())) faults.Add($"LayerName_UnknownStatus:{n.Status}");
        if (!D.Disciplines.ContainsKey(n.Discipline.ToUpperInvariant())) faults.Add($"LayerName_UnknownDiscipline:{n.Discipline}");
        if (!D.MainGroups.ContainsKey(n.MainGroup.ToUpperInvariant())) faults.Add($"LayerName_UnknownMainGroup:{n.MainGroup}");
        if (!ValidElement(n.Element)) faults.Add($"LayerName_UnknownElement:{n.Element}");
        if (n.MainGroup.Equals("AL", IC) && !(n.Status.Equals("X", IC) && n.Discipline.Equals("XX", IC)))
            faults.Add("LayerName_MainGroupALOnlyWithStatusXDisciplineXX");
        return faults;
    }

    public object Find(string? name)
    {
        var n = Parse(name);
        var o = n == null || NameFaults(n).Count > 0 ? null : Obj(n.MainGroup, n.Object);
        return o == null ? NotFound() : Found(o.Id, n!.MainGroup.ToUpperInvariant(), Layer(o, n.Status, n.Discipline, n.Element, n.MainGroup), null);
    }

    public static object NotFound() => Found(0, null, null, null, false);
    public static object Found(int id, string? mainGroup, LP? layer, object? insert, bool found = true) =>
        new { Id = id, MainGroup = mainGroup, Layer = layer, Insert = insert, HasBeenFound = found };

    // An object's inserts are those that name it and the one that it names. Its info is "mainGroup:start", the start that
    // their names share, so that symbols/filter and hatchings/filter give all of them.
    public string? SymbolInfo(NObj o) => Info(o, o.Symbol, D.Symbols);
    public string? HatchingInfo(NObj o) => Info(o, o.Hatching, D.Hatchings);
    static string? Info(NObj o, string? named, List<NInsert> inserts)
    {
        var names = inserts.Where(i => i.ObjectId == o.Id).Select(i => i.Name).Append(named).OfType<string>().ToList();
        if (names.Count == 0) return null;
        var start = names.Aggregate((a, b) => a[..Enumerable.Range(0, Math.Min(a.Length, b.Length)).TakeWhile(k => char.ToUpperInvariant(a[k]) == char.ToUpperInvariant(b[k])).Count()]);
        return $"{o.MainGroup}:{start}";
    }

    public object? Record(NObj o) => new
    {
        o.Id, o.Name, o.MainGroup, Type = 0, HasChildren = D.Objects.Any(c => c.ParentId == o.Id),
        SymbolInfo = SymbolInfo(o), HatchingInfo = HatchingInfo(o),
        ParentId = o.ParentId == 0 ? (int?)null : o.ParentId, ParentMainGroup = o.ParentId == 0 ? null : o.MainGroup
    };

    public static object InsertRecord(NInsert i, int type) => new
    {
        i.Id, i.Name, i.MainGroup, Type = type, HasChildren = false, SymbolInfo = type == 1 ? $"{i.MainGroup}:{i.Name}" : null,
        HatchingInfo = type == 2 ? $"{i.MainGroup}:{i.Name}" : null, ParentId = (int?)i.ObjectId, ParentMainGroup = i.MainGroup
    };

    public static object Insert(NInsert i) => new
    {
        Bib = i.MainGroup, i.Id, i.Name, Option = "", Phase = "", Scale = 1.0, SubObject01 = i.Name.Split('-').Last(), DisplayName = i.Description, FullName = i.Name
    };

    public object FullObject(NObj o)
    {
        object Attr(string status) => new
        {
            Color = ColorFor(o, status), Color_Hatch = ColorFor(o, status), Color_Intersection = ColorFor(o, status), Color_Hidden = EC.Aci(8),
            Color_Tesselation = ColorFor(o, status), LineType = LineTypeFor(o, status), LineWeight = o.LineWeight
        };
        return new
        {
            Attributes_Existing = Attr("B"), Attributes_New = Attr("N"), Attributes_Temporary = Attr("T"), Attributes_Removed = Attr("V"),
            o.Id, o.ParentId, o.Description, Status = "N", Discipline = "XX", o.MainGroup, ObjectName = o.Name, Edit = "", Scale = "",
            Hatching = o.Hatching, Symbol = o.Symbol, LayerName = Layer(o, "N", "XX", "G").LayerName, FullName = o.Name, DisplayName = o.Description
        };
    }

    public static string Clean(string? s) => Regex.Replace((s ?? "").Trim().ToUpperInvariant().Replace(' ', '_'), "[^A-Z0-9_]", "");

    // Styles: the name carries every setting, so a name can be read back into a style.
    public static double HeightMm(string th) => int.Parse(th[1..], CultureInfo.InvariantCulture) / 10.0;
    static readonly Regex TextHeightRx = new("^T(18|25|30|35|50|70)$", RegexOptions.IgnoreCase);

    public static string StyleName(StyleKey k)
    {
        var kind = k.Type switch { 1 => "DIM", 2 => "ML", _ => "TXT" };
        var s = $"NLCS-{kind}-{Clean(k.Font)}-{k.TextHeight.ToUpperInvariant()}-{k.Scale}";
        if (k.Type == 1) s += $"-{k.Arrow}-{k.DecLin}-{k.DecAng}" + (k.Leader ? "-L" : "");
        if (k.Type == 2) s += $"-{k.Arrow}";
        return s + (k.Italic ? "-I" : "") + (k.Annotative ? "-A" : "");
    }

    public static StyleKey? ParseStyle(int type, string? name)
    {
        var p = (name ?? "").ToUpperInvariant().Split('-').ToList();
        var kind = type switch { 1 => "DIM", 2 => "ML", _ => "TXT" };
        if (p.Count < 5 || p[0] != "NLCS" || p[1] != kind || !TextHeightRx.IsMatch(p[3]) || !int.TryParse(p[4], out var scale) || scale <= 0) return null;
        bool annotative = p[^1] == "A" && p.Count > 5;
        if (annotative) p.RemoveAt(p.Count - 1);
        bool italic = p[^1] == "I" && p.Count > 5;
        if (italic) p.RemoveAt(p.Count - 1);
        var k = new StyleKey(type, p[2], p[3], scale, italic, annotative);
        if (type == 0) return p.Count == 5 ? k : null;
        if (p.Count < 6 || !Arrows.Contains(p[5])) return null;
        if (type == 2) return p.Count == 6 ? k with { Arrow = p[5] } : null;
        bool leader = p[^1] == "L";
        if (leader) p.RemoveAt(p.Count - 1);
        return p.Count == 8 && int.TryParse(p[6], out var dl) && int.TryParse(p[7], out var da)
            ? k with { Arrow = p[5], DecLin = dl, DecAng = da, Leader = leader } : null;
    }

    public static StyleKey? MakeKey(int type, string? font, string? textHeight, int scale, bool italic, bool annotative, string? arrow = null, int decLin = 2, int decAng = 0, bool leader = false)
    {
        var a = Clean(arrow);
        var f = Clean(font).Length > 0 ? Clean(font) : "ISO"; // no font chosen yet: the default NLCS font
        if (!TextHeightRx.IsMatch(textHeight ?? "") || scale <= 0 || (type > 0 && !Arrows.Contains(a)) || decLin < 0 || decAng < 0) return null;
        return new StyleKey(type, f, textHeight!.ToUpperInvariant(), scale, italic, annotative, type > 0 ? a : "PIJL", decLin, decAng, leader);
    }

    public static object Style(StyleKey k, string units)
    {
        double h = HeightMm(k.TextHeight), scaled = k.Annotative ? h : h * k.Scale;
        string name = StyleName(k);
        double arrow = k.Arrow switch { "SCHRAP" => 1.5, "BOL" or "OPENBOL" => 1.0, _ => 2.5 };
        return k.Type switch
        {
            1 => new
            {
                StyleName = name, ArrowName = k.Arrow, ArrowSize = arrow, DecimalsAngle = k.DecAng, DecimalsLinear = k.DecLin,
                DimLineExtension = k.Arrow == "SCHRAP" ? 1.0 : 0.0, FixedLenghtExtensionLines = 1.5, UseFixedLengthExtensionLines = k.Leader,
                k.Scale, k.TextHeight, k.Italic, Units = units, k.Annotative, ScaledTextSize = scaled, FontName = k.Font
            },
            2 => (object)new
            {
                StyleName = name, ArrowName = k.Arrow, ArrowSize = arrow, k.Scale, k.TextHeight, k.Italic, Units = units,
                ScaledTextSize = scaled, k.Annotative, FontName = k.Font
            },
            _ => new
            {
                StyleName = name, k.Scale, k.TextHeight, k.Italic, Units = units, k.Annotative,
                ObliqueAngle = k.Italic ? 15 * Math.PI / 180 : 0.0, ScaledTextSize = scaled, FontName = k.Font
            }
        };
    }

    // The checker: each submitted layer, object and style is judged against the naming rules and the library.
    public object Check(CheckerReq req)
    {
        var layers = (req.LayerItems ?? []).Select(CheckLayer).ToList();
        var objects = (req.ObjectItems ?? []).Select(CheckObject).ToList();
        var styles = (req.StyleItems ?? []).Select(CheckStyle).ToList();
        return new { IxleRexVersion = D.Releases.GetValueOrDefault("IXLEREX"), LayerItems = layers, NlcsVersion = D.NlcsVersion, ObjectItems = objects, StyleItems = styles };
    }

    (LayerName? Name, NObj? Obj, List<string> Faults) Judge(string? layer)
    {
        var n = Parse(layer);
        var faults = NameFaults(n);
        var o = faults.Count == 0 ? Obj(n!.MainGroup, n.Object) : null;
        if (faults.Count == 0 && o == null) faults.Add($"Layer_NotFoundInNlcsLibrary:{layer}");
        return (n, o, faults);
    }

    static bool SameWeight(double a, double b) => Math.Abs(a - b) < 0.005;

    object CheckLayer(LayerIn l)
    {
        bool external = l.Name?.Contains('|') == true;
        var local = external ? l.Name![(l.Name!.LastIndexOf('|') + 1)..] : l.Name;
        var (n, o, faults) = Judge(local);
        bool nameValid = n != null && faults.Count == 0;
        var color = l.Color ?? EC.ByLayer;
        EC? fixColor = o == null ? null : ColorFor(o, n!.Status);
        string? fixType = o == null ? null : LineTypeFor(o, n!.Status);
        bool okColor = fixColor == null || color.Same(fixColor), okType = fixType == null || fixType.Equals(l.LineType, IC), okWeight = o == null || SameWeight(l.LineWeight, o.LineWeight);
        if (!okColor) faults.Add($"Layer_InvalidColor:{color}:{fixColor}");
        if (!okType) faults.Add($"Layer_InvalidLineType:{l.LineType}:{fixType}");
        if (!okWeight) faults.Add($"Layer_InvalidLineWeight:{Num(l.LineWeight)}:{Num(o!.LineWeight)}");
        return new
        {
            IsLayerNameValid = nameValid, Color = color, DisplayName = l.Name, ErrorMessages = faults, EntityType = -1,
            IsNlcsStandard = n != null && D.Statuses.ContainsKey(n.Status.ToUpperInvariant()), IsValid = faults.Count == 0,
            IsValidColor = okColor, IsValidLineType = okType, IsValidLineWeight = okWeight, CanBeFixed = o != null && !(okColor && okType && okWeight),
            FixColor = fixColor, FixLineType = fixType, FixLineWeight = o?.LineWeight ?? 0, IsExternal = external,
            LayerName = l.Name, l.LineType, l.LineWeight, l.Source
        };
    }

    static string Num(double v) => v.ToString("0.00", CultureInfo.InvariantCulture);

    object CheckObject(ObjectIn x)
    {
        var (n, o, faults) = Judge(x.Layer);
        var color = x.Color ?? EC.ByLayer;
        string element = x.EntityType switch { 0 => "S", 2 or 4 => "T", 3 => "M", 5 => "G", 6 or 7 => "A", _ => "" };
        bool onLayer = o != null && (element == "" || n!.Element.StartsWith(element, IC));
        if (o != null && !onLayer) faults.Add($"Object_InvalidLayerElement:{n!.Element}:{element}");
        bool okColor = color.IndexAci == 256 || (o != null && color.Same(ColorFor(o, n!.Status)));
        bool okType = new[] { "BYLAYER", "" }.Contains((x.LineType ?? "").ToUpperInvariant()) || (o != null && LineTypeFor(o, n!.Status).Equals(x.LineType, IC));
        bool okWeight = x.LineWeight < 0 || (o != null && SameWeight(x.LineWeight, o.LineWeight));
        if (!okColor) faults.Add($"Object_InvalidColor:{color}");
        if (!okType) faults.Add($"Object_InvalidLineType:{x.LineType}");
        if (!okWeight) faults.Add($"Object_InvalidLineWeight:{Num(x.LineWeight)}");
        if (x.EntityType == 6 && !string.IsNullOrEmpty(x.HatchPattern) && !x.HatchPattern.Equals("SOLID", IC) && !D.Hatchings.Any(h => h.Name.Equals(x.HatchPattern, IC)))
            faults.Add($"Object_ArceringNotFound:{x.HatchPattern}");
        if (x.EntityType == 2 && n != null && ParseStyle(0, x.TextStyleName) is { } ts && n.Element.StartsWith("T", IC) && !ts.TextHeight.Equals(n.Element, IC))
            faults.Add($"Object_InvalidTextHeight:{ts.TextHeight}:{n.Element}");
        return new
        {
            Handle = x.EntityHandle, Color = color, x.DisplayName, ErrorMessages = faults, x.EntityType, IsNlcsStandard = o != null,
            IsValid = faults.Count == 0, IsValidColor = okColor, IsValidLineType = okType, IsValidLineWeight = okWeight,
            CanBeFixed = onLayer && !(okColor && okType && okWeight), FixColor = EC.ByLayer, FixLineType = "BYLAYER", FixLineWeight = -0.01,
            IsExternal = x.IsExternalObject, LayerName = x.Layer, x.LineType, x.LineWeight, x.Source, IsOnCorrectLayer = onLayer
        };
    }

    object CheckStyle(StyleIn s)
    {
        var faults = new List<string>();
        bool nameOk = ParseStyle(s.Type, s.Name) != null;
        if (!nameOk) faults.Add(s.Type switch { 1 => "DimensionStyle_InvalidName", 2 => "MLeaderStyle_InvalidName", _ => "TextStyle_InvalidName" } + $":{s.Name}");
        var font = s.FontName ?? "";
        var ext = Path.GetExtension(font);
        bool fontOk = font.StartsWith("iso", IC) || font.StartsWith("NLCS-ISO", IC);
        if (!fontOk) faults.Add($"TextStyle_InvalidFontNameStart:{font}");
        if (ext.Length > 0 && !ext.Equals(".shx", IC) && !ext.Equals(".ttf", IC)) { fontOk = false; faults.Add($"TextStyle_InvalidFontExtension:{ext}"); }
        int entityType = s.Type switch { 1 => 3, 2 => 4, _ => 2 };
        return new
        {
            TextFont = font, StyleType = s.Type, IsValidFont = fontOk, IsValidStyleName = nameOk, Color = EC.ByLayer, DisplayName = s.Name,
            ErrorMessages = faults, EntityType = entityType, IsNlcsStandard = nameOk, IsValid = faults.Count == 0, IsValidColor = true,
            IsValidLineType = true, IsValidLineWeight = true, CanBeFixed = false
        };
    }
}
