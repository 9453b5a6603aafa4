/*
 * Wraps one download from the DownloadManager plugin and reports its outcome through
 * OnFileDownloaded with a success flag. The file object is created from the URL in the
 * constructor. StartDownloading attaches the status listener before it starts the transfer, so an
 * early status change is not missed.
 */
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using System;

namespace Solmedex.Helpers
{
    public class Downloader
    {
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        public IDownloadFile File { get; }

        public Downloader(string url)
        {
            File = CrossDownloadManager.Current.CreateDownloadFile(url);
        }

        public void StartDownloading(bool mobileNetworkAllowed)
        {
            // Reacts only to Status changes. COMPLETED raises the event with true and FAILED
            // raises it with false; any other status raises nothing.
            File.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(IDownloadFile.Status))
                {
                    return;
                }
                if (File.Status == DownloadFileStatus.COMPLETED)
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true));
                }
                else if (File.Status == DownloadFileStatus.FAILED)
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false));
                }
            };
            CrossDownloadManager.Current.Start(File, mobileNetworkAllowed);
        }
    }
}
