// Stand-in for the app's server: how it reads a request. A body is JSON, a urlencoded form or a
// multipart form (fields and files), and a POST whose body carries "_method" counts as that verb,
// the way the server's framework tunnels PUT and DELETE through POST.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace PrivaNia.Stubs
{
    /// <summary>A file sent in a multipart form.</summary>
    internal sealed class Upload
    {
        public string FileName;
        public string ContentType;
        public byte[] Bytes;
    }

    /// <summary>One request as the route handlers see it.</summary>
    internal sealed class Request
    {
        public string Method;
        public string Path;
        public string Token;
        public NameValueCollection Query;
        public JsonObject Json;
        public readonly Dictionary<string, string> Form = new Dictionary<string, string>();
        public readonly Dictionary<string, Upload> Files = new Dictionary<string, Upload>();
        public Match Match;

        public bool Has(string key) => (Json != null && Json.ContainsKey(key)) || Form.ContainsKey(key);

        /// <summary>The value under key in the JSON body or the form, as text; null when absent.</summary>
        public string Text(string key)
        {
            if (Json != null && Json.TryGetPropertyValue(key, out JsonNode node))
                return node == null ? null : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            return Form.TryGetValue(key, out string value) ? value : null;
        }

        /// <summary>The value under key as a whole number; null when absent or not a number.</summary>
        public int? Int(string key)
        {
            string text = Text(key);
            if (text != null && double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) && d == Math.Floor(d))
                return (int)d;
            return null;
        }

        public int Id => int.Parse(Match.Groups["id"].Value);

        public static Request Read(HttpListenerRequest http)
        {
            var request = new Request
            {
                Method = http.HttpMethod.ToUpperInvariant(),
                Path = http.Url.AbsolutePath,
                Query = http.QueryString,
            };
            string auth = http.Headers["Authorization"];
            if (auth != null && auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                request.Token = auth.Substring(7).Trim();

            byte[] body;
            using (var memory = new MemoryStream())
            {
                if (http.HasEntityBody) http.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            string type = http.ContentType ?? "";
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                ReadMultipart(body, Parameter(type, "boundary"), request);
            else if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                ReadUrlEncoded(Encoding.UTF8.GetString(body), request);
            else if (body.Length > 0)
                request.Json = JsonNode.Parse(body) as JsonObject ?? throw new FormatException("the body is not a JSON object");

            // The tunnelled verb: "_method" in a POST body.
            string tunnelled = request.Text("_method");
            if (request.Method == "POST" && !string.IsNullOrEmpty(tunnelled))
                request.Method = tunnelled.ToUpperInvariant();
            return request;
        }

        private static void ReadUrlEncoded(string body, Request request)
        {
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                request.Form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }

        /// <summary>Splits a multipart/form-data body at its boundary into fields and files.</summary>
        private static void ReadMultipart(byte[] body, string boundary, Request request)
        {
            if (string.IsNullOrEmpty(boundary)) throw new FormatException("multipart body without a boundary");
            byte[] first = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] next = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            byte[] headerEnd = { 13, 10, 13, 10 };

            int at = IndexOf(body, first, 0), delimiter = first.Length;
            while (at >= 0)
            {
                int start = at + delimiter;
                if (start + 2 <= body.Length && body[start] == '-' && body[start + 1] == '-') break; // closing boundary
                if (start + 2 <= body.Length && body[start] == '\r' && body[start + 1] == '\n') start += 2;

                int headersEnd = IndexOf(body, headerEnd, start);
                if (headersEnd < 0) break;
                int contentStart = headersEnd + 4;
                int contentEnd = IndexOf(body, next, contentStart);
                if (contentEnd < 0) break;

                string name = null, fileName = null, contentType = null;
                foreach (string line in Encoding.UTF8.GetString(body, start, headersEnd - start).Split("\r\n"))
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0) continue;
                    string header = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
                    if (header.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                    {
                        name = Parameter(value, "name");
                        fileName = Parameter(value, "filename");
                    }
                    else if (header.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        contentType = value;
                }
                byte[] content = body.AsSpan(contentStart, contentEnd - contentStart).ToArray();
                bool isFile = fileName != null || (contentType != null && !contentType.StartsWith("text/plain", StringComparison.OrdinalIgnoreCase));
                if (name != null)
                {
                    if (isFile)
                        request.Files[name] = new Upload { FileName = fileName, ContentType = contentType, Bytes = content };
                    else
                        request.Form[name] = Encoding.UTF8.GetString(content);
                }
                at = contentEnd;
                delimiter = next.Length;
            }
        }

        /// <summary>The value of a "key=value" parameter in a header value such as a content type.</summary>
        private static string Parameter(string headerValue, string key)
        {
            foreach (string part in headerValue.Split(';'))
            {
                string p = part.Trim();
                if (p.Length > key.Length && p[key.Length] == '=' && p.StartsWith(key, StringComparison.OrdinalIgnoreCase))
                    return p.Substring(key.Length + 1).Trim('"');
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            int found = data.AsSpan(from).IndexOf(pattern);
            return found < 0 ? -1 : from + found;
        }
    }
}
