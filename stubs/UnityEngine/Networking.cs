// Stand-in for the Unity engine's web requests (a host that is not rebuilt here): a form is really
// posted with HttpClient, without blocking the frames; a coroutine that yields the operation waits until
// the answer is in. HttpClient honours the standard http_proxy setting.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task sending;
        public override bool isDone => sending.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient();
        string url;
        WWWForm form;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest { url = uri, form = form };

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { sending = Send() };

        async Task Send()
        {
            try
            {
                HttpResponseMessage answer = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                downloadHandler.text = await answer.Content.ReadAsStringAsync();
                result = answer.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!answer.IsSuccessStatusCode)
                    error = "HTTP/1.1 " + (int)answer.StatusCode + " " + answer.ReasonPhrase;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, while Unity's releases the request's native
        /// resources; HttpClient here is shared and stays open.
        /// </summary>
        public void Dispose() { }
    }
}
