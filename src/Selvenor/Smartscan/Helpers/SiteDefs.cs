namespace Selvenor.Smartscan.Helpers
{
    /// <summary>
    /// Site-wide definitions.
    /// </summary>
    public static class SiteDefs
    {
        /// <summary>
        /// The key the device token is encrypted with.
        /// </summary>
        public static string Secret { get; set; } = "Smartscan";
    }
}
