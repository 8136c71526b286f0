/*
 * Device registration record tying device number, model, platform, version and FCM token to a user
 * id and last access time.
 */
namespace ZenvoNo.Mobile.Devices;
public class Device
{
    public int DeviceId { get; set; }
    public string DeviceNo { get; set; }
    public string DeviceModel { get; set; }
    public string DevicePlatform { get; set; }
    public string DeviceVersion { get; set; }
    public string FCMToken { get; set; }
    public int UsersId { get; set; }
    public DateTime LastAccess { get; set; }

}
