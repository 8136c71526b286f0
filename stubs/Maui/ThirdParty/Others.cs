// Stands in for the namespaces MauiProgram names from SkiaSharp.Views.Maui and ZXing.Net.Maui, Xamarin.Forms.Bootstrap.Icons (IconSource) and Plugin.SimpleAudioPlayer (sounds go to the device log).
using Microsoft.Maui.Controls;

namespace SkiaSharp.Views.Maui.Controls.Hosting { static class Placeholder { } }
namespace ZXing.Net.Maui.Controls { static class Placeholder { } }

namespace Xamarin.Forms.Bootstrap.Icons
{
    public enum Icon
    {
        ArrowCounterclockwise, ArrowDownSquareFill, ArrowUpCircle, ArrowUpSquareFill, BoxArrowRight, BoxArrowUpRight, BoxSeam, CardList, CaretRightFill,
        CashStack, ChatTextFill, Check, CheckAll, CheckLg, Coin, CurrencyDollar, Download, EmojiFrown, GeoAlt, GeoAltFill, HandThumbsDownFill, HandThumbsUp,
        HandThumbsUpFill, House, HouseFill, Map, PersonFill, PersonXFill, SignpostSplit, TelephoneFill, Trash, Truck, UpcScan, Upload, XCircleFill, XLg, XOctagon,
    }

    // A Bootstrap icon glyph as an image source (shown by name: no font is drawn).
    public class IconSource : FontImageSource
    {
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(Icon), typeof(IconSource), Icon.Check);
        public IconSource() => FontFamily = "bootstrap-icons";
        public Icon Icon { get => (Icon)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public override string ToString() => $"Icon: {Icon}";
    }
}

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer : IDisposable
    {
        bool Load(Stream audioStream);
        bool Load(string fileName);
        void Play();
        void Stop();
        bool IsPlaying { get; }
        double Volume { get; set; }
        bool Loop { get; set; }
    }

    public static class CrossSimpleAudioPlayer
    {
        sealed class Player : ISimpleAudioPlayer
        {
            string sound;
            public bool Load(Stream audioStream) { sound = audioStream == null ? null : "stream"; return audioStream != null; }
            public bool Load(string fileName) { sound = fileName; return true; }
            /// <summary>
            /// The stub writes the loaded name to the device log instead of playing audio as the
            /// plugin does, and does nothing if nothing was loaded.
            /// </summary>
            public void Play() { if (sound != null) Maui.StandIn.DeviceState.Record($"Sound: {sound}"); }
            public void Stop() { }
            /// <summary>
            /// The stub always reports false, even right after Play, while the plugin reports true
            /// while a sound is playing.
            /// </summary>
            public bool IsPlaying => false;
            public double Volume { get; set; } = 1;
            public bool Loop { get; set; }
            public void Dispose() { }
        }

        public static ISimpleAudioPlayer Current { get; } = new Player();
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer() => new Player();
    }
}
