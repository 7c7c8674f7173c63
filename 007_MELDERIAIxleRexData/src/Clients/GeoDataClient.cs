/*
 * Wraps the ApiClientBase HTTP pipeline with calls that fetch text or files, post form data and
 * JSON job requests, and remove, cancel or read server jobs by id. Job posts first start the
 * SignalR client and put its connection id in the query string; PostJobAndAwaitResult then waits
 * on its JobCompleted and JobFailed events before fetching the result. Results come from Get or
 * from GetFileContent, which takes a blob address from the API and downloads it with a second
 * HttpClient. Except GetJobResult, each public method logs non-success responses and exceptions
 * instead of throwing, returning null, false, an empty string or default.
 */
using Newtonsoft.Json;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Data.Utils;
using MELDERIA.IxleRex.SignalRInterface;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Data.Clients
{
    public class GeoDataClient : ApiClientBase, IGeoDataClient
    {
        /// <summary>
        /// Started before each job post; its ConnectionId goes into the job endpoint's query, and
        /// its events drive the wait in PostJobAndAwaitResult.
        /// </summary>
        private readonly ISignalRClient _signalRClient;

        /// <summary>
        /// A fresh HttpClient that carries none of the base client's settings, so the blob address
        /// GetFileContent receives must be a complete URI.
        /// </summary>
        private readonly HttpClient _blobClient;

        public GeoDataClient(HttpClient httpClient, ISignalRClient signalRClient, AuthenticationHeaderValue authenticationHeader, Language language) : base(httpClient, authenticationHeader, language)
        {
            _signalRClient = signalRClient;
            _blobClient = new HttpClient();
        }

        /// <summary>
        /// Returns the body of a successful GET as text; a non-success status is logged through
        /// ResponseHelper and an exception through Logger, and both give null.
        /// </summary>
        public async Task<string> GetStringResult(string endpoint)
        {
            try
            {
                var reqMessage = CreateRequestMessage(HttpMethod.Get, endpoint);

                var response = await HttpClient.SendAsync(reqMessage);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }

                // The doubled braces leave literal {0} and {1} placeholders in the interpolated
                // string that is passed on.
                await ResponseHelper.LogResponseError(response, endpoint, $"An error occurred while getting data from {{0}}: {{1}}");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while getting data from {endpoint}: {{0}}");
            }

            return null;
        }

        /// <summary>
        /// Streams a successful GET body into filePath, creating it or truncating an existing file;
        /// FileShare.Read lets other readers open the file during the copy, and any failure returns
        /// false.
        /// </summary>
        public async Task<bool> DownloadFile(string endpoint, string filePath)
        {
            try
            {
                var reqMessage = CreateRequestMessage(HttpMethod.Get, endpoint);

                var response = await HttpClient.SendAsync(reqMessage);
                if (response.IsSuccessStatusCode)
                {
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                    {
                        await stream.CopyToAsync(fileStream);
                    }

                    return true;
                }

                await ResponseHelper.LogResponseError(response, endpoint, $"An error occurred while getting data from {{0}}: {{1}}");
            }
            catch (IOException ioe)
            {
                // IOException is caught ahead of the general catch so that file access problems
                // get their own message, such as when another process holds the file open.
                Logger.LogException(ioe, $"Saving file resulted in a file access exception. The file might be used by another process. This error may have occurred because a file with the same name is loaded in AutoCAD.");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while getting data from {endpoint}: {{0}}");
            }

            return false;
        }

        /// <summary>
        /// Sends the caller's HttpContent as the POST body and returns the response text, or null
        /// on a non-success status or an exception.
        /// </summary>
        public async Task<string> PostFormData(string endpoint, HttpContent content)
        {
            try
            {
                var reqMessage = CreateRequestMessage(HttpMethod.Post, endpoint);
                reqMessage.Content = content;

                var response = await HttpClient.SendAsync(reqMessage);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }

                await ResponseHelper.LogResponseError(response, endpoint, $"An error occurred while uploading data to {{0}}: {{1}}");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while uploading data to {endpoint}: {{0}}");
            }

            return null;
        }

        /// <summary>
        /// Builds the query by hand, so the topic must not already carry one; for example topic
        /// jobs, connection abc, boundaryHandle h and value 5 give
        /// jobs?connectionId=abc&amp;boundaryHandle=h&amp;boundaryHandleValue=5. On failure it
        /// returns an empty string, where the other string methods return null.
        /// </summary>
        public async Task<string> PostJobRequest<T>(T request, string topic, string boundaryHandle, long? boundaryHandleValue)
        {
            try
            {
                await _signalRClient.StartConnection();
                var connectionId = _signalRClient.ConnectionId;
                var endpoint = $"{topic}?connectionId={connectionId}";

                if (!string.IsNullOrEmpty(boundaryHandle))
                {
                    endpoint += $"&boundaryHandle={boundaryHandle}";
                }

                if (boundaryHandleValue != null)
                {
                    endpoint += $"&boundaryHandleValue={boundaryHandleValue}";
                }

                var reqMessage = CreateJsonRequestMessage(HttpMethod.Post, endpoint, request);

                var response = await HttpClient.SendAsync(reqMessage);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                await ResponseHelper.LogResponseError(response, endpoint, $"An error occurred while posting {topic} request: {{1}}");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while posting {topic} request: {{0}}");
            }

            return string.Empty;
        }

        /// <summary>
        /// Starts the job at endPointStart, waits for its completion or failure notification, and
        /// then fetches the result from endPointDownload with jobId appended, as a blob through
        /// GetFileContent or directly through Get. It returns default after a failure notification,
        /// a non-success post or an exception.
        /// </summary>
        public async Task<TResponse> PostJobAndAwaitResult<TRequest, TResponse>(string endPointStart, string endPointDownload, string topic, TRequest request, bool getFileContent)
        {
            try
            {
                await _signalRClient.StartConnection();
                var connectionId = _signalRClient.ConnectionId;
                // AppendParameters picks ? or & from the existing query: jobs/start becomes
                // jobs/start?connectionId=abc, while jobs/start?x=1 becomes
                // jobs/start?x=1&connectionId=abc.
                endPointStart = AppendParameters(endPointStart, $"connectionId={connectionId}");
                var jobId = string.Empty;
                var jobFinished = false;
                JobFailure jobFailure = null;
                // These record every notified id, including ids for other jobs and ids that arrive
                // before jobId is set, so the checks after the post can still find an early
                // notification.
                var receivedCompletions = new ConcurrentDictionary<string, bool>();
                var receivedFailures = new ConcurrentDictionary<string, JobFailure>();

                // Handlers are attached before the job is posted so that no notification is
                // missed; they compare against jobId, which stays empty until the post returns,
                // so received ids are also recorded and checked once jobId is known.
                _signalRClient.JobCompleted += (id) =>
                {
                    // A null id is skipped because ConcurrentDictionary does not accept null keys.
                    if (id != null)
                    {
                        receivedCompletions[id] = true;
                    }
                    // Only a matching id sets the flag; completions for other jobs leave it as is.
                    if (id == jobId)
                    {
                        jobFinished = true;
                    }
                };
                _signalRClient.JobFailed += (failure) =>
                {
                    if (failure.JobId != null)
                    {
                        receivedFailures[failure.JobId] = failure;
                    }
                    // As with completions, only a failure for this job is kept; once jobId is set,
                    // a later matching notification ends the wait loop.
                    if (failure.JobId == jobId)
                    {
                        jobFailure = failure;
                    }
                };

                var reqMessage = CreateJsonRequestMessage(HttpMethod.Post, endPointStart, request);

                var response = await HttpClient.SendAsync(reqMessage);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // The response body is used as the job id exactly as received, and from here
                    // on the handlers compare against it.
                    jobId = result;

                    // Catches a completion that was notified before jobId was assigned, which the
                    // handler could not match at the time.
                    if (receivedCompletions.ContainsKey(jobId))
                    {
                        jobFinished = true;
                    }
                    // A failure already set by the handler is kept; otherwise an early failure
                    // recorded for this id is taken.
                    if (jobFailure == null && receivedFailures.TryGetValue(jobId, out var receivedFailure))
                    {
                        jobFailure = receivedFailure;
                    }

                    // Polls both flags once a second with no time limit, so the method returns
                    // only after a matching completion or failure notification.
                    while (!jobFinished && jobFailure == null)
                    {
                        await Task.Delay(1000);
                    }

                    // Completion is checked first, so if both a completion and a failure arrived,
                    // the result is still fetched.
                    if (jobFinished)
                    {
                        endPointDownload = AppendParameters(endPointDownload, $"jobId={jobId}");

                        if (getFileContent)
                        {
                            return await GetFileContent<TResponse>(endPointDownload);
                        }
                        else
                        {
                            return await Get<TResponse>(endPointDownload);
                        }
                    }

                    // The loop ends only on completion or failure, so a non-completed job always
                    // reaches this branch and is logged before default is returned.
                    if (jobFailure != null)
                    {
                        Logger.LogAction(MELDERIA.Desktop.Common.Enumerations.LogLevel.LogError, $"An error occurred while processing {topic} data on the server {jobFailure.ErrorMessage}");
                    }
                }
                else
                {
                    await ResponseHelper.LogResponseError(response, endPointStart, $"An error occurred while posting {topic} request: {{1}}");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while posting {topic} request: {{0}}");
            }

            return default;
        }

        /// <summary>
        /// Sends DELETE to topic/jobId, for example jobs/42; failures are only logged, so the
        /// caller gets no signal either way.
        /// </summary>
        public async Task Remove(string jobId, string topic)
        {
            try
            {
                var endPoint = $"{topic}/{jobId}";
                var reqMessage = CreateRequestMessage(HttpMethod.Delete, endPoint);

                var response = await HttpClient.SendAsync(reqMessage);
                if (!response.IsSuccessStatusCode)
                {
                    await ResponseHelper.LogResponseError(response, endPoint, $"An error occurred while removing {topic} request: {{1}}");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while removing {topic} request: {{0}}");
            }
        }

        /// <summary>
        /// Sends DELETE to topic/cancel/jobId, for example jobs/cancel/42, and returns true only on
        /// a success status.
        /// </summary>
        public async Task<bool> Cancel(string jobId, string topic)
        {
            try
            {
                var endPoint = $"{topic}/cancel/{jobId}";
                var reqMessage = CreateRequestMessage(HttpMethod.Delete, endPoint);

                var response = await HttpClient.SendAsync(reqMessage);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                await ResponseHelper.LogResponseError(response, endPoint, $"An error occurred while cancelling {topic} request: {{1}}");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while cancelling {topic} request: {{0}}");
            }

            return false;
        }

        /// <summary>
        /// Fetches topic/jobId and adds api-version as the first query parameter when one is given.
        /// With getContentFromFile, GetFileContent then appends asStream=false with &amp; because
        /// of that ?, giving jobs/42?api-version=X&amp;asStream=false. This method has no catch of
        /// its own.
        /// </summary>
        public async Task<T> GetJobResult<T>(string jobId, string topic, bool getContentFromFile = false, string apiVersion = "")
        {
            var endpoint = $"{topic}/{jobId}";
            if (!string.IsNullOrEmpty(apiVersion))
            {
                endpoint += $"?api-version={apiVersion}";
            }

            T result;
            if (getContentFromFile)
            {
                result = await GetFileContent<T>(endpoint);
            }
            else
            {
                result = await Get<T>(endpoint);
            }

            return result;
        }

        /// <summary>
        /// Joins the parameters with &amp; and attaches them with ? or &amp;, depending on whether
        /// query already contains ?; with no parameters query is returned unchanged. For example a
        /// with x=1 and y=2 gives a?x=1&amp;y=2.
        /// </summary>
        private string AppendParameters(string query, params string[] parameters)
        {
            if (parameters != null && parameters.Any())
            {
                if (query.Contains("?"))//We already have some parameters, so we will be appending with &
                {
                    query += "&";
                }
                else
                {
                    query += "?";
                }
                query += string.Join("&", parameters);
            }
            return query;
        }

        /// <summary>
        /// Two-step fetch: the API answers with a blob address as text, that address is downloaded
        /// with _blobClient into a temp file, and the file is deserialized into T with
        /// Newtonsoft.Json.
        /// </summary>
        private async Task<T> GetFileContent<T>(string endpoint)
        {
            try
            {
                endpoint = AppendParameters(endpoint, $"asStream=false");

                var reqMessage = CreateRequestMessage(HttpMethod.Get, endpoint);

                var response = await HttpClient.SendAsync(reqMessage);
                if (response.IsSuccessStatusCode)
                {
                    // GetTempFileName creates a zero-byte file right away, which is why the copy
                    // below opens it with OpenOrCreate.
                    var tempPath = Path.GetTempFileName();
                    var getBlobPath = await response.Content.ReadAsStringAsync();
                    // An empty body falls through both error branches, so default is returned
                    // without anything being logged.
                    if (!string.IsNullOrEmpty(getBlobPath))
                    {
                        var blobResponse = await _blobClient.GetAsync(getBlobPath);

                        if (blobResponse.IsSuccessStatusCode)
                        {
                            using (var stream = await blobResponse.Content.ReadAsStreamAsync())
                            using (var fileStream = new FileStream(tempPath, FileMode.OpenOrCreate, FileAccess.Write))
                            {
                                await stream.CopyToAsync(fileStream);
                                fileStream.Close();
                            }

                            T obj = default;
                            using (StreamReader reader = File.OpenText(tempPath))
                            {
                                JsonSerializer serializer = new JsonSerializer();

                                // Reads the JSON straight from the file stream rather than loading
                                // the whole payload into one string first.
                                obj = (T)serializer.Deserialize(reader, typeof(T));
                            }

                            File.Delete(tempPath);
                            return obj;
                        }

                        // A failed blob download is logged against the API endpoint, not against
                        // the blob address.
                        await ResponseHelper.LogResponseError(blobResponse, endpoint, $"An error occurred while getting data from {{0}}: {{1}}");
                    }
                }
                else
                {
                    await ResponseHelper.LogResponseError(response, endpoint, $"An error occurred while getting data from {{0}}: {{1}}");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while getting data from {endpoint}: {{0}}");
            }

            return default;
        }
    }
}
