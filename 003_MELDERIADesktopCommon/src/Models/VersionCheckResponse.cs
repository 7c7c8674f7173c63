namespace MELDERIA.Desktop.Common.Models;

/// <summary>
/// Answer of the version service; Name is the file name of the latest installer.
/// </summary>
public class VersionCheckResponse
{
    public bool IsLatestVersion { get; set; }
    public bool UpdateRequired { get; set; }
    public string Name { get; set; }
}
