/*
 * Asynchronously loads a map from each WebsiteLinkTypes key to its link string.
 */
using MELDERIA.IxleRex.Interfaces.Constants;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IGeneralInformationService
    {
        Task<IDictionary<WebsiteLinkTypes, string>> LoadWebsiteLinks();
    }
}
