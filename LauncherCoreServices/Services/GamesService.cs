/*
 * Runs the launcher's per-game tasks: update checks, news, links, description, install status,
 * detecting a running game, importing a registry file and uninstalling. ChecarUpdate downloads a
 * JSON manifest, writes its version into the game's settings and asks BloquearVersaoBeta whether
 * that version needs an evaluation code; only an unblocked version reaches the download service's
 * own ChecarUpdate. GetNoticias downloads and reads news the same way. DeletarJogo refuses while
 * the game runs, asks the user to confirm, then blocks the main window while files and then
 * folders are removed on a background task.
 */
using Launcher.Core.Resources;
using Launcher.Share;
using Launcher.Share.Extensions;
using Launcher.Share.Interfaces;
using Launcher.Share.ViewModels;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Wpf.Ui.Controls;

namespace Launcher.Core.Services
{
    public class GamesService : IGamesService
    {
        private readonly IDownloadService downloadService;
        private readonly IMainWindow mainWindow;
        private readonly ISettingsService settingsService;

        public GamesService(IMainWindow mainWindow, IDownloadService downloadService, ISettingsService settingsService)
        {
            this.downloadService = downloadService;
            this.mainWindow = mainWindow;
            this.settingsService = settingsService;
        }

        /// <summary>
        /// Returns true when no manifest file is at the path after the download, false when the
        /// beta check blocks the version, and otherwise whatever the download service's
        /// ChecarUpdate returns for the manifest's file list.
        /// </summary>
        public async Task<bool> ChecarUpdate(
            Games game,
            GamesUpdate games,
            bool download,
            object ucBlock,
            bool install = false)
        {
            // The download writes the manifest into this directory, so it has to exist first.
            if (!Directory.Exists(PathConstants.DirectoryUpdate))
                Directory.CreateDirectory(PathConstants.DirectoryUpdate);

            var nameGame = game.ToString();
            // Built by plain concatenation, so DirectoryUpdate must end with a path separator for
            // the manifest to land inside it.
            var pathUpdate = PathConstants.DirectoryUpdate + nameGame;

            await downloadService.Download(pathUpdate, LinkConstants.FileNameUpdate(game), games);

            var settings = settingsService.GetSettings(game);

            if (!File.Exists(pathUpdate))
                return true;

            var mensagemUpdate = File.ReadAllText(pathUpdate);

            var filesUpdate = JsonConvert.DeserializeObject<FilesUpdateViewModel>(mensagemUpdate);

            // The version is stored before the beta check, so a blocked version is still recorded
            // in the settings.
            settings.Versao = filesUpdate.Versao;

            // ucBlock arrives as object but the parameter is dynamic, so its DataContext is read
            // at run time.
            var (versao, versaoBloqueada) = await BloquearVersaoBeta(game, filesUpdate.Versao, settings.CodigoBeta, ucBlock);

            settings.CodigoBeta = versao;

            // Settings are saved on both the blocked and unblocked paths, keeping any newly
            // accepted beta code.
            settingsService.SetSettings(game, settings);

            if (!versaoBloqueada)
                return await downloadService.ChecarUpdate(filesUpdate.Arquivos, game, games, download, install);

            return false;
        }

        /// <summary>
        /// Returns an empty sequence when no news file is at the path after the download, otherwise
        /// the deserialized contents.
        /// </summary>
        public async Task<IEnumerable<GamesNoticias>> GetNoticias(Games game, GamesUpdate games)
        {
            if (!Directory.Exists(PathConstants.DirectoryNews))
                Directory.CreateDirectory(PathConstants.DirectoryNews);

            // The Games value is formatted into the FileNameNews template.
            var fileName = string.Format(PathConstants.FileNameNews, game);

            var pathNoticias = PathConstants.DirectoryNews + fileName;

            await downloadService.Download(pathNoticias, LinkConstants.FileNameNoticias(game), games);

            if (!File.Exists(pathNoticias))
                return Enumerable.Empty<GamesNoticias>();

            var mensagemNoticias = File.ReadAllText(pathNoticias);
            return JsonConvert.DeserializeObject<IEnumerable<GamesNoticias>>(mensagemNoticias);
        }

        /// <summary>
        /// Only Diablo2 has links; every other game gets an empty sequence.
        /// </summary>
        public IEnumerable<GamesLinks> GetLinks(Games game)
        {
            if (game == Games.Diablo2)
            {
                return new[]
                {
                    new GamesLinks(Language.site, "https://gameportal.example", SymbolRegular.Globe28),
                    new GamesLinks(Language.registrar_conta, "https://gameportal.example/register", SymbolRegular.PersonAdd28),
                    new GamesLinks(Language.item_shop, "https://gameportal.example/item-shop", SymbolRegular.Cart24),
                    new GamesLinks(Language.foruns, "https://gameportal.example/boards", SymbolRegular.ChatHelp24),
                    new GamesLinks(Language.notas_patch, "https://gameportal.example/updatenote", SymbolRegular.PresenceAvailable24)
                };
            }

            return Enumerable.Empty<GamesLinks>();
        }

        public string GetDescricao(Games game)
        {
            if (game == Games.Diablo2)
                return Language.descricao_diablo2;

            return string.Empty;
        }

        /// <summary>
        /// Only checks that the game folder exists; an existing folder means Atualizar whatever it
        /// holds.
        /// </summary>
        public Status GetStatus(Games game)
        {
            if (!Directory.Exists(PathConstants.GetDirectoryGame(game)))
                return Status.Instalar;

            return Status.Atualizar;
        }

        /// <summary>
        /// The process and window names are set only for Diablo2; they are passed to Find with
        /// false as the third argument.
        /// </summary>
        public bool VerificarJogoAberto(Games game)
        {
            var nameGame = string.Empty;
            var nameWindow = string.Empty;

            if (game == Games.Diablo2)
            {
                nameGame = "Game";
                nameWindow = "Diablo II";
            }

            return Process.GetProcesses().Find(nameGame, nameWindow, false).Any();
        }

        /// <summary>
        /// Imports gateway.reg from the game folder through regedit with /s, which suppresses its
        /// prompt. The path is quoted so spaces survive, and the call does not wait for regedit to
        /// finish.
        /// </summary>
        public void RegistrarGateway(Games game)
        {
            var pathGateway = PathConstants.GetDirectoryGame(game) + "gateway.reg";

            if (Directory.Exists(PathConstants.GetDirectoryGame(game)) && File.Exists(pathGateway))
            {
                using var process = new Process()
                {
                    StartInfo =
                        {
                            CreateNoWindow = true,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            FileName = @"C:\Windows\regedit.exe",
                            Arguments = "/s \"" + pathGateway + "\"",
                        },
                };
                process.Start();
            }
        }

        /// <summary>
        /// Downloads the beta list on every call. A version not in the list is never blocked and
        /// the code is returned unchanged. Example: version 1.2 is listed with Code X and the
        /// stored code is A, so the dialog shows ucBlock; if the user leaves X in DataContext,
        /// block is false and X is returned and saved, so the next check skips the dialog.
        /// </summary>
        private async Task<(string codigoBeta, bool versaoBloqueada)> BloquearVersaoBeta(
            Games game,
            string versao,
            string codigoBeta,
            dynamic ucBlock)
        {
            using var httpClient = new HttpClient();
            var resposta = await httpClient.GetStringAsync(LinkConstants.FileNameBeta(game));

            var gamesBeta = JsonConvert.DeserializeObject<List<BetaViewModel>>(resposta);

            var block = false;

            if (!gamesBeta.Any(x => x.Versao == versao))
                return (codigoBeta, block);

            // With duplicate entries for a version, the first one supplies the code.
            var beta = gamesBeta.FirstOrDefault(x => x.Versao == versao);

            if (codigoBeta != beta.Code)
            {
                await this.mainWindow.ShowDialogAsync(
                    Language.codigo_avaliacao,
                    ucBlock, Language.voltar, Language.ativar);

                // The user's entry is read back from the control's DataContext after the dialog
                // closes.
                block = ucBlock.DataContext != beta.Code;
            }

            if (block)
                await this.mainWindow.ShowDialogAsync(Language.codigo_avaliacao, Language.codigo_avaliacao_texto, Language.voltar);
            else
                codigoBeta = beta.Code;

            return (codigoBeta, block);
        }

        #region Deletar Jogo

        /// <summary>
        /// Returns false when the game is running or the user does not pick remover; returns true
        /// after deletion or when the settings folder does not exist. It uses settings.Diretorio,
        /// not PathConstants.GetDirectoryGame.
        /// </summary>
        public async Task<bool> DeletarJogo(Games game)
        {
            if (VerificarJogoAberto(game))
            {
                await this.mainWindow.ShowDialogAsync(Language.deletar_jogo, Language.deletar_jogo_erro, Language.voltar);
                return false;
            }

            var settings = this.settingsService.GetSettings(game);

            if (Directory.Exists(settings.Diretorio))
            {
                var mensagem = string.Format(Language.deletar_jogo_mensagem, game.GetEnumDescription());

                // The fourth argument, remover, is the Secondary button.
                if (await this.mainWindow.ShowDialogAsync(Language.deletar_jogo, mensagem,
                        Language.voltar, Language.remover) != ContentDialogResult.Secondary)
                    return false;

                // Paired with the call after the task, this blocks the window only while deletion
                // runs.
                this.mainWindow.ToogleBlock();

                await Task.Run(() =>
                {
                    var directoryInfo = new DirectoryInfo(settings.Diretorio);

                    // Each failure is logged and skipped, so one locked file does not stop the
                    // rest; its folder then fails to delete and is logged as well.
                    foreach (var file in directoryInfo.GetFiles("*", SearchOption.AllDirectories))
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception ex)
                        {
                            ex.Write();
                        }
                    }

                    // Deepest folders first, so each is empty when deleted, and the game folder last.
                    foreach (var dir in directoryInfo.GetDirectories("*", SearchOption.AllDirectories).OrderByDescending(x => x.FullName.Length).Append(directoryInfo))
                    {
                        try
                        {
                            // Delete without the recursive flag removes only empty directories,
                            // which is why files go first and folders are ordered deepest first.
                            dir.Delete();
                        }
                        catch (Exception ex)
                        {
                            ex.Write();
                        }
                    }
                });

                this.mainWindow.ToogleBlock();

                return true;
            }

            return true;
        }

        #endregion Deletar Jogo
    }
}
