/*
 * Holds one row of analysis output: a group key, its count, optional total length and area, and
 * the handle of a preview image block. The constructor builds a readable description once from the
 * key. For polylines it parses the key as a layer name, and for hatchings and symbols as a block
 * reference name. Other types, and keys that do not match the expected layout, leave the
 * description null, so Description shows the raw Key instead.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Globalization;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Analysis;

public class AnalysisResultViewModel : ViewModelBase, IAnalysisResultViewModel
{
    private readonly double? _totalLength;
    private readonly double? _totalArea;
    private readonly ILanguageResourceManager _languageResourceManager;
    private readonly string _description;

    public AnalysisResultViewModel(
        long imageBlockHandle,
        string key,
        int count,
        double? totalLength,
        double? totalArea,
        ModelItemType type,
        ILanguageResourceManager languageResourceManager)
    {
        ImageBlockHandle = imageBlockHandle;
        Key = key;
        Count = count;
        _totalArea = totalArea;
        _languageResourceManager = languageResourceManager;
        _totalLength = totalLength;

        if (type == ModelItemType.Polyline)
            _description = GetDescriptionFromLayer();
        else if (type == ModelItemType.Hatching || type == ModelItemType.Symbol)
            _description = GetDescriptionFromInsert();
    }

    public long ImageBlockHandle { get; }
    public string Key { get; }
    public int Count { get; }

    public string TotalLength
    {
        get
        {
            // A missing total shows as an empty cell, not as zero. Otherwise N2 uses the current
            // culture's group separator and two decimals, so 1234.5 becomes 1,234.50 under an
            // English culture.
            if (!_totalLength.HasValue) return string.Empty;

            const int decimals = 2;
            var totalLength = (double)_totalLength;
            return totalLength.ToString($"N{decimals}");
        }
    }

    public string TotalArea
    {
        get
        {
            if (!_totalArea.HasValue) return string.Empty;

            const int decimals = 2;
            var totalArea = (double)_totalArea;
            return totalArea.ToString($"N{decimals}");
        }
    }

    public string? Description => _description ?? Key;

    private static string GetUserFriendlyName(string objectName)
    {
        var description = objectName.Replace("_", " ");
        // Lower-casing first matters because ToTitleCase leaves all-capital words as they are;
        // STEEL_BEAM becomes steel beam and then Steel Beam.
        description = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(description.ToLower());
        return description;
    }

    private string GetDescriptionFromLayer()
    {
        var keyPart = Key.Split(':')[0];
        var keyParts = keyPart.Split('-');

        // A layer key matches when the part before any colon has at least five dash-separated
        // pieces, the first two parse as NlcsStatus and NlcsDiscipline, and the third is two
        // characters long. The fourth piece is the name.
        if (keyParts.Length >= 5 &&
            Enum.TryParse(keyParts[0], out NlcsStatus status) &&
            Enum.TryParse(keyParts[1], out NlcsDiscipline _) &&
            keyParts[2].Length == 2)
        {
            string description = GetUserFriendlyName(keyParts[3]);

            string statusText = _languageResourceManager.GetTranslatedValueByKey($"Enums_NlcsStatus_{status}");
            // Only the text after the last dash of the translation is kept, so a value such as 'X
            // - Existing' yields 'Existing'.
            statusText = statusText.Split('-').Last().Trim();

            return $@"{description} ({statusText})";
        }

        return null;
    }

    private string GetDescriptionFromInsert()
    {
        var keyParts = Key.Split(':');

        // The key must have exactly one colon, and the name after it must have a first dash piece
        // of three characters; the second piece becomes the name. The status still comes from the
        // layer part before the colon, and every other shape falls back to layer parsing.
        if (keyParts.Length == 2)
        {
            var nameParts = keyParts.Last().Split('-');
            if (nameParts.Length >= 2 &&
                nameParts[0].Length == 3)
            {
                string description = GetUserFriendlyName(nameParts[1]);

                NlcsStatus? status = GetNlcsStatusFromLayer();
                if (status.HasValue)
                {
                    string statusText = _languageResourceManager.GetTranslatedValueByKey($"Enums_NlcsStatus_{status}");
                    statusText = statusText.Split('-').Last().Trim();
                    description += $@" ({statusText})";
                }

                return description;
            }
        }
        else
        {
            return GetDescriptionFromLayer();
        }

        return GetDescriptionFromLayer();
    }

    /// <summary>
    /// Uses the same pattern check as GetDescriptionFromLayer but returns only the parsed status,
    /// or null when the layer part does not match.
    /// </summary>
    private NlcsStatus? GetNlcsStatusFromLayer()
    {
        var keyPart = Key.Split(':')[0];
        var keyParts = keyPart.Split('-');
        if (keyParts.Length >= 5 &&
            Enum.TryParse(keyParts[0], out NlcsStatus status) &&
            Enum.TryParse(keyParts[1], out NlcsDiscipline _) &&
            keyParts[2].Length == 2)
        {
            return status;
        }

        return null;
    }
}
