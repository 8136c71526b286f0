using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Maui;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Pages;
using ZenvoNo.Mobile.Services;
using Syncfusion.Maui.Toolkit.Hosting;
using Syncfusion.Maui.Core.Hosting;
using Syncfusion.Maui.Toolkit.Internals;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using SkiaSharp.Views.Maui.Controls.Hosting;
using ZXing.Net.Maui.Controls;

namespace ZenvoNo.Mobile
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();

#if ANDROID
            builder.ConfigureMauiHandlers(handlers =>
            {
                handlers.AddHandler(typeof(NoKeyboardEntry), typeof(ZenvoNo.Mobile.Platforms.Android.NoKeyboardEntryHandler));
            });
#endif
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                .UseMauiMaps()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                    fonts.AddFont("SegoeUI-Semibold.ttf", "SegoeSemibold");
                    fonts.AddFont("FluentSystemIcons-Regular.ttf", "FluentUI");
                    fonts.AddFont("MaterialDesignIcons-webfont.ttf", "MaterialDesignIcons");
                });

            builder.Services.AddSingleton<IForceKeyboardDismissalService, Platforms.StandIn.ForceKeyboardDismissalService>();

            builder.Services.AddSingleton<ModalErrorHandler>();
            return builder.Build();
        }
    }

}
