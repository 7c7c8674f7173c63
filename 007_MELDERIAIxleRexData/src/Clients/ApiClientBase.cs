/*
 * Wraps a shared HttpClient for JSON web APIs. The constructor stores the language and sets the
 * client's default Authorization header, and every request built by CreateRequestMessage carries
 * an Accept-Language header taken from the current language. Get and the two PostAsJson overloads
 * send a request; on a non-success status or any exception they log and return default or false
 * instead of throwing. UpdateCurrentLanguage affects only requests built afterwards, while the
 * Authorization header is set once, on the HttpClient itself.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MELDERIA.IxleRex.Data.Utils;

namespace MELDERIA.IxleRex.Data.Clients
{
    public abstract class ApiClientBase
    {
        private readonly HttpClient _httpClient;
        private Language _currentLanguage;

        public ApiClientBase(HttpClient httpClient, AuthenticationHeaderValue authenticationHeader, Language language)
        {
            _httpClient = httpClient;
            _currentLanguage = language;
            // Setting DefaultRequestHeaders changes the HttpClient that was passed in, so any
            // other code using the same instance also sends this header.
            _httpClient.DefaultRequestHeaders.Authorization = authenticationHeader;
        }

        protected HttpClient HttpClient => _httpClient;

        /// <summary>
        /// A failed call and a successful response whose body deserializes to default(T), such as
        /// null for a reference type, both reach the caller as the same value.
        /// </summary>
        public async Task<T> Get<T>(string endpoint)
        {
            try
            {
                var request = CreateRequestMessage(HttpMethod.Get, endpoint);

                HttpResponseMessage response = await _httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                    return await response.Content.ReadAsAsync<T>();
                else
                    await ResponseHelper.LogResponseError(response, endpoint, $"An error occurred while getting data from {{0}}: {{1}}");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while getting data from {endpoint}: {{0}}");
            }

            // Reached only after a logged error status or a caught exception. The result is null
            // for reference types and zero or false for value types.
            return default;
        }

        public async Task<TResult> PostAsJson<TContent, TResult>(string endpoint, TContent value)
        {
            try
            {


                var request = CreateJsonRequestMessage(HttpMethod.Post, endpoint, value);

                var response = await _httpClient.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();

                    return await response.Content.ReadAsAsync<TResult>();
                }
                else
                    await ResponseHelper.LogResponseError(response, endpoint, $"An error occurred while uploading data to {{0}}: {{1}}");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while uploading data to {endpoint}: {{0}}");
            }

            return default;
        }

        /// <summary>
        /// Returns true for any 2xx status without reading the response body. Every other outcome
        /// is logged and ends in false.
        /// </summary>
        public async Task<bool> PostAsJson<TContent>(string endpoint, TContent value)
        {
            try
            {
                var request = CreateJsonRequestMessage(HttpMethod.Post, endpoint, value);

                var response = await _httpClient.SendAsync(request);

                if (response.IsSuccessStatusCode)
                    return true;
                else
                    await ResponseHelper.LogResponseError(response, endpoint, $"An error occurred while uploading data to {{0}}: {{1}}");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An exception occurred while uploading data to {endpoint}: {{0}}");
            }

            return false;
        }

        public void UpdateCurrentLanguage(Language language)
        {
            _currentLanguage = language;
        }

        protected HttpRequestMessage CreateRequestMessage(HttpMethod method, string endpoint)
        {
            // The Accept-Language value is read from _currentLanguage when the message is built,
            // so a message created before UpdateCurrentLanguage keeps the old culture name.
            var message = new HttpRequestMessage(method, endpoint)
            {
                Headers =
                {
                    { "Accept-Language", _currentLanguage.CultureInfoName }
                }
            };

            return message;
        }

        protected HttpRequestMessage CreateJsonRequestMessage<TContent>(HttpMethod method, string endpoint, TContent content)
        {
            var requestMessage = CreateRequestMessage(method, endpoint);
            // ObjectContent serializes the value with the JSON formatter when the request is sent,
            // and the content type header comes from that formatter.
            requestMessage.Content = new ObjectContent<TContent>(content, new JsonMediaTypeFormatter());

            return requestMessage;
        }
    }
}
