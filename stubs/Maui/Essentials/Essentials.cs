// Stands in for MAUI Essentials (ApplicationModel, Communication, DataTransfer, Authentication, Accessibility, Devices, Sensors, Media, Networking): answers come from Maui.StandIn.DeviceState.
using Maui.StandIn;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.ApplicationModel
{
    public enum AppTheme { Unspecified, Light, Dark }
    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted, Limited }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException() { }
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException(string message) : UnauthorizedAccessException(message);

    public static class MainThread
    {
        public static bool IsMainThread => Ui.IsUiThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread) action();
            else Ui.Context.Post(_ => action(), null);
        }

        public static Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() => { action(); return Task.FromResult(true); });
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => InvokeOnMainThreadAsync(() => Task.FromResult(func()));
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => InvokeOnMainThreadAsync(async () => { await funcTask(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            if (IsMainThread)
            {
                try { return funcTask(); }
                catch (Exception ex) { return Task.FromException<T>(ex); }
            }
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Ui.Context.Post(async _ =>
            {
                try { tcs.SetResult(await funcTask()); }
                catch (Exception ex) { tcs.SetException(ex); }
            }, null);
            return tcs.Task;
        }

        public static Task<SynchronizationContext> GetMainThreadSynchronizationContextAsync() => Task.FromResult<SynchronizationContext>(Ui.Context);
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().RequestAsync();
        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() => new TPermission().ShouldShowRationale();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
            public abstract void EnsureDeclared();
            public abstract bool ShouldShowRationale();
        }

        // Statuses come from DeviceState: Denied until requested, then the host's PermissionAnswer.
        public class BasePlatformPermission : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync()
            {
                lock (DeviceState.Permissions) return Task.FromResult(DeviceState.Permissions.GetValueOrDefault(GetType(), PermissionStatus.Denied));
            }

            public override Task<PermissionStatus> RequestAsync()
            {
                var answer = DeviceState.PermissionAnswer;
                lock (DeviceState.Permissions) DeviceState.Permissions[GetType()] = answer;
                DeviceState.Record($"Permission {GetType().Name} requested: {answer}");
                return Task.FromResult(answer);
            }

            /// <summary>
            /// Declaration is never checked and a rationale is never asked for, unlike MAUI, where
            /// EnsureDeclared throws PermissionException on Android when the manifest lacks the
            /// permission.
            /// </summary>
            public override void EnsureDeclared() { }
            public override bool ShouldShowRationale() => false;
        }

        public class Camera : BasePlatformPermission { }
        public class LocationWhenInUse : BasePlatformPermission { }
        public class LocationAlways : BasePlatformPermission { }
        public class StorageRead : BasePlatformPermission { }
        public class StorageWrite : BasePlatformPermission { }
        public class Photos : BasePlatformPermission { }
        public class Media : BasePlatformPermission { }
        public class Microphone : BasePlatformPermission { }
        public class Phone : BasePlatformPermission { }
        public class PostNotifications : BasePlatformPermission { }
        public class NetworkState : BasePlatformPermission { }
    }

    public static class AppInfo
    {
        public static string Name => DeviceState.AppName;
        /// <summary>
        /// PackageName repeats the app name and BuildString below is always "1", unlike MAUI, which
        /// reads both from the installed package.
        /// </summary>
        public static string PackageName => DeviceState.AppName;
        public static string VersionString => DeviceState.AppVersion;
        public static Version Version => Version.TryParse(VersionString, out var v) ? v : new Version(1, 0);
        public static string BuildString => "1";
        public static AppTheme RequestedTheme => Microsoft.Maui.Controls.Application.Current?.RequestedTheme ?? AppTheme.Light;
        public static void ShowSettingsUI() => DeviceState.Record("Settings opened");
    }

    public static class VersionTracking
    {
        /// <summary>
        /// Track stores nothing and IsFirstLaunchEver is always false, unlike MAUI, which keeps the
        /// version history in preferences.
        /// </summary>
        public static void Track() { }
        public static string CurrentVersion => AppInfo.VersionString;
        public static string CurrentBuild => AppInfo.BuildString;
        public static bool IsFirstLaunchEver => false;
    }

    public interface ILauncher
    {
        Task<bool> OpenAsync(Uri uri);
        Task<bool> CanOpenAsync(Uri uri);
    }

    public static class Launcher
    {
        sealed class Impl : ILauncher
        {
            /// <summary>
            /// No app is started; the launch is only recorded and reported as successful, and
            /// CanOpenAsync answers true for any URI, unlike MAUI, which asks the platform.
            /// </summary>
            public Task<bool> OpenAsync(Uri uri) { DeviceState.Record($"Launch: {uri}"); return Task.FromResult(true); }
            public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        }

        public static ILauncher Default { get; } = new Impl();
        public static Task<bool> OpenAsync(string uri) => Default.OpenAsync(new Uri(uri));
        public static Task<bool> OpenAsync(Uri uri) => Default.OpenAsync(uri);
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(true);
    }

    public static class LauncherExtensions
    {
        public static Task<bool> OpenAsync(this ILauncher launcher, string uri) => launcher.OpenAsync(new Uri(uri));
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri) => OpenAsync(new Uri(uri));
        /// <summary>
        /// Nothing opens; the URI is recorded and true is returned.
        /// </summary>
        public static Task<bool> OpenAsync(Uri uri) { DeviceState.Record($"Browser: {uri}"); return Task.FromResult(true); }
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public static class PhoneDialer
    {
        public static bool IsSupported => true;
        /// <summary>
        /// IsSupported is always true, and Open records the number instead of dialing it.
        /// </summary>
        public static void Open(string number) => DeviceState.Record($"Dial: {number}");
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }
    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles) : EventArgs
    {
        public NetworkAccess NetworkAccess { get; } = access;
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; } = connectionProfiles;
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceState.NetworkAccess;
        /// <summary>
        /// Any access other than None reports a single WiFi profile.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => NetworkAccess == NetworkAccess.None ? Array.Empty<ConnectionProfile>() : new[] { ConnectionProfile.WiFi };
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void Raise()
        {
            var e = new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles);
            MainThreadPost(() => ConnectivityChanged?.Invoke(null, e));
        }

        static void MainThreadPost(Action a) => Ui.Context.Post(_ => a(), null);
    }
}

namespace Microsoft.Maui.Devices
{
    public enum DeviceType { Unknown, Physical, Virtual }

    public readonly struct DevicePlatform(string name)
    {
        public static DevicePlatform Android { get; } = new("Android");
        public static DevicePlatform iOS { get; } = new("iOS");
        public static DevicePlatform WinUI { get; } = new("WinUI");
        public static DevicePlatform MacCatalyst { get; } = new("MacCatalyst");
        public override string ToString() => name ?? "";
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.ToString() == b.ToString();
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !(a == b);
        public override bool Equals(object obj) => obj is DevicePlatform p && p == this;
        public override int GetHashCode() => ToString().GetHashCode();
    }

    public readonly struct DeviceIdiom(string name)
    {
        public static DeviceIdiom Phone { get; } = new("Phone");
        public static DeviceIdiom Tablet { get; } = new("Tablet");
        public override string ToString() => name ?? "";
        public static bool operator ==(DeviceIdiom a, DeviceIdiom b) => a.ToString() == b.ToString();
        public static bool operator !=(DeviceIdiom a, DeviceIdiom b) => !(a == b);
        public override bool Equals(object obj) => obj is DeviceIdiom p && p == this;
        public override int GetHashCode() => ToString().GetHashCode();
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Device details are fixed here, unlike MAUI, which reads them from the running device.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static DeviceType DeviceType => DeviceType.Virtual;
        public static string Model => "Stand-in";
        public static string Manufacturer => "Stand-in";
        public static string Name => "Stand-in device";
        public static string VersionString => "14";
    }

    public readonly struct DisplayInfo(double width, double height, double density)
    {
        public double Width { get; } = width;
        public double Height { get; } = height;
        public double Density { get; } = density;
    }

    public class DisplayInfoChangedEventArgs(DisplayInfo displayInfo) : EventArgs
    {
        public DisplayInfo DisplayInfo { get; } = displayInfo;
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Display metrics are fixed at 1080 by 2400 at density 2.75, nothing in this stub raises
        /// MainDisplayInfoChanged, and KeepScreenOn is only stored.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new(1080, 2400, 2.75);
        public static bool KeepScreenOn { get; set; }
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
    }
}

namespace Microsoft.Maui.Devices.Sensors
{
    public enum DistanceUnits { Kilometers, Miles }
    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class Location
    {
        public Location() { }
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; Timestamp = DateTimeOffset.UtcNow; }
        public Location(double latitude, double longitude, double altitude) : this(latitude, longitude) => Altitude = altitude;
        public Location(Location point) : this(point.Latitude, point.Longitude) { Altitude = point.Altitude; Accuracy = point.Accuracy; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }

        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            static double Rad(double d) => d * Math.PI / 180;
            var dLat = Rad(latitudeEnd - latitudeStart);
            var dLon = Rad(longitudeEnd - longitudeStart);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(Rad(latitudeStart)) * Math.Cos(Rad(latitudeEnd)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var km = 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? km * 0.621371 : km;
        }

        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
            => CalculateDistance(locationStart.Latitude, locationStart.Longitude, locationEnd.Latitude, locationEnd.Longitude, units);

        public double CalculateDistance(Location locationEnd, DistanceUnits units) => CalculateDistance(this, locationEnd, units);
        public override string ToString() => FormattableString.Invariant($"Latitude: {Latitude}, Longitude: {Longitude}");
    }

    public class GeolocationRequest
    {
        public GeolocationRequest() { }
        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) : this(accuracy) => Timeout = timeout;
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current());
        public static Task<Location> GetLocationAsync() => Task.FromResult(Current());
        /// <summary>
        /// The request, its timeout and the token are ignored; the answer is a copy of
        /// DeviceState.Location, or null when none is set, and no permission is checked.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Current());
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Current());
        static Location Current() => DeviceState.Location is { } l ? new Location(l) : null;
    }
}

namespace Microsoft.Maui.Media
{
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        public static bool IsCaptureSupported => true;
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Photo("Camera");
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Photo("Photo picker");

        /// <summary>
        /// No picker appears and the options are ignored; the file comes from
        /// DeviceState.PhotoFile, and a null there gives a null result, as a cancelled pick does in
        /// MAUI.
        /// </summary>
        static Task<FileResult> Photo(string what)
        {
            var file = DeviceState.PhotoFile;
            DeviceState.Record($"{what} opened: {file ?? "cancelled"}");
            return Task.FromResult(file == null ? null : new FileResult(file));
        }
    }
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer { static class Placeholder { } }
namespace Microsoft.Maui.Authentication { static class Placeholder { } }
namespace Microsoft.Maui.Accessibility { static class Placeholder { } }
