/*
 * Pairs an HTTP status code with an optional result. IsOk accepts any 2xx status, for example 204,
 * but not 304.
 */
using System.Net;

namespace MELDERIA.Desktop.Common.Models;

public class WebResponse<T>
{
    public WebResponse(HttpStatusCode statusCode, T result = default)
    {
        StatusCode = statusCode;
        Result = result;
    }

    public HttpStatusCode StatusCode { get; }
    public T Result { get; }

    public bool IsOk() => (int)StatusCode >= 200 && (int)StatusCode < 300;
}
