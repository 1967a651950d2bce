using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using Wpf.Ui.Controls;

namespace Launcher.Share.ViewModels
{
    /// <summary>Progress of the current download.</summary>
    public partial class GamesUpdate : ObservableObject
    {
        [ObservableProperty]
        private bool isDownload;

        [ObservableProperty]
        private int completo;

        [ObservableProperty]
        private string download;

        [ObservableProperty]
        private string file;
    }

    public class GamesNoticias
    {
        public string Titulo { get; set; }

        public string Descricao { get; set; }

        public DateTime Data { get; set; }
    }

    public class GamesLinks
    {
        public GamesLinks(string nome, string url, SymbolRegular icone)
        {
            Nome = nome;
            Url = url;
            Icone = icone;
        }

        public string Nome { get; }

        public string Url { get; }

        public SymbolRegular Icone { get; }
    }

    /// <summary>A game's update.json.</summary>
    public class FilesUpdateViewModel
    {
        public string Versao { get; set; }

        public List<FilesViewModel> Arquivos { get; set; }
    }

    public class FilesViewModel
    {
        /// <summary>Path under the game folder.</summary>
        public string Arquivo { get; set; }

        public string URL { get; set; }

        public string Checksum { get; set; }

        public long Size { get; set; }

        public bool OnlyInInstall { get; set; }

        public bool IgnoreUpdateFile { get; set; }
    }

    /// <summary>An entry of beta.json: a version that needs its code.</summary>
    public class BetaViewModel
    {
        public string Versao { get; set; }

        public string Code { get; set; }
    }
}
