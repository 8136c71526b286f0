// Stands in for CommunityToolkit.Maui (builder extension, Toast alerts); toasts are shown to the host through Maui.StandIn.DeviceState.
using Maui.StandIn;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast : IAsyncDisposable
    {
        string Text { get; }
        ToastDuration Duration { get; }
        double TextSize { get; }
        Task Show(CancellationToken token = default);
        Task Dismiss(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    using CommunityToolkit.Maui.Core;

    public class Toast : IToast
    {
        public string Text { get; init; } = "";
        public ToastDuration Duration { get; init; }
        public double TextSize { get; init; } = 14;

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
            => new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            // The stub only records the text in the device state and completes at once, while the
            // toolkit's Toast shows a native message for the chosen duration.
            DeviceState.Record($"Toast: {Text}");
            return Task.CompletedTask;
        }

        public Task Dismiss(CancellationToken token = default) => Task.CompletedTask;
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    static class Placeholder { }
}

namespace CommunityToolkit.Maui.Views
{
    static class Placeholder { }
}
