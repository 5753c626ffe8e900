/*
 * Immutable holder of sync credentials and a tenant id, set once by the constructor; SyncHandler
 * builds one before filling the intent extras.
 */
namespace Selvenor.Smartscan.Services
{
    public class SyncParams
    {
        public SyncParams(string username, string password, int tenantId)
        {
            Username = username;
            Password = password;
            TenantId = tenantId;
        }

        public string Username { get; }

        public string Password { get; }

        public int TenantId { get; }
    }
}
