/*
 * Android application entry point. The JNI handle constructor lets the runtime build the managed
 * peer, and the MAUI app is built by MauiProgram.
 */
using Android.App;
using Android.Runtime;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Platforms.Android;

namespace ZenvoNo.Mobile
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }

}
