// Stand-in for UnityEngine.WWW (Unity engine, the obsolete download class): there is no network here. A file://
// address (or a plain path) reads the file; any other address is done at once with the error "network
// unavailable in the stand-in" and no texture. It is a CustomYieldInstruction, so a coroutine waits on it.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] m_Bytes;
        Texture2D m_Texture;

        public WWW(string url)
        {
            this.url = url;
            string path = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                path = Uri.UnescapeDataString(url.Substring("file://".Length));
            else if (url.Contains("://"))
                path = null;

            if (path == null)
                error = "network unavailable in the stand-in";
            else if (!File.Exists(path))
                error = "file not found: " + path;
            else
                m_Bytes = File.ReadAllBytes(path);
            isDone = true;
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public override bool keepWaiting { get { return !isDone; } }

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && m_Bytes != null)
                {
                    var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) };
                    if (tex.LoadImage(m_Bytes))
                        m_Texture = tex;
                }
                return m_Texture;
            }
        }

        public void Dispose() { }
    }
}
