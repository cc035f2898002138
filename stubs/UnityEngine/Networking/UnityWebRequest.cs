// Stand-in for UnityEngine.Networking's UnityWebRequest (the engine does not run here): real HTTP over one shared HttpClient, redirected to GAME_SERVER_URL when that is set.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        Task task;
        string address;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get => address; set => address = new Uri(new Uri("http://localhost/"), value.Contains("://") || value.StartsWith("/") ? value : "http://" + value).AbsoluteUri; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm formData) => Post(uri, formData.data, "application/x-www-form-urlencoded");
        public static UnityWebRequest PostWwwForm(string uri, string form) => Post(uri, Encoding.UTF8.GetBytes(form ?? ""), "application/x-www-form-urlencoded");
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var field in formFields) form.AddField(field.Key, field.Value);
            return Post(uri, form);
        }

        static UnityWebRequest Post(string uri, byte[] body, string contentType)
        {
            var request = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            if (body.Length > 0) request.uploadHandler = new UploadHandlerRaw(body) { contentType = contentType };
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            headers[name] = value ?? throw new ArgumentException("Cannot set a Request header with a null");
        }

        /// <summary>Starts the request without blocking the frame loop; the operation is done when the response (or the failure) is in.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            var operation = new UnityWebRequestAsyncOperation();
            var context = SynchronizationContext.Current;
            task = Task.Run(Send);
            operation.finished = () => task.IsCompleted;
            task.ContinueWith(_ =>
            {
                // With no SynchronizationContext, the completed handlers run on the thread-pool
                // thread that finished the request, not on the frame loop as in Unity.
                if (context != null) context.Post(__ => operation.onCompleted?.Invoke(operation), null);
                else operation.onCompleted?.Invoke(operation);
            });
            return operation;
        }

        async Task Send()
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), Target(address));
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                    if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var header in headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using var response = await client.SendAsync(message, abort.Token).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync(abort.Token).ConfigureAwait(false);
                downloadHandler?.Receive(body);
                responseCode = (long)response.StatusCode;
                if (responseCode >= 400) error = $"HTTP/{response.Version.ToString(2)} {responseCode} {response.ReasonPhrase}";
                result = responseCode >= 400 ? Result.ProtocolError : Result.Success;
            }
            catch (Exception e)
            {
                // No timeout is set on the request, so HttpClient's default of 100 seconds ends it
                // as "Request timeout"; Unity's default timeout of 0 waits without limit.
                error = e switch
                {
                    HttpRequestException h when h.HttpRequestError == HttpRequestError.NameResolutionError => "Cannot resolve destination host",
                    HttpRequestException => "Cannot connect to destination host",
                    OperationCanceledException => abort.IsCancellationRequested ? "Request aborted" : "Request timeout",
                    _ => e.Message
                };
                result = Result.ConnectionError;
            }
        }

        /// <summary>The address asked for, or the same path and query on GAME_SERVER_URL's scheme, host and port when that is set.</summary>
        static Uri Target(string url)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server)) return new Uri(url);
            var to = new Uri(server);
            return new UriBuilder(url) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri;
        }

        public void Dispose()
        {
            if (task != null && !task.IsCompleted) abort.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }
}
