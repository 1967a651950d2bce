/*
 * Drives the Diablo II page. The game control's play button either installs or updates the game,
 * or, once an update check passes, applies the saved settings and starts Game.exe; the settings
 * button opens a modal editor. SetPastaSave and TryRecovery both read the Save Path value under
 * the current user's Diablo II registry key. SetPastaSave moves save files into the launcher's
 * game folder, and TryRecovery copies .mpq files from the old install before a fresh download.
 */
using Launcher.Share;
using Launcher.Share.Extensions;
using Launcher.Share.ViewModels;
using Launcher.View.UC;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Launcher.View.Pages
{
    /// <summary>
    /// Interação lógica para Diablo2.xaml
    /// </summary>
    public partial class Diablo2 : Page
    {
        /// <summary>
        /// This is cast on every access, so it throws if DataContext is not a GameViewModel.
        /// </summary>
        GameViewModel vm => (GameViewModel)DataContext;

        public Diablo2()
        {
            InitializeComponent();

            UcGame.BtnJogar.Click += BtnJogarClickAsync;
            UcGame.BtnSetting.Click += BtnSettingClick;
        }

        private void BtnSettingClick(object sender, RoutedEventArgs e)
        {
            // Settings cannot be edited while the game runs; the error dialog is shown instead and
            // the editor is not opened.
            if (vm.gamesService.VerificarJogoAberto(Games.Diablo2))
            {
                vm.mainWindow.ShowDialogAsync(Core.Resources.Language.editar_configuracoes, Core.Resources.Language.editar_configuracoes_erro, Core.Resources.Language.voltar);
                return;
            }

            var model = vm.settingsService.GetSettings(Games.Diablo2);
            var diablo2Settings = new Diablo2Settings(vm.settingsService, (Diablo2SettingsViewModel)model);
            diablo2Settings.ShowDialog();
        }

        private async void BtnJogarClickAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is paired with the call in finally, so the block is lifted even on the
                // early return or after an exception.
                vm.ToogleBlock();

                bool success = false;

                // This branch only installs or updates and never launches the game. For example,
                // with Instalar the status becomes Baixando, old .mpq files are recovered, and
                // ChecarUpdate runs with install true; the status then ends as Jogar on success or
                // returns to Instalar on failure.
                if (vm.Status == Status.Atualizar || vm.Status == Status.Instalar)
                {
                    // This is captured before the status is overwritten with Baixando, because
                    // after that vm.Status no longer tells an install from an update.
                    bool instalar = vm.Status == Status.Instalar;

                    if(vm.Status == Status.Instalar)
                    {
                        vm.Status = Status.Baixando;
                        await TryRecovery();
                    }

                    success = await vm.gamesService.ChecarUpdate(Games.Diablo2, vm.Update, true, new Bloqueio(), instalar);
                    vm.Status = success ? Status.Jogar : instalar ? Status.Instalar : Status.Atualizar;
                    return;
                }

                // Any other status runs a check before launching; a failure sets Atualizar, so the
                // next click takes the update branch.
                success = await vm.gamesService.ChecarUpdate(Games.Diablo2, vm.Update, false, new Bloqueio(), false);
                vm.Status = success ? Status.Jogar : Status.Atualizar;

                if (success)
                {
                    vm.gamesService.RegistrarGateway(Games.Diablo2);
                    var settings = (Diablo2SettingsViewModel)vm.settingsService.GetSettings(Games.Diablo2);
                    IniciarJogo(settings);
                    // This is not awaited, so the finally block runs while the DEP check is still
                    // polling.
                    VerificarErroDEP();
                }
            }
            catch (Exception ex)
            {
                ex.Write();
            }
            finally
            {
                vm.ToogleBlock();
            }
        }

        private async void VerificarErroDEP()
        {
            // Polls once a second for three seconds. The first process that Find returns for
            // "Game" and "Diablo II Exception" has its main window closed, the DEP error dialog is
            // shown, and the loop ends.
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(1000);

                var game = Process.GetProcesses().Find("Game", "Diablo II Exception", false).FirstOrDefault();

                if (game != null)
                {
                    game.CloseMainWindow();
                    await vm.mainWindow.ShowDialogAsync(Core.Resources.Language.erro_dep, Core.Resources.Language.erro_dep_mensagem, Core.Resources.Language.voltar);
                    return;
                }
            }
        }

        private void IniciarJogo(Diablo2SettingsViewModel settings)
        {
            // Diretorio is joined without a separator, so it must end with one; for example,
            // C:\Games\D2\ gives C:\Games\D2\Game.exe.
            string exe = settings.Diretorio + "Game.exe";

            var argument = " -nofixaspect -skiptobnet";

            // For example, Janela with MelhoresGraficos yields " -nofixaspect -skiptobnet -w
            // -3dfx"; TelaCheia and any other mode add no flag.
            switch (settings.ModoExibicao)
            {
                case ModoExibicao.Janela:
                    argument = argument + " -w";
                    break;
                case ModoExibicao.TelaCheia:
                    break;
                default:
                    break;
            }

            if (settings.MelhoresGraficos)
            {
                argument = argument + " -3dfx";
            }

            // Settings are applied and saves moved only when no instance is running, but the new
            // process starts either way.
            if (!vm.gamesService.VerificarJogoAberto(Games.Diablo2))
            {
                vm.settingsService.Configure(settings);
                SetPastaSave();
            }

            ProcessStartInfo startInfo = new ProcessStartInfo(exe, argument)
            {
                UseShellExecute = false,
                WorkingDirectory = settings.Diretorio
            };

            Process.Start(startInfo);
        }
        private void SetPastaSave()
        {
            // The target is the game directory plus Save\. Nothing happens if the key or its Save
            // Path value is missing, or if the value already points there.
            var pathGame = Share.PathConstants.GetDirectoryGame(Games.Diablo2) + "Save\\";
            using RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Blizzard Entertainment\Diablo II", true);

            if (key != null)
            {
                var oldPath = key.GetValue("Save Path");
                if (oldPath != null && oldPath.ToString() != pathGame)
                {
                    if (!Directory.Exists(pathGame))
                    {
                        Directory.CreateDirectory(pathGame);
                    }

                    var oldPathString = oldPath.ToString();

                    if (Directory.Exists(oldPathString))
                    {
                        // Only top-level files are copied, overwriting any with the same name. A
                        // failed copy is logged and skipped, and the registry is repointed
                        // regardless; the old files stay in place.
                        foreach (var file in Directory.GetFiles(oldPathString))
                        {
                            try
                            {
                                File.Copy(file, pathGame + file.Split('\\').LastOrDefault(), true);
                            }
                            catch (Exception ex)
                            {
                                ex.Write();
                            }
                        }
                    }

                    key.SetValue("Save Path", pathGame);
                }
            }
        }

        private async Task TryRecovery()
        {
            var pathGame = PathConstants.GetDirectoryGame(Games.Diablo2) ?? "";

            using RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Blizzard Entertainment\Diablo II", true);

            if (key != null)
            {
                var oldPath = key.GetValue("Save Path");
                if (oldPath != null)
                {
                    // Removes the closing "Save" folder of the path, e.g. C:\Games\D2\Save\ becomes
                    // C:\Games\D2\.
                    var oldPathString = Regex.Replace(oldPath.ToString(), @"Save\\?$", string.Empty);

                    // The old install folder, not its Save subfolder, is scanned for top-level
                    // .mpq files to copy into the game directory ahead of the download.
                    if (Directory.Exists(oldPathString))
                    {
                        if (!Directory.Exists(pathGame))
                        {
                            Directory.CreateDirectory(pathGame);
                        }

                        var files = Directory.GetFiles(oldPathString, "*.mpq", SearchOption.TopDirectoryOnly);

                        foreach (var item in files)
                        {
                            try
                            {
                                // For example, old folder C:\Old\D2\ and item C:\Old\D2\d2data.mpq
                                // leave d2data.mpq, which is appended to pathGame.
                                var newFile = pathGame + item.Replace(oldPathString, string.Empty);

                                // Each copy runs on the thread pool and is awaited before the next
                                // starts, so files copy one at a time without blocking the UI
                                // thread.
                                await Task.Run(() =>
                                {
                                    File.Copy(item, newFile, true);
                                });
                            }
                            catch (Exception ex)
                            {
                                ex.Write();
                            }
                        }
                    }
                }
            }
        }
    }
}
