using Launcher.Share.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Launcher.Share.ViewModels
{
    public class SettingsViewModel
    {
        public string Versao { get; set; }

        public string CodigoBeta { get; set; }

        public string Diretorio { get; set; }
    }

    public class LauncherSettingsViewModel : SettingsViewModel
    {
        public string Idioma { get; set; }

        /// <summary>Description of the game opened at start.</summary>
        public string Game { get; set; }

        /// <summary>Descriptions of the games shown in the menu.</summary>
        public List<string> Games { get; set; }

        [JsonIgnore]
        public ISettingsService SettingsService { get; set; }
    }

    public class Diablo2SettingsViewModel : SettingsViewModel
    {
        public string Idioma { get; set; }

        public ModoExibicao ModoExibicao { get; set; }

        public bool MelhoresGraficos { get; set; }
    }
}
