/*
 * Stores element metadata in an entity's extended data, one string per entry under the "IXLEREX
 * Element data" application, and parses those strings back. Writing puts header entries first and
 * formats each entry with ConvertToString. CustomTooltips reads the strings back through
 * ParseMetaDataEntryFromString.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Linq;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils;

public static class MetaDataHelper
{
    /// <summary>
    /// Does nothing when metaData or its Data is null. The application name is registered first
    /// because XData needs a registered application. The buffer holds that name followed by the
    /// entry strings, and assigning it replaces this entity's data for that application.
    /// </summary>
    public static void AddEntityMetaData(this Entity entity, ITransaction transaction, IDatabase database, IElementMetaData metaData)
    {
        if (metaData != null)
        {
            var metadata = ConvertMetaDataToStringArray(metaData);
            if (metadata != null)
            {
                database.LoadRegAppTable(transaction, "IXLEREX Element data");

                using var buffer = new ResultBuffer();
                buffer.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "IXLEREX Element data"));
                foreach (var meta in metadata)
                {
                    buffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, meta));
                }

                entity.XData = buffer;
            }
        }
    }

    /// <summary>
    /// Formats: header "IXLEREX-meta-header::Name=Value"; data "IXLEREX-meta-data::Name=Value",
    /// optionally followed by "::IXLEREX-meta-data-color=R,G,B", for example
    /// "::IXLEREX-meta-data-color=255,0,0".
    /// </summary>
    public static string ConvertToString(this IElementMetaDataEntry metaDataEntry)
    {
        if (metaDataEntry.UseAsHeader)
        {
            return $"IXLEREX-meta-header::{metaDataEntry.Name}={metaDataEntry.Value}";
        }

        if (metaDataEntry.DisplayColor is not null)
        {
            return $"IXLEREX-meta-data::{metaDataEntry.Name}={metaDataEntry.Value}" +
                    "::" +
                    $"IXLEREX-meta-data-color={metaDataEntry.DisplayColor.R},{metaDataEntry.DisplayColor.G},{metaDataEntry.DisplayColor.B}";
        }

        return $"IXLEREX-meta-data::{metaDataEntry.Name}={metaDataEntry.Value}";
    }

    public static IElementMetaDataEntry ParseMetaDataEntryFromString(string value)
    {
        // Splits on "::" and drops empty pieces. For example
        // "IXLEREX-meta-data::Width=12::IXLEREX-meta-data-color=255,0,0" gives three pieces, read
        // as name Width, value 12 and colour 255,0,0.
        var splittedValue = value.Split(new[] { "::" }, System.StringSplitOptions.RemoveEmptyEntries);

        if (splittedValue.Length >= 2)
        {
            if (splittedValue[0] == "IXLEREX-meta-header")
            {
                // For "Title=Text" the first constructor argument is "Title" and the second is
                // "Text". With no '=' the first is empty and the second is the whole piece; with
                // several, the middle parts are ignored.
                var headerText = splittedValue[1].Split('=');
                var headerValue = headerText.Length > 1 ? headerText.First() : string.Empty;
                var headerTitle = headerText.Last();

                return new ElementMetaDataEntry(headerValue, headerTitle, true);
            }
            else if (splittedValue[0] == "IXLEREX-meta-data")
            {
                var propertyText = splittedValue[1].Split('=');
                EntityColor entityColor = null;
                // A data entry needs exactly one '='; a value containing another '=' makes the
                // string unparseable, and null is returned.
                if (propertyText.Length == 2)
                {
                    // The colour is read only when there are exactly three pieces. With a fourth
                    // piece the colour is ignored, but the entry is still returned.
                    if (splittedValue.Length == 3)
                    {
                        var color = splittedValue[2].Split('=');
                        if (color[0] == "IXLEREX-meta-data-color")
                        {
                            var colorValues = color[1];
                            // byte.Parse throws on non-numeric parts or on values above 255, and
                            // fewer than three parts throws on indexing; these exceptions reach
                            // the caller.
                            entityColor = EntityColor.FromRGB(byte.Parse(colorValues.Split(',')[0]), byte.Parse(colorValues.Split(',')[1]), byte.Parse(colorValues.Split(',')[2]));
                        }
                    }

                    return new ElementMetaDataEntry(propertyText[0], propertyText[1], false, entityColor);
                }
            }
        }

        return null;
    }

    private static string[] ConvertMetaDataToStringArray( IElementMetaData metaData)
    {
        if (metaData.Data != null)
        {
            // Ordering by !UseAsHeader puts headers first because false sorts before true. The
            // sort is stable, so each group keeps its original order.
            return metaData.Data.OrderBy(x => !x.UseAsHeader).Select(x => x.ConvertToString()).ToArray();
        }

        return null;
    }
}
