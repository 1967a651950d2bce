using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.Share.Interfaces;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Launcher.Share.ViewModels
{
    public partial class GameViewModel : ObservableObject
    {
        public readonly IMainWindow mainWindow;
        public readonly IGamesService gamesService;
        public readonly ISettingsService settingsService;
        private readonly Games game;

        [ObservableProperty]
        private Status status;

        [ObservableProperty]
        private string descricao;

        [ObservableProperty]
        private IEnumerable<GamesLinks> links;

        [ObservableProperty]
        private IEnumerable<GamesNoticias> noticias;

        public GameViewModel(IMainWindow mainWindow, IGamesService gamesService, ISettingsService settingsService, Games game)
        {
            this.mainWindow = mainWindow;
            this.gamesService = gamesService;
            this.settingsService = settingsService;
            this.game = game;
        }

        public GamesUpdate Update { get; } = new GamesUpdate();

        public async Task LoadData()
        {
            Descricao = gamesService.GetDescricao(game);
            Links = gamesService.GetLinks(game);
            Status = gamesService.GetStatus(game);
            Noticias = await gamesService.GetNoticias(game, Update);
        }

        public void ToogleBlock()
        {
            mainWindow.ToogleBlock();
        }

        [RelayCommand]
        private async Task DeletarJogo()
        {
            await gamesService.DeletarJogo(game);
            Status = gamesService.GetStatus(game);
        }

        [RelayCommand]
        private void AbrirLink(GamesLinks link)
        {
            Process.Start(link.Url);
        }
    }
}
