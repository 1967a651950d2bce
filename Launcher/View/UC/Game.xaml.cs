/*
 * User control for one game. When its DataContext changes, it takes the new context as a
 * GameViewModel and starts that model's data load.
 */
using Launcher.Core.Services;
using Launcher.Share;
using Launcher.Share.ViewModels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Launcher.View.UC
{
    /// <summary>
    /// Interação lógica para Game.xaml
    /// </summary>
    public partial class Game : UserControl
    {
        private GameViewModel gameViewModel;

        public Game()
        {
            InitializeComponent();
        }

        private void GameContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws if the new DataContext is not a GameViewModel.
            gameViewModel = (GameViewModel)DataContext;

            // The load is not awaited, so the handler returns before the data arrives.
            gameViewModel.LoadData().ConfigureAwait(false);
        }
    }
}
