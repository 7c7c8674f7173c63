/*
 * Gathers the versions of external dependencies: supported NLCS versions come from NlcsService's
 * static list, while the AHN version and service URL and the 3D building version and release-notes
 * URL are read from the geo-data client.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data.Interfaces;

namespace MELDERIA.IxleRex.Core.Services;

/// <inheritdoc cref="IVersionService"/>
public class VersionService : IVersionService
{
    private readonly IGeoDataClient _geoDataClient;

    /// <summary>
    /// Initializes a new instance of the <see cref="VersionService"/> class.
    /// </summary>
    /// <param name="geoDataClient">The geo-data client.</param>
    public VersionService(IGeoDataClient geoDataClient)
    {
        _geoDataClient = geoDataClient;
    }

    /// <inheritdoc />
    public async Task<IDependencyVersionInfo> GetVersionInfo()
    {
        string[] nlcsVersions = NlcsService.SupportedVersions;
        // The four requests run one after another, each awaited before the next starts, so any
        // that fails stops the rest.
        string ahnVersion = await _geoDataClient.GetStringResult("nap/version");
        string bag3dVersion = await _geoDataClient.GetStringResult("bag3d/version");
        string bag3dReleaseNotes = await _geoDataClient.GetStringResult("bag3d/releasenotesurl");
        string ahnServiceUrl = await _geoDataClient.GetStringResult("nap/service-url");

        // The fetch order differs from the constructor's parameter order; the 3D building version
        // goes first.
        return new DependencyVersionInfo(bag3dVersion, bag3dReleaseNotes, ahnVersion, nlcsVersions, ahnServiceUrl);
    }
}
