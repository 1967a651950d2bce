using Downloader;
using Launcher.Share;
using Launcher.Share.Extensions;
using Launcher.Share.Interfaces;
using Launcher.Share.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Launcher.Core.Services
{
    public class DownloadService : IDownloadService
    {
        private readonly Downloader.DownloadService downloader;
        private GamesUpdate games;
        private bool falhou;


        public DownloadService()
        {
            var downloadOpt = new DownloadConfiguration
            {
                BufferBlockSize = 10240,
                ChunkCount = 8,             // file parts to download
                MaximumBytesPerSecond = 1024 * 1024 * 10,   // download speed limited to 10MB/s
                MaxTryAgainOnFailover = 5,  // the maximum number of times to fail
                MaximumMemoryBufferBytes = 1024 * 1024 * 50,   // release memory buffer after each 50 MB
                ParallelDownload = true,    // download parts of file as parallel
                ParallelCount = 4,
                Timeout = 1000,             // timeout (millisecond) per stream block reader
                RangeDownload = false,      // set true if you want to download just a specific range of bytes of a large file
                RangeLow = 0,
                RangeHigh = 0,
                ClearPackageOnCompletionWithFailure = true, // Clear the package only if the download completed with an exception and BeforeSavingDownload has been completed
                MinimumSizeOfChunking = 1024,       // minimum size of a file to enable chunking
                ReserveStorageSpaceBeforeStartingDownload = true,   // Reserves space in storage of client before downloading TotalFileSize
            };

            downloader = new Downloader.DownloadService(downloadOpt);

            downloader.DownloadStarted += OnDownloadStarted;
            downloader.DownloadProgressChanged += OnDownloadProgressChanged;
            downloader.DownloadFileCompleted += OnDownloadFileCompleted;
        }

        public async Task Download(string Arquivo, string URL, GamesUpdate games)
        {
            // The progress handlers write to this object, so it must be set before the download
            // starts.
            this.games = games;
            await downloader.DownloadFileTaskAsync(URL, Arquivo);
        }

        /// <summary>
        /// Resets the progress fields after each file so the next file starts from a blank display,
        /// and notes a download that failed or was cancelled.
        /// </summary>
        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            falhou |= e.Error != null || e.Cancelled;
            games.IsDownload = false;
            games.Completo = 0;
            games.Download = games.File = string.Empty;
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The percentage is truncated, so 99.9 shows as 99.
            games.Completo = (int)e.ProgressPercentage;

            games.Download = $"Download {e.AverageBytesPerSecondSpeed.ToSizeBySecond(DoubleExtension.SizeUnits.MB)}";
        }

        private void OnDownloadStarted(object sender, DownloadStartedEventArgs e)
        {
            games.IsDownload = true;
            games.Completo = 0;
            games.Download = string.Empty;
            // Only the part after the last backslash is shown as the file name.
            games.File = e.FileName.Split('\\').LastOrDefault();
        }

        public async Task<bool> ChecarUpdate(IEnumerable<FilesViewModel> arquivos, Games game, GamesUpdate games, bool baixar, bool install = false)
        {
            string pathGame = PathConstants.GetDirectoryGame(game);

            if (!Directory.Exists(pathGame))
            {
                Directory.CreateDirectory(pathGame);
            }

            // Install-only files are dropped unless this is a fresh install.
            if(!install)
            {
                arquivos = arquivos.Where(x => !x.OnlyInInstall);
            }

            if (baixar)
            {
                // Files are downloaded one at a time. The shared progress object follows whichever
                // file is current.
                falhou = false;
                foreach (var file in arquivos)
                {
                    var output = pathGame + file.Arquivo;

                    // Entries whose resolved path falls outside the game folder are skipped
                    // silently, in both download and check mode.
                    if (!IsInsideGameDirectory(pathGame, output))
                    {
                        continue;
                    }

                    // A missing file is always downloaded. An existing one is downloaded only when
                    // the rules report it as changed.
                    if (File.Exists(output))
                    {
                        if(RulesCheckFile(file, pathGame))
                        {
                            await Download(output, file.URL, games);
                        }
                    }
                    else
                    {
                        await Download(output, file.URL, games);
                    }
                }

                // Download mode returns false when any download failed or was cancelled.
                return !falhou;
            }

            // Check mode downloads nothing. It returns false at the first file that is missing or
            // changed, and true when every listed file matches or the list is empty.
            foreach (var file in arquivos)
            {
                if (!IsInsideGameDirectory(pathGame, pathGame + file.Arquivo))
                {
                    continue;
                }

                if (File.Exists(pathGame + file.Arquivo))
                {
                    if(RulesCheckFile(file, pathGame))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsInsideGameDirectory(string pathGame, string output)
        {
            var basePath = Path.GetFullPath(pathGame);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            // Both paths are resolved to full form before comparing, so entries containing ".." or
            // a rooted path are caught. The base always ends with a separator, so a sibling such
            // as "Game2" does not pass as inside "Game".
            return Path.GetFullPath(output).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private bool RulesCheckFile(FilesViewModel file, string pathGame)
        {
            // A file marked to ignore updates is never reported as changed. It is still downloaded
            // when it is missing.
            if(file.IgnoreUpdateFile)
            {
                return false;
            }

            var info = new FileInfo(pathGame + file.Arquivo);

            // Entries with no checksum, and .mpq or .avi files, are compared by size only, so a
            // changed file of equal size is not detected. All other files are hashed with MD5 and
            // compared to the stored checksum.
            if (string.IsNullOrWhiteSpace(file.Checksum) || info.Extension.Equals(".mpq", StringComparison.InvariantCultureIgnoreCase) || info.Extension.Equals(".avi", StringComparison.InvariantCultureIgnoreCase))
            {
                return info.Length != file.Size;
            }

            return info.CalculateMD5() != file.Checksum;
        }
    }
}
