// Stands in for Xamarin.Essentials.MediaPicker and FileResult: the stand-in phone's gallery and camera
// hand back a small picture they write to the app's cache folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        // A 16 x 12 pixel blue PNG: the picture the stand-in camera takes and the gallery holds.
        const string Picture = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAMCAIAAADkharWAAAAFUlEQVR42mMwTltFEmIY1TCqATsCAO7H8kE3XvaKAAAAAElFTkSuQmCC";

        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(Write("IMG"));

        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult(Write("CAMERA"));

        static FileResult Write(string prefix)
        {
            var path = Path.Combine(FileSystem.CacheDirectory, $"{prefix}_{DateTime.Now:yyyyMMdd_HHmmssfff}.png");
            File.WriteAllBytes(path, Convert.FromBase64String(Picture));
            return new FileResult(path);
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        /// <summary>
        /// Each call opens a new stream over the file.
        /// </summary>
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }
}
