// Stand-in for Unity's web download engine (UnityEngine): the fetch behind WWW and
// UnityWebRequest. http(s):// goes out through HttpClient on a background task (hosts named in
// WWW.HostRedirects go to this machine instead); file:// URLs and plain paths read the disk at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class WebFetch
    {
        /// <summary>
        /// A request that runs past 30 seconds fails here with "Request timeout"; Unity's WWW and
        /// UnityWebRequest, whose timeout is 0 by default, wait with no limit.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private volatile bool done;
        private byte[] data;
        private string error;
        private long received;

        public readonly string url;

        /// <summary>True once the whole answer (or the failure) is in.</summary>
        public bool IsDone { get { return done; } }

        /// <summary>Null while running and on success; the reason after a failure.</summary>
        public string Error { get { return done ? error : null; } }

        /// <summary>The bytes received; null while running.</summary>
        public byte[] Data { get { return done ? data : null; } }

        public long ReceivedBytes
        {
            get { return done && data != null ? data.Length : System.Threading.Interlocked.Read(ref received); }
        }

        public long ResponseCode { get; private set; }

        private WebFetch(string url)
        {
            this.url = url;
        }

        /// <summary>Starts a fetch: a GET, or a POST of postData with the given content type.</summary>
        public static WebFetch Start(string url, byte[] postData, string contentType)
        {
            WebFetch f = new WebFetch(url);
            string lower = (url ?? string.Empty).ToLowerInvariant();
            if (lower.StartsWith("http://") || lower.StartsWith("https://"))
            {
                string target = Redirect(url);
                Task.Run(() => f.RunHttp(target, postData, contentType));
            }
            else
            {
                f.ReadFile(url ?? string.Empty);
            }
            return f;
        }

        /// <summary>Sends a host named in WWW.HostRedirects to the address given there (plain http).</summary>
        internal static string Redirect(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return url;
            }
            string to;
            lock (WWW.HostRedirects)
            {
                if (!WWW.HostRedirects.TryGetValue(uri.Host, out to))
                {
                    foreach (KeyValuePair<string, string> pair in WWW.HostRedirects)
                    {
                        if (string.Equals(pair.Key, uri.Host, StringComparison.OrdinalIgnoreCase))
                        {
                            to = pair.Value;
                            break;
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(to))
            {
                return url;
            }
            string redirected = "http://" + to.TrimEnd('/') + uri.PathAndQuery;
            Debug.Log("WWW: " + uri.Host + " redirected to " + to);
            return redirected;
        }

        private async Task RunHttp(string target, byte[] postData, string contentType)
        {
            try
            {
                HttpResponseMessage response;
                if (postData != null)
                {
                    ByteArrayContent content = new ByteArrayContent(postData);
                    content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                    response = await client.PostAsync(target, content).ConfigureAwait(false);
                }
                else
                {
                    response = await client.GetAsync(target, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                }

                using (response)
                {
                    ResponseCode = (long)response.StatusCode;
                    using (Stream s = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (MemoryStream ms = new MemoryStream())
                    {
                        byte[] buffer = new byte[16384];
                        int n;
                        while ((n = await s.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                        {
                            ms.Write(buffer, 0, n);
                            System.Threading.Interlocked.Exchange(ref received, ms.Length);
                        }
                        data = ms.ToArray();
                    }
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e is TaskCanceledException ? "Request timeout" : e.Message;
                data = data ?? new byte[0];
            }
            done = true;
        }

        private void ReadFile(string location)
        {
            string path = location;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("file://".Length);
                if (path.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring("localhost".Length);
                }
                if (!File.Exists(path) && path.Contains("%"))
                {
                    path = Uri.UnescapeDataString(path);
                }
            }

            try
            {
                data = File.ReadAllBytes(path);
                ResponseCode = 200;
            }
            catch (Exception e)
            {
                data = new byte[0];
                error = "Couldn't open file " + path + ": " + e.Message;
                ResponseCode = 404;
            }
            done = true;
        }
    }
}
