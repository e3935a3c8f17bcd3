// Stand-in for Unity: a web request is a real HTTP GET, sent in the background.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        /// <summary>
        /// Unity's Result also has DataProcessingError; this stub never gives it.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
        }

        private static readonly HttpClient client = new HttpClient();
        private readonly string uri;

        private UnityWebRequest(string uri) => this.uri = uri;

        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage response = await client.GetAsync(uri);
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    // Error text is HTTP and the status number only; Unity's also names the
                    // version and reason.
                    error = response.IsSuccessStatusCode ? null : "HTTP " + (int)response.StatusCode;
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.Message;
                }
                operation.isDone = true;
            });
            return operation;
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }
}
