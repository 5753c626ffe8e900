/*
 * Declares an asynchronous scan that uses a navigation service and returns a string.
 */
using System.Threading.Tasks;

namespace Selvenor.Smartscan
{
    public interface IBarcodeService
    {
        Task<string> Scan(INavigationService navigationService);
    }
}
