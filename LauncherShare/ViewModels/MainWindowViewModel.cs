using CommunityToolkit.Mvvm.Input;
using Launcher.Share.Extensions;
using Launcher.Share.Interfaces;
using System;
using System.Linq;
using Wpf.Ui.Controls;

namespace Launcher.Share.ViewModels
{
    public partial class MainWindowViewModel
    {
        private readonly IMainWindow mainWindow;
        private readonly IGamesService gamesService;
        private readonly ISettingsService settingsService;
        private readonly LauncherSettingsViewModel launcherSettings;

        public MainWindowViewModel(IMainWindow mainWindow, IGamesService gamesService, ISettingsService settingsService, LauncherSettingsViewModel launcherSettings)
        {
            this.mainWindow = mainWindow;
            this.gamesService = gamesService;
            this.settingsService = settingsService;
            this.launcherSettings = launcherSettings;
        }

        /// <summary>The item's Content is the page key; an item tagged with a game's description opens that game.</summary>
        [RelayCommand]
        private void NavigationMenu(NavigationViewItem item)
        {
            object viewModel = launcherSettings;

            if (item.Tag != null)
            {
                var game = Enum.GetValues(typeof(Games)).Cast<Games>().First(x => x.GetEnumDescription() == item.Tag.ToString());
                viewModel = new GameViewModel(mainWindow, gamesService, settingsService, game);
            }

            mainWindow.NavigateMenu(item.Content.ToString(), viewModel);
        }
    }
}
