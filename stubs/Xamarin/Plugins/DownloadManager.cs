// Stands in for Plugin.DownloadManager (downloads over HTTP into a temporary folder).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager.Abstractions
{
    public enum DownloadFileStatus
    {
        INITIALIZED,
        PENDING,
        RUNNING,
        PAUSED,
        COMPLETED,
        FAILED,
        CANCELED
    }

    public interface IDownloadFile : INotifyPropertyChanged
    {
        string Url { get; }
        DownloadFileStatus Status { get; }
        string DestinationPathName { get; }
        float TotalBytesExpected { get; }
        float TotalBytesWritten { get; }
    }

    public interface IDownloadManager
    {
        IEnumerable<IDownloadFile> Queue { get; }
        Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }
        IDownloadFile CreateDownloadFile(string url);
        void Start(IDownloadFile file, bool mobileNetworkAllowed = true);
    }
}

namespace Plugin.DownloadManager
{
    public static class CrossDownloadManager
    {
        public static IDownloadManager Current { get; } = new HttpDownloadManager();
    }

    public class DownloadFile : IDownloadFile
    {
        private DownloadFileStatus status;

        public DownloadFile(string url)
        {
            Url = url;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Url { get; }

        public string DestinationPathName { get; set; }

        public float TotalBytesExpected { get; private set; }

        public float TotalBytesWritten { get; private set; }

        public void Written(int bytes)
        {
            TotalBytesExpected = TotalBytesWritten = bytes;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalBytesWritten)));
        }

        public DownloadFileStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                if (status != value)
                {
                    status = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
                }
            }
        }
    }

    public class HttpDownloadManager : IDownloadManager
    {
        public static List<string> Finished { get; } = new List<string>();

        private static readonly HttpClient client = new HttpClient();
        private readonly List<IDownloadFile> queue = new List<IDownloadFile>();

        public IEnumerable<IDownloadFile> Queue
        {
            get
            {
                lock (queue)
                {
                    return queue.ToArray();
                }
            }
        }

        public Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }

        public IDownloadFile CreateDownloadFile(string url)
        {
            return new DownloadFile(url);
        }

        /// <summary>
        /// mobileNetworkAllowed is ignored here; the plugin hands it to the platform download
        /// service to keep downloads off mobile data.
        /// </summary>
        public void Start(IDownloadFile file, bool mobileNetworkAllowed = true)
        {
            lock (queue)
            {
                queue.Add(file);
            }
            _ = DownloadAsync((DownloadFile)file);
        }

        private async Task DownloadAsync(DownloadFile file)
        {
            try
            {
                file.Status = DownloadFileStatus.RUNNING;
                var path = PathNameForDownloadedFile?.Invoke(file);
                if (string.IsNullOrEmpty(path))
                {
                    var name = Path.GetFileName(new Uri(file.Url).LocalPath);
                    path = Path.Combine(Path.GetTempPath(), "Solmedex", name == "" ? "download" : name);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Fetches the whole body into memory and reports the size once, after writing,
                // while the plugin updates TotalBytesWritten as data arrives; Status also goes
                // straight to RUNNING here, never PENDING.
                var bytes = await client.GetByteArrayAsync(file.Url);
                await File.WriteAllBytesAsync(path, bytes);
                file.DestinationPathName = path;
                file.Written(bytes.Length);
                lock (Finished)
                {
                    Finished.Add(path);
                }
                file.Status = DownloadFileStatus.COMPLETED;
            }
            catch (Exception)
            {
                file.Status = DownloadFileStatus.FAILED;
            }
            finally
            {
                lock (queue)
                {
                    queue.Remove(file);
                }
            }
        }
    }
}
