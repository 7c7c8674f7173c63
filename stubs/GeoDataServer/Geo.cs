// Stand-in for the maker's back end: the PDOK, AHN, 3D BAG and tile jobs, computed from the polygon and settings sent.
using System.Globalization;

namespace GeoDataServer;

public static class Geo
{
    static readonly StringComparison IC = StringComparison.OrdinalIgnoreCase;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public static readonly int[] Years = [-1, 2021, 2022, 2023, 2024];
    const double OriginX = -285401.92, OriginY = 903401.92, Res0 = 3440.64;

    public static double Area(IReadOnlyList<C> p)
    {
        double a = 0;
        for (int i = 0; i < p.Count; i++) a += p[i].X * p[(i + 1) % p.Count].Y - p[(i + 1) % p.Count].X * p[i].Y;
        return Math.Abs(a) / 2;
    }

    public static bool Inside(IReadOnlyList<C> p, double x, double y)
    {
        bool inside = false;
        for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
            if ((p[i].Y > y) != (p[j].Y > y) && x < (p[j].X - p[i].X) * (y - p[i].Y) / (p[j].Y - p[i].Y) + p[i].X) inside = !inside;
        return inside;
    }

    // The polygon must have an area, lie in the Netherlands (RD New) and not exceed the job's limit.
    public static List<C> Boundary(List<C>? points, double maxArea)
    {
        var p = (points ?? []).ToList();
        if (p.Count > 1 && p[0].X == p[^1].X && p[0].Y == p[^1].Y) p.RemoveAt(p.Count - 1);
        if (p.Count < 3) throw new JobRejected("The boundary polygon is empty: it needs at least three points.");
        double area = Area(p);
        if (area < 1) throw new JobRejected("The boundary polygon has no area.");
        if (area > maxArea) throw new JobRejected($"The boundary polygon covers {area:0} m², more than the {maxArea:0} m² allowed.");
        if (p.Any(c => c.X < -7000 || c.X > 300000 || c.Y < 289000 || c.Y > 629000))
            throw new JobRejected("The boundary polygon lies outside the Netherlands (RD New coordinates expected).");
        return p;
    }

    public static IEnumerable<(double X, double Y, int I, int J)> Cells(List<C> poly, double step)
    {
        double minX = poly.Min(c => c.X), minY = poly.Min(c => c.Y), maxX = poly.Max(c => c.X), maxY = poly.Max(c => c.Y);
        for (int i = 0; minX + (i + 0.5) * step < maxX; i++)
            for (int j = 0; minY + (j + 0.5) * step < maxY; j++)
            {
                double x = minX + (i + 0.5) * step, y = minY + (j + 0.5) * step;
                if (Inside(poly, x, y)) yield return (x, y, i, j);
            }
    }

    static List<C> Square(double x, double y, double h, double z = 0) => [new(x - h, y - h, z), new(x + h, y - h, z), new(x + h, y + h, z), new(x - h, y + h, z), new(x - h, y - h, z)];

    static Meta MetaOf(params (string Name, string Value)[] entries) => new(entries.Select((e, i) => new MetaEntry(e.Name, e.Value, i == 0)).ToList());

    static readonly string[] Streets = ["Dorpsstraat", "Kerkweg", "Molenlaan", "Schoolstraat", "Havenkade", "Stationsweg"];

    // BGT, BRK and GWSW: features of the chosen themes placed on a grid inside the polygon, on the themes' NLCS layers.
    public static (object, int) Vector(Nlcs lib, string dataset, PdokReq r)
    {
        var poly = Boundary(r.BoundaryPoints, 1e7);
        var keys = dataset switch { "Bgt" => r.BgtThemes, "Brk" => r.BrkThemes, _ => r.GwswThemes } ?? [];
        if (keys.Count == 0) throw new JobRejected($"No {dataset} themes were chosen.");
        var themes = keys.Select(k => lib.D.Themes[dataset].FirstOrDefault(t => t.Key.Equals(k, IC)) ?? throw new JobRejected($"Unknown {dataset} theme '{k}'.")).ToList();
        double step = Math.Max(2, Math.Sqrt(Area(poly) / 30)), h = step * 0.35;
        var groups = themes.ToDictionary(t => t.Key, _ => new List<DE>());
        foreach (var (x, y, i, j) in Cells(poly, step))
        {
            var t = themes[(i * 31 + j * 17) % themes.Count];
            var o = lib.Obj(t.ObjectId)!;
            var ovr = r.Overrides?.FirstOrDefault(v => t.Key.Equals(v.Theme, IC));
            string id = $"{t.Key}.{i}.{j}", cls = t.Classes[(i + j) % t.Classes.Count];
            var list = groups[t.Key];
            if (t.Shape == "point")
            {
                list.Add(new DE { EntityType = 4, Coordinates = [new(x, y)], SymbolName = o.Symbol, LayerProperties = lib.Layer(o, "B", "XX", "S"), MetaData = MetaOf(("Identificatie", id), ("Klasse", cls)) });
                continue;
            }
            List<C> shape = t.Shape == "line"
                ? ((i + j) % 2 == 0 ? [new(x - h, y), new(x + h, y)] : [new(x, y - h), new(x, y + h)])
                : Square(x, y, h);
            if (!shape.All(c => Inside(poly, c.X, c.Y))) continue;
            var line = new DE
            {
                EntityType = 0, Coordinates = shape, LayerProperties = lib.Layer(o, "B", "XX", "G"), OverrideColor = ovr?.LineColor,
                OverrideLineType = ovr?.LineType, OverrideLineWeight = ovr?.LineWeight > 0 ? ovr.LineWeight : null,
                MetaData = t.Shape == "area" ? MetaOf(("Identificatie", id), ("Klasse", cls), ("Oppervlakte", $"{4 * h * h:0.0} m²")) : MetaOf(("Identificatie", id), ("Klasse", cls))
            };
            list.Add(r.FillPattern && t.Shape == "area"
                ? new DE { EntityType = 5, AggregateName = id, OuterProfile = [line], InnerProfile = [], FillPattern = true, FillColor = ovr?.FillColor ?? Nlcs.ColorFor(o, "B"), LayerProperties = lib.Layer(o, "B", "XX", "A"), MetaData = line.MetaData }
                : line);
            var labels = t.Label switch
            {
                "BuildingNumber" => [(((i * 7 + j * 3) % 120) + 1).ToString(Inv), r.TextHeightBuildingNumber],
                "StreetName" => [Streets[(i + 2 * j) % Streets.Length], r.TextHeightStreetnames],
                "Parcel" => new[]
                {
                    r.AddNumbersToParcels ? $"{1000 + i * 40 + j}" : null, r.AddTownshipToParcels ? $"GMN00 {(char)('A' + i % 26)}" : null,
                    r.AddAreaToParcels ? $"{4 * h * h:0} m²" : null, r.TextHeightAnnotations
                },
                _ => new string?[] { null }
            };
            var code = labels[^1] ?? "T18";
            foreach (var (text, k) in labels.SkipLast(1).Where(s => s != null).Select((s, k) => (s, k)))
                list.Add(new DE { EntityType = 3, Coordinates = [new(x, y - k * h / 3)], LabelText = text, TextCode = code, LayerProperties = lib.Layer(o, "B", "XX", code) });
        }
        return (new DrawingModel(groups, groups.ToDictionary(g => g.Key, g => g.Value.Count)), themes.Count);
    }

    // Heights: a smooth ground level from the coordinates; the surface adds buildings and trees on top.
    static bool Building(double x, double y) => (Math.Floor(x / 25) + Math.Floor(y / 25)) % 4 == 0;
    public static double Height(double x, double y, bool groundLevel)
    {
        double ground = 0.8 * Math.Sin(x / 173) + 0.6 * Math.Cos(y / 131) + 0.3 * Math.Sin((x + y) / 61) - 1.2;
        double top = groundLevel ? 0 : Building(x, y) ? 7.5 : Math.Sin(x / 9) * Math.Cos(y / 11) > 0.7 ? 3.0 : 0;
        return Math.Round(ground + top, 2);
    }

    public static bool TextCode(string? code) => code != null && System.Text.RegularExpressions.Regex.IsMatch(code, "^T(18|25|30|35|50|70)$");

    public static DE NapPoint(Nlcs lib, double x, double y, string code, bool groundLevel)
    {
        double z = Height(x, y, groundLevel);
        return new DE
        {
            EntityType = 3, Coordinates = [new(x, y, z)], LabelText = z.ToString("+0.00;-0.00", Inv), TextCode = code,
            LayerProperties = lib.Layer(lib.Obj("AL", "HOOGTEMAAT")!, "X", "XX", code),
            MetaData = MetaOf(("NAP hoogte", z.ToString("0.00", Inv)), ("Bron", groundLevel ? "AHN maaiveld (DTM)" : "AHN oppervlak (DSM)"))
        };
    }

    public static (object, int) NapGrid(Nlcs lib, PdokReq r)
    {
        var poly = Boundary(r.BoundaryPoints, 1e6);
        if (r.DeltaX == 0 || r.DeltaY == 0) throw new JobRejected("The grid distance must be at least 1 m.");
        if (!TextCode(r.TextCode)) throw new JobRejected($"Unknown text height '{r.TextCode}'.");
        double minX = poly.Min(c => c.X), minY = poly.Min(c => c.Y), maxX = poly.Max(c => c.X), maxY = poly.Max(c => c.Y);
        if ((maxX - minX) / r.DeltaX * (maxY - minY) / r.DeltaY > 20000) throw new JobRejected("The grid has more than 20000 points; choose a larger grid distance.");
        var points = new List<DE>();
        for (double x = Math.Ceiling(minX / r.DeltaX) * r.DeltaX; x <= maxX; x += r.DeltaX)
            for (double y = Math.Ceiling(minY / r.DeltaY) * r.DeltaY; y <= maxY; y += r.DeltaY)
                if (Inside(poly, x, y)) points.Add(NapPoint(lib, x, y, r.TextCode!, r.UseGroundLevel));
        if (points.Count == 0) throw new JobRejected("No grid point falls inside the boundary; choose a smaller grid distance.");
        return (new DrawingModel(new() { ["nap"] = points }, new() { ["nap"] = points.Count }), Math.Max(1, points.Count / 100));
    }

    // 3D BAG: block buildings on the grid inside the polygon, each with floor, walls and roof.
    public static (object, int) Bag3d(Nlcs lib, PdokReq r)
    {
        var poly = Boundary(r.BoundaryPoints, 1e7); // the add-in sends areas of up to 10 km²
        double step = Math.Clamp(Math.Sqrt(Area(poly) / 20), 8, 100), h = step * 0.3;
        string Layer(string name) => lib.Layer(lib.Obj("BW", name)!, "B", "XX", "G").LayerName;
        var buildings = new Dictionary<string, object>();
        foreach (var (x, y, i, j) in Cells(poly, step))
        {
            if (!Square(x, y, h).All(c => Inside(poly, c.X, c.Y))) continue;
            double z0 = Height(x, y, true), z1 = z0 + 6 + (i * 5 + j * 3) % 5 * 3;
            var floor = Square(x, y, h, z0);
            object Surface(List<C> pts, string type) => new { BoundaryPoints = pts, Semantics = new Dictionary<string, object> { ["type"] = type }, LayerName = Layer(type == "RoofSurface" ? "PAND_DAK" : "PAND_GEVEL") };
            var surfaces = new List<object> { Surface(floor, "GroundSurface"), Surface(Square(x, y, h, z1), "RoofSurface") };
            for (int k = 0; k < 4; k++)
                surfaces.Add(Surface([floor[k], floor[k + 1], floor[k + 1] with { Z = z1 }, floor[k] with { Z = z1 }, floor[k]], "WallSurface"));
            string id = $"NL.IMBAG.Pand.{(int)x:D6}{(int)y:D6}";
            buildings[id] = new
            {
                BoundarySurfaceGroups = Array.Empty<object>(),
                Children = new[] { new { BoundarySurfaceGroups = new[] { new { Surfaces = surfaces, Semantics = new Dictionary<string, object> { ["type"] = "Building" } } }, Children = Array.Empty<object>(), Id = id + "-0", MetaData = (Meta?)null, LayerName = Layer("PAND") } },
                Id = id, MetaData = MetaOf(("Identificatie", id), ("Hoogte", $"{z1 - z0:0.0} m")), LayerName = Layer("PAND")
            };
        }
        // The add-in reads the result as an object whose Buildings are keyed by their id.
        return (new { Buildings = buildings }, Math.Max(1, buildings.Count / 10));
    }

    public static double TileSize(int zoom) => 256 * Res0 / Math.Pow(2, zoom);

    // The RD New tile grid (256 px tiles) covering the polygon's extent at the zoom level asked for.
    public static List<Tile> Tiles(List<C>? boundary, int zoom)
    {
        if (zoom < 0 || zoom > 16) throw new JobRejected($"Zoom level {zoom} is not served (0-16).");
        var poly = Boundary(boundary, 1e8);
        double size = TileSize(zoom);
        int c0 = (int)Math.Floor((poly.Min(c => c.X) - OriginX) / size), c1 = (int)Math.Floor((poly.Max(c => c.X) - OriginX) / size);
        int r0 = (int)Math.Floor((OriginY - poly.Max(c => c.Y)) / size), r1 = (int)Math.Floor((OriginY - poly.Min(c => c.Y)) / size);
        if ((long)(c1 - c0 + 1) * (r1 - r0 + 1) > 1024) throw new JobRejected("More than 1024 tiles; choose a lower zoom level or a smaller area.");
        var tiles = new List<Tile>();
        for (int c = c0; c <= c1; c++)
            for (int row = r0; row <= r1; row++)
                tiles.Add(new Tile(c, row, OriginX + c * size, OriginY - (row + 1) * size, OriginX + (c + 1) * size, OriginY - row * size));
        return tiles;
    }

    // Aerial, infrared and BGT-map images: the tiles sent are checked against the grid and painted in blocks of 8 x 8.
    public static (object, int) Images(JobStore store, Job job, int mapType, PdokReq r)
    {
        var tiles = r.Tiles ?? [];
        if (tiles.Count == 0) throw new JobRejected("No tiles were sent.");
        if (tiles.Count > 1024) throw new JobRejected("More than 1024 tiles were sent.");
        if (mapType != 2 && !Years.Contains(r.Year)) throw new JobRejected($"No aerial photographs for year {r.Year}.");
        int zoom = r.TileMatrixValue;
        if (zoom < 0 || zoom > 16) throw new JobRejected($"Zoom level {zoom} is not served (0-16).");
        double size = TileSize(zoom);
        foreach (var t in tiles)
            if (Math.Abs(t.BottomLeftX - (OriginX + t.Column * size)) > 1 || Math.Abs(t.TopRightY - (OriginY - t.Row * size)) > 1)
                throw new JobRejected($"Tile {t.Column},{t.Row} does not lie on the zoom level {zoom} grid.");
        const int px = 32;
        var images = new List<object>();
        foreach (var block in tiles.GroupBy(t => (t.Column / 8, t.Row / 8)))
        {
            int c0 = block.Min(t => t.Column), c1 = block.Max(t => t.Column), r0 = block.Min(t => t.Row), r1 = block.Max(t => t.Row);
            int w = (c1 - c0 + 1) * px, hgt = (r1 - r0 + 1) * px;
            var have = block.Select(t => (t.Column, t.Row)).ToHashSet();
            var pixels = new byte[w * hgt * 3];
            for (int py = 0; py < hgt; py++)
                for (int pxl = 0; pxl < w; pxl++)
                {
                    bool covered = have.Contains((c0 + pxl / px, r0 + py / px));
                    double wx = OriginX + c0 * size + (pxl + 0.5) * size / px, wy = OriginY - r0 * size - (py + 0.5) * size / px;
                    var (R, G, B) = covered ? Paint(mapType, r.Year, wx, wy) : (255, 255, 255);
                    int o = (py * w + pxl) * 3;
                    pixels[o] = (byte)R; pixels[o + 1] = (byte)G; pixels[o + 2] = (byte)B;
                }
            string name = $"{(mapType switch { 0 => "aerialphoto", 1 => "infraredphoto", _ => "bgtmap" })}_{job.Id}_{images.Count}.bmp";
            store.Images[name] = new ImageFile(r.Year, zoom, Bmp(w, hgt, pixels));
            images.Add(new
            {
                FilePath = name, Height = (r1 - r0 + 1) * size, InsertionPoint = new C(OriginX + c0 * size, OriginY - (r1 + 1) * size),
                TileColumnEnd = c1, TileColumnStart = c0, TileRowEnd = r1, TileRowStart = r0, Width = (c1 - c0 + 1) * size,
                ZoomFactor = zoom, MapType = mapType, Year = r.Year
            });
        }
        return (images, images.Count);
    }

    static (int, int, int) Paint(int mapType, int year, double x, double y)
    {
        bool road = Math.Floor(x / 40) % 6 == 0 || Math.Floor(y / 40) % 6 == 0, house = Building(x, y), water = Math.Sin(x / 300) > 0.95;
        int shade = (int)(Height(x, y, true) * 12) + (year > 0 ? year % 5 * 4 : 0);
        return mapType switch
        {
            1 => water ? (20, 20, 60) : road ? (140, 140, 140) : house ? (120, 140, 150) : (190 + shade / 2, 40, 40),
            2 => water ? (150, 190, 230) : road ? (250, 250, 250) : house ? (200, 180, 160) : (235, 240, 225),
            _ => water ? (40, 70, 110) : road ? (120, 120, 115) : house ? (150, 80, 60) : (60 + shade, 110 + shade, 50)
        };
    }

    static byte[] Bmp(int w, int h, byte[] rgb)
    {
        int stride = (w * 3 + 3) & ~3, size = 54 + stride * h;
        var b = new byte[size];
        void I32(int at, int v) => BitConverter.GetBytes(v).CopyTo(b, at);
        b[0] = (byte)'B'; b[1] = (byte)'M'; I32(2, size); I32(10, 54); I32(14, 40); I32(18, w); I32(22, h);
        b[26] = 1; b[28] = 24; I32(34, stride * h); I32(38, 2835); I32(42, 2835);
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                int s = (y * w + x) * 3, d = 54 + (h - 1 - y) * stride + x * 3;
                b[d] = rgb[s + 2]; b[d + 1] = rgb[s + 1]; b[d + 2] = rgb[s];
            }
        return b;
    }

    public static int Year(string? s)
    {
        if (string.IsNullOrEmpty(s) || s.Equals("Current", IC) || s == "-1") return -1;
        var digits = new string(s.Where(char.IsDigit).ToArray());
        return int.TryParse(digits, out var y) ? y : int.MinValue;
    }

    public static double Num(string? s) =>
        double.TryParse((s ?? "").Contains('.') ? s : s?.Replace(',', '.'), NumberStyles.Float, Inv, out var v) ? v : double.NaN;
}
