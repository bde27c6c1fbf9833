// Stand-in for UnityEngine.Networking: web requests that really fetch. An http or https URL is
// fetched with HttpClient; a file:// URL or a plain path reads the file. The request runs in the
// background and its operation completes on a later frame (at the start of the first frame after
// the answer came), so a coroutine that yields it resumes after that frame's Update. As frames take
// real time in the engine, a frame waits for requests in flight up to its length in real time. Texture and
// audio requests decode what they fetched: PNG or JPG with StbImageSharp, WAV (PCM 8, 16, 24 or
// 32 bits, or 32-bit float) into an AudioClip's samples.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }

        /// <summary>Turns what was fetched into what this handler gives; an error message if it cannot.</summary>
        internal virtual string Process(UnityWebRequest request) => null;

        public void Dispose() { }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override string Process(UnityWebRequest request)
        {
            texture = Texture2D.Decode(data);
            if (texture == null) return "Failed to decode the downloaded image";
            texture.name = Path.GetFileNameWithoutExtension(new Uri(request.FullUrl).LocalPath);
            return null;
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly AudioType audioType;
        private AudioClip clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType) => this.audioType = audioType;

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.clip;

        internal override string Process(UnityWebRequest request)
        {
            if (audioType != AudioType.WAV) return "The stand-in decodes WAV audio only";
            clip = Wav.Read(data, Path.GetFileNameWithoutExtension(new Uri(request.FullUrl).LocalPath));
            return clip == null ? "Failed to decode the downloaded audio" : null;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private Task<(long code, byte[] body, string error, bool networkError)> task;
        private UnityWebRequestAsyncOperation operation;

        static UnityWebRequest()
        {
            Host.FrameStarting += Poll;
            Host.Resetting += () =>
            {
                foreach (var request in inFlight.ToArray()) request.cancel.Cancel();
                inFlight.Clear();
            };
        }

        private readonly string url;
        private readonly string method;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }

        /// <summary>The host could not be reached, or the file could not be read.</summary>
        public bool isNetworkError { get; private set; }

        /// <summary>The server answered with an error status (400 and above).</summary>
        public bool isHttpError { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };

        /// <summary>The URL with a plain path turned into a file:// URL.</summary>
        internal string FullUrl => Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.AbsoluteUri : new Uri(Path.GetFullPath(url)).AbsoluteUri;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            operation = new UnityWebRequestAsyncOperation();
            task = Fetch(url, method, cancel.Token);
            inFlight.Add(this);
            return operation;
        }

        private static async Task<(long, byte[], string, bool)> Fetch(string url, string method, CancellationToken token)
        {
            Uri uri;
            try { uri = Uri.TryCreate(url, UriKind.Absolute, out var absolute) ? absolute : new Uri(Path.GetFullPath(url)); }
            catch (Exception e) { return (0, null, e.Message, true); }
            if (uri.IsFile)
            {
                try { return (200, await File.ReadAllBytesAsync(uri.LocalPath, token), null, false); }
                catch (Exception) { return (0, null, "Cannot connect to destination host", true); }
            }
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                using var response = await client.SendAsync(message, token);
                var body = await response.Content.ReadAsByteArrayAsync(token);
                long code = (long)response.StatusCode;
                return code >= 400 ? (code, body, $"HTTP/1.1 {code} {response.ReasonPhrase}", false) : (code, body, null, false);
            }
            catch (Exception e) { return (0, null, e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host", true); }
        }

        /// <summary>
        /// Frames take real time in the engine: while requests are in flight, a frame waits for
        /// them up to its own length in real time before it goes on.
        /// </summary>
        private static void Poll()
        {
            if (inFlight.Count == 0) return;
            var pending = inFlight.Select(r => (Task)r.task).ToArray();
            try { Task.WaitAll(pending, TimeSpan.FromSeconds(Math.Max(Time.unscaledDeltaTime, 0.001f))); }
            catch (AggregateException) { }
            foreach (var request in inFlight.ToArray())
            {
                if (!request.task.IsCompleted) continue;
                inFlight.Remove(request);
                request.Finish(request.task.Result);
            }
        }

        private void Finish((long code, byte[] body, string error, bool networkError) result)
        {
            error = result.error;
            isNetworkError = result.networkError;
            isHttpError = !result.networkError && result.code >= 400;
            if (downloadHandler != null)
            {
                downloadHandler.data = result.body;
                if (error == null && result.body != null) error = downloadHandler.Process(this);
            }
            operation.Complete();
        }

        public void Dispose()
        {
            cancel.Cancel();
            inFlight.Remove(this);
            downloadHandler?.Dispose();
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }

    /// <summary>Reads a RIFF WAVE file's format and data chunks into a clip.</summary>
    internal static class Wav
    {
        public static AudioClip Read(byte[] bytes, string name)
        {
            if (bytes == null || bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE") return null;
            int format = 0, channels = 0, rate = 0, bits = 0;
            int at = 12;
            while (at + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(bytes, at, 4);
                int size = BitConverter.ToInt32(bytes, at + 4);
                int body = at + 8;
                if (size < 0 || body + size > bytes.Length) size = bytes.Length - body;
                if (id == "fmt " && size >= 16)
                {
                    format = BitConverter.ToUInt16(bytes, body);
                    channels = BitConverter.ToUInt16(bytes, body + 2);
                    rate = BitConverter.ToInt32(bytes, body + 4);
                    bits = BitConverter.ToUInt16(bytes, body + 14);
                    // WAVE_FORMAT_EXTENSIBLE keeps the real format at the start of its sub-format GUID.
                    if (format == 0xFFFE && size >= 26) format = BitConverter.ToUInt16(bytes, body + 24);
                }
                else if (id == "data")
                {
                    return Samples(bytes, body, size, format, channels, rate, bits, name);
                }
                at = body + size + (size & 1);
            }
            return null;
        }

        private static AudioClip Samples(byte[] bytes, int start, int size, int format, int channels, int rate, int bits, string name)
        {
            bool pcm = format == 1 && (bits == 8 || bits == 16 || bits == 24 || bits == 32);
            bool ieee = format == 3 && bits == 32;
            if (!pcm && !ieee || channels <= 0 || rate <= 0) return null;
            int width = bits / 8;
            int frames = size / (width * channels);
            if (frames <= 0) return null;
            var data = new float[frames * channels];
            for (int i = 0; i < data.Length; i++)
            {
                int p = start + i * width;
                data[i] = ieee ? BitConverter.ToSingle(bytes, p)
                    : bits == 8 ? (bytes[p] - 128) / 128f
                    : bits == 16 ? BitConverter.ToInt16(bytes, p) / 32768f
                    : bits == 24 ? ((bytes[p] | bytes[p + 1] << 8 | (sbyte)bytes[p + 2] << 16)) / 8388608f
                    : BitConverter.ToInt32(bytes, p) / 2147483648f;
            }
            var clip = AudioClip.Create(name, frames, channels, rate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}
