namespace Selvenor.Smartscan.Droid.Services
{
    public interface IPlatformInfo
    {
        string DeviceModel { get; }
        string OSVersion { get; }
        string AppVersion { get; }
    }
}
