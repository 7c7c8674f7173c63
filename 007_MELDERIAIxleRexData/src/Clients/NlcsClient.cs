/*
 * Builds an ApiClientBase over the given HttpClient and language with a fixed authentication
 * header in the IxleRexToken scheme, and adds no members of its own.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Data.Interfaces;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MELDERIA.IxleRex.Data.Clients
{
    public class NlcsClient : ApiClientBase, INlcsClient
    {
        public NlcsClient(HttpClient httpClient, Language language) :
            base(
                httpClient,
                new AuthenticationHeaderValue("IxleRexToken", "YOUR_IXLEREX_TOKEN"),
                language)
        { }
    }
}
