/*
 * Creates each client lazily on first request and then returns the same instance, so each factory
 * builds the SignalR, geo-data and NLCS clients at most once. The geo-data client receives the
 * SignalR client from GetCreateSignalRClient, and both use one lazily created authentication
 * header. The language argument counts only when a client is first created; later changes go
 * through UpdateClientLanguages.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Data.Constants;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.SignalR;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MELDERIA.IxleRex.Data.Clients
{
    public class ClientFactory : IClientFactory
    {
        private ISignalRClient _signalRClient;
        private IGeoDataClient _geoDataClient;
        private INlcsClient _nlcsClient;
        private AuthenticationHeaderValue _geoDataAuthenticationHeader;

        private AuthenticationHeaderValue GeoDataAuthenticationHeader
        {
            get
            {
                if (_geoDataAuthenticationHeader is null)
                {
                    _geoDataAuthenticationHeader = new AuthenticationHeaderValue("IxleRexToken", "<geodata-api-token>");
                }
                return _geoDataAuthenticationHeader;
            }
        }

        public ISignalRClient GetCreateSignalRClient()
        {
            if (_signalRClient is null)
            {
                _signalRClient = new SignalRClient(new SignalRConnection(Links.GeoDataHub, GeoDataAuthenticationHeader));
            }

            return _signalRClient;
        }

        public IGeoDataClient GetCreateGeoDataClient(Language language)
        {
            if (_geoDataClient is null)
            {
                // Each client gets its own HttpClient whose BaseAddress is the service address, so
                // relative endpoints passed to Get and PostAsJson resolve against it.
                _geoDataClient = new GeoDataClient(new HttpClient() { BaseAddress = new System.Uri(Links.GeoDataAPI) }, GetCreateSignalRClient(), GeoDataAuthenticationHeader, language);
            }

            return _geoDataClient;
        }

        public INlcsClient GetCreateNlcsClient(Language language)
        {
            if (_nlcsClient is null)
            {
                _nlcsClient = new NlcsClient(new HttpClient() { BaseAddress = new System.Uri(Links.NlcsAPI) }, language);
            }

            return _nlcsClient;
        }

        public void UpdateClientLanguages(Language language)
        {
            // The null-conditional calls skip clients that do not exist yet; those take the
            // language passed to their first Get call instead.
            _geoDataClient?.UpdateCurrentLanguage(language);
            _nlcsClient?.UpdateCurrentLanguage(language);
        }
    }
}
