// Stand-in for UnityEngine.Networking.UnityWebRequest: reads local files (plain paths and file:// URLs) when sent;
// any other URL fails with a connection error, as there is no network here.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;

        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        /// <summary>Done at once: the file is read, or the request fails.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = !url.Contains("://") ? url : url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : null;
            if (path == null || !File.Exists(path))
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host";
            }
            else
            {
                downloadHandler.bytes = File.ReadAllBytes(path);
                result = Result.Success;
            }
            isDone = true;
            return new UnityWebRequestAsyncOperation();
        }
    }
}
