/*
 * Holds the addresses the data layer uses: fixed strings, service addresses computed from an
 * environment override, and website links that stay null until Initialize fills them. Because
 * GeoDataAPI, GeoDataHub and NlcsAPI are expression-bodied, every read calls Server again. A
 * change to IXLEREX_SERVER during the process is therefore seen by the next read.
 */
using MELDERIA.IxleRex.Interfaces.Constants;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.Constants
{
    public static class Links
    {
        public const string ImageBlobStorageUrl = "https://storage.example/ixlerex/Images/LineTypes/";

        public static string Website { get; set; }
        public static string WebsiteFAQ { get; set; }
        public static string WebsiteSendFeedback { get; set; }
        public static string WebsiteInstructionVideos { get; set; }
        public static string WebsiteContact { get; set; }
        public static string WebsiteTermsAndConditions { get; set; }
        public static string WebsiteEULA { get; set; }
        public static string WebsiteWhatsNew { get; set; }
        public static string WebsitePrivacy { get; set; }
        public static string NLCS50 { get; set; }

        /// <summary>
        /// The API and hub addresses are built from this base address, so it must end with a slash.
        /// The environment variable IXLEREX_SERVER (scheme://host[:port]) replaces the host of the
        /// service addresses, e.g. to reach a local server.
        /// </summary>
        public static string GeoDataBaseUrl => Server("https://geodata-api.example") + "/";

        /// <summary>
        /// With an override whose value ends in a slash, Server trims it, GeoDataBaseUrl adds
        /// exactly one slash, and this appends "api/", so no double slash appears.
        /// </summary>
        public static string GeoDataAPI => GeoDataBaseUrl + @"api/";

        public static string GeoDataHub => GeoDataBaseUrl + @"signalR/";

        /// <summary>
        /// The NLCS address has no separate base property and appends "/api/" directly. The same
        /// IXLEREX_SERVER value replaces both default hosts, so a single override points both
        /// services at one server.
        /// </summary>
        public static string NlcsAPI => Server("https://nlcs-api.example") + @"/api/";

        private static string Server(string defaultHost)
        {
            var server = Environment.GetEnvironmentVariable("IXLEREX_SERVER");
            // TrimEnd removes every trailing slash, so a value ending in two slashes loses both
            // and callers can always append exactly one. An empty variable counts the same as an
            // unset one.
            return string.IsNullOrEmpty(server) ? defaultHost : server.TrimEnd('/');
        }

        public static string ApplicationInsightsConnectionString => "InstrumentationKey=<instrumentation-key>;IngestionEndpoint=https://westeurope-5.in.applicationinsights.azure.com/;LiveEndpoint=https://westeurope.livediagnostics.monitor.azure.com/";

        /// <summary>
        /// called during application startup, the urls only change when we update in store
        /// </summary>
        public static void Initialize(IDictionary<WebsiteLinkTypes, string> urls)
        {
            // Keys without a matching case are ignored. A property whose key is absent keeps its
            // earlier value, which is null on the first call. Because dictionary keys are unique,
            // each property is set at most once per call.
            foreach (var url in urls)
            {
                switch (url.Key)
                {
                    case WebsiteLinkTypes.BaseUrl:
                        Website = url.Value;

                        break;
                    case WebsiteLinkTypes.FAQ:
                        WebsiteFAQ = url.Value;

                        break;
                    case WebsiteLinkTypes.Feedback:
                        WebsiteSendFeedback = url.Value;

                        break;
                    case WebsiteLinkTypes.Instructions:
                        WebsiteInstructionVideos = url.Value;

                        break;
                    case WebsiteLinkTypes.Contact:
                        WebsiteContact = url.Value;

                        break;
                    case WebsiteLinkTypes.TermsOfUse:
                        WebsiteTermsAndConditions = url.Value;

                        break;
                    case WebsiteLinkTypes.EULA:
                        WebsiteEULA = url.Value;

                        break;
                    case WebsiteLinkTypes.WhatsNew:
                        WebsiteWhatsNew = url.Value;

                        break;
                    case WebsiteLinkTypes.Privacy:
                        WebsitePrivacy = url.Value;

                        break;
                    case WebsiteLinkTypes.NLCS50:
                        NLCS50 = url.Value;

                        break;
                }
            }
        }
    }
}
