using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace MELDERIA.IxleRex.Core.Utils.PdfUtils;

/// <summary>
/// Gives PDFsharp the TrueType fonts installed on this machine (the Windows font folder or the
/// Linux font folders). A family that is not installed is drawn with the first installed
/// fallback family; a missing bold or italic face is simulated.
/// </summary>
public class MachineFontResolver : IFontResolver
{
    private static readonly string[] _fallbackFamilies = { "Arial", "Liberation Sans", "DejaVu Sans" };

    private readonly List<string> _fontFiles;

    public MachineFontResolver()
    {
        var folders = new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts" };
        _fontFiles = folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f))
                            .SelectMany(f => Directory.GetFiles(f, "*.ttf", SearchOption.AllDirectories))
                            .ToList();
    }

    public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
    {
        foreach (var family in new[] { familyName }.Concat(_fallbackFamilies))
        {
            // The name table holds the full face name, e.g. "Arial Bold" or "DejaVu Sans Oblique".
            var faces = _fontFiles.Where(f => Path.GetFileName(f).StartsWith(family.Split(' ')[0], StringComparison.OrdinalIgnoreCase))
                                  .ToDictionary(f => f, f => XFontSource.CreateFromFile(f).FontName);
            string Find(params string[] suffixes) =>
                faces.FirstOrDefault(p => suffixes.Any(s => string.Equals(p.Value, family + s, StringComparison.OrdinalIgnoreCase))).Key;

            var regular = Find("", " Regular", " Book");
            if (regular == null) continue;

            var styled = bold && italic ? Find(" Bold Italic", " Bold Oblique") : bold ? Find(" Bold") : italic ? Find(" Italic", " Oblique") : regular;
            return styled != null ? new FontResolverInfo(styled) : new FontResolverInfo(regular, bold, italic);
        }

        return null;
    }

    public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);
}
