/*
 * Contract for a user-defined insert: parent id, scale, intersection and template flags, file path
 * and preview image.
 */
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Core.Interfaces;
public interface ICustomInsert : INlcsInsert
{
    int ParentId { get; }

    bool IsScalable { get; set; }

    bool IsIntersection { get; set; }

    bool IsMillimeterTemplate { get; set; }

    string FilePath { get; set; }

    void UpdateName(string fullName);

    void SetPreviewImage(string previewImage);
}
