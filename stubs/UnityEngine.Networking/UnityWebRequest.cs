// Stand-in for UnityWebRequest (UnityEngine.Networking) on a device without a network: a file://
// address reads the file; any other address fails with a network error, as it does offline.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    /// <summary>
    /// SendWebRequest finishes the whole request before it returns, so isDone is already true on
    /// the returned operation, while Unity runs a web request asynchronously and sets isDone on a
    /// later frame.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            isDone = false;
        }

        internal void Complete()
        {
            isDone = true;
        }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }

        internal virtual void Received(byte[] bytes)
        {
            data = bytes;
        }

        /// <summary>
        /// Does nothing here; Unity's download handlers free their native buffers when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Received(byte[] bytes)
        {
            base.Received(bytes);
            Texture2D image = new Texture2D();
            image.LoadImage(bytes);
            int width;
            int height;
            if (ImageSize(bytes, out width, out height))
            {
                image.width = width;
                image.height = height;
            }
            texture = image;
        }

        /// <summary>The downloaded texture, or null when the request failed.</summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            DownloadHandlerTexture handler = www.downloadHandler as DownloadHandlerTexture;
            if (handler == null)
                throw new InvalidOperationException("The request has no texture download handler");
            return handler.texture;
        }

        /// <summary>Width and height from a PNG or JPEG header.</summary>
        private static bool ImageSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return true;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
                return false;
            int i = 2;
            while (i + 9 < b.Length && b[i] == 0xFF)
            {
                int marker = b[i + 1];
                int length = (b[i + 2] << 8) | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (b[i + 5] << 8) | b[i + 6];
                    width = (b[i + 7] << 8) | b[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        private string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation(this);
            if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string path = "/" + Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
                if (File.Exists(path))
                {
                    if (downloadHandler != null)
                        downloadHandler.Received(File.ReadAllBytes(path));
                }
                else
                {
                    error = "Cannot connect to destination host";
                }
            }
            else
            {
                error = "Cannot resolve destination host";
            }
            operation.Complete();
            return operation;
        }

        /// <summary>
        /// Does nothing here; in Unity, disposing a request releases its native resources and those
        /// of its handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandlerTexture());
        }
    }
}
