using MELDERIA.Desktop.Common.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Data.Interfaces
{
    public interface IGeoDataClient
    {
        Task<T> Get<T>(string endpoint);

        /// <summary>
        /// Post a job with the specified payload
        /// </summary>
        /// <param name="endPointStart">Websocket service endpoint to use for starting the job</param>
        /// <param name="endPointDownload">Service endpoint to use for downloading the result of the job</param>
        /// <param name="topic">Websocket topic to listen to</param>
        /// <param name="request">Job description, depends on the workload of the job</param>
        /// <returns>Awaited job result</returns>
        Task<TResponse> PostJobAndAwaitResult<TRequest, TResponse>(string endPointStart, string endPointDownload, string topic, TRequest request, bool getFileContent = false);

        Task<bool> PostAsJson<TContent>(string endpoint, TContent value);

        Task<TResult> PostAsJson<TContent, TResult>(string endpoint, TContent value);

        Task<string> PostFormData(string endpoint, HttpContent content);

        /// <summary>
        /// Returns the raw response body, or an empty string on failure.
        /// </summary>
        Task<string> PostJobRequest<T>(T request, string topic, string boundaryHandle, long? boundaryHandleValue = null);

        Task Remove(string jobId, string topic);

        Task<bool> Cancel(string jobId, string topic);

        Task<T> GetJobResult<T>(string jobId, string topic, bool getContentFromFile = false, string apiVersion = "");

        Task<string> GetStringResult(string endpoint);

        Task<bool> DownloadFile(string endpoint, string filePath);

        void UpdateCurrentLanguage(Language language);
    }
}
