// Stand-in for the maker's back end: reads an uploaded KLIC delivery (IMKL XML) into the drawing the add-in inserts.
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace GeoDataServer;

public static class Klic
{
    static readonly StringComparison IC = StringComparison.OrdinalIgnoreCase;
    static readonly XNamespace XLink = "http://www.w3.org/1999/xlink";

    static IEnumerable<XElement> All(XContainer x, string local) => x.Descendants().Where(e => e.Name.LocalName.Equals(local, IC));
    static string Ref(XElement? e) => ((string?)e?.Attribute(XLink + "href") ?? e?.Value ?? "").Trim().TrimStart('#').Split('/', ':').Last();

    static List<C> Coords(XElement? geometry)
    {
        if (geometry == null) return [];
        var list = All(geometry, "posList").Concat(All(geometry, "pos")).FirstOrDefault() ?? (geometry.Name.LocalName is "pos" or "posList" ? geometry : null);
        if (list == null) return [];
        int dim = (int?)list.Attribute("srsDimension") ?? (int?)list.Ancestors().Select(a => a.Attribute("srsDimension")).FirstOrDefault(a => a != null) ?? 2;
        var n = list.Value.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
        return Enumerable.Range(0, n.Count / dim).Select(i => new C(n[i * dim], n[i * dim + 1], dim > 2 ? n[i * dim + 2] : 0)).ToList();
    }

    public static (object, int) Process(Nlcs lib, JobStore store, KlicReq r)
    {
        if (r.FilePath == null || !store.Uploads.TryGetValue(r.FilePath, out var upload)) throw new JobRejected("The KLIC file was not uploaded.");
        XDocument doc;
        try { doc = XDocument.Load(new MemoryStream(upload.Bytes)); }
        catch (XmlException) { throw new JobRejected("The file is not XML, so it is not a KLIC delivery."); }
        if (!doc.Descendants().Any(e => e.Name.NamespaceName.Contains("imkl", IC))) throw new JobRejected("The file holds no IMKL data, so it is not a KLIC delivery.");
        string number = All(doc, "klicMeldnummer").FirstOrDefault()?.Value.Trim() ?? "";
        if (number.Length == 0) throw new JobRejected("The delivery has no KLIC number (klicMeldnummer).");
        string type = Ref(All(doc, "aanvraagSoort").FirstOrDefault()).Contains("orient", IC) ? "OrientationRequest" : "DiggingMessage";
        List<C> border;
        try { border = Coords(All(doc, "graafpolygoon").FirstOrDefault()); }
        catch (FormatException) { throw new JobRejected("The delivery holds coordinates that are not numbers."); }
        if (border.Count < 3) throw new JobRejected("The delivery has no excavation polygon (graafpolygoon).");

        var mappings = (r.Mappings ?? []).Where(m => m.Key != null).ToList();
        foreach (var d in lib.D.Klic.Where(d => !mappings.Any(m => d.Key.Equals(m.Key, IC))))
            mappings.Add(new KlicMap(d.Code, EC.Aci(d.Aci), d.Key, d.LineType, d.LineWeight, ""));
        var nets = All(doc, "Utiliteitsnet").ToDictionary(n => (string?)n.Attributes().FirstOrDefault(a => a.Name.LocalName == "id") ?? "",
            n => (Theme: Ref(All(n, "thema").FirstOrDefault()), Admin: All(n, "bronhoudercode").FirstOrDefault()?.Value.Trim()));
        string admin = All(doc, "bronhoudercode").FirstOrDefault()?.Value.Trim() ?? "";
        var groups = new Dictionary<string, List<DE>>();
        void Add(string group, DE e) => (groups.TryGetValue(group, out var l) ? l : groups[group] = []).Add(e);
        string Name(string code, string? owner) =>
            "KLIC_" + code + (r.IncludeAdministratorInLayerName && !string.IsNullOrEmpty(owner) ? "_" + owner : "") + (r.IncludeNumberInLayerName ? "_" + number : "");

        if (r.IncludeGeometry)
            foreach (var link in All(doc, "UtilityLink"))
            {
                var net = nets.GetValueOrDefault(Ref(All(link, "inNetwork").FirstOrDefault()));
                var theme = string.IsNullOrEmpty(net.Theme) ? "overig" : net.Theme;
                var m = mappings.FirstOrDefault(x => theme.Equals(x.Key, IC)) ?? mappings.First(x => "overig".Equals(x.Key, IC));
                var owner = string.IsNullOrEmpty(m.AdministratorName) ? net.Admin ?? admin : m.AdministratorName;
                var line = Coords(link);
                if (line.Count > 1)
                    Add(theme, new DE { EntityType = 0, Coordinates = line, LayerProperties = new LP(0, "KL", Name(m.Code ?? "KL_OV", owner), m.Color ?? EC.Aci(7), m.LineType ?? "CONTINUOUS", m.LineWeight) });
            }
        DE Text(XElement a, string code, EC? color, double? weight)
        {
            var at = Coords(a);
            return new DE { EntityType = 3, Coordinates = at.Take(1).ToList(), LabelText = All(a, "label").FirstOrDefault()?.Value.Trim() ?? "", TextCode = "T18",
                LayerProperties = new LP(0, "KL", Name(code, admin), color ?? EC.Aci(7), "CONTINUOUS", weight ?? 0.18) };
        }
        if (r.IncludeAnnotations)
            foreach (var a in All(doc, "Annotatie").Where(a => Coords(a).Count > 0)) Add("Annotatie", Text(a, "ANNOTATIE", r.AnnotationColor, r.AnnotationLineWeight));
        if (r.IncludeDimensions)
            foreach (var a in All(doc, "Maatvoering").Where(a => Coords(a).Count > 0)) Add("Maatvoering", Text(a, "MAATVOERING", r.DimensionColor, r.DimensionLineWeight));
        foreach (var ev in All(doc, "EisVoorzorgsmaatregel").Select(Coords).Where(c => c.Count > 2))
            Add("EV", new DE { EntityType = 0, Coordinates = ev, LayerProperties = new LP(0, "KL", Name("EV_ZONE", admin), r.EVZoneColor ?? EC.Aci(1), "DASHED", r.EVZoneLineWeight ?? 0.35) });

        var borderEntity = new DE { EntityType = 0, Coordinates = border };
        return (new
        {
            Border = borderEntity, Drawing = new DrawingModel(groups, groups.ToDictionary(g => g.Key, g => g.Value.Count)), Mappings = mappings,
            KlicNumber = number, KlicberichtName = Path.GetFileNameWithoutExtension(upload.Name), KlicType = type
        }, Math.Max(1, groups.Count));
    }
}
