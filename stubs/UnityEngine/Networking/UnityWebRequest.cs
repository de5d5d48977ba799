// Part of the engine stand-in (stubs/UnityEngine): UnityWebRequest and its handlers, handed on to System.Net.Http.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] _data;
        public byte[] data => _data;
        public string contentType { get; set; }
        public float progress { get; internal set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { _data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] _data;
        public bool isDone { get; internal set; }
        public byte[] data => _data;
        public string text => _data == null ? null : Encoding.UTF8.GetString(_data);
        internal virtual void received(byte[] body, long code) { _data = body; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>A bundle downloaded with success is a placeholder bundle named after the URL's file; a versioned one is then cached.</summary>
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string _url;
        readonly uint? _version;
        bool _ok;
        AssetBundle _bundle;
        /// <summary>
        /// The crc argument is dropped in this stub, so a checksum mismatch never fails the
        /// download. Unity compares a nonzero crc with the downloaded bundle's checksum and refuses
        /// to load the bundle when they differ.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { _url = url; }
        /// <summary>
        /// Here too the crc is ignored. Only the version is kept, and it is used only to mark the
        /// URL as cached after a status below 400.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { _url = url; _version = version; }
        internal override void received(byte[] body, long code)
        {
            base.received(body, code);
            _ok = code < 400;
            if (_ok && _version.HasValue) Caching.markCached(_url, (int)_version.Value, body.Length);
        }
        public AssetBundle assetBundle => _bundle ?? (_bundle = isDone && _ok ? new AssetBundle(System.IO.Path.GetFileNameWithoutExtension(new Uri(_url).AbsolutePath)) : null);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        System.Threading.CancellationTokenSource _cancel;
        UnityWebRequestAsyncOperation _op;
        volatile bool _done;
        long _received, _expected = -1;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public bool isDone => _done;
        public string error { get; private set; }
        public bool isNetworkError => _done && error != null && responseCode == 0;
        public bool isHttpError => _done && responseCode >= 400;
        public bool isError => isNetworkError;
        public long responseCode { get; private set; }
        public ulong downloadedBytes => (ulong)System.Threading.Interlocked.Read(ref _received);
        public float downloadProgress => _done ? 1f : _expected > 0 ? (float)downloadedBytes / _expected : _expected == 0 ? 0.5f : -1f;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u);
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null);

        public void SetRequestHeader(string name, string value) { _headers[name] = value; }
        public string GetRequestHeader(string name) => _headers.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        /// <summary>Starts the request on the thread pool; the returned operation completes on the first frame after it ends.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_op != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            _op = new UnityWebRequestAsyncOperation { webRequest = this };
            _cancel = timeout > 0 ? new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new System.Threading.CancellationTokenSource();
            Task.Run(run);
            Action poll = null;
            poll = () => { if (_done) _op.finish(); else EngineLoop.onNextFrame(poll); };
            EngineLoop.onNextFrame(poll);
            return _op;
        }

        async Task run()
        {
            try
            {
                using (var msg = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (uploadHandler?.data != null)
                    {
                        msg.Content = new ByteArrayContent(uploadHandler.data);
                        var type = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                        msg.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                    }
                    foreach (var h in _headers)
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null && !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (var resp = await Client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
                    {
                        _expected = resp.Content.Headers.ContentLength ?? -1;
                        var buffer = new System.IO.MemoryStream();
                        using (var stream = await resp.Content.ReadAsStreamAsync(_cancel.Token))
                        {
                            var chunk = new byte[16384];
                            int n;
                            while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, _cancel.Token)) > 0)
                            { buffer.Write(chunk, 0, n); System.Threading.Interlocked.Add(ref _received, n); }
                        }
                        responseCode = (long)resp.StatusCode;
                        if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                        downloadHandler?.received(buffer.ToArray(), responseCode);
                    }
                }
            }
            catch (OperationCanceledException) { error = _cancel.IsCancellationRequested && timeout > 0 ? "Request timeout" : "Request aborted"; }
            catch (Exception e) { error = e is HttpRequestException h && h.InnerException != null ? h.InnerException.Message : e.Message; }
            if (downloadHandler != null) downloadHandler.isDone = true;
            _done = true;
        }

        public void Abort() { _cancel?.Cancel(); }

        public void Dispose()
        {
            if (!_done) _cancel?.Cancel();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }
}
