// Stand-in for UnityEngine.Networking.UnityWebRequest: the GET runs for real on HttpClient.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task _task;

        public override bool isDone { get { return _task.IsCompleted; } }
    }

    public class UnityWebRequest : System.IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly string _url;
        private int _status;

        private UnityWebRequest(string url)
        {
            _url = url;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isHttpError { get { return _status >= 400; } }
        public bool isNetworkError { get { return _status == 0 && error != null; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation { _task = Send() };
        }

        public void Dispose()
        {
            // Dispose here only drops the downloaded bytes; Unity's frees the request's native
            // resources.
            downloadHandler.data = null;
        }

        private async Task Send()
        {
            try
            {
                using (var response = await _client.GetAsync(_url))
                {
                    _status = (int)response.StatusCode;
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    if (_status >= 400)
                    {
                        error = "HTTP/1.1 " + _status + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (System.Exception e)
            {
                error = e.Message;
            }
        }
    }
}
