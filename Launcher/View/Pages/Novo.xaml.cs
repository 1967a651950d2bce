using System.Windows.Controls;

namespace Launcher.View.Pages
{
    /// <summary>
    /// Interação lógica para Novo.xaml
    /// </summary>
    public partial class Novo : Page
    {
        /// <summary>
        /// Only loads the XAML; the page has no code-behind behaviour.
        /// </summary>
        public Novo()
        {
            InitializeComponent();
        }
    }
}
