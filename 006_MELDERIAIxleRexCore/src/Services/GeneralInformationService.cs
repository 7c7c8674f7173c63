/*
 * Loads the website links through the injected client as a dictionary keyed by link type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Interfaces.Constants;

namespace MELDERIA.IxleRex.Core.Services;

public class GeneralInformationService : IGeneralInformationService
{
    private readonly INlcsClient _nlcsClient;

    public GeneralInformationService(INlcsClient nlcsClient)
    {
        _nlcsClient = nlcsClient;
    }

    /// <summary>
    /// Awaits a GET of general/links at api-version 2.0; any link type may map to null.
    /// </summary>
    public async Task<IDictionary<WebsiteLinkTypes, string?>> LoadWebsiteLinks() =>
        await _nlcsClient.Get<IDictionary<WebsiteLinkTypes, string?>>("general/links?api-version=2.0");
}
