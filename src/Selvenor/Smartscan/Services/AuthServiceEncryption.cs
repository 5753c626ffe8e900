using Selvenor.Smartscan.Helpers;

namespace Selvenor.Smartscan.Services
{
    /// <summary>
    /// Encryption of passwords stored in the Encrypted format, with the site's secret.
    /// </summary>
    public partial class AuthService
    {
        protected byte[] EncryptPassword(byte[] password) => Crypto.Encrypt(password, SiteDefs.Secret);

        protected byte[] DecryptPassword(byte[] encodedPassword) => Crypto.Decrypt(encodedPassword, SiteDefs.Secret);
    }
}
