/*
 * Declares navigation by view model type or by ready page, and trimming of the back stack;
 * implementations choose the stack.
 */
using System.Threading.Tasks;
using Selvenor.Smartscan.ViewModels;
using Xamarin.Forms;

namespace Selvenor.Smartscan
{
    public interface INavigationService
    {
        Task InitializeAsync();

        Task NavigateToAsync<TViewModel>(params object[] args) where TViewModel : BaseViewModel;

        Task NavigateToAsync(Page page);

        Task RemoveLastFromBackStackAsync();

        Task RemoveBackStackAsync();
    }
}
