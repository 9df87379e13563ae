// Stand-in for Unity's WWW and WWWForm: a real HTTP request (or file:// read) on a background thread; yield on it to wait.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0) fields.Append('&');
            fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        // application/x-www-form-urlencoded, UTF-8.
        public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    // The http_proxy address for every http:// URL, loopback hosts included (the runtime's WebProxy skips those).
    class EnvProxy : IWebProxy
    {
        readonly Uri address;

        public EnvProxy(Uri address) { this.address = address; }

        public ICredentials Credentials { get; set; }

        public Uri GetProxy(Uri destination) { return address; }

        public bool IsBypassed(Uri host) { return false; }
    }

    // GET without post data, POST with it. http:// requests go through the proxy named by http_proxy / HTTP_PROXY when set.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string url;
        volatile bool m_Done;
        volatile HttpWebRequest m_Request;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Texture2D m_Texture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            new Thread(() => Fetch(postData, h)) { IsBackground = true, Name = "WWW" }.Start();
        }

        public override bool keepWaiting { get { return !m_Done; } }

        // null on success; the HTTP status ("404 Not Found") or the failure's message otherwise.
        public string error { get { return m_Done ? m_Error : null; } }

        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public Texture2D texture
        {
            get
            {
                if (!m_Done) return Texture2D.FromBytes(new byte[0]);
                return m_Texture ?? (m_Texture = Texture2D.FromBytes(m_Bytes));
            }
        }

        public void Dispose()
        {
            var r = m_Request;
            if (r != null && !m_Done) r.Abort();
        }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring(7));
                    if (!File.Exists(path)) m_Error = "Couldn't open file " + path;
                    else m_Bytes = File.ReadAllBytes(path);
                    return;
                }

                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Proxy = null;
                string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
                if (!string.IsNullOrEmpty(proxy) && req.RequestUri.Scheme == Uri.UriSchemeHttp)
                    req.Proxy = new EnvProxy(new Uri(proxy.Contains("://") ? proxy : "http://" + proxy));
                req.Method = postData == null ? "GET" : "POST";
                foreach (var kv in headers)
                {
                    switch (kv.Key.ToLowerInvariant())
                    {
                        case "content-type": req.ContentType = kv.Value; break;
                        case "user-agent": req.UserAgent = kv.Value; break;
                        case "accept": req.Accept = kv.Value; break;
                        default: req.Headers[kv.Key] = kv.Value; break;
                    }
                }
                m_Request = req;
                if (postData != null)
                {
                    if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
                    req.ContentLength = postData.Length;
                    using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }

                HttpWebResponse resp;
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse) { resp = (HttpWebResponse)e.Response; }
                using (resp)
                {
                    var ms = new MemoryStream();
                    using (var s = resp.GetResponseStream()) s.CopyTo(ms);
                    m_Bytes = ms.ToArray();
                    int code = (int)resp.StatusCode;
                    if (code < 200 || code > 299) m_Error = code + " " + resp.StatusDescription;
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }
    }
}
