// Stands in for Plugin.Media: the gallery returns the picture file that the host or a test hands it; the camera is unavailable.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full,
        MaxWidthHeight
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; }
        public int CustomPhotoSize { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool? AllowCropping { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
        }
    }
}

namespace Plugin.Media
{
    public class Gallery
    {
        public string NextPicture { get; set; }

        public bool IsPickPhotoSupported => true;

        /// <summary>
        /// The camera is reported absent, and TakePhotoAsync always yields null; the plugin checks
        /// the device.
        /// </summary>
        public bool IsCameraAvailable => false;

        public bool IsTakePhotoSupported => false;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Hands out NextPicture once and clears it, showing no picker, unlike Plugin.Media.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync()
        {
            var path = NextPicture;
            NextPicture = null;
            return Task.FromResult(path == null ? null : new MediaFile(path));
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult<MediaFile>(null);
        }
    }

    public static class CrossMedia
    {
        public static Gallery Current { get; } = new Gallery();
    }
}
