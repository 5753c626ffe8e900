/*
 * Company roles as distinct bit values 1, 2, 4 and 8.
 */
namespace Selvenor.Smartscan.Models
{
    public enum CompanyRoleEnum
    {
        Admin = 1,
        ThirdPartyTenant = 2,
        Customer = 4,
        InHouseTenant = 8
    }
}
