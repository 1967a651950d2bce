using Launcher.Core.Resources;
using Launcher.Core.Services;
using Launcher.Share;
using Launcher.Share.ViewModels;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Wpf.Ui.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    /// <summary>
    /// These tests share fixed folders under the base directory and the process-wide LAUNCHER_URL,
    /// which is why test parallelization is turned off for the assembly.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        private static readonly string GameDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Diablo2");
        /// <summary>
        /// Field initializers run before the constructor body, so this server has already set
        /// LAUNCHER_URL when GamesService is built below.
        /// </summary>
        private readonly GameServer server = new GameServer();
        private readonly FakeMainWindow window = new FakeMainWindow();
        private readonly SettingsService settingsService = new SettingsService();
        private readonly GamesService gamesService;

        public LauncherTests()
        {
            // Removes what an earlier test left behind, so every test starts with no game files,
            // settings, update or news.
            foreach (var folder in new[] { "Diablo2", "Settings", "Update", "News" })
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }

            gamesService = new GamesService(window, new DownloadService(), settingsService);
            // By default an empty beta list is served, so no version asks for a code;
            // BetaVersionNeedsItsCode serves its own list.
            server.Files["Diablo2/beta.json"] = "[]";
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Publishes the text under files/&lt;path&gt; and returns the matching entry.
        /// "Data\\d2data.mpq" is served at files/Data/d2data.mpq, and "../outside.txt" resolves to
        /// the root key "outside.txt". Size equals the UTF-8 byte count only for ASCII text.
        /// </summary>
        private FilesViewModel ServedFile(string arquivo, string text, bool withChecksum = true)
        {
            var url = new Uri(new Uri(server.Url), "files/" + arquivo.Replace('\\', '/')).AbsoluteUri;
            server.Files[new Uri(url).AbsolutePath.TrimStart('/')] = text;
            using (var md5 = MD5.Create())
            {
                return new FilesViewModel
                {
                    Arquivo = arquivo,
                    URL = url,
                    Size = text.Length,
                    Checksum = withChecksum ? string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(x => x.ToString("x2"))) : null
                };
            }
        }

        /// <summary>
        /// Each call serves a fresh update.json and passes a new GamesUpdate and CodeBox, so
        /// nothing carries over between calls.
        /// </summary>
        private Task<bool> ChecarUpdate(bool download, bool install, string versao, params FilesViewModel[] arquivos)
        {
            server.Files["Diablo2/update.json"] = JsonConvert.SerializeObject(new FilesUpdateViewModel { Versao = versao, Arquivos = arquivos.ToList() });
            return gamesService.ChecarUpdate(Games.Diablo2, new GamesUpdate(), download, new CodeBox(), install);
        }

        /// <summary>
        /// Entry names use backslashes, so they are mapped to the local separator.
        /// </summary>
        private static string GamePath(string arquivo) => Path.Combine(GameDirectory, arquivo.Replace('\\', Path.DirectorySeparatorChar));

        private static void WriteGameFile(string arquivo, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GamePath(arquivo)));
            File.WriteAllText(GamePath(arquivo), text);
        }

        [Fact]
        public async Task CheckBeforePlayFailsOnMissingOrChangedFile()
        {
            var exe = ServedFile("Game.exe", "game");
            WriteGameFile("Game.exe", "game");
            Assert.True(await ChecarUpdate(false, false, "1.0", exe));

            // "gamf" has the same length as "game", so only the checksum can tell the two apart.
            WriteGameFile("Game.exe", "gamf");
            Assert.False(await ChecarUpdate(false, false, "1.0", exe));

            File.Delete(GamePath("Game.exe"));
            // A check without download must fail and must not bring the missing file back.
            Assert.False(await ChecarUpdate(false, false, "1.0", exe));
            Assert.False(File.Exists(GamePath("Game.exe")));
        }

        [Fact]
        public async Task UpdateDownloadsMissingAndChangedFiles()
        {
            WriteGameFile("Game.exe", "old");

            Assert.True(await ChecarUpdate(true, false, "1.0", ServedFile("Game.exe", "new"), ServedFile("Data\\d2data.mpq", "data")));

            Assert.Equal("new", File.ReadAllText(GamePath("Game.exe")));
            Assert.Equal("data", File.ReadAllText(GamePath("Data\\d2data.mpq")));

            // files/none is never served, so the download gets a 404 and the update has to report
            // failure.
            Assert.False(await ChecarUpdate(true, false, "1.0", new FilesViewModel { Arquivo = "Game.dll", URL = server.Url + "files/none" }));
        }

        [Fact]
        public async Task BetaVersionNeedsItsCode()
        {
            server.Files["Diablo2/beta.json"] = "[{\"Versao\":\"2.0\",\"Code\":\"abc\"}]";
            var exe = ServedFile("Game.exe", "game");
            WriteGameFile("Game.exe", "game");

            window.TypedCode = "xyz";
            Assert.False(await ChecarUpdate(false, false, "2.0", exe));
            // A wrong code fails the check, and the last page shown is the code prompt.
            Assert.Equal(Language.codigo_avaliacao_texto, window.Dialogs.Last());

            window.TypedCode = "abc";
            Assert.True(await ChecarUpdate(false, false, "2.0", exe));
            Assert.Equal("abc", settingsService.GetSettings(Games.Diablo2).CodigoBeta);

            window.Dialogs.Clear();
            // The code saved in the settings is reused, so no dialog is shown again.
            Assert.True(await ChecarUpdate(false, false, "2.0", exe));
            Assert.Empty(window.Dialogs);
        }

        [Fact]
        public async Task GamePageLoadsNewsAndStatus()
        {
            var vm = new GameViewModel(window, gamesService, settingsService, Games.Diablo2);

            await vm.LoadData();
            Assert.Empty(vm.Noticias);
            Assert.Equal(Status.Instalar, vm.Status);
            Assert.Equal(Language.descricao_diablo2, vm.Descricao);
            Assert.NotEmpty(vm.Links);

            server.Files["Diablo2/noticias.json"] = "[{\"Titulo\":\"Patch\",\"Descricao\":\"Novo ato\",\"Data\":\"2026-12-01\"}]";
            // An existing but empty game folder turns the status from Instalar into Atualizar.
            Directory.CreateDirectory(GameDirectory);
            await vm.LoadData();
            Assert.Equal("Patch", vm.Noticias.Single().Titulo);
            Assert.Equal(Status.Atualizar, vm.Status);
        }

        [Fact]
        public async Task RemovingTheGameAsksFirst()
        {
            var vm = new GameViewModel(window, gamesService, settingsService, Games.Diablo2);
            WriteGameFile("Save\\Old\\hero.d2s", "hero");

            // Any answer other than Secondary has to keep the game files.
            window.Answer = ContentDialogResult.None;
            await vm.DeletarJogoCommand.ExecuteAsync(null);
            Assert.True(File.Exists(GamePath("Save\\Old\\hero.d2s")));

            window.Answer = ContentDialogResult.Secondary;
            await vm.DeletarJogoCommand.ExecuteAsync(null);
            // The whole folder goes, nested save folders included.
            Assert.False(Directory.Exists(GameDirectory));
            Assert.Equal(Status.Instalar, vm.Status);
        }

        [Fact]
        public void SettingsAreKeptAndApplied()
        {
            var launcher = (LauncherSettingsViewModel)settingsService.GetSettings(Games.Launcher);
            Assert.Equal(new[] { "Diablo II" }, launcher.Games);

            var diablo2 = (Diablo2SettingsViewModel)settingsService.GetSettings(Games.Diablo2);
            Assert.Equal(PathConstants.GetDirectoryGame(Games.Diablo2), diablo2.Diretorio);

            diablo2.Idioma = Linguagem.en_US.ToString();
            diablo2.ModoExibicao = ModoExibicao.TelaCheia;
            settingsService.SetSettings(Games.Diablo2, diablo2);
            var saved = (Diablo2SettingsViewModel)settingsService.GetSettings(Games.Diablo2);
            Assert.Equal(ModoExibicao.TelaCheia, saved.ModoExibicao);

            // en_US is written to the registry as "en-US".
            settingsService.Configure(saved);
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Blizzard Entertainment\Diablo II"))
            {
                Assert.Equal("en-US", key.GetValue("Language"));
            }
        }

        /// <summary>
        /// The test expects only the size to be compared when the checksum is "0" or missing:
        /// "dada" and "tent" match by length, while "data2" fails. An IgnoreUpdateFile entry passes
        /// even though its content differs.
        /// </summary>
        [Fact]
        public async Task FileComparisonRules()
        {
            var ini = ServedFile("D2.ini", "server");
            ini.IgnoreUpdateFile = true;
            WriteGameFile("D2.ini", "mine");
            var mpq = ServedFile("d2exp.mpq", "data");
            mpq.Checksum = "0";
            WriteGameFile("d2exp.mpq", "dada");
            var txt = ServedFile("readme.txt", "text", false);
            WriteGameFile("readme.txt", "tent");
            Assert.True(await ChecarUpdate(false, false, "1.0", ini, mpq, txt));

            WriteGameFile("d2exp.mpq", "data2");
            Assert.False(await ChecarUpdate(false, false, "1.0", ini, mpq, txt));
        }

        [Fact]
        public async Task InstallOnlyAndOutsideFilesAreLeftOut()
        {
            var setup = ServedFile("Setup.exe", "setup");
            setup.OnlyInInstall = true;
            var outside = ServedFile("../outside.txt", "outside");

            Assert.True(await ChecarUpdate(false, false, "1.0", setup, outside));
            // The result is not asserted; only the files left on disk are checked.
            await ChecarUpdate(true, false, "1.0", setup, outside);
            Assert.False(File.Exists(GamePath("Setup.exe")));
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "outside.txt")));

            // With install set, the OnlyInInstall file counts and is missing, so the check fails
            // until it has been downloaded.
            Assert.False(await ChecarUpdate(false, true, "1.0", setup));
            await ChecarUpdate(true, true, "1.0", setup);
            Assert.Equal("setup", File.ReadAllText(GamePath("Setup.exe")));
        }
    }
}
