/*
 * Options page for the launcher settings. When the DataContext is set, it fills the language and
 * game combo boxes. Each selection is written back through SettingsService under Games.Launcher,
 * and a language change also restarts the launcher.
 */
using Launcher.Share;
using Launcher.Share.ViewModels;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Launcher.View.Pages
{
    /// <summary>
    /// Interação lógica para Opcoes.xaml
    /// </summary>
    public partial class Opcoes : Page
    {
        LauncherSettingsViewModel vm => (LauncherSettingsViewModel)DataContext;

        public Opcoes()
        {
            InitializeComponent();
        }

        private void OpcoesDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only en_US and pt_BR are offered, and a null Idioma shows pt_BR.
            ComboBoxIdioma.ItemsSource = new[] { Linguagem.en_US, Linguagem.pt_BR }.Select(x =>
            {
                var item = new ComboBoxItem();
                item.Content = x;
                return item;
            }).ToList();

            ComboBoxIdioma.Text = vm.Idioma ?? Linguagem.pt_BR.ToString();

            // A null Games list leaves this box with no items.
            ComboBoxGame.ItemsSource = vm.Games?.Select(x =>
            {
                var item = new ComboBoxItem();
                item.Content = x;
                return item;
            }).ToList();

            ComboBoxGame.Text = vm.Game;
        }

        private void ComboBoxGameSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                if (comboBox.SelectedItem is ComboBoxItem item)
                {
                    // This handler has no RemovedItems check, so a selection made while the box is
                    // being filled also saves.
                    vm.Game = item.Content.ToString();
                    vm.SettingsService.SetSettings(Share.Games.Launcher, vm);
                }
            }
        }

        private void ComboBoxIdiomaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection that replaces nothing, such as the first one made when the box is
            // filled, is skipped, so opening the page neither saves nor restarts.
            if (e.RemovedItems.Count > 0)
            {
                if (sender is ComboBox comboBox)
                {
                    if (comboBox.SelectedItem is ComboBoxItem item)
                    {
                        vm.Idioma = item.Content.ToString();
                        vm.SettingsService.SetSettings(Share.Games.Launcher, vm);
                        // Launches a new instance from the application's assembly location, then
                        // shuts this one down.
                        Process.Start(Application.ResourceAssembly.Location);
                        Application.Current.Shutdown();
                    }
                }
            }
        }
    }
}
