/*
 * Android launch activity shown with the splash theme. SingleTop reuses an instance that is
 * already on top, and the listed configuration changes are handled without recreating the
 * activity.
 */
using Android.App;
using Android.Content.PM;
using ZenvoNo.Mobile.Platforms.Android;

namespace ZenvoNo.Mobile
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {        
    }
}
