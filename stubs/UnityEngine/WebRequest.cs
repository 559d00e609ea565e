// Stand-in for Unity's UnityWebRequest and DownloadHandler (UnityEngine.Networking): a GET with
// the same URL rules as WWW (http(s) on a background task, file:// and paths from disk).
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] received;

        public byte[] data { get { return received; } }

        public string text
        {
            get { return received == null ? null : Encoding.UTF8.GetString(received); }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private WebFetch fetch;

        public UnityWebRequest(string url)
        {
            this.url = url;
            downloadHandler = new DownloadHandler();
        }

        public string url { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        /// <summary>Starts the request; the operation is done when the answer is in.</summary>
        public AsyncOperation Send()
        {
            if (fetch == null)
            {
                fetch = WebFetch.Start(url, null, null);
            }
            return new WebRequestOperation(this);
        }

        public AsyncOperation SendWebRequest()
        {
            return Send();
        }

        public bool isDone
        {
            get
            {
                if (fetch == null || !fetch.IsDone)
                {
                    return false;
                }
                if (downloadHandler != null && downloadHandler.received == null)
                {
                    downloadHandler.received = fetch.Data;
                }
                return true;
            }
        }

        /// <summary>True once the request failed (it is also done then).</summary>
        public bool isError { get { return isDone && !string.IsNullOrEmpty(fetch.Error); } }

        public string error { get { return isDone ? fetch.Error : null; } }

        public long responseCode { get { return isDone ? fetch.ResponseCode : 0; } }

        public ulong downloadedBytes { get { return fetch == null ? 0UL : (ulong)fetch.ReceivedBytes; } }

        public void Dispose()
        {
        }
    }

    /// <summary>The operation Send returns: done when its request is.</summary>
    internal sealed class WebRequestOperation : AsyncOperation
    {
        private readonly UnityWebRequest request;

        internal WebRequestOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        public override bool isDone
        {
            get { return request.isDone; }
        }

        public override float progress
        {
            get { return request.isDone ? 1f : 0.5f; }
        }
    }
}
