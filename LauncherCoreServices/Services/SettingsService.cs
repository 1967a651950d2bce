using Launcher.Share;
using Launcher.Share.Extensions;
using Launcher.Share.Interfaces;
using Launcher.Share.ViewModels;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;

namespace Launcher.Core.Services
{
    /// <summary>
    /// Keeps one JSON file per game in the launcher's settings folder. A game with no file gets
    /// its defaults.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        public SettingsViewModel GetSettings(Games game)
        {
            var path = GetFileName(game);
            var type = game == Games.Launcher ? typeof(LauncherSettingsViewModel) : typeof(Diablo2SettingsViewModel);

            if (File.Exists(path))
                return (SettingsViewModel)JsonConvert.DeserializeObject(File.ReadAllText(path), type);

            if (game == Games.Launcher)
            {
                return new LauncherSettingsViewModel
                {
                    Diretorio = PathConstants.DirectoryBase,
                    Games = Enum.GetValues(typeof(Games)).Cast<Games>().Where(x => x != Games.Launcher).Select(x => x.GetEnumDescription()).ToList()
                };
            }

            return new Diablo2SettingsViewModel { Diretorio = PathConstants.GetDirectoryGame(game), ModoExibicao = ModoExibicao.Janela };
        }

        public void SetSettings(Games game, SettingsViewModel settings)
        {
            Directory.CreateDirectory(PathConstants.DirectorySettings);
            File.WriteAllText(GetFileName(game), JsonConvert.SerializeObject(settings, Formatting.Indented));
        }

        /// <summary>Writes the chosen language's IETF tag where Diablo II reads it.</summary>
        public void Configure(Diablo2SettingsViewModel settings)
        {
            Enum.TryParse(settings.Idioma, true, out Linguagem linguagem);

            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Blizzard Entertainment\Diablo II"))
            {
                key.SetValue("Language", linguagem.GetEnumDescription());
            }
        }

        private static string GetFileName(Games game) => PathConstants.DirectorySettings + game + ".json";
    }
}
