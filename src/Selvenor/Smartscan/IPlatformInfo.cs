/*
 * Exposes the device model, OS version and app version as strings.
 */
namespace Selvenor.Smartscan
{
    public interface IPlatformInfo
    {
        string DeviceModel { get; }
        string OSVersion { get; }
        string AppVersion { get; }
    }
}
