/*
 * Defines the user roles and the user record whose RoleId is one of them, with tenant, names,
 * credentials and an active flag.
 */
using Newtonsoft.Json;

namespace Selvenor.Smartscan.Models
{
    public enum UserRoleEnum
    {
        /// <summary>
        /// Each role is a separate bit, from 1 &lt;&lt; 0 = 1 up to 1 &lt;&lt; 10 = 1024.
        /// </summary>
        SelvenorAdmin = 1 << 0,
        ThirdPartyTenantAdmin = 1 << 1,
        ThirdPartyTenantManager = 1 << 2,
        ThirdPartyTenantSupervisor =1 << 3,
        ThirdPartyTenantFieldOperator = 1 << 4,
        ThirdPartyTenantCustomer = 1 << 5,
        InHouseTenantAdmin = 1 << 6,
        InHouseTenantManager = 1 << 7,
        InHouseTenantSupervisor = 1 << 8,
        InHouseTenantFieldOperator = 1 << 9,
        InHouseTenantViewer = 1 << 10
    }

    public class User
    {
        public int Id { get; set; }

        public UserRoleEnum RoleId { get; set; }

        public int TenantId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string UserName { get; set; }

        public string EmailAddress { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Active is what the active overload of IDataManager.GetUserByUsername filters on.
        /// </summary>
        public bool Active { get; set; }
    }
}
