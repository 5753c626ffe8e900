/*
 * Declares starting a sync for the given credentials and tenant.
 */
using System.Threading.Tasks;

namespace Selvenor.Smartscan.Services
{
    public interface ISyncHandler
    {
        Task Run(string username, string password, int tenantId);
    }
}
