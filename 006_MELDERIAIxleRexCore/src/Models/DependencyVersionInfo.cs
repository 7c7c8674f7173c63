using MELDERIA.IxleRex.Core.Interfaces;

namespace MELDERIA.IxleRex.Core.Models;

/// <inheritdoc cref="IDependencyVersionInfo"/>
public class DependencyVersionInfo : IDependencyVersionInfo
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DependencyVersionInfo"/> class.
    /// </summary>
    /// <param name="bag3DVersion">The 3D Building version.</param>
    /// <param name="bag3DReleaseNotesUrl">The releasenotes url.</param>
    /// <param name="ahnVersion">The AHN version.</param>
    /// <param name="nlcsVersions">The supported NLCS versions.</param>
    /// <param name="ahnServiceUrl">AHN Dowload Service Location.</param>
    public DependencyVersionInfo(string bag3DVersion, string bag3DReleaseNotesUrl, string ahnVersion, string[] nlcsVersions, string ahnServiceUrl)
    {
        // Values are stored as given, with no check; the version array is kept as the same
        // reference, so changes made through the property change the array the caller holds.
        Bag3DVersion = bag3DVersion;
        Bag3DReleaseNotesUrl = bag3DReleaseNotesUrl;
        AhnVersion = ahnVersion;
        NlcsVersions = nlcsVersions;
        AhnServiceUrl = ahnServiceUrl;
    }

    /// <inheritdoc />
    public string Bag3DVersion { get; }

    /// <inheritdoc />
    public string Bag3DReleaseNotesUrl { get; }

    /// <inheritdoc />
    public string AhnVersion { get; }

    /// <inheritdoc />
    public string[] NlcsVersions { get; }

    /// <inheritdoc/>
    public string AhnServiceUrl { get; }
}
