namespace Selvenor.Smartscan.Services
{
    /// <summary>
    /// Indicates how passwords are stored in the membership provider password store. 
    /// </summary>
    public enum MembershipPasswordFormat
    {
        /// <summary>
        /// Indicates that passwords are stored in clear text.
        /// </summary>
        Clear = 0,

        /// <summary>
        /// Indicates that passwords are hashed before storing them in the password store.
        /// </summary>
        Hashed = 1,

        /// <summary>
        /// Indicates that passwords are encrypted before storing them in the password store.
        /// </summary>
        Encrypted = 2
    }
}
