// Stand-in for Unity's WWW and WWWForm (UnityEngine): a download that a coroutine can wait on with
// `yield return www`. http(s):// runs on a background task; file:// URLs and plain paths are read
// from disk at once (so isDone is already true after the constructor).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>Form fields posted as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    /// <summary>
    /// A download. As a custom yield instruction it keeps a coroutine waiting (one frame at a
    /// time) until the download is done.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Host name -> "127.0.0.1:port": requests to such a host go to this machine over plain
        /// http instead, keeping the path and query (e.g. a stand-in for a web API).
        /// </summary>
        public static readonly Dictionary<string, string> HostRedirects = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private readonly WebFetch fetch;
        private Texture2D tex;

        public WWW(string url)
        {
            this.url = url;
            fetch = WebFetch.Start(url, null, null);
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            fetch = WebFetch.Start(url, form == null ? null : form.data, "application/x-www-form-urlencoded");
        }

        public string url { get; private set; }

        public bool isDone { get { return fetch.IsDone; } }

        /// <summary>Null or empty on success (and while running); the failure reason otherwise.</summary>
        public string error { get { return fetch.Error; } }

        public float progress { get { return fetch.IsDone ? 1f : 0.5f; } }

        /// <summary>The bytes received; empty while running.</summary>
        public byte[] bytes { get { return fetch.Data ?? new byte[0]; } }

        /// <summary>The answer as UTF-8 text; empty while running.</summary>
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>
        /// A texture for the downloaded image. Images are not decoded here: it is a blank
        /// texture named after the URL.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = AssetLoader.MakeTexture(2, 2);
                    tex.name = url;
                }
                return tex;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>Keeps a coroutine that yields this waiting while the download runs.</summary>
        public override bool keepWaiting
        {
            get { return !fetch.IsDone; }
        }
    }
}
