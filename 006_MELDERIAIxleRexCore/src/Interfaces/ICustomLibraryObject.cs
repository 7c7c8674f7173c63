/*
 * Contract that extends INlcsObject with a root name path, one editable CustomName level, a record
 * type, child and symbol/hatching flags, and ancestry and layer-name matching.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Core.Interfaces;
public interface ICustomLibraryObject : INlcsObject
{
    string RootName { get; }
    string CustomName { get; set; }
    NlcsRecordType Type { get; set; }
    bool HasChildren { get; set; }
    bool EnableForSymbols { get; set; }
    bool EnableForHatchings { get; set; }

    bool IsDescendantOf(INlcsObject compare);
    bool IsMatch(string layerName);
    void SetPreviewImage(string previewImage);
}
