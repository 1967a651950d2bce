using System.Threading.Tasks;
using Wpf.Ui.Controls;

namespace Launcher.Share.Interfaces
{
    public interface IMainWindow
    {
        void NavigateMenu(string page, object viewModel);

        void ToogleBlock();

        Task<ContentDialogResult> ShowDialogAsync(string title, object page, string closeButton, string secondButton = null);
    }
}
