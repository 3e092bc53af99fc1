// Stands in for FFImageLoading's ImageService, TaskParameter and the AsJPGStreamAsync extension: loading a
// picture from a stream and handing it back for upload. The stand-in has no image codec, so the
// picture's bytes come back as they were read; DownSample is recorded but not applied.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Work;

namespace FFImageLoading
{
    public class ImageService
    {
        static readonly Lazy<ImageService> instance = new Lazy<ImageService>(() => new ImageService());

        public static ImageService Instance => instance.Value;

        public TaskParameter LoadStream(Func<CancellationToken, Task<Stream>> stream) => new TaskParameter(stream);
    }

    public static class TaskParameterExtensions
    {
        /// <summary>
        /// Reads the whole source stream and returns its bytes in a new stream at position 0.
        /// </summary>
        public static async Task<Stream> AsJPGStreamAsync(this TaskParameter parameters, int quality = 90)
        {
            var result = new MemoryStream();
            using (var source = await parameters.Stream(CancellationToken.None))
            {
                await source.CopyToAsync(result);
            }
            result.Position = 0;
            return result;
        }
    }
}

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        internal TaskParameter(Func<CancellationToken, Task<Stream>> stream)
        {
            Stream = stream;
        }

        public Func<CancellationToken, Task<Stream>> Stream { get; }

        public Tuple<int, int> DownSampleSize { get; private set; }

        public TaskParameter DownSample(int width = 0, int height = 0, bool? allowUpscale = null)
        {
            DownSampleSize = Tuple.Create(width, height);
            return this;
        }
    }
}
