using Launcher.Share.ViewModels;

namespace Launcher.Share.Interfaces
{
    public interface ISettingsService
    {
        SettingsViewModel GetSettings(Games game);

        void SetSettings(Games game, SettingsViewModel settings);

        void Configure(Diablo2SettingsViewModel settings);
    }
}
