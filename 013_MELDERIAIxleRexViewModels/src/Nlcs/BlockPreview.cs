using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Windows.Media;

namespace MELDERIA.IxleRex.ViewModels.Nlcs;

/// <summary>
/// One block of a drawing with its thumbnail, made while the drawing's database is open.
/// </summary>
public class BlockPreview : IBlockPreview
{
    public BlockPreview(long handle, string name, ImageSource thumbnail)
    {
        Handle = handle;
        Name = name;
        Thumbnail = thumbnail;
    }

    public long Handle { get; }

    public string Name { get; }

    public ImageSource Thumbnail { get; }
}
