using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using System;

namespace Solmedex.Helpers
{
    public class Downloader
    {
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;
        private readonly string url;

        public Downloader(string url)
        {
            this.url = url;
        }

        public void StartDownloading(bool mobileNetworkAllowed)
        {
            var file = CrossDownloadManager.Current.CreateDownloadFile(url);
            file.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(IDownloadFile.Status))
                {
                    return;
                }
                if (file.Status == DownloadFileStatus.COMPLETED)
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true));
                }
                else if (file.Status == DownloadFileStatus.FAILED)
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false));
                }
            };
            CrossDownloadManager.Current.Start(file, mobileNetworkAllowed);
        }
    }
}
