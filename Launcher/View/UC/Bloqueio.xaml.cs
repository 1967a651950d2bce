/*
 * User control that replaces its own DataContext with the code text on each edit, so bindings see
 * the typed string.
 */
using Launcher.Core.Services;
using Launcher.Share;
using Launcher.Share.Interfaces;
using Launcher.Share.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace Launcher.View.UC
{
    public partial class Bloqueio : System.Windows.Controls.UserControl
    {       
        public Bloqueio()
        {
            InitializeComponent();
        }

        private void TextBoxCodigoTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;

            if (textBox != null)
            {
                // Every change replaces the whole DataContext with the plain string, dropping any
                // earlier view model.
                DataContext = textBox.Text;
            }
        }
    }
}
