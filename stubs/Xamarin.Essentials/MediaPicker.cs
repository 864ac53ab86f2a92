// Stand-in for Xamarin.Essentials.MediaPicker and FileResult: the camera and the gallery hand out
// a copy of the picture file found in the folder that setting "StubPictureFolder" names.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Camera and gallery; null when the folder holds no picture (as when the user cancels).
    /// </summary>
    public static class MediaPicker
    {
        public static bool IsCaptureSupported => true;

        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult(Take());

        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(Take());

        private static FileResult Take()
        {
            var path = StubData.TakePicture();
            return path == null ? null : new FileResult(path);
        }
    }

    public class FileResult
    {
        internal FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }
}
