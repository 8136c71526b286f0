// Stands in for MAUI's XAML markup extensions and services (Binding, StaticResource, DynamicResource, x:Static, x:Type, x:Reference, x:Array, DataTemplate, AppThemeBinding, OnPlatform ...).
using System.Collections;
using System.Reflection;
using System.Xml;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }

    public interface IXamlTypeResolver
    {
        Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null);
        bool TryResolve(string qualifiedTypeName, out Type type);
    }

    public interface IRootObjectProvider
    {
        object RootObject { get; }
    }

    public interface IReferenceProvider
    {
        object FindByName(string name);
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception innerException) : base(message, innerException) { }
        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(xmlInfo?.HasLineInfo() == true ? $"Position {xmlInfo.LineNumber}:{xmlInfo.LinePosition}. {message}" : message, innerException) { }
    }

    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) : Attribute
    {
        public XamlCompilationOptions XamlCompilationOptions { get; set; } = xamlCompilationOptions;
    }

    static class Services
    {
        public static T Get<T>(this IServiceProvider sp) where T : class => sp?.GetService(typeof(T)) as T;
    }

    [ContentProperty(nameof(Key))]
    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (serviceProvider.Get<XamlLoader>() is { } l) return l.FindResource(Key);
            // Without a loader in the service provider, the stub searches only the application's
            // resources, while MAUI also searches the element's resources and those of its
            // parents; with no current application it throws.
            return Application.Current?.Resources.TryGetValue(Key, out var v) == true ? v : throw new XamlParseException($"StaticResource not found for key {Key}");
        }
    }

    [ContentProperty(nameof(Key))]
    public sealed class DynamicResourceExtension : IMarkupExtension<DynamicResource>
    {
        public string Key { get; set; }
        public DynamicResource ProvideValue(IServiceProvider serviceProvider) => new(Key ?? throw new XamlParseException("DynamicResource needs a key"));
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Member))]
    public class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            int dot = Member?.LastIndexOf('.') ?? -1;
            if (dot < 0) throw new XamlParseException($"x:Static: '{Member}' is not Type.Member.");
            var type = serviceProvider.Get<IXamlTypeResolver>().Resolve(Member[..dot]);
            var name = Member[(dot + 1)..];
            const BindingFlags f = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            if (type.GetField(name, f) is { } field) return field.GetValue(null);
            if (type.GetProperty(name, f) is { } prop) return prop.GetValue(null);
            throw new XamlParseException($"x:Static: no static member {name} on {type.FullName}.");
        }
    }

    [ContentProperty(nameof(TypeName))]
    public class TypeExtension : IMarkupExtension<Type>
    {
        public string TypeName { get; set; }
        public Type Type { get; set; }
        public Type ProvideValue(IServiceProvider serviceProvider) => Type ?? serviceProvider.Get<IXamlTypeResolver>().Resolve(TypeName);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Name))]
    public class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
            => serviceProvider.Get<IReferenceProvider>()?.FindByName(Name) ?? throw new XamlParseException($"Can not find the object referenced by `{Name}`");
    }

    public class NullExtension : IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider) => null;
    }

    [ContentProperty(nameof(Items))]
    public class ArrayExtension : IMarkupExtension<Array>
    {
        public IList Items { get; } = new ArrayList();
        public Type Type { get; set; }

        public Array ProvideValue(IServiceProvider serviceProvider)
        {
            // With no Type set, the stub builds an object array, while MAUI's x:Array throws
            // because it needs a Type.
            var a = Array.CreateInstance(Type ?? typeof(object), Items.Count);
            for (int i = 0; i < Items.Count; i++) a.SetValue(TypeConversion.Convert(Items[i], Type), i);
            return a;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Path))]
    public sealed class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = Binding.SelfPath;
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        public string UpdateSourceEventName { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider) => new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source)
        {
            FallbackValue = FallbackValue, TargetNullValue = TargetNullValue, UpdateSourceEventName = UpdateSourceEventName,
        };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Mode))]
    public sealed class RelativeSourceExtension : IMarkupExtension<RelativeBindingSource>
    {
        public RelativeBindingSourceMode? Mode { get; set; }
        public Type AncestorType { get; set; }
        public int AncestorLevel { get; set; } = 1;

        public RelativeBindingSource ProvideValue(IServiceProvider serviceProvider)
        {
            var mode = Mode ?? (typeof(Element).IsAssignableFrom(AncestorType) ? RelativeBindingSourceMode.FindAncestor : RelativeBindingSourceMode.FindAncestorBindingContext);
            if (mode == RelativeBindingSourceMode.FindAncestor && AncestorType != null && !typeof(Element).IsAssignableFrom(AncestorType))
                mode = RelativeBindingSourceMode.FindAncestorBindingContext;
            return mode == RelativeBindingSourceMode.Self ? RelativeBindingSource.Self : new RelativeBindingSource(mode, AncestorType, AncestorLevel);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    // {DataTemplate ns:Type}: the type is looked up when the template makes its content.
    [ContentProperty(nameof(TypeName))]
    public sealed class DataTemplateExtension : IMarkupExtension<DataTemplate>
    {
        public string TypeName { get; set; }

        public DataTemplate ProvideValue(IServiceProvider serviceProvider)
        {
            var resolver = serviceProvider.Get<IXamlTypeResolver>();
            var name = TypeName;
            // The stub resolves the type only when the template creates content, so an unknown
            // name throws then; MAUI's extension resolves it and throws while the XAML loads.
            return new DataTemplate(() => ElementTemplate.Create(resolver != null && resolver.TryResolve(name, out var t) ? t
                : throw new XamlParseException($"DataTemplate: type {name} not found.")));
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public sealed class AppThemeBindingExtension : IMarkupExtension<BindingBase>
    {
        public object Default { get; set; }
        public object Light { get; set; }
        public object Dark { get; set; }
        public BindingBase ProvideValue(IServiceProvider serviceProvider) => new AppThemeBinding { Light = Light, Dark = Dark, Default = Default };
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    // Values for the platform this stand-in plays (Android) or the phone idiom, else Default.
    public sealed class OnPlatformExtension : IMarkupExtension
    {
        public object Default { get; set; }
        public object Android { get; set; }
        public object iOS { get; set; }
        public object WinUI { get; set; }
        public object MacCatalyst { get; set; }
        public object Tizen { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) => OnIdiomExtension.Value(Android ?? Default, Converter, ConverterParameter, serviceProvider);
    }

    public sealed class OnIdiomExtension : IMarkupExtension
    {
        public object Default { get; set; }
        public object Phone { get; set; }
        public object Tablet { get; set; }
        public object Desktop { get; set; }
        public object TV { get; set; }
        public object Watch { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        /// <summary>
        /// The stub always takes Phone, falling back to Default, while MAUI picks the value for the
        /// device's current idiom.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) => Value(Phone ?? Default, Converter, ConverterParameter, serviceProvider);

        internal static object Value(object v, IValueConverter converter, object parameter, IServiceProvider sp)
        {
            var target = sp.Get<IProvideValueTarget>()?.TargetProperty;
            var type = target is BindableProperty bp ? bp.ReturnType : (target as PropertyInfo)?.PropertyType;
            if (converter != null) return converter.Convert(v, type, parameter, System.Globalization.CultureInfo.CurrentUICulture);
            return type == null ? v : TypeConversion.Convert(v, type);
        }
    }
}

namespace Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific
{
    public enum UIModalPresentationStyle { FullScreen, FormSheet, Automatic, OverFullScreen, PageSheet }

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
        public static readonly BindableProperty ModalPresentationStyleProperty = BindableProperty.CreateAttached("ModalPresentationStyle", typeof(UIModalPresentationStyle), typeof(Page), UIModalPresentationStyle.FullScreen);
        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
        public static IPlatformElementConfiguration<iOS, Controls.Page> SetUseSafeArea(this IPlatformElementConfiguration<iOS, Controls.Page> config, bool value) { SetUseSafeArea(config.Element, value); return config; }
    }
}
