/*
 * Writes one error log line for a failed HTTP response, naming the endpoint and a reason.
 */
using Newtonsoft.Json.Linq;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using System.Net.Http;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Data.Utils
{
    public static class ResponseHelper
    {
        public static async Task LogResponseError(HttpResponseMessage response, string endpoint, string messageTemplate)
        {
            string reason = response.ReasonPhrase;

            string content = await response.Content.ReadAsStringAsync();
            // The body replaces the reason phrase only when it is non-empty and does not start
            // with an opening brace, so a JSON body leaves the status reason in place.
            if (!string.IsNullOrEmpty(content) && !content.StartsWith(@"{"))
            {
                reason = content;
            }

            // messageTemplate receives the endpoint as {0} and the reason as {1}.
            Logger.LogAction(LogLevel.LogError, string.Format(messageTemplate, endpoint, reason));
        }
    }
}
