using Launcher.Share.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Launcher.Share.Interfaces
{
    public interface IDownloadService
    {
        Task Download(string Arquivo, string URL, GamesUpdate games);

        Task<bool> ChecarUpdate(IEnumerable<FilesViewModel> arquivos, Games game, GamesUpdate games, bool baixar, bool install = false);
    }
}
