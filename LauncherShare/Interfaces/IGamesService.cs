using Launcher.Share.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Launcher.Share.Interfaces
{
    public interface IGamesService
    {
        Task<bool> ChecarUpdate(Games game, GamesUpdate games, bool download, object ucBlock, bool install = false);

        Task<IEnumerable<GamesNoticias>> GetNoticias(Games game, GamesUpdate games);

        IEnumerable<GamesLinks> GetLinks(Games game);

        string GetDescricao(Games game);

        Status GetStatus(Games game);

        bool VerificarJogoAberto(Games game);

        void RegistrarGateway(Games game);

        Task<bool> DeletarJogo(Games game);
    }
}
