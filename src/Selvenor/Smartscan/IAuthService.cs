/*
 * Declares checking a username and password and returning the User.
 */
using Selvenor.Smartscan.Models;

namespace Selvenor.Smartscan
{
    public interface IAuthService
    {
        User Authenticate(string username, string password);
    }
}
