// Stand-in for the maker's back end: the GeoData API and hub, the NLCS API and the update service on one local port.
using System.Text;
using GeoDataServer;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => Json.Configure(o.SerializerOptions));
builder.Services.AddSignalR(o => o.KeepAliveInterval = TimeSpan.FromSeconds(10)).AddJsonProtocol(o => Json.Configure(o.PayloadSerializerOptions));
builder.Services.AddSingleton<JobStore>();
builder.Services.AddSingleton(_ => Nlcs.Load(Path.Combine(AppContext.BaseDirectory, "nlcs-data.json")));
var app = builder.Build();
var lib = app.Services.GetRequiredService<Nlcs>();
var store = app.Services.GetRequiredService<JobStore>();
const int MaxKlicMb = 50;
const StringComparison IC = StringComparison.OrdinalIgnoreCase;

string Q(HttpRequest r, string key) => r.Query[key].ToString();
bool B(HttpRequest r, string key) => bool.TryParse(Q(r, key), out var v) && v;
int I(HttpRequest r, string key, int fallback = 0) => int.TryParse(Q(r, key), out var v) ? v : fallback;
string Host(HttpRequest r) => $"{r.Scheme}://{r.Host}";

app.MapHub<JobHub>("/signalR");
app.MapGet("/blob/{id}", (string id) => store.Blob(id));
app.MapGet("/status/{dataset}", (string dataset) => Results.Text($"{dataset}: served by the local stand-in; no outage."));
app.MapGet("/site/{**page}", (string? page) => Results.Text($"Local stand-in page '{page}'."));

// ---- GeoData API: jobs ----
var api = app.MapGroup("/api");
string[] datasets = ["Bgt", "Brk", "Gwsw"];
foreach (var ds in datasets)
    api.MapPost(ds, (HttpContext ctx, PdokReq body) => store.Start(ctx, ds.ToLowerInvariant(), ds.ToUpperInvariant(), _ => Geo.Vector(lib, ds, body)));
api.MapPost("bag3d", (HttpContext ctx, PdokReq body) => store.Start(ctx, "bag3d", "3D BAG", _ => Geo.Bag3d(lib, body)));
api.MapPost("nap", (HttpContext ctx, PdokReq body) => store.Start(ctx, "nap", "NAP", _ => Geo.NapGrid(lib, body)));
string[] imageTopics = ["AerialPhoto", "InfraredPhoto", "BgtMap"];
for (int t = 0; t < imageTopics.Length; t++)
{
    int mapType = t;
    string topic = imageTopics[t];
    api.MapPost(topic, (HttpContext ctx, PdokReq body) => store.Start(ctx, topic, topic, job => Geo.Images(store, job, mapType, body)));
    api.MapGet(topic + "/download", (HttpRequest r) =>
    {
        var file = Q(r, "downloadFile");
        return store.Images.TryGetValue(file, out var img) && file.StartsWith(topic, IC) && img.Zoom == I(r, "tileMatrixValue", -99) && img.Year == Geo.Year(Q(r, "aerialPhotoYear"))
            ? Results.Bytes(img.Bytes, "image/bmp", file) : Results.NotFound($"No image {file} for that year and zoom level.");
    });
}
api.MapPost("AerialPhoto/gettiles", (PdokReq body) =>
{
    try { return Results.Json(Geo.Tiles(body.BoundaryCoordinates, body.TileMatrixValue)); }
    catch (JobRejected e) { return Results.BadRequest(e.Message); }
});
api.MapGet("AerialPhoto/years", () => Geo.Years);
api.MapGet("{dataset}/themes", (string dataset) =>
    lib.D.Themes.TryGetValue(dataset, out var themes) ? Results.Json(themes.Select(t => new { t.Key, t.DisplayName })) : Results.NotFound());
api.MapGet("{dataset}/pdok-state", (string dataset, HttpRequest r) =>
    datasets.Concat(imageTopics).Append("Nap").Contains(dataset, StringComparer.OrdinalIgnoreCase) ? Results.Text($"{Host(r)}/status/{dataset.ToLowerInvariant()}") : Results.NotFound());
api.MapGet("nap", (HttpRequest r) =>
{
    double x = Geo.Num(Q(r, "x")), y = Geo.Num(Q(r, "y"));
    if (double.IsNaN(x) || double.IsNaN(y) || !Geo.TextCode(Q(r, "textCode"))) return Results.BadRequest("x, y and textCode (T18...T70) are required.");
    if (x < -7000 || x > 300000 || y < 289000 || y > 629000) return Results.NotFound("The point lies outside the AHN coverage.");
    return Results.Json(Geo.NapPoint(lib, x, y, Q(r, "textCode"), B(r, "groundLevel")));
});
api.MapGet("nap/version", () => lib.D.Datasets["NapVersion"]);
api.MapGet("nap/service-url", (HttpRequest r) => $"{Host(r)}/status/nap");
api.MapGet("bag3d/version", () => lib.D.Datasets["Bag3dVersion"]);
api.MapGet("bag3d/releasenotesurl", (HttpRequest r) => $"{Host(r)}/site/bag3d/{lib.D.Datasets["Bag3dVersion"]}");
api.MapGet("klic/maxfilesize", () => MaxKlicMb);
api.MapPost("klic/file", async (HttpRequest r) =>
{
    if (!r.HasFormContentType) return Results.BadRequest("multipart/form-data expected.");
    var file = (await r.ReadFormAsync()).Files["file"];
    if (file == null || file.Length == 0) return Results.BadRequest("No file part named 'file'.");
    if (file.Length > MaxKlicMb * 1024L * 1024) return Results.StatusCode(413);
    using var ms = new MemoryStream();
    await file.CopyToAsync(ms);
    var id = $"{Guid.NewGuid():N}_{Path.GetFileName(file.FileName)}";
    store.Uploads[id] = (file.FileName, ms.ToArray());
    return Results.Text(id);
}).WithMetadata(new Microsoft.AspNetCore.Mvc.DisableRequestSizeLimitAttribute()); // Kestrel's 30 MB default would refuse files below the maximum
api.MapPost("klic/process", (HttpContext ctx, KlicReq body) => store.Start(ctx, "klic", "KLIC", _ => Klic.Process(lib, store, body)));
api.MapGet("klic/download", (HttpContext ctx) => store.Result(ctx, "klic", Q(ctx.Request, "jobId")));
api.MapGet("{topic}/{jobId}", (HttpContext ctx, string topic, string jobId) => store.Result(ctx, topic, jobId));
api.MapDelete("{topic}/cancel/{jobId}", (string topic, string jobId) => store.Cancel(topic, jobId));
api.MapDelete("{topic}/{jobId}", (string topic, string jobId) => store.Remove(topic, jobId));

// ---- NLCS API ----
api.MapGet("general/links", (HttpRequest r) => lib.D.Links.ToDictionary(l => l.Key, l => $"{Host(r)}/site/{l.Value}"));
api.MapGet("Objects/mainGroups", (HttpRequest r) =>
{
    bool o = B(r, "searchObjects"), s = B(r, "searchSymbols"), h = B(r, "searchHatchings");
    return lib.D.MainGroups.Where(g => !(o || s || h) || (o && lib.Library.Any(x => x.MainGroup == g.Key))
        || (s && lib.D.Symbols.Any(x => x.MainGroup == g.Key)) || (h && lib.D.Hatchings.Any(x => x.MainGroup == g.Key))).ToDictionary();
});
// With a symbol or hatching filter an object is listed when it or one of its descendants holds one.
bool Holds(NObj o, Func<NObj, bool> f) => f(o) || lib.Library.Any(c => c.ParentId == o.Id && Holds(c, f));
IEnumerable<object?> Records(string mg, int parent, HttpRequest r) => lib.Library
    .Where(o => o.MainGroup.Equals(mg, IC) && o.ParentId == parent && (!B(r, "searchSymbols") || Holds(o, x => lib.SymbolInfo(x) != null)) && (!B(r, "searchHatchings") || Holds(o, x => lib.HatchingInfo(x) != null)))
    .Select(lib.Record);
api.MapGet("Objects/{mg}", (string mg, HttpRequest r) => Records(mg, 0, r));
api.MapGet("Objects/children/{mg}/{parentId:int}", (string mg, int parentId, HttpRequest r) => Records(mg, parentId, r));
api.MapGet("Objects/haschildren/{mg}/{parentId:int}", (string mg, int parentId, HttpRequest r) =>
    lib.Library.Any(o => o.MainGroup.Equals(mg, IC) && o.ParentId == parentId && (!B(r, "includeSymbols") || lib.SymbolInfo(o) != null) && (!B(r, "includeHatchings") || lib.HatchingInfo(o) != null)));
NObj? ById(HttpRequest r) => lib.Obj(I(r, "id")) is { } o && o.MainGroup.Equals(Q(r, "mainGroup"), IC) ? o : null;
api.MapGet("Objects", (HttpRequest r) => ById(r) is { } o ? Results.Json(lib.FullObject(o)) : Results.NotFound());
api.MapGet("Objects/canaddlayer", (HttpRequest r) => ById(r) != null);
api.MapPost("Objects/canaddlayer", (CustomObj c) => lib.D.MainGroups.ContainsKey((c.MainGroup ?? "").ToUpperInvariant()) && Nlcs.Clean(c.ObjectName).Length > 0);
api.MapGet("Objects/canaddsymbol", (HttpRequest r) => ById(r)?.Symbol != null || Q(r, "mainGroup") == "ZZ");
api.MapGet("Objects/canaddhatching", (HttpRequest r) => ById(r)?.Hatching != null || Q(r, "mainGroup") == "ZZ");
foreach (var (kind, type) in new[] { ("symbols", 1), ("hatchings", 2) })
{
    List<NInsert> Items() => type == 1 ? lib.D.Symbols : lib.D.Hatchings;
    IEnumerable<NInsert> InGroup(HttpRequest r) => Items().Where(i => Q(r, "mainGroup") is var mg && (mg.Length == 0 || i.MainGroup.Equals(mg, IC)));
    api.MapGet(kind + "/filter", (HttpRequest r) => InGroup(r).Where(i => i.Name.StartsWith(Q(r, "searchTerm"), IC)).Select(i => Nlcs.InsertRecord(i, type)));
    api.MapGet(kind + "/search", (HttpRequest r) => InGroup(r).Where(i => (i.Name + " " + i.Description).Contains(Q(r, "searchTerm"), IC)).Select(i => Nlcs.InsertRecord(i, type)));
    api.MapGet(kind, (HttpRequest r) => InGroup(r).FirstOrDefault(i => i.Id == I(r, "id")) is { } i ? Results.Json(Nlcs.Insert(i)) : Results.NotFound());
    api.MapGet(kind + "/find/{name}", (string name) =>
    {
        var i = Items().FirstOrDefault(x => x.Name.Equals(name, IC));
        var o = i == null ? null : lib.Obj(i.ObjectId);
        return o == null ? Nlcs.NotFound() : Nlcs.Found(i!.Id, i.MainGroup, lib.Layer(o, "N", "XX", type == 1 ? "S" : "A"), Nlcs.Insert(i));
    });
}
api.MapGet("layer/search", (HttpRequest r) => lib.Library
    .Where(o => (Q(r, "mainGroup").Length == 0 || o.MainGroup.Equals(Q(r, "mainGroup"), IC)) && (o.Name + " " + o.Description).Contains(Q(r, "searchTerm"), IC))
    .Select(lib.Record));
(string S, string D, string E) Parts(HttpRequest r) => (Q(r, "status"), Q(r, "discipline"), Q(r, "element"));
IResult LayerOf(NObj? o, string mg, string s, string d, string e)
{
    if (o == null) return Results.NotFound("No such NLCS object.");
    var faults = lib.NameFaults(new LayerName(s, d, mg, o.Name, e));
    return faults.Count == 0 ? Results.Json(lib.Layer(o, s, d, e, mg)) : Results.BadRequest(string.Join("; ", faults));
}
api.MapGet("layer", (HttpRequest r) => Parts(r) is var (s, d, e) ? LayerOf(ById(r), Q(r, "mainGroup"), s, d, e) : null);
LP? Custom(CustomObj c, string s, string d, string e)
{
    var mg = (c.MainGroup ?? "").ToUpperInvariant();
    var name = Nlcs.Clean(c.ObjectName) + string.Concat(new[] { c.SubObject01, c.SubObject02, c.SubObject03 }.Where(x => !string.IsNullOrEmpty(x)).Select(x => "_" + Nlcs.Clean(x)));
    var n = new LayerName(s.ToUpperInvariant(), d.ToUpperInvariant(), mg, name, e.ToUpperInvariant());
    if (name.Length == 0 || lib.NameFaults(n).Count > 0) return null;
    var a = c.Attributes_New;
    return new LP(c.Id, mg, n.ToString(), a?.Color ?? EC.Aci(7), a?.LineType ?? "CONTINUOUS", a?.LineWeight ?? 0.18);
}
api.MapPost("layer/create", (HttpRequest r, CustomObj c) => Parts(r) is var (s, d, e) && Custom(c, s, d, e) is { } lp ? Results.Json(lp) : Results.BadRequest());
api.MapGet("layer/find/{name}", (string name) => lib.Find(name));
api.MapGet("layer/find", (HttpRequest r) => Parts(r) is var (s, d, e) ? lib.Find($"{s}-{d}-{Q(r, "mainGroup")}-{(Q(r, "mainGroup").Equals("AL", IC) ? "LEGENDA" : "TEKST")}-{e}") : null);
api.MapGet("layer/find-text-layer", (HttpRequest r) => lib.Find($"{Q(r, "status")}-{Q(r, "discipline")}-{Q(r, "mainGroup")}-TEKST-{Q(r, "element")}"));
api.MapGet("layer/find-dimension-layer", (HttpRequest r) => lib.Find($"{Q(r, "status")}-{Q(r, "discipline")}-{Q(r, "mainGroup")}-MAATVOERING-M"));
api.MapGet("layer/find-multileader-layer", (HttpRequest r) => lib.Find($"{Q(r, "status")}-{Q(r, "discipline")}-{Q(r, "mainGroup")}-VERWIJZING-{Q(r, "element")}"));
api.MapGet("Layer/customlayername", (HttpRequest r) =>
{
    var parts = new[] { Q(r, "nameRoot"), Q(r, "customName"), Q(r, "edit") }.Select(Nlcs.Clean).Where(p => p.Length > 0);
    return Results.Json($"X-XX-{Nlcs.Clean(Q(r, "mainGroup"))}-{string.Join("_", parts)}-{Nlcs.Clean(Q(r, "element"))}");
});
LayerName? Changed(HttpRequest r)
{
    var n = Nlcs.Parse(Q(r, "layerName"));
    if (n == null) return null;
    string Or(string v, string keep) => string.IsNullOrEmpty(v) ? keep : v.ToUpperInvariant();
    return n with { Status = Or(Q(r, "status"), n.Status), Discipline = Or(Q(r, "discipline"), n.Discipline), Element = Or(Q(r, "element"), n.Element) };
}
api.MapGet("Layer/change-settings", (HttpRequest r) => Changed(r) is { } n ? LayerOf(lib.Obj(n.MainGroup, n.Object), n.MainGroup, n.Status, n.Discipline, n.Element) : Results.BadRequest());
api.MapPost("Layer/change-settings", (HttpRequest r, CustomObj c) =>
    Changed(r) is { } n && Custom(new CustomObj(n.MainGroup, n.Object, null, null, null, c.Attributes_New, c.Id), n.Status, n.Discipline, n.Element) is { } lp
        ? Results.Json(lp) : Results.BadRequest());
foreach (var route in new[] { "Symbols/customsymbolname", "Hatchings/customhatchingname" })
    api.MapGet(route, (HttpRequest r) =>
    {
        var subs = Enumerable.Range(1, 6).Select(i => Nlcs.Clean(Q(r, $"subObject0{i}"))).Where(s => s.Length > 0);
        var name = $"{Nlcs.Clean(Q(r, "mainGroup"))}-{string.Join("_", subs.Prepend(Nlcs.Clean(Q(r, "name"))))}";
        var flags = (B(r, "isScalable") ? "SO" : "") + (B(r, "isIntersection") ? "K" : "") + (B(r, "isMillimeterTemplate") ? "MM" : "");
        return Results.Json((Q(r, "status").Length > 0 ? Nlcs.Clean(Q(r, "status")) + "-" : "") + name + (flags.Length > 0 ? "-" + flags : ""));
    });
int StyleType(string kind) => kind.ToLowerInvariant() switch { "dimension" => 1, "multileader" => 2, _ => 0 };
api.MapGet("style/{kind}", (string kind, HttpRequest r) =>
{
    int type = StyleType(kind);
    var k = Nlcs.MakeKey(type, Q(r, "fontName"), Q(r, "textHeight"), I(r, "scale"), B(r, "italic"), B(r, "annotative"), Q(r, "arrowName"), I(r, "decimalsLinear", 2), I(r, "decimalsAngle"), B(r, "useLeaderLines"));
    return k == null ? Results.BadRequest("Unknown text height, scale, font or arrow.") : Results.Json(Nlcs.Style(k, Q(r, "units")));
});
api.MapGet("style/find/{kind}", (string kind, HttpRequest r) =>
    Nlcs.ParseStyle(StyleType(kind), Q(r, "styleName")) is { } k ? Results.Json(Nlcs.Style(k, "")) : Results.NotFound());
api.MapGet("Style/{kind}/update", (string kind, HttpRequest r) =>
{
    if (Nlcs.ParseStyle(StyleType(kind), Q(r, "styleName")) is not { } k) return Results.NotFound();
    var changed = Nlcs.MakeKey(k.Type, k.Font, Q(r, "textHeight") is { Length: > 0 } th ? th : k.TextHeight, I(r, "scale", k.Scale), k.Italic, k.Annotative, k.Arrow, k.DecLin, k.DecAng, k.Leader);
    return changed == null ? Results.BadRequest() : Results.Json(Nlcs.Style(changed, ""));
});
api.MapGet("mappings/bgt/featureType", (HttpRequest r) =>
    lib.D.Themes["Bgt"].FirstOrDefault(t => t.Key.Equals(Q(r, "featureType"), IC)) is { } t
        ? Results.Json(t.Classes.Select((c, i) =>
        {
            var o = lib.Obj(t.ObjectId)!;
            return new
            {
                Id = t.ObjectId * 100 + i, BgtType = t.Key, Class = c, Function = c, LayerInfo = lib.Layer(o, "B", "XX", t.Shape == "point" ? "S" : "G").LayerName,
                NlcsObjectId = o.Id, NlcsSymbolId = lib.D.Symbols.FirstOrDefault(s => s.Name == o.Symbol)?.Id ?? 0, ObjectName = t.Key,
                SymbolInfo = o.Symbol == null ? null : $"{o.MainGroup}:{o.Symbol}"
            };
        }))
        : Results.NotFound());
api.MapGet("mappings/brk", () => lib.D.Themes["Brk"].Select(t => lib.Obj(t.ObjectId)!).Select(o => new { o.Id, Layer = lib.Layer(o, "B", "XX", "G").LayerName, NlcsObjectId = o.Id, Object = o.Description }));
api.MapGet("mappings/klic", () => lib.D.Klic.Select(k => new KlicMap(k.Code, EC.Aci(k.Aci), k.Key, k.LineType, k.LineWeight, "")));
api.MapPost("checker", (CheckerReq req) => lib.Check(req));

// ---- Update service ----
string[] envs = ["production", "staging", "development"];
Version? Parse(string v) => Version.TryParse(v, out var p) ? p : null;
string Installer(string product, string year, string version) => $"{product.ToUpperInvariant()}{(year.All(char.IsDigit) ? "_" + year : "")}_{version}.msi";
app.MapGet("/version/{env}/{product}/{year}/{installed}", (string env, string product, string year, string installed) =>
{
    if (!envs.Contains(env.ToLowerInvariant()) || !lib.D.Releases.TryGetValue(product, out var latest)) return Results.NotFound();
    var mine = Parse(installed);
    var newest = Parse(latest)!;
    return Results.Json(new
    {
        IsLatestVersion = mine != null && mine >= newest, UpdateRequired = mine == null || mine.Major < newest.Major,
        Name = Installer(product, year, latest), Version = latest
    });
});
app.MapGet("/version/latestversion/{env}/{product}/{year}", (string env, string product) =>
    envs.Contains(env.ToLowerInvariant()) && lib.D.Releases.TryGetValue(product, out var latest) ? Results.Json(latest) : Results.NotFound());
app.MapGet("/version/download/{env}/{product}/{year}", (string env, string product, string year) =>
    envs.Contains(env.ToLowerInvariant()) && lib.D.Releases.TryGetValue(product, out var latest)
        ? Results.Bytes(Encoding.UTF8.GetBytes($"{product.ToUpperInvariant()} {latest} for AutoCAD {year} ({env}) - local stand-in installer\n"), "application/octet-stream", Installer(product, year, latest))
        : Results.NotFound());

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"GeoDataServer stand-in listening on {string.Join(", ", app.Urls)}"));
app.Run();
