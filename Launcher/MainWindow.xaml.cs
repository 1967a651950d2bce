/*
 * Builds the main window and serves as the IMainWindow that the services and view model call back
 * for navigation, dialogs, blocking and menu visibility. The constructor loads the launcher
 * settings and sets the culture from Idioma before the XAML is loaded. It then creates the
 * download and games services, stores the version and directory back into the settings, and
 * installs the view model. Menu items are shown only for games listed in the settings. After
 * rendering, the last chosen game is selected, or the last menu item if there is none.
 */
using Launcher.Core.Services;
using Launcher.Helper;
using Launcher.Share;
using Launcher.Share.Extensions;
using Launcher.Share.Interfaces;
using Launcher.Share.ViewModels;
using Launcher.View.Pages;
using Launcher.View.UC;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using Wpf.Ui.Controls;

namespace Launcher
{
    public partial class MainWindow : Wpf.Ui.Controls.FluentWindow, IMainWindow
    {
        private readonly IGamesService gamesService;
        private readonly IDownloadService downloadService;
        private readonly ISettingsService settingsService;
        private LauncherSettingsViewModel launcherSettingsViewModel;

        public MainWindow()
        {
            try
            {
                settingsService = new SettingsService();
                // The cast assumes GetSettings returns a LauncherSettingsViewModel for
                // Games.Launcher.
                launcherSettingsViewModel = (LauncherSettingsViewModel)settingsService.GetSettings(Games.Launcher);

                // If Idioma is null or not an enum name, TryParse leaves linguagem at the enum's
                // default value, and that value is still applied.
                Enum.TryParse(launcherSettingsViewModel.Idioma, true, out Linguagem linguagem);
                LocaleHelper.SetLocaleCulture(linguagem);

                InitializeComponent();

                downloadService = new DownloadService();
                // GamesService receives this window through IMainWindow, so it can call back into
                // it.
                gamesService = new GamesService(this, downloadService, settingsService);

                // This must run after the settings fields are set and before the view model is
                // built, so the view model gets Versao and Diretorio filled in.
                GetVersion();

                DataContext = new MainWindowViewModel(this, gamesService, settingsService, launcherSettingsViewModel);

                ShowMenu();
            }
            catch (Exception ex)
            {
                ex.Write();
            }
        }

        public void NavigateMenu(string page, object viewModel)
        {
            Menu.CleanMenu();

            // Pages are matched by menu text in either Portuguese or English. Any other text
            // leaves the menu cleared with no page shown.
            switch (page)
            {
                case "Diablo II":
                    Menu.Navigate(typeof(Diablo2), viewModel);
                    break;
                case "Novo":
                case "New":
                    Menu.Navigate(typeof(Novo), viewModel);
                    break;
                case "Opções":
                case "Options":
                    Menu.Navigate(typeof(Opcoes), viewModel);
                    break;
            }           
        }

        public void ToogleBlock()
        {
            Menu.ToogleBlock();
        }

        /// <summary>
        /// The dialog is hosted in RootContentDialogPresenter. A secondary button appears only when
        /// secondButton is not null. The result tells which button closed the dialog.
        /// </summary>
        public async Task<ContentDialogResult> ShowDialogAsync(string title, object page, string closeButton, string secondButton = null)
        {
            var dialog = new ContentDialog(RootContentDialogPresenter);
            dialog.SetCurrentValue(ContentDialog.TitleProperty, title);
            dialog.SetCurrentValue(ContentDialog.ContentProperty, page);
            dialog.SetCurrentValue(ContentDialog.CloseButtonTextProperty, closeButton);

            if (secondButton != null)
            {
                dialog.IsSecondaryButtonEnabled = true;
                dialog.SecondaryButtonText = secondButton;
                dialog.SecondaryButtonAppearance = ControlAppearance.Info;
            }

            return await dialog.ShowAsync();
        }

        public void ShowMenu()
        {
            // Settings are read again rather than taken from the cached field, so game-list
            // changes saved after construction take effect.
            var settings = (LauncherSettingsViewModel)settingsService.GetSettings(Games.Launcher);

            foreach (NavigationViewItem navigationViewItem in Menu.MenuItems)
            {
                // Items with no Tag are never hidden or shown here. A tagged item is visible only
                // if its Tag text is in settings.Games.
                if (navigationViewItem.Tag != null)
                {
                    navigationViewItem.Visibility = settings.Games.Contains(navigationViewItem.Tag.ToString()) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        private void WhenContentRendered(object sender, EventArgs e)
        {
            NavigationViewItem selecionado = null;

            if (!string.IsNullOrEmpty(launcherSettingsViewModel.Game))
            {
                selecionado = Menu.MenuItems.Cast<NavigationViewItem>().FirstOrDefault(x => x.Tag?.ToString() == launcherSettingsViewModel.Game);
            }

            // Falls back to the last menu item when Game is empty or no Tag matches it.
            if (selecionado == null)
            {
                selecionado = (NavigationViewItem)Menu.MenuItems[Menu.MenuItems.Count - 1];
            }

            // Selection goes through the view model's command rather than NavigateMenu, so the
            // view model handles the navigation.
            vm.NavigationMenuCommand.Execute(selecionado);
        }

        private void GetVersion()
        {
            var versaoInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            launcherSettingsViewModel.Versao = versaoInfo.FileVersion;
            launcherSettingsViewModel.Diretorio = PathConstants.DirectoryBase;
            launcherSettingsViewModel.SettingsService = settingsService;
            // Saved at once, so the version, directory and service reference stay in the stored
            // launcher settings.
            settingsService.SetSettings(Games.Launcher, launcherSettingsViewModel);
        }

        /// <summary>
        /// The cast throws if DataContext holds anything other than a MainWindowViewModel.
        /// </summary>
        private MainWindowViewModel vm
        {
            get { return (MainWindowViewModel)DataContext; }
        }
    }
}
