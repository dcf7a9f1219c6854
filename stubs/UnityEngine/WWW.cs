// Unity engine stand-in: WWW requests (file://, http(s):// and ftp://, for real) and asset bundles.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        private readonly string m_url;
        private Task<byte[]> m_task;
        private byte[] m_bytes;
        private string m_error;
        private bool m_done;
        private AssetBundle m_assetBundle;
        private bool m_bundleRead;

        public WWW(string url)
        {
            m_url = url ?? string.Empty;
            Uri uri;
            if (!Uri.TryCreate(m_url, UriKind.Absolute, out uri))
            {
                Finish(null, "Unsupported URL");
                return;
            }
            if (uri.IsFile)
            {
                // A local file is read at once.
                try
                {
                    Finish(File.ReadAllBytes(uri.LocalPath), null);
                }
                catch (Exception e)
                {
                    Finish(null, "Couldn't open file " + uri.LocalPath + " (" + e.GetType().Name + ")");
                }
                return;
            }
            if (uri.Scheme == "http" || uri.Scheme == "https")
                m_task = GetHttp(uri);
            else if (uri.Scheme == "ftp")
                m_task = Task.Run(() => GetFtp(uri));
            else
                Finish(null, "Unsupported URL");
            if (m_task != null)
                EngineRuntime.RegisterRequest(m_task);
        }

        private static async Task<byte[]> GetHttp(Uri uri)
        {
            using (HttpResponseMessage response = await s_http.GetAsync(uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                    throw new WebException((int)response.StatusCode + " " + response.ReasonPhrase);
                return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }
        }

        // The query part of an address is not part of an FTP path. Uri keeps a "?" of an ftp://
        // address in the path, so the address is cut at it.
        private static byte[] GetFtp(Uri uri)
        {
            string address = uri.OriginalString;
            Uri path = new Uri(address.Contains("?") ? address.Substring(0, address.IndexOf('?')) : address);
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(path);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.UseBinary = true;
            request.UsePassive = true;
            request.Timeout = 10000;
            request.Credentials = new NetworkCredential("anonymous", "player@localhost");
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private void Finish(byte[] bytes, string error)
        {
            m_bytes = bytes;
            m_error = error;
            m_done = true;
        }

        public string url
        {
            get { return m_url; }
        }

        public bool isDone
        {
            get
            {
                if (!m_done && m_task != null && m_task.IsCompleted)
                {
                    if (m_task.IsFaulted)
                    {
                        Exception e = m_task.Exception.GetBaseException();
                        Finish(null, e.Message);
                    }
                    else if (m_task.IsCanceled)
                    {
                        Finish(null, "Request timeout");
                    }
                    else
                    {
                        Finish(m_task.Result, null);
                    }
                }
                return m_done;
            }
        }

        public string error
        {
            get { return isDone ? m_error : null; }
        }

        public float progress
        {
            // Stays at 0.5 until the request ends, while Unity reports real download progress.
            get { return isDone ? 1f : 0.5f; }
        }

        public byte[] bytes
        {
            get { return isDone && m_bytes != null ? m_bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_bundleRead && isDone && m_error == null)
                {
                    m_bundleRead = true;
                    Object asset = Assets.Parse(bytes, Path.GetFileNameWithoutExtension(new Uri(m_url).AbsolutePath));
                    if (asset == null)
                        Debug.LogError("The asset bundle '" + m_url + "' can't be loaded because it was not built with the right version or build target.");
                    else
                        m_assetBundle = new AssetBundle(asset);
                }
                return m_assetBundle;
            }
        }

        /// <summary>
        /// Empty, unlike Unity's Dispose, which aborts a running request; a started request here
        /// still runs to its end.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class AssetBundle : Object
    {
        private Object m_mainAsset;

        internal AssetBundle(Object mainAsset)
        {
            m_mainAsset = mainAsset;
            name = mainAsset.name;
        }

        public Object mainAsset
        {
            get { return m_mainAsset; }
        }

        /// <summary>
        /// Only the main asset is marked destroyed when asked; nothing else is released.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && m_mainAsset != null)
                m_mainAsset.m_destroyed = true;
            m_mainAsset = null;
        }
    }
}
