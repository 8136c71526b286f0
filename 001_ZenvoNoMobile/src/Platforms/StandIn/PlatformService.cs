[assembly: Dependency(typeof(ZenvoNo.Mobile.Platforms.StandIn.PlatformService))]

namespace ZenvoNo.Mobile.Platforms.StandIn;

// The stand-in platform names the device platform it reports.
public class PlatformService : Helpers.IPlatform
{
    /// <summary>
    /// Returns the DevicePlatform name, for example "Android" or "WinUI".
    /// </summary>
    public string GetPlatformname() => DeviceInfo.Platform.ToString();
}
