// Stand-in for RestClient's request and response types (Proyecto26.RequestHelper, ResponseHelper and
// RequestException). A request is an address with either a JSON body (BodyString, sent as
// application/json) or a form; a timeout in seconds; and whether HTTP error statuses are answered as
// plain responses (IgnoreHttpException) rather than as a RequestException.
using System;
using UnityEngine;

namespace Proyecto26
{
    public class RequestHelper
    {
        public string Uri { get; set; }
        public string BodyString { get; set; }
        public WWWForm FormData { get; set; }
        /// <summary>Seconds before the request fails with "Request timeout"; null or 0 waits for ever.</summary>
        public int? Timeout { get; set; }
        public bool IgnoreHttpException { get; set; }
    }

    public class ResponseHelper
    {
        internal ResponseHelper(long statusCode, string text, string error)
        {
            StatusCode = statusCode;
            Text = text;
            Error = error;
        }

        /// <summary>The HTTP status; 0 when no answer came.</summary>
        public long StatusCode { get; }
        /// <summary>The body, read as UTF-8.</summary>
        public string Text { get; }
        /// <summary>Null on success; "HTTP/1.1 404 Not Found" for an error status; the failure for a request with no answer.</summary>
        public string Error { get; }
    }

    public class RequestException : Exception
    {
        internal RequestException(string message, string response) : base(message) => Response = response;

        /// <summary>The body of the answer, "" when none came.</summary>
        public string Response { get; }
    }
}
