using MELDERIA.IxleRex.Interfaces.Models;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Interfaces.ApiClients
{
    /// <summary>
    /// Client for the standard's library service; every call is asynchronous.
    /// </summary>
    public interface INlcsClient
    {
        /// <summary>
        /// GET the JSON respresentation of the given endpoint and unmarshal to T.
        /// </summary>
        Task<T> Get<T>(string endPoint);

        /// <summary>
        /// POST the given value as JSON.
        /// </summary>
        Task<bool> PostAsJson<TContent>(string endpoint, TContent value);

        /// <summary>
        /// POST the given value as JSON and return the given TResult model.
        /// </summary>
        Task<TResult> PostAsJson<TContent, TResult>(string endpoint, TContent value);

        /// <summary>
        /// POST a filter object and download the received result as zip file and return it as TResult object.
        /// </summary>
        Task<TResult> DownloadMany<TFilter, TResult>(string endPoint, TFilter filter);
}
}
