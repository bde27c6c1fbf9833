// Stand-in for Proyecto26's RestClient: HTTP requests whose answers come back as callbacks or RSG
// promises. The requests are real (System.Net.Http). As with the Unity plugin, whose requests run in
// coroutines, every answer is handed to the code on the main thread, at the start of a later frame
// (Host.FrameStarting). An error status (400 or more, Unity's rule) or no answer at all becomes a
// RequestException, unless IgnoreHttpException lets an error status through as a response. The typed
// forms read the body with JsonUtility.FromJson. DefaultRequestHeaders go with every request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RSG;
using UnityEngine;

namespace Proyecto26
{
    public static class RestClient
    {
        private sealed class Outcome
        {
            public long Status;
            public string Reason;
            public byte[] Body = new byte[0];
            public string Failure;
        }

        private sealed class InFlight
        {
            public Task<Outcome> Task;
            public CancellationTokenSource Cancel;
            public int StartFrame;
            public bool IgnoreHttpException;
            public Action<RequestException, ResponseHelper> Callback;
        }

        private static readonly HttpClient http = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private static readonly List<InFlight> inFlight = new List<InFlight>();
        private static Dictionary<string, string> defaultRequestHeaders;

        static RestClient()
        {
            Host.FrameStarting += Deliver;
            Host.Resetting += () =>
            {
                foreach (var request in inFlight) request.Cancel.Cancel();
                inFlight.Clear();
                defaultRequestHeaders = null;
            };
        }

        public static Dictionary<string, string> DefaultRequestHeaders
        {
            get => defaultRequestHeaders ??= new Dictionary<string, string>();
            set => defaultRequestHeaders = value;
        }

        public static void Get(RequestHelper options, Action<RequestException, ResponseHelper> callback) => Send(HttpMethod.Get, options, callback);

        public static IPromise<T> Get<T>(string url) => Typed<T>(HttpMethod.Get, new RequestHelper { Uri = url });

        public static void Post(RequestHelper options, Action<RequestException, ResponseHelper> callback) => Send(HttpMethod.Post, options, callback);

        public static IPromise<ResponseHelper> Post(RequestHelper options) => Untyped(HttpMethod.Post, options);

        public static IPromise<ResponseHelper> Post(string url, string bodyString) => Untyped(HttpMethod.Post, new RequestHelper { Uri = url, BodyString = bodyString });

        public static IPromise<T> Post<T>(RequestHelper options) => Typed<T>(HttpMethod.Post, options);

        public static IPromise<T> Post<T>(string url, string bodyString) => Typed<T>(HttpMethod.Post, new RequestHelper { Uri = url, BodyString = bodyString });

        public static IPromise<ResponseHelper> Delete(string url) => Untyped(HttpMethod.Delete, new RequestHelper { Uri = url });

        /// <summary>
        /// The host's part: waits (blocking) until every request in flight has its answer, which the
        /// next frame then hands to the code. False if some are still out after the timeout.
        /// </summary>
        public static bool WaitForResponses(int millisecondsTimeout = 30000)
        {
            var tasks = inFlight.Select(r => (Task)r.Task).ToArray();
            return tasks.Length == 0 || Task.WaitAll(tasks, millisecondsTimeout);
        }

        private static IPromise<ResponseHelper> Untyped(HttpMethod method, RequestHelper options)
        {
            var promise = new Promise<ResponseHelper>();
            Send(method, options, (error, response) =>
            {
                if (error != null) promise.Reject(error);
                else promise.Resolve(response);
            });
            return promise;
        }

        private static IPromise<T> Typed<T>(HttpMethod method, RequestHelper options)
        {
            var promise = new Promise<T>();
            Send(method, options, (error, response) =>
            {
                if (error != null) { promise.Reject(error); return; }
                T body;
                try { body = JsonUtility.FromJson<T>(response.Text); }
                catch (Exception e) { promise.Reject(e); return; }
                promise.Resolve(body);
            });
            return promise;
        }

        private static void Send(HttpMethod method, RequestHelper options, Action<RequestException, ResponseHelper> callback)
        {
            var cancel = new CancellationTokenSource();
            int timeout = options.Timeout ?? 0;
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            Task<Outcome> task;
            try
            {
                var message = Compose(method, options);
                task = Task.Run(() => Exchange(message, cancel.Token));
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is FormatException || e is InvalidOperationException)
            {
                task = Task.FromResult(new Outcome { Failure = "Malformed URL: " + e.Message });
            }
            inFlight.Add(new InFlight
            {
                Task = task,
                Cancel = cancel,
                StartFrame = Time.frameCount,
                IgnoreHttpException = options.IgnoreHttpException,
                Callback = callback,
            });
        }

        /// <summary>The request as it leaves: address, headers and body are read when it is sent.</summary>
        private static HttpRequestMessage Compose(HttpMethod method, RequestHelper options)
        {
            var message = new HttpRequestMessage(method, new Uri(options.Uri, UriKind.Absolute));
            // A default "Content-Type" header is dropped in this stub, because
            // TryAddWithoutValidation returns false for content headers on a request's own
            // headers. The plugin sets every default header on its UnityWebRequest, Content-Type
            // included.
            foreach (var header in DefaultRequestHeaders) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            if (options.FormData != null) message.Content = FormContent(options.FormData);
            else if (options.BodyString != null)
            {
                message.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(options.BodyString));
                message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }
            return message;
        }

        private static HttpContent FormContent(WWWForm form)
        {
            if (!form.ContainsFiles)
                return new FormUrlEncodedContent(form.Entries.Select(e => new KeyValuePair<string, string>(e.Name, e.Value)));
            var content = new MultipartFormDataContent();
            foreach (var entry in form.Entries)
            {
                HttpContent part;
                if (entry.IsFile)
                {
                    part = new ByteArrayContent(entry.Data);
                    part.Headers.ContentType = MediaTypeHeaderValue.Parse(entry.MimeType);
                }
                else part = new StringContent(entry.Value, Encoding.UTF8);
                part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = Quote(entry.Name),
                    FileName = entry.IsFile ? Quote(entry.FileName) : null,
                };
                content.Add(part);
            }
            return content;
        }

        private static string Quote(string value) => "\"" + value.Replace("\"", "\\\"") + "\"";

        private static async Task<Outcome> Exchange(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (message)
                using (var response = await http.SendAsync(message, token).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    return new Outcome { Status = (long)response.StatusCode, Reason = response.ReasonPhrase, Body = body };
                }
            }
            catch (OperationCanceledException)
            {
                return new Outcome { Failure = "Request timeout" };
            }
            catch (HttpRequestException e)
            {
                return new Outcome { Failure = "Cannot connect to destination host: " + e.Message };
            }
            catch (Exception e)
            {
                return new Outcome { Failure = e.Message };
            }
        }

        /// <summary>Hands the answers that have come to the code, on the main thread.</summary>
        private static void Deliver()
        {
            foreach (var request in inFlight.ToArray())
            {
                if (!request.Task.IsCompleted || request.StartFrame >= Time.frameCount) continue;
                inFlight.Remove(request);
                request.Cancel.Dispose();
                var outcome = request.Task.Result;
                string text = Encoding.UTF8.GetString(outcome.Body);
                RequestException error = null;
                ResponseHelper response;
                if (outcome.Failure != null)
                {
                    response = new ResponseHelper(0, text, outcome.Failure);
                    error = new RequestException(outcome.Failure, text);
                }
                else if (outcome.Status >= 400)
                {
                    string status = $"HTTP/1.1 {outcome.Status} {outcome.Reason}".TrimEnd();
                    response = new ResponseHelper(outcome.Status, text, status);
                    if (!request.IgnoreHttpException) error = new RequestException(status, text);
                }
                else response = new ResponseHelper(outcome.Status, text, null);
                try { request.Callback(error, response); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
