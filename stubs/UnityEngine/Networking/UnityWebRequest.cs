// Stand-in for UnityEngine.Networking.UnityWebRequest (GET): the request runs on HttpClient in the background and
// completes on the main thread at the next frame after the answer. Only this machine (loopback) is ever reached.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) : base(false)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Redirects are not followed here, so a 3xx answer completes with that status code.
        /// UnityWebRequest follows up to redirectLimit redirects, 32 by default.
        /// </summary>
        private static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation m_operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => !isNetworkError && responseCode >= 400;
        public bool isDone => m_operation != null && m_operation.isDone;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET");
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_operation = new UnityWebRequestAsyncOperation(this);
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https") || !uri.IsLoopback)
            {
                Fail("Cannot resolve destination host");
                return m_operation;
            }
            if (timeout > 0)
            {
                m_cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            }
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await s_client.GetAsync(uri, m_cancel.Token))
                    {
                        long code = (long)response.StatusCode;
                        string status = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                        EngineLoop.Post(() =>
                        {
                            responseCode = code;
                            error = code >= 400 ? status : null;
                            m_operation.isDone = true;
                        });
                    }
                }
                catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
                {
                    string message = m_cancel.IsCancellationRequested ? "Request timeout" : "Cannot connect to destination host";
                    EngineLoop.Post(() => Fail(message));
                }
            });
            return m_operation;
        }

        private void Fail(string message)
        {
            isNetworkError = true;
            error = message;
            m_operation.isDone = true;
        }

        public void Dispose()
        {
            m_cancel.Cancel();
        }
    }
}
