// Stand-in for the Downloader package, which the package registry does not serve: downloads a
// file over HTTP in one stream and raises the events the launcher listens to.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Downloader
{
    public class DownloadConfiguration
    {
        public int BufferBlockSize { get; set; } = 8192;
        public int ChunkCount { get; set; }
        public long MaximumBytesPerSecond { get; set; }
        public int MaxTryAgainOnFailover { get; set; }
        public long MaximumMemoryBufferBytes { get; set; }
        public bool ParallelDownload { get; set; }
        public int ParallelCount { get; set; }
        public int Timeout { get; set; }
        public bool RangeDownload { get; set; }
        public long RangeLow { get; set; }
        public long RangeHigh { get; set; }
        public bool ClearPackageOnCompletionWithFailure { get; set; }
        public long MinimumSizeOfChunking { get; set; }
        public bool ReserveStorageSpaceBeforeStartingDownload { get; set; }
    }

    public class DownloadStartedEventArgs : EventArgs
    {
        public string FileName { get; set; }
        public long TotalBytesToReceive { get; set; }
    }

    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public double ProgressPercentage { get; set; }
        public double AverageBytesPerSecondSpeed { get; set; }
    }

    public class DownloadService
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly DownloadConfiguration configuration;

        public DownloadService(DownloadConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public event EventHandler<DownloadStartedEventArgs> DownloadStarted;
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;

        /// <summary>A failed download does not throw: the file is removed and the error handed to DownloadFileCompleted.</summary>
        public async Task DownloadFileTaskAsync(string url, string fileName)
        {
            Exception error = null;
            try
            {
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    var total = response.Content.Headers.ContentLength ?? 0;
                    DownloadStarted?.Invoke(this, new DownloadStartedEventArgs { FileName = fileName, TotalBytesToReceive = total });

                    Directory.CreateDirectory(fileName.Substring(0, fileName.LastIndexOfAny(new[] { '\\', '/' }) + 1));
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = File.Create(fileName))
                    {
                        var buffer = new byte[configuration.BufferBlockSize];
                        var clock = Stopwatch.StartNew();
                        long received = 0;
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read);
                            received += read;
                            DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs
                            {
                                ProgressPercentage = total > 0 ? received * 100.0 / total : 0,
                                AverageBytesPerSecondSpeed = received / Math.Max(clock.Elapsed.TotalSeconds, 0.001)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }

            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, null));
        }
    }
}
