// Stand-in for Plugin.Media (CrossMedia, MediaFile): the device's gallery and camera. Picking and taking a photo both give the newest file in $SELNONIX_DATA/gallery/, or null when there is none (as when the user cancels).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaDevice();
    }

    internal class MediaDevice : IMedia
    {
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// The options are ignored: no resizing to CustomPhotoSize, no saving to an album or under
        /// Directory/Name. Taking a photo writes no new file, unlike the plugin, which saves the
        /// captured picture.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Newest());

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Newest());

        private static MediaFile Newest()
        {
            var galleria = new DirectoryInfo(DatiDispositivo.Percorso("gallery"));
            if (!galleria.Exists)
            {
                return null;
            }
            var file = galleria.GetFiles()
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .ThenBy(f => f.Name, StringComparer.Ordinal)
                .FirstOrDefault();
            return file == null ? null : new MediaFile(file.FullName);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public enum PhotoSize
    {
        Custom
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        public bool AllowCropping { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        private readonly string percorso;
        private bool chiuso;

        internal MediaFile(string percorso)
        {
            this.percorso = percorso;
        }

        // Each call opens a new stream; once the file is disposed it gives no more streams.
        public Stream GetStream()
        {
            if (chiuso)
            {
                throw new ObjectDisposedException(nameof(MediaFile));
            }
            return File.OpenRead(percorso);
        }

        public void Dispose()
        {
            chiuso = true;
        }
    }
}
