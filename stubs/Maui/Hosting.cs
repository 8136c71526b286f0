// Stands in for MAUI hosting (MauiApp, MauiAppBuilder, MauiApplication, fonts, handlers, UseMauiApp, UseMauiMaps) on the real dependency injection container.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace Microsoft.Maui.Hosting
{
    public sealed class MauiApp : IDisposable
    {
        internal static IServiceProvider CurrentServices;
        MauiApp(IServiceProvider services) => Services = services;
        public IServiceProvider Services { get; }
        /// <summary>
        /// useDefaults is ignored, and the builder starts with an empty service collection, unlike
        /// MAUI, which registers its default services when it is true.
        /// </summary>
        public static MauiAppBuilder CreateBuilder(bool useDefaults = true) => new();
        internal static MauiApp Build(IServiceCollection services) => new(CurrentServices = services.BuildServiceProvider());
        public void Dispose() => (Services as IDisposable)?.Dispose();
    }

    public sealed class MauiAppBuilder
    {
        internal MauiAppBuilder() { }
        public IServiceCollection Services { get; } = new ServiceCollection();
        internal readonly List<(string File, string Alias)> Fonts = new();
        internal readonly Dictionary<Type, Type> Handlers = new();
        public MauiApp Build() => MauiApp.Build(Services);
    }

    public interface IFontCollection : ICollection<FontDescriptor> { }

    public sealed record FontDescriptor(string Filename, string Alias);

    public interface IMauiHandlersCollection
    {
        IMauiHandlersCollection AddHandler(Type viewType, Type handlerType);
    }

    public static class FontsMauiAppBuilderExtensions
    {
        sealed class Fonts : List<FontDescriptor>, IFontCollection { }

        public static MauiAppBuilder ConfigureFonts(this MauiAppBuilder builder, Action<IFontCollection> configureDelegate)
        {
            var fonts = new Fonts();
            configureDelegate?.Invoke(fonts);
            builder.Fonts.AddRange(fonts.Select(f => (f.Filename, f.Alias)));
            return builder;
        }
    }

    public static class FontCollectionExtensions
    {
        public static IFontCollection AddFont(this IFontCollection fontCollection, string filename, string alias = null)
        {
            fontCollection.Add(new FontDescriptor(filename, alias));
            return fontCollection;
        }
    }

    public static class MauiHandlersCollectionExtensions
    {
        public static IMauiHandlersCollection AddHandler<TType, TTypeRender>(this IMauiHandlersCollection handlersCollection)
            => handlersCollection.AddHandler(typeof(TType), typeof(TTypeRender));
    }

    public static class HandlerMauiAppBuilderExtensions
    {
        sealed class Handlers(MauiAppBuilder b) : IMauiHandlersCollection
        {
            public IMauiHandlersCollection AddHandler(Type viewType, Type handlerType) { b.Handlers[viewType] = handlerType; return this; }
        }

        public static MauiAppBuilder ConfigureMauiHandlers(this MauiAppBuilder builder, Action<IMauiHandlersCollection> configureDelegate)
        {
            configureDelegate?.Invoke(new Handlers(builder));
            return builder;
        }
    }
}

namespace Microsoft.Maui
{
    // The platform's application object (the host plays the platform): its services are those of the built MauiApp.
    public class MauiApplication
    {
        public static MauiApplication Current { get; } = new();
        public IServiceProvider Services => Hosting.MauiApp.CurrentServices;
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    using Microsoft.Maui.Hosting;

    public static class AppHostBuilderExtensions
    {
        // Registers TApp as the app's single Application.
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : class, IApplication
        {
            builder.Services.AddSingleton<TApp>();
            builder.Services.AddSingleton<IApplication>(s => s.GetRequiredService<TApp>());
            return builder;
        }

        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder, Func<IServiceProvider, TApp> implementationFactory) where TApp : class, IApplication
        {
            builder.Services.AddSingleton(implementationFactory);
            builder.Services.AddSingleton<IApplication>(s => s.GetRequiredService<TApp>());
            return builder;
        }

        /// <summary>
        /// Registers nothing and returns the builder as it is, where MAUI adds the map handlers and
        /// services.
        /// </summary>
        public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder) => builder;
    }
}
