/*
 * Dialog window that edits a Diablo II settings view model. LoadData copies the model into the
 * display-mode radio buttons, the graphics-dependent controls and the language combo. Saving
 * copies the choices back, stores them with SetSettings, applies them with Configure, and closes
 * the window. Turning off the better-graphics option forces windowed mode and disables the
 * full-screen and cursor options.
 */
using Launcher.Share;
using Launcher.Share.Interfaces;
using Launcher.Share.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace Launcher.View.Pages
{
    /// <summary>
    /// Lógica interna para Diablo2Settings.xaml
    /// </summary>
    public partial class Diablo2Settings : Wpf.Ui.Controls.FluentWindow
    {
        private ISettingsService settingsService;

        public Diablo2Settings(ISettingsService settingsService, Diablo2SettingsViewModel vm)
        {
            InitializeComponent();

            // Each item wraps an enum value, so the combo's Text is the enum name, e.g. "pt_BR",
            // and that is what gets saved.
            ComboBoxIdioma.ItemsSource = new[] { Linguagem.pt_BR, Linguagem.en_US, Linguagem.ES }
                .Select(x => new ComboBoxItem { Content = x })
                .ToList();

            this.settingsService = settingsService;

            DataContext = vm;

            LoadData();
        }

        public void LoadData()
        {
            var settings = (Diablo2SettingsViewModel)DataContext;

            // Any display mode other than Janela shows the full-screen button checked.
            if (settings.ModoExibicao == ModoExibicao.Janela)
            {
                RadioButtonJanela.IsChecked = true;
            }
            else
            {
                RadioButtonTelaCheia.IsChecked = true;
            }

            switch (settings.ModoExibicao)
            {
                case ModoExibicao.Janela:
                    RadioButtonJanela.IsChecked = true;
                    break;
                case ModoExibicao.TelaCheia:
                    RadioButtonTelaCheia.IsChecked = true;
                    break;
            }

            // This runs after the radio buttons are set, so when MelhoresGraficos is false it
            // overrides them to windowed.
            LoadMelhoresGraficos(settings.MelhoresGraficos);

            // A null Idioma shows pt_BR.
            ComboBoxIdioma.Text = settings.Idioma ?? Linguagem.pt_BR.ToString();
        }

        private void ButtonSavarClick(object sender, RoutedEventArgs e)
        {
            var diablo2 = (Diablo2SettingsViewModel)DataContext;

            diablo2.ModoExibicao = RadioButtonJanela.IsChecked.Value ? ModoExibicao.Janela : ModoExibicao.TelaCheia;

            diablo2.Idioma = ComboBoxIdioma.Text;

            // Storing happens before Configure, so the saved settings already match what is
            // applied.
            settingsService.SetSettings(Games.Diablo2, diablo2);
            settingsService.Configure(diablo2);

            this.Close();
        }

        private void ButtonVoltarClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MelhoresGraficosChecked(object sender, RoutedEventArgs e)
        {
            // The handler acts only when the sender is a CheckBox, and passes its current checked
            // state on.
            var checkBox = sender as CheckBox;

            if (checkBox != null)
            {
                LoadMelhoresGraficos(checkBox.IsChecked.Value);
            }
        }

        private void LoadMelhoresGraficos(bool check)
        {
            // When the option is on, the controls are only enabled again. Earlier choices cleared
            // by turning it off are not restored.
            if (check)
            {
                RadioButtonTelaCheia.IsEnabled = true;
                CheckBoxCursor.IsEnabled = true;
            }
            else
            {
                // Windowed is forced and the cursor option is unticked before both are disabled,
                // so the user cannot keep full screen without better graphics.
                RadioButtonJanela.IsChecked = true;
                RadioButtonTelaCheia.IsChecked = false;
                CheckBoxCursor.IsChecked = false;

                RadioButtonTelaCheia.IsEnabled = false;
                CheckBoxCursor.IsEnabled = false;
            }
        }
    }
}
