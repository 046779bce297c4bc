// Stand-in for Unity's UnityEngine.Networking web requests: real HTTP through HttpClient, run on the thread pool;
// callers poll isDone (or yield the returned operation) from the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";

        static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false })
            { Timeout = Timeout.InfiniteTimeSpan };

        readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        volatile bool _done, _sent;
        long _received, _expected = -1;
        UnityWebRequestAsyncOperation _op;
        internal Task Running;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => _done;
        public bool isHttpError => _done && responseCode >= 400;
        public bool isNetworkError { get; private set; }
        public float downloadProgress
        {
            get
            {
                if (_done) return 1f;
                long exp = Interlocked.Read(ref _expected);
                return exp > 0 ? Math.Min(1f, Interlocked.Read(ref _received) / (float)exp) : 0f;
            }
        }
        /// <summary>
        /// Jumps from 0 to 1 once response headers arrive, with none of the fractional upload
        /// progress Unity reports while a body is being sent.
        /// </summary>
        public float uploadProgress => _done || _sent ? 1f : 0f;
        internal long ReceivedBytes => Interlocked.Read(ref _received);
        internal long ExpectedBytes => Interlocked.Read(ref _expected);

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT)
                { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(bodyData) };

        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        /// <summary>
        /// Accepts headers even after the request has been sent, where Unity throws; a header added
        /// that late is never sent here.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Header name cannot be empty");
            _headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            _headers.Add(new KeyValuePair<string, string>(name, value ?? ""));
        }

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_op != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            _op = new UnityWebRequestAsyncOperation(this);
            Running = Task.Run(Run);
            return _op;
        }

        HttpRequestMessage BuildMessage()
        {
            var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), new Uri(url, UriKind.Absolute));
            if (uploadHandler != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                if (!string.IsNullOrEmpty(uploadHandler.contentType))
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in _headers)
            {
                if (msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                msg.Content ??= new ByteArrayContent(Array.Empty<byte>());
                msg.Content.Headers.Remove(h.Key);
                msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return msg;
        }

        async Task Run()
        {
            try
            {
                if (timeout > 0) _cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                using (var msg = BuildMessage())
                using (var resp = await Client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, _cts.Token))
                {
                    _sent = true;
                    responseCode = (long)resp.StatusCode;
                    Interlocked.Exchange(ref _expected, resp.Content.Headers.ContentLength ?? -1);
                    var buf = new MemoryStream();
                    using (var s = await resp.Content.ReadAsStreamAsync(_cts.Token))
                    {
                        var chunk = new byte[16384];
                        int n;
                        while ((n = await s.ReadAsync(chunk, 0, chunk.Length, _cts.Token)) > 0)
                        {
                            buf.Write(chunk, 0, n);
                            Interlocked.Add(ref _received, n);
                        }
                    }
                    downloadHandler?.Receive(buf.ToArray());
                    if (responseCode >= 400)
                        error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                isNetworkError = true;
                error = _disposed ? "Request aborted" : "Request timeout";
            }
            catch (UriFormatException e)
            {
                isNetworkError = true;
                error = "Malformed URL (" + e.Message + ")";
            }
            catch (Exception e)
            {
                isNetworkError = true;
                // Every other failure, a host name that does not resolve included, gets this one
                // message with the exception text appended, whereas Unity reports failures such as
                // "Cannot resolve destination host" under their own messages.
                error = "Cannot connect to destination host (" + (e.InnerException ?? e).Message + ")";
            }
            _done = true;
            _op.Finish();
        }

        volatile bool _disposed;

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (!_done) _cts.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest _request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { _request = request; }
        public override float progress => _request.downloadProgress;
        internal void Finish() => SetDone();
    }

    public abstract class DownloadHandler
    {
        volatile byte[] _bytes;
        public byte[] data => _bytes;
        public string text => _bytes == null ? null : Encoding.UTF8.GetString(_bytes);
        internal virtual void Receive(byte[] bytes) { _bytes = bytes; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
